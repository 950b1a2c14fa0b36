namespace CalroVex.MercuryCommonViewModels.ViewModel.Scheduling
{
    #region Client Services
    using System;
    using System.ComponentModel;
    using CalroVex.InstrumentSupport;
    using CalroVex.MercuryCommonSchedulingService;
    using CalroVex.PrismUtility;
    #endregion

    /// <summary>
    /// Contract for the dialog that adds a schedule entry. RequestCloseDialog lets code close the
    /// dialog without going through a view command.
    /// </summary>
    public interface ISchedulingAddViewModel : IViewModel<ISchedulingService>, INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Gets or sets the instrument service.
        /// </summary>
        /// <value>
        /// The instrument service.
        /// </value>
        IMercuryInstrument InstrumentService { get; set; }

        /// <summary>
        /// Requests the close dialog.
        /// </summary>
        void RequestCloseDialog();
    }
}
