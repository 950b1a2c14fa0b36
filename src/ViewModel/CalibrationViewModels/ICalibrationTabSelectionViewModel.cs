namespace CalroVex.MercuryCommonViewModels.ViewModel.CalibrationViewModels
{
    #region Client Services
    using System;
    using System.ComponentModel;
    using CalroVex.InstrumentSupport;
    using CalroVex.MercuryCommonApplicationService;
    using CalroVex.MercuryCommonCalibrationService;
    using CalroVex.PrismUtility;
    using CalroVex.TAResourcesXAML;
    #endregion

    /// <summary>
    /// Contract for calibration tab selection, bound to an ICalibrationService. ApplicationService
    /// and InstrumentService are settable so the host can inject them. CalSetupText supplies the
    /// label for the CalSetup button.
    /// </summary>
    public interface ICalibrationTabSelectionViewModel : IViewModel<ICalibrationService>, INotifyPropertyChanged, IDisposable
    {
        #region Properties
        /// <summary>
        /// Gets or sets the application service.
        /// </summary>
        /// <value>
        /// The application service.
        /// </value>
        IApplicationService ApplicationService { get; set; }

        /// <summary>
        /// Gets or sets the instrument service.
        /// </summary>
        /// <value>
        /// The instrument service.
        /// </value>
        IMercuryInstrument InstrumentService { get; set; }

        /// <summary>
        /// Gets the cal setup text.
        /// </summary>
        /// <value>The appropriate text for the "CalSetup" button</value>
        string CalSetupText { get; }

        #endregion
    }
}
