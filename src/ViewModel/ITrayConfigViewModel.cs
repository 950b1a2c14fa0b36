namespace CalroVex.MercuryCommonViewModels.ViewModel
{
    #region Client Services
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows.Input;
    using CalroVex.PrismUtility;
    using CalroVex.MercuryCommonTestService;
    #endregion

    /// <summary>
    /// Contract for tray setup. It holds the reference and sample pans as plain lists, with
    /// commands to save them to disk, load them from disk and close the view.
    /// </summary>
    public interface ITrayConfigViewModel : IViewModel<ITestService>, INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Gets the save to disk.
        /// </summary>
        /// <value>
        /// The save to disk.
        /// </value>
        ICommand SaveToDisk { get; }

        /// <summary>
        /// Gets the load from disk.
        /// </summary>
        /// <value>
        /// The load from disk.
        /// </value>
        ICommand LoadFromDisk { get; }

        /// <summary>
        /// Gets the reference pans.
        /// </summary>
        /// <value>
        /// The reference pans.
        /// </value>
        List<IThermalPan> ReferencePans { get; }

        /// <summary>
        /// Gets the sample pans.
        /// </summary>
        /// <value>
        /// The sample pans.
        /// </value>
        List<IThermalPan> SamplePans { get; }

        /// <summary>
        /// Gets the close view.
        /// </summary>
        /// <value>
        /// The close view.
        /// </value>
        ICommand CloseView { get; }
    }
}
