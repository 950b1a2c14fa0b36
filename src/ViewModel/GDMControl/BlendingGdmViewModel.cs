/*
 * Presents and edits the settings of a gas-blending GDM: the flow total, the gas B percentage and
 * which of four gas channels feed the primary and secondary lines. The constructor builds two
 * bounded input properties and two commands, then subscribes to property changes on the Cortex,
 * GDM and BlendingGdm parts of the model. Each handler does its work on a thread-pool task: it
 * re-raises display notifications, copies model values back into the inputs, or re-checks whether
 * the commands can run. The gas selection setters enforce which channel pairs may be combined and
 * write only an accepted choice to the model. Dispose removes the event subscriptions and disposes
 * both inputs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using CalroVex.InstrumentSupport;
using CalroVex.MercuryCommonApplicationService;
using CalroVex.MercuryCommonNotificationService;
using CalroVex.MercuryCommonSignalsService;
using CalroVex.MercuryCommonTestService;
using CalroVex.MercuryCommonUnitsService;
using CalroVex.PrismUtility;
using CalroVex.ThermalCommon;
using CalroVex.ThermalResources.Properties;
using CalroVex.TAResourcesXAML.SupportClasses.Validators;

namespace CalroVex.MercuryCommonViewModels.ViewModel.GDMControl
{
    public class BlendingGdmViewModel : PrismUtility.ViewModel<IMercuryInstrument>, IBlendingGdmViewModel
    {
        private INotificationService _notificationService;
        private ISignalsService _signalsService;
        private readonly IApplicationService _applicationService;
        /// <summary>
        /// Built once in the constructor for the millilitres-per-minute variable; it provides the
        /// display id, the units text and the formatting used by every flow value shown here.
        /// </summary>
        private readonly IMercuryVariable _mercuryVariable;
        private ITestService _testService;
        private IUnitsService _unitsService;
        /// <summary>
        /// Backing fields for the two channel choices; InitializeGdmItems and UpdateSelected write
        /// them directly, which skips the pairing checks and model writes in the public setters.
        /// </summary>
        private BlendingChannelSelectionEnum _gasASelection;
        private BlendingChannelSelectionEnum _gasBSelection;
        private IValidatableProperty _gdmFlowControlInput;
        private IValidatableProperty _gdmPercentBControlInput;
        /// <summary>
        /// Results of the last pairing check, exposed through GasAisValid and GasBisValid; both
        /// start false until a setter runs.
        /// </summary>
        private bool _gasAIsValid;
        private bool _gasBIsValid;

        public BlendingGdmViewModel(IApplicationService applicationService, INotificationService notificationService, ISignalsService signalsService, ITestService testService, IUnitsService unitsService)
        {
            _applicationService = applicationService ?? throw new ArgumentNullException(nameof(applicationService));
            _notificationService = notificationService ?? throw new ArgumentNullException(nameof(notificationService));
            _signalsService = signalsService ?? throw new ArgumentNullException(nameof(signalsService));
            _testService = testService ?? throw new ArgumentNullException(nameof(testService));
            _unitsService = unitsService ?? throw new ArgumentNullException(nameof(unitsService));

            // This must run before the flow input is built, because that input takes its variable
            // id from this object.
            _mercuryVariable = _signalsService.Factory.Create(_applicationService.VariablesHandler, ThermalVariableConstants.mLPerMinOnly);

            // Flow input is bounded 0 to 500 and starts at the value the model returns from
            // GetDefaultGdmFlow.
            GDMFlowControlInput = new ValidatableVariableProperty(0, 500, Model.GetDefaultGdmFlow(), _mercuryVariable.VariableDisplay.Id);
            // Percent input holds the gas B share, bounded 0 to 100 and starting at 50; it has no
            // variable id, so no unit conversion is tied to it.
            GDMPercentBControlInput = new ValidatableVariableProperty(0, 100, 50, Guid.Empty, true, 2);

            FlowrateSetCommand = new PrismUtility.StrongDelegateCommand<object>(OnFlowrateSet, CanFlowrateSet);
            PercentSetCommand = new PrismUtility.StrongDelegateCommand<object>(OnPercentSet, CanPercentSet);

            // These subscriptions must be removed again in Dispose, which undoes each of these
            // four.
            Model.Cortex.PropertyChanged += CortexOnPropertyChanged;
            Model.Cortex.RealTimeSignalStatusChanged += CortexOnRealTimeSignalStatusChanged;
            Model.GDM.PropertyChanged += GdmOnPropertyChanged;
            Model.BlendingGdm.PropertyChanged += BlendingGdmOnPropertyChanged;

            // Runs after the subscriptions so the selections match the model at startup; if the
            // device is offline here, the BlendingGdm IsOnline handler fills them in later.
            InitializeGdmItems();
        }

        /// <summary>
        /// Loads both channel choices from the model, but only while the blending GDM is online;
        /// offline, the fields keep their previous values.
        /// </summary>
        private void InitializeGdmItems()
        {
            if (!Model.BlendingGdm.IsOnline)
            {
                return;
            }

            _gasASelection = Model.BlendingGdm.PrimaryGas;
            RaisePropertyChanged(nameof(GasASelection));
            _gasBSelection = Model.BlendingGdm.SecondaryGas;
            RaisePropertyChanged(nameof(GasBSelection));
        }

        public ITestService TestService
        {
            get { return _testService; }
            protected set
            {
                RaisePropertyChanged(value, ref _testService, () => TestService);
            }
        }

        public IUnitsService UnitsService
        {
            get { return _unitsService; }
            protected set
            {
                RaisePropertyChanged(value, ref _unitsService, () => UnitsService);
            }
        }

        /// <summary>
        /// Asks both commands to re-query their CanExecute, passing the Dispatcher so the helper
        /// can hand the work to the UI thread, since callers here run on pool threads.
        /// </summary>
        private void AssertCanExecuteChanges()
        {
            StrongDelegateCommandHelper.ReEvaluateCanExecutCommand(FlowrateSetCommand, Dispatcher);
            StrongDelegateCommandHelper.ReEvaluateCanExecutCommand(PercentSetCommand, Dispatcher);
        }

        /// <summary>
        /// Sends the entered total flow to the model as a float; the model's change notification
        /// then comes back through BlendingGdmOnPropertyChanged and rewrites the input text in
        /// invariant format.
        /// </summary>
        private void OnFlowrateSet(object arg)
        {
            _notificationService.LogDebugButtonPressMessage("Blending GDM Total Flow rate button pressed from control panel", false, null);
            Model.BlendingGdm.TotalFlowRate = (float)GDMFlowControlInput.DoubleValue;
        }

        /// <summary>
        /// Enabled when no procedure run status exists, or else when the instrument is not busy and
        /// the blending GDM is online; &amp;&amp; binds tighter than ||, so a null run status alone
        /// is enough.
        /// </summary>
        private bool CanFlowrateSet(object arg)
        {
            return Model.Cortex.ProcedureRunStatus == null || !Model.Cortex.InstrumentIsBusy && Model.BlendingGdm.IsOnline;
        }

        /// <summary>
        /// The input holds gas B's share, but the model stores the primary gas share, so the value
        /// is inverted: entering 30 sets PrimaryGasPercent to 70.
        /// </summary>
        private void OnPercentSet(object obj)
        {
            _notificationService.LogDebugButtonPressMessage("Blending GDM Percentage button pressed from control panel", false, null);
            Model.BlendingGdm.PrimaryGasPercent = 100 - (float)GDMPercentBControlInput.DoubleValue;
        }

        private bool CanPercentSet(object arg)
        {
            return Model.Cortex.ProcedureRunStatus == null || !Model.Cortex.InstrumentIsBusy && Model.BlendingGdm.IsOnline;
        }

        /// <summary>
        /// Each real-time signal update refreshes the computed flow strings so the view reads new
        /// values; the work runs on a pool task rather than on the thread that raised the event.
        /// </summary>
        private void CortexOnRealTimeSignalStatusChanged(object sender, EventArgs eventArgs)
        {
            System.Threading.Tasks.Task.Factory.StartNew(
                () =>
            {
                RaisePropertyChanged(nameof(GasFlow));
                RaisePropertyChanged(nameof(BalanceFlow));
                RaisePropertyChanged("TemperatureReading");
            });
        }

        /// <summary>
        /// Maps GDM property changes to the display properties derived from them; a gas type change
        /// also rebuilds ChannelList and re-matches both selections against it.
        /// </summary>
        private void GdmOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs propertyChangedEventArgs)
        {
            System.Threading.Tasks.Task.Factory.StartNew(
                () =>
            {
                switch (propertyChangedEventArgs.PropertyName)
                {
                    case nameof(Model.GDM.Gas2Type):
                    case nameof(Model.GDM.Gas1Type):
                        RaisePropertyChanged("GasLabel");
                        RaisePropertyChanged(nameof(ChannelList));
                        UpdateSelected();
                        break;
                    case nameof(Model.GDM.SampleGasInputState):
                        RaisePropertyChanged("GasLabel");
                        RaisePropertyChanged("SelectedGas");
                        break;
                    case nameof(Model.GDM.AirCool):
                        RaisePropertyChanged("AirCoolState");
                        break;
                    // Going online or offline changes what the commands allow, so CanExecute is
                    // re-evaluated along with the dependent labels.
                    case nameof(Model.GDM.IsOnline):
                        AssertCanExecuteChanges();
                        RaisePropertyChanged("AirCoolState");
                        RaisePropertyChanged("GasLabel");
                        RaisePropertyChanged("GdmList");
                        RaisePropertyChanged("SelectedGas");
                        break;
                }
            });
        }

        /// <summary>
        /// Keeps the view in step with the blending GDM: online state reloads the selections, gas
        /// choices go through the validating setters, and numeric values are written back into the
        /// inputs.
        /// </summary>
        private void BlendingGdmOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            System.Threading.Tasks.Task.Factory.StartNew(
                () =>
            {
                switch (e.PropertyName)
                {
                    case nameof(Model.BlendingGdm.IsOnline):
                        InitializeGdmItems();
                        AssertCanExecuteChanges();
                        break;
                    case nameof(Model.BlendingGdm.PrimaryGas):
                        // Assigning through the public setter runs the pairing check again; if the
                        // model's value equals the current selection the setter returns early and
                        // does nothing.
                        GasASelection = ChannelList.FirstOrDefault(x => x.Key == Model.BlendingGdm.PrimaryGas).Key;
                        break;
                    case nameof(Model.BlendingGdm.SecondaryGas):
                        GasBSelection = ChannelList.FirstOrDefault(x => x.Key == Model.BlendingGdm.SecondaryGas).Key;
                        break;
                    case nameof(Model.BlendingGdm.TotalFlowRate):
                        GDMFlowControlInput.Value = Model.BlendingGdm.TotalFlowRate.ToString(System.Globalization.CultureInfo.InvariantCulture);
                        break;
                    case nameof(Model.BlendingGdm.PrimaryGasPercent):
                        // Inverse of OnPercentSet: a model primary share of 70 is shown as 30 in
                        // the gas B input.
                        GDMPercentBControlInput.Value = (100 - Model.BlendingGdm.PrimaryGasPercent).ToString(System.Globalization.CultureInfo.InvariantCulture);
                        break;
                    case nameof(Model.BlendingGdm.Gas3Type):
                    case nameof(Model.BlendingGdm.Gas4Type):
                        RaisePropertyChanged("GasLabel");
                        RaisePropertyChanged(nameof(ChannelList));
                        UpdateSelected();
                        break;
                }
            });
        }

        /// <summary>
        /// Called after gas type names change; it looks up each current selection in the rebuilt
        /// ChannelList and raises change notifications so bound controls pick up the new labels,
        /// without re-running the pairing checks.
        /// </summary>
        private void UpdateSelected()
        {
            _gasASelection = ChannelList.FirstOrDefault(x => x.Key == _gasASelection).Key;
            RaisePropertyChanged(nameof(GasASelection));
            _gasBSelection = ChannelList.FirstOrDefault(x => x.Key == _gasBSelection).Key;
            RaisePropertyChanged(nameof(GasBSelection));
        }

        /// <summary>
        /// Only run status and busy changes matter here, because those are the two Cortex values
        /// the CanExecute methods read.
        /// </summary>
        private void CortexOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs propertyChangedEventArgs)
        {
            System.Threading.Tasks.Task.Factory.StartNew(
                () =>
            {
                switch (propertyChangedEventArgs.PropertyName)
                {
                    case nameof(Model.Cortex.ProcedureRunStatus):
                    case nameof(Model.Cortex.InstrumentIsBusy):
                        AssertCanExecuteChanges();
                        break;
                }
            });
        }

        public ICommand FlowrateSetCommand { get; private set; }

        public ICommand PercentSetCommand { get; private set; }

        /// <summary>
        /// Rebuilt on every read, so labels always reflect the current gas types; channels 1 and 2
        /// take their type from the GDM and channels 3 and 4 from the blending GDM. Example label:
        /// "Gas 1: " plus the readable name of Gas1Type.
        /// </summary>
        public List<KeyValuePair<BlendingChannelSelectionEnum, string>> ChannelList => new List<KeyValuePair<BlendingChannelSelectionEnum, string>>()
        {
            new KeyValuePair<BlendingChannelSelectionEnum, string>(BlendingChannelSelectionEnum.GasA,
                Resources.Gas + " 1: " + Model.GDM.Gas1Type.GasSourceTypeToUserString()),
            new KeyValuePair<BlendingChannelSelectionEnum, string>(BlendingChannelSelectionEnum.GasB,
                Resources.Gas + " 2: " + Model.GDM.Gas2Type.GasSourceTypeToUserString()),
            new KeyValuePair<BlendingChannelSelectionEnum, string>(BlendingChannelSelectionEnum.GasC,
                Resources.Gas + " 3: " + Model.BlendingGdm.Gas3Type.GasSourceTypeToUserString()),
            new KeyValuePair<BlendingChannelSelectionEnum, string>(BlendingChannelSelectionEnum.GasD,
                Resources.Gas + " 4: " + Model.BlendingGdm.Gas4Type.GasSourceTypeToUserString()),
        };

        /// <summary>
        /// Primary channel choice; setting it checks the pairing with the secondary choice and
        /// writes to the model only when the pairing is accepted.
        /// </summary>
        public BlendingChannelSelectionEnum GasASelection
        {
            get
            {
                return _gasASelection;
            }
            set
            {
                if (_gasASelection == value)
                {
                    return;
                }

                _gasASelection = value;
                RaisePropertyChanged(nameof(GasASelection));
                // A pairing is rejected when both choices fall in the GasA/GasB group, or both are
                // GasC, or both are GasD. Example: B is GasA and A is set to GasB, so A is marked
                // invalid and PrimaryGas stays unchanged.
                if ((value == BlendingChannelSelectionEnum.GasA || value == BlendingChannelSelectionEnum.GasB)
                    && (GasBSelection == BlendingChannelSelectionEnum.GasA || GasBSelection == BlendingChannelSelectionEnum.GasB) ||
                    (value == BlendingChannelSelectionEnum.GasC && GasBSelection == BlendingChannelSelectionEnum.GasC || 
                    value == BlendingChannelSelectionEnum.GasD && GasBSelection == BlendingChannelSelectionEnum.GasD)
                    )
                {
                    GasAisValid = false;
                }
                else
                {
                    GasAisValid = true;
                    // If B was left invalid by an earlier conflict, the new A choice may have
                    // cleared it, so B is checked again and, if accepted, its pending choice is
                    // pushed to the model too.
                    if (!GasBisValid)
                    {
                        if ((GasASelection == BlendingChannelSelectionEnum.GasA
                            && (GasBSelection != BlendingChannelSelectionEnum.GasA || GasBSelection != BlendingChannelSelectionEnum.GasB))
                            ||
                            (GasASelection == BlendingChannelSelectionEnum.GasB
                            && (GasBSelection != BlendingChannelSelectionEnum.GasA || GasBSelection != BlendingChannelSelectionEnum.GasB))
                            ||
                            (GasASelection == BlendingChannelSelectionEnum.GasC
                            && (GasBSelection == BlendingChannelSelectionEnum.GasB || GasBSelection == BlendingChannelSelectionEnum.GasA || GasBSelection == BlendingChannelSelectionEnum.GasD))
                            ||
                            (GasASelection == BlendingChannelSelectionEnum.GasD
                            && (GasBSelection == BlendingChannelSelectionEnum.GasB || GasBSelection == BlendingChannelSelectionEnum.GasA || GasBSelection == BlendingChannelSelectionEnum.GasC))
                            )
                        {
                            GasBisValid = true;
                            Model.BlendingGdm.SecondaryGas = GasBSelection;
                        }
                    }
                }

                // The model only ever receives an accepted choice; a rejected one stays visible in
                // the view, flagged by GasAisValid, until it is changed.
                if (GasAisValid)
                {
                    Model.BlendingGdm.PrimaryGas = value;
                }

                RaisePropertyChanged("ChannelBList");
            }
        }

        /// <summary>
        /// Secondary channel choice; it mirrors GasASelection with the roles swapped, so both
        /// setters must keep the same pairing rules.
        /// </summary>
        public BlendingChannelSelectionEnum GasBSelection
        {
            get
            {
                return _gasBSelection;
            }
            set
            {
                if (_gasBSelection == value)
                {
                    return;
                }

                _gasBSelection = value;
                RaisePropertyChanged(nameof(GasBSelection));
                // Same rejection rule as the primary setter, checked against the current primary
                // choice. Example: A is GasC and B is set to GasC, so B is marked invalid.
                if ((value == BlendingChannelSelectionEnum.GasA || value == BlendingChannelSelectionEnum.GasB) 
                    && (GasASelection == BlendingChannelSelectionEnum.GasA || GasASelection == BlendingChannelSelectionEnum.GasB) ||
                    (value == BlendingChannelSelectionEnum.GasC && GasASelection == BlendingChannelSelectionEnum.GasC || 
                    value == BlendingChannelSelectionEnum.GasD && GasASelection == BlendingChannelSelectionEnum.GasD)
                    )
                {
                    GasBisValid = false;
                }
                else
                {
                    GasBisValid = true;
                    // Re-checks a primary choice left invalid earlier; when it now passes, A is
                    // marked valid and written to PrimaryGas before SecondaryGas is written below.
                    if (!GasAisValid)
                    {
                        if ((GasASelection == BlendingChannelSelectionEnum.GasA
                            && (GasBSelection != BlendingChannelSelectionEnum.GasA || GasBSelection != BlendingChannelSelectionEnum.GasB))
                            ||
                            (GasASelection == BlendingChannelSelectionEnum.GasB
                            && (GasBSelection != BlendingChannelSelectionEnum.GasA || GasBSelection != BlendingChannelSelectionEnum.GasB))
                            ||
                            (GasASelection == BlendingChannelSelectionEnum.GasC
                            && (GasBSelection == BlendingChannelSelectionEnum.GasB || GasBSelection == BlendingChannelSelectionEnum.GasA || GasBSelection == BlendingChannelSelectionEnum.GasD))
                            ||
                            (GasASelection == BlendingChannelSelectionEnum.GasD
                            && (GasBSelection == BlendingChannelSelectionEnum.GasB || GasBSelection == BlendingChannelSelectionEnum.GasA || GasBSelection == BlendingChannelSelectionEnum.GasC))
                            )
                        {
                            GasAisValid = true;
                            Model.BlendingGdm.PrimaryGas = GasASelection;
                        }
                    }
                }
                if (GasBisValid)
                {
                    Model.BlendingGdm.SecondaryGas = value;
                }
            }
        }

        public IValidatableProperty GDMFlowControlInput
        {
            get
            {
                return _gdmFlowControlInput;
            }
            private set
            {
                _gdmFlowControlInput = value;
                RaisePropertyChanged(nameof(GDMFlowControlInput));
            }
        }

        public IValidatableProperty GDMPercentBControlInput
        {
            get
            {
                return _gdmPercentBControlInput;
            }
            private set
            {
                _gdmPercentBControlInput = value;
                RaisePropertyChanged(nameof(GDMPercentBControlInput));
            }
        }

        /// <summary>
        /// Unit label for the flow input, resolved from the shared variable's display id by the
        /// units service.
        /// </summary>
        public string FlowUnits => _unitsService.GetDisplayUnits(_mercuryVariable.VariableDisplay.Id);

        /// <summary>
        /// Set only by the selection setters; the view can bind to it to flag a rejected primary
        /// choice.
        /// </summary>
        public bool GasAisValid
        {
            get
            {
                return _gasAIsValid;
            }
            private set
            {
                _gasAIsValid = value;
                RaisePropertyChanged(nameof(GasAisValid));
            }
        }

        public bool GasBisValid
        {
            get
            {
                return _gasBIsValid;
            }
            private set
            {
                _gasBIsValid = value;
                RaisePropertyChanged(nameof(GasBisValid));
            }
        }

        /// <summary>
        /// Total delivered flow is the sum of three readings, for example sample 20 plus gas 3 at
        /// 15 plus gas 4 at 5 gives 40, formatted with the user's variable preferences and followed
        /// by the unit text.
        /// </summary>
        public string GasFlow => _signalsService.Formatter.Format(_applicationService.VariablesHandler.VariablePreferences, _mercuryVariable, Model.GDM.SampleFlowRateReading + Model.BlendingGdm.Gas3FlowRateReading + Model.BlendingGdm.Gas4FlowRateReading) + " " + _mercuryVariable.Units;
        /// <summary>
        /// Formatted the same way as GasFlow, but no unit text is appended.
        /// </summary>
        public string BalanceFlow => _signalsService.Formatter.Format(_applicationService.VariablesHandler.VariablePreferences, _mercuryVariable, Model.GDM.BalanceFlowRateReading);

        /// <summary>
        /// Base cleanup runs first, then the four subscriptions made in the constructor are removed
        /// so the model no longer holds references to this object.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            Model.Cortex.PropertyChanged -= CortexOnPropertyChanged;
            Model.Cortex.RealTimeSignalStatusChanged -= CortexOnRealTimeSignalStatusChanged;
            Model.GDM.PropertyChanged -= GdmOnPropertyChanged;
            Model.BlendingGdm.PropertyChanged -= BlendingGdmOnPropertyChanged;

            GDMFlowControlInput.Dispose();
            // The inputs are disposed and then cleared; the private setters raise change
            // notifications for both.
            GDMFlowControlInput = null;
            GDMPercentBControlInput.Dispose();
            GDMPercentBControlInput = null;
        }
    }
}
