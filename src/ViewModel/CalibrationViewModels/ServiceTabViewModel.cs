/*
 * Calibration-service view model with an empty constructor, adding nothing to the base view model.
 */
using CalroVex.MercuryCommonCalibrationService;
using CalroVex.PrismUtility;

namespace CalroVex.MercuryCommonViewModels.ViewModel.CalibrationViewModels
{
    internal class ServiceTabViewModel : ViewModel<ICalibrationService>, IServiceTabViewModel
    {
        public ServiceTabViewModel()
        {
            
        }
    }
}
