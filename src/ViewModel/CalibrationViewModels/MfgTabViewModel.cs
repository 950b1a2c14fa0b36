/*
 * Calibration-service view model that adds no state or behaviour beyond the base view model.
 */
using CalroVex.MercuryCommonCalibrationService;
using CalroVex.PrismUtility;

namespace CalroVex.MercuryCommonViewModels.ViewModel.CalibrationViewModels
{
    internal class MfgTabViewModel : ViewModel<ICalibrationService>, IMfgTabViewModel
    {
        public MfgTabViewModel()
        {
            
        }
    }
}
