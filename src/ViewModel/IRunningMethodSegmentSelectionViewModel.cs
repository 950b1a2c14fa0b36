namespace CalroVex.MercuryCommonViewModels.ViewModel
{
    #region Client Services
    using System;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using CalroVex.MercuryCommonTestService.Model;
    using CalroVex.PrismUtility;
    using CalroVex.MercuryCommonTestService;
    #endregion

    /// <summary>
    /// Contract for choosing segments of the running method. Collection is settable, so a
    /// replacement must be written back with UpdateCollectionToTestService before the test service
    /// sees it.
    /// </summary>
    public interface IRunningMethodSegmentSelectionViewModel : IViewModel<ITestService>, INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Adds the segment.
        /// </summary>
        /// <param name="segment">The segment.</param>
        void AddSegment(Segment segment);

        /// <summary>
        /// Gets or sets the segment collection.
        /// </summary>
        /// <value>
        /// The segment collection.
        /// </value>
        ObservableCollection<ISegment> Collection { get; set; }

        /// <summary>
        /// Updates the test service with the segment collection.
        /// </summary>
        void UpdateCollectionToTestService();
    }
}
