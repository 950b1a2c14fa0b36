namespace CalroVex.MercuryCommonViewModels.ViewModel
{
    #region Client Services
    using System;
    using System.ComponentModel;
    using System.Windows.Media.Imaging;
    using CalroVex.InstrumentSupport;
    using CalroVex.MercuryCommonExecutionService;
    using CalroVex.MercuryCommonViewModels.WinFormControlsFromDiscovery;
    using CalroVex.PrismUtility;
    using CalroVex.MercuryCommonTestService;
    #endregion

    /// <summary>
    /// Status view is to used to display current procedure Execution Progress.
    /// </summary>
    public interface IStatusViewModel : IViewModel<IMercuryInstrument>, INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Gets the status text.
        /// </summary>
        /// <value>The status text.</value>
        string StatusText { get; }

        /// <summary>
        /// Gets the segment text.
        /// </summary>
        /// <value>The segment text.</value>
        string SegmentText { get; }

        /// <summary>
        /// Gets the temperature reading.
        /// </summary>
        /// <value>The temperature reading.</value>
        string TemperatureReading { get; }

        /// <summary>
        /// Gets the remaining time.
        /// </summary>
        /// <value>The remaining time.</value>
        string RemainingTime { get; }

        /// <summary>
        /// Gets the status image.
        /// </summary>
        /// <value>The status image.</value>
        BitmapImage StatusImage { get; }

        /// <summary>
        /// Gets the procedure status.
        /// </summary>
        /// <value>The procedure status.</value>
        MercuryProcedureRunStatus ProcedureStatus { get; }

        /// <summary>
        /// Gets the progress.
        /// </summary>
        /// <value>The progress.</value>
        FancyProgressBar Progress { get; }

        /// <summary>
        /// Gets the execution service.
        /// </summary>
        /// <value>The execution service.</value>
        IExecutionService ExecutionService { get; }
    }
}
