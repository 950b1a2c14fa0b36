namespace CalroVex.MercuryCommonViewModels.ViewModel.CalibrationViewModels
{
    #region Client Services
    using System;
    using System.ComponentModel;
    using CalroVex.PrismUtility;
    using CalroVex.MercuryCommonCalibrationService;
    #endregion

    /// <summary>
    /// Contract for the manufacturing calibration tab, bound to an ICalibrationService.
    /// </summary>
    public interface IMfgTabViewModel : IViewModel<ICalibrationService>, INotifyPropertyChanged, IDisposable
    {
    }
}
