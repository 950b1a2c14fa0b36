/*
 * Base class for automatic calibration view models. It holds the instrument, test and units
 * services that derived view models share. The constructor rejects any null service. Each service
 * is exposed through a protected property whose setter hands the new value and the backing field,
 * by reference, to RaisePropertyChanged.
 */
using System;
using System.ComponentModel;
using CalroVex.InstrumentSupport;
using CalroVex.MercuryCommonApplicationService;
using CalroVex.MercuryCommonTestService;


using CalroVex.MercuryCommonUnitsService;
using CalroVex.PrismUtility;

namespace CalroVex.MercuryCommonViewModels.ViewModel.CalibrationViewModels
{
    public abstract class AutoCalibrationBase<TM> : ViewModel<TM>
        where TM : INotifyPropertyChanged
    {
        /// <summary>
        /// Protected as well as exposed through InstrumentService, so derived classes can read or
        /// write it directly without going through the notifying setter.
        /// </summary>
        protected IMercuryInstrument _instrumentService;
        private ITestService _testService;
        private IUnitsService _unitsService;

        /// <summary>
        /// Fields are assigned directly rather than through the properties, so construction raises
        /// no property change notifications.
        /// </summary>
        protected AutoCalibrationBase(IMercuryInstrument instrumentService, ITestService testService, IUnitsService unitsService)
        {
            _instrumentService      = instrumentService ?? throw new ArgumentNullException(nameof(instrumentService));
            _testService            = testService       ?? throw new ArgumentNullException(nameof(testService));
            _unitsService           = unitsService      ?? throw new ArgumentNullException(nameof(unitsService));
        }

        protected IMercuryInstrument InstrumentService
        {
            get => _instrumentService;
            set
            {
                RaisePropertyChanged(value, ref _instrumentService, () => InstrumentService);
            }
        }
        
        protected ITestService TestService
        {
            get => _testService;
            set
            {
                RaisePropertyChanged(value, ref _testService, () => TestService);
            }
        }

        protected IUnitsService UnitsService
        {
            get => _unitsService;
            set
            {
                RaisePropertyChanged(value, ref _unitsService, () => UnitsService);
            }
        }
    }
}
