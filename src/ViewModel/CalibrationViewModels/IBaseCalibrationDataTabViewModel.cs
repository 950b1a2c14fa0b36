/*
 * Declares what a calibration data tab view model offers its view: commands to set, unset, load,
 * save and delete calibrations, the selected calibration set and the last selected calibration
 * data. It is built on a calibration service model and raises change notifications.
 */
namespace CalroVex.MercuryCommonViewModels.ViewModel.CalibrationViewModels
{
    #region Client Services
    using System;
    using System.ComponentModel;
    using System.Windows.Input;
    using CalroVex.MercuryCommonApplicationService;
    using CalroVex.MercuryCommonCalibrationService;
    using CalroVex.PrismUtility;
    using CalroVex.InstrumentSupport;
    #endregion

    public interface IBaseCalibrationDataTabViewModel : IViewModel<ICalibrationService>, INotifyPropertyChanged, IDisposable
    {
        IApplicationService ApplicationService { get; }
        IMercuryInstrument InstrumentService { get; }

        /// <summary>
        /// Only this command and DeleteCalData have setters, so they can be replaced after
        /// construction while the others stay fixed.
        /// </summary>
        ICommand SetCalibration { get; set; }
        ICommand UnsetCalibration { get; }
        ICommand ApplyCalibrationsFromFile { get; }
        ICommand SaveAppliedCalibrationsToFile { get; }
        ICommand SaveSelectedCalSet { get; }

        ICalSet SelectedCalSet { get; set; }
        /// <summary>
        /// This is separate from SelectedCalSet, so a calibration summary can stay selected on its
        /// own.
        /// </summary>
        ICalibrationSummaryBase LastSelectedCalData { get; set; }

        ICommand DeleteCalData { get; set; }
    }
        
}
