/*
 * Resolves the application and instrument services and, in the constructor, chooses the
 * calibration setup caption once from the instrument type.
 */
using CalroVex.InstrumentSupport;
using CalroVex.MercuryCommonApplicationService;
using CalroVex.MercuryCommonCalibrationService;
using CalroVex.PrismUtility;
using CalroVex.ThermalResources.Properties;

namespace CalroVex.MercuryCommonViewModels.ViewModel.CalibrationViewModels
{
    internal class CalibrationTabSelectionViewModel : ViewModel<ICalibrationService>, ICalibrationTabSelectionViewModel
    {
        private IApplicationService applicationService;
        private IMercuryInstrument instrumentService;
        private string calSetupText;

        public CalibrationTabSelectionViewModel()
        {
            ApplicationService = Resolve<IApplicationService>();
            InstrumentService = Resolve<IMercuryInstrument>();

            // DSC instruments get the temperature calibration caption, modular rheometers the
            // temperature caption, and every other instrument type the generic calibration setup
            // caption.
            if (InstrumentService.GetInstrumentType == MercuryInstrumentTypes.DSC)
                CalSetupText = Resources.TempCalibration;
            else if (InstrumentService.GetInstrumentType == MercuryInstrumentTypes.RheometerModular)
                CalSetupText = Resources.Temperature;
            else
            {
                 CalSetupText = Resources.CalibrationSetup;
            }
        }

        /// <summary>
        /// Settable service properties that raise change notifications; the constructor assigns
        /// both before it reads the instrument type.
        /// </summary>
        public IApplicationService ApplicationService
        {
            get => applicationService;
            set
            {
                applicationService = value;
                RaisePropertyChanged(nameof(ApplicationService));
            }
        }
        public IMercuryInstrument InstrumentService
        {
            get => instrumentService;
            set
            {
                instrumentService = value;
                RaisePropertyChanged(nameof(InstrumentService));
            }
        }
        /// <summary>
        /// Has a private setter and is assigned only in the constructor, so it does not follow
        /// later instrument changes.
        /// </summary>
        public string CalSetupText
        {
            get => calSetupText;
            private set
            {
                calSetupText = value;
                RaisePropertyChanged(nameof(CalSetupText));
            }
        }
    }
}
