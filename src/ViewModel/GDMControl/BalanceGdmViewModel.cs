/*
 * Drives a GDM control screen: it shows the selected sample gas and its label, formats the sample
 * and balance flow readings, and sends a validated flow setting to Model.GDM through
 * FlowrateSetCommand. The constructor builds one mL/min variable for all flow formatting, sets up
 * the 0 to 500 input and the command, then subscribes to Cortex and GDM events. Those handlers
 * raise notifications or re-evaluate the command on a thread-pool task. Dispose undoes the three
 * subscriptions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Input;
using CalroVex.InstrumentSupport;
using CalroVex.MercuryCommonApplicationService;
using CalroVex.MercuryCommonSignalsService;
using CalroVex.MercuryCommonTestService;
using CalroVex.MercuryCommonUnitsService;
using CalroVex.ThermalResources.Properties;
using CalroVex.PrismUtility;
using CalroVex.ThermalCommon;
using CalroVex.TAResourcesXAML.SupportClasses.Validators;


using System.Threading.Tasks;
#region TA_USE_ONLY 
#endregion TA_USE_ONLY 

namespace CalroVex.MercuryCommonViewModels.ViewModel.GDMControl
{
    public class BalanceGdmViewModel : ViewModel<IMercuryInstrument>, IBalanceGdmViewModel
    {
        private readonly ISignalsService _signalsService;
        private readonly IApplicationService _applicationService;
        /// <summary>
        /// Created once in the constructor and shared by GasFlow, BalanceFlow and FlowUnits, so all
        /// three use the same variable's units and formatting preferences.
        /// </summary>
        private readonly IMercuryVariable _mercuryVariable;
        private ITestService _testService;
        private IUnitsService _unitsService;
        private IValidatableProperty _gdmFlowControlInput;

        public BalanceGdmViewModel(IApplicationService applicationService, ISignalsService signalsService, ITestService testService, IUnitsService unitsService)
        {
            _applicationService = applicationService ?? throw new ArgumentNullException(nameof(applicationService));
            _signalsService = signalsService ?? throw new ArgumentNullException(nameof(signalsService));
            _testService = testService ?? throw new ArgumentNullException(nameof(testService));
            _unitsService = unitsService ?? throw new ArgumentNullException(nameof(unitsService));

            _mercuryVariable = _signalsService.Factory.Create(_applicationService.VariablesHandler, ThermalVariableConstants.mLPerMinOnly, "", "", null);

            // The input accepts 0 to 500 and starts at Model.GetDefaultGdmFlow(), so Model must
            // already be non-null when this constructor runs.
            GDMFlowControlInput = new ValidatableVariableProperty(0, 500, Model.GetDefaultGdmFlow(), _mercuryVariable.VariableDisplay.Id);
            // CanFlowrateSet is re-checked only when AssertCanExecuteChanges runs, which the
            // Cortex and GDM handlers trigger.
            FlowrateSetCommand = new StrongDelegateCommand<object>(OnFlowrateSet, CanFlowrateSet);

            // Dispose removes these subscriptions, releasing this view model from the model.
            Model.Cortex.RealTimeSignalStatusChanged += OnRealTimeSignalStatusChanged;
            Model.Cortex.PropertyChanged += OnCortex_PropertyChanged;
            Model.GDM.PropertyChanged += OnGDM_PropertyChanged;
        }

        /// <summary>
        /// Gets or sets the test service instance.
        /// </summary>
        /// <value>The test service.</value>
        public ITestService TestService
        {
            get => _testService;
            protected set => RaisePropertyChanged(value, ref _testService, () => TestService);
        }

        /// <summary>
        /// Gets or sets the units service instance.
        /// </summary>
        /// <value>The units service.</value>
        public IUnitsService UnitsService
        {
            get => _unitsService;
            protected set => RaisePropertyChanged(value, ref _unitsService, () => UnitsService);
        }

        private void AssertCanExecuteChanges()
        {
            // Passes the command, together with this view model's Dispatcher, to the helper so the
            // command's enabled state is recomputed after Cortex or GDM status changes.
            StrongDelegateCommandHelper.ReEvaluateCanExecutCommand(FlowrateSetCommand, Dispatcher);
        }

        private void OnFlowrateSet(object arg)
        {
            // The validated double is narrowed to float for the GDM setting; for example, 250.0
            // becomes 250f.
            Model.GDM.SampleFlowRateSetting = (float)GDMFlowControlInput.DoubleValue;
        }

        private bool CanFlowrateSet(object arg)
        {
            // With no ProcedureRunStatus value, the command is enabled even if the GDM is offline
            // or the instrument is busy. Otherwise both conditions must hold: busy false and
            // online true gives true, while online false gives false.
            if (!Model.Cortex.ProcedureRunStatus.HasValue)
                return true;

            return !Model.Cortex.InstrumentIsBusy && Model.GDM.IsOnline;
        }

        public string GasLabel
        {
            get
            {
                // Any state other than BalanceGas shows a numbered gas: Gas1 gives number 1 with
                // Gas1Type, and every other state gives 2 with Gas2Type. BalanceGas falls through
                // to the auxiliary gas label.
                if (Model.GDM.SampleGasInputState != MercurySampleGasInputState.BalanceGas)
                    return $"{Resources.Gas} {(Model.GDM.SampleGasInputState == MercurySampleGasInputState.Gas1 ? 1 : 2)} " +
                        $"{(Model.GDM.SampleGasInputState == MercurySampleGasInputState.Gas1 ? LocalizedEnums.GasSourceTypeToUserString(Model.GDM.Gas1Type) : LocalizedEnums.GasSourceTypeToUserString(Model.GDM.Gas2Type))}:";

                return $"{Resources.AuxiliaryGas}:";
            }
        }

        /// <summary>
        /// SampleFlowRateReading is read on each get, so the text refreshes on screen only when
        /// OnRealTimeSignalStatusChanged raises a notification for it.
        /// </summary>
        public string GasFlow => $"{_signalsService.Formatter.Format(_applicationService.VariablesHandler.VariablePreferences, _mercuryVariable, Model.GDM.SampleFlowRateReading)} {_mercuryVariable.Units}";

        /// <summary>
        /// Gets the flowrate set command.
        /// </summary>
        /// <value>The flowrate set command.</value>
        public ICommand FlowrateSetCommand { get; private set;  }

        /// <summary>
        /// Gets or sets the selected gas.
        /// </summary>
        /// <value>
        /// The selected gas.
        /// </value>
        public MercurySampleGasInputState SelectedGas
        {
            // Passes straight through to the model, so a change made on the instrument side
            // reaches the view through the SampleGasInputState case in OnGDM_PropertyChanged.
            get => Model.GDM.SampleGasInputState;
            set
            {
                Model.GDM.SampleGasInputState = value;
            }
        }

        /// <summary>
        /// A new list is built on every get and offers only Gas1 and Gas2, so raising GdmList is
        /// enough for bindings to pick up changed gas type names.
        /// </summary>
        public List<KeyValuePair<MercurySampleGasInputState, string>> GdmList => new List<KeyValuePair<MercurySampleGasInputState, string>>
        {
                new KeyValuePair<MercurySampleGasInputState, string>(MercurySampleGasInputState.Gas1, $"{Resources.Gas} 1: {LocalizedEnums.GasSourceTypeToUserString(Model.GDM.Gas1Type)}"),
                new KeyValuePair<MercurySampleGasInputState, string>(MercurySampleGasInputState.Gas2, $"{Resources.Gas} 2: {LocalizedEnums.GasSourceTypeToUserString(Model.GDM.Gas2Type)}")
        };

        /// <summary>
        /// Gets or sets the GDM flow control input.
        /// </summary>
        /// <value>
        /// The GDM flow control input.
        /// </value>
        public IValidatableProperty GDMFlowControlInput
        {
            get => _gdmFlowControlInput;
            private set
            {
                _gdmFlowControlInput = value;
                RaisePropertyChanged(nameof(GDMFlowControlInput));
            }
        }

        public string FlowUnits => _mercuryVariable.Units;

        public string BalanceFlow => $"{_signalsService.Formatter.Format(_applicationService.VariablesHandler.VariablePreferences, _mercuryVariable, Model.GDM.BalanceFlowRateReading)} {_mercuryVariable.Units}";

        public override void Dispose()
        {
            // base.Dispose runs first, so Model must still be reachable afterwards for the three
            // unsubscriptions to succeed.
            base.Dispose();
            Model.Cortex.RealTimeSignalStatusChanged -= OnRealTimeSignalStatusChanged;
            Model.Cortex.PropertyChanged -= OnCortex_PropertyChanged;
            Model.GDM.PropertyChanged -= OnGDM_PropertyChanged;
        }

        private void OnRealTimeSignalStatusChanged(object sender, EventArgs args)
        {
#pragma warning disable CS4014 // Because this call is not awaited, execution of the current method continues before the call is completed
            // The task is not awaited, so these notifications are raised on a thread-pool thread
            // after this handler returns, and their order relative to later signals is not fixed.
            Task.Factory.StartNew(() =>
            {
                RaisePropertyChanged(nameof(GasFlow));
                RaisePropertyChanged(nameof(BalanceFlow));
            });
#pragma warning restore CS4014 // Because this call is not awaited, execution of the current method continues before the call is completed
        }

        private void OnCortex_PropertyChanged(object sender, PropertyChangedEventArgs args)
        {
#pragma warning disable CS4014 // Because this call is not awaited, execution of the current method continues before the call is completed
            Task.Factory.StartNew(() =>
            {
                // Only ProcedureRunStatus and InstrumentIsBusy affect this screen. All other Cortex
                // properties are ignored.
                switch (args.PropertyName)
                {
                    case nameof(Model.Cortex.ProcedureRunStatus):
                    case nameof(Model.Cortex.InstrumentIsBusy):
                        AssertCanExecuteChanges();
                        break;
                }
            });
#pragma warning restore CS4014 // Because this call is not awaited, execution of the current method continues before the call is completed
        }

        private void OnGDM_PropertyChanged(object sender, PropertyChangedEventArgs args)
        {
#pragma warning disable CS4014 // Because this call is not awaited, execution of the current method continues before the call is completed
            Task.Factory.StartNew(() =>
            {
                // Each GDM property name maps to the bound properties it affects, and other names
                // are ignored. IsOnline also re-evaluates the command because CanFlowrateSet reads
                // it.
                switch (args.PropertyName)
                {
                    case nameof(Model.GDM.Gas1Type):
                    case nameof(Model.GDM.Gas2Type):
                        // Gas type names appear in both GasLabel and GdmList. SelectedGas is
                        // raised again so the selector reads it against the rebuilt list.
                        RaisePropertyChanged(nameof(GasLabel));
                        RaisePropertyChanged(nameof(GdmList));
                        RaisePropertyChanged(nameof(SelectedGas));
                        break;

                    case nameof(Model.GDM.SampleGasInputState):
                        RaisePropertyChanged(nameof(SelectedGas));
                        RaisePropertyChanged(nameof(GasLabel));
                        break;

                    case nameof(Model.GDM.IsOnline):
                        AssertCanExecuteChanges();
                        RaisePropertyChanged(nameof(GdmList));
                        RaisePropertyChanged(nameof(SelectedGas));
                        break;
                }
            });
#pragma warning restore CS4014 // Because this call is not awaited, execution of the current method continues before the call is completed
        }
    }
}
