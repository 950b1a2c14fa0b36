/*
 * Declares a method view model over the test service. It holds a default segment collection and
 * takes new segments one at a time.
 */
namespace CalroVex.MercuryCommonViewModels.ViewModel
{
    #region Client Services
    using System;
    using System.ComponentModel;
    using CalroVex.MercuryCommonTestService.Model;
    using CalroVex.MercuryCommonTestService.Model.Enums;
    using CalroVex.PrismUtility;
    using CalroVex.MercuryCommonTestService;
    using CalroVex.InstrumentSupport;
    #endregion

    public interface IMethodViewModel : IViewModel<ITestService>, INotifyPropertyChanged, IDisposable
    {
        SegmentCollection DefaultCollection { get; set; }

        /// <summary>
        /// Takes a single Segment, while DefaultCollection replaces the whole collection at once.
        /// </summary>
        void AddSegment(Segment segment);
    }
}
