namespace CalroVex.MercuryCommonViewModels.ViewModel
{
    #region Client Services
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Input;
    using CalroVex.InstrumentSupport;
    using CalroVex.MercuryCommonExecutionService;
    using CalroVex.PrismUtility;
    #endregion

    /// <summary>
    /// View is initially used to choose what method and sequence view 
    /// is to be used for the current instance.
    /// </summary>
    public interface ISelectionViewModel : IViewModel<IMercuryInstrument>, INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Gets the general command.
        /// </summary>
        /// <value>The general command.</value>
        ICommand GeneralCommand { get; }

        /// <summary>
        /// Gets the automatic sampler command.
        /// </summary>
        /// <value>The automatic sampler command.</value>
        ICommand AutoSamplerCommand { get; }

        /// <summary>
        /// Gets the segments command.
        /// </summary>
        /// <value>The segments command.</value>
        ICommand SegmentsCommand { get; }

        /// <summary>
        /// Gets the execution service.
        /// </summary>
        /// <value>The execution service.</value>
        IExecutionService ExecutionService { get; }

        /// <summary>
        /// Gets the selected view.
        /// </summary>
        /// <value>The selected view.</value>
        string SelectedView { get; }
    }
}
