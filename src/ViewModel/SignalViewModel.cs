/*
 * Keeps the grid of real-time signal rows for one instrument, refreshes their values each time the
 * instrument reports a new real-time status, and stores the chosen rows in a settings file per
 * user level and serial number. The row set is rebuilt from the instrument's permitted signal IDs
 * when the application finishes initializing, when certain instrument properties change, or when a
 * blending unit's online state changes. The saved file then narrows the set; if there is no file,
 * every row is shown. Three fixed time rows with negative IDs sit beside the instrument rows and
 * take their values from the execution service, not from the status. _instSignalList and
 * replacement of Signals are guarded by _instrumentSignalsLock because values are refreshed on a
 * background task while commands run on the UI thread.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Windows.Input;
using CalroVex.CommonComponents.General;
using CalroVex.CommonComponents.Variables;
using CalroVex.InstrumentMercuryTypes.Statuses;
using CalroVex.InstrumentSupport;
using CalroVex.MercuryCommonApplicationService;
using CalroVex.MercuryCommonExecutionService;
using CalroVex.MercuryCommonSignalsService;
using CalroVex.MercuryCommonUnitsService;
using CalroVex.MercuryCommonViewModels.Shared;
using CalroVex.MercuryCommonViewModels.Utilities;
using CalroVex.PrismUtility;
using CalroVex.ThermalResources.Properties;
using CalroVex.Utils.MainApp;

namespace CalroVex.MercuryCommonViewModels.ViewModel
{
    public class SignalViewModel : ViewModel<IMercuryInstrument>, ISignalViewModel
    {
        /// <summary>
        /// Negative IDs mark the three time rows, while instrument signal IDs are positive.
        /// Populate and LoadUserSavedList tell the two kinds apart by sign or by these exact
        /// values, and SaveUserList writes them to the settings file like any other ID.
        /// </summary>
        private const int MethodTime = -1;
        private const int RemainingSegmentTime = -2;
        private const int RemainingTime = -3;

        /// <summary>
        /// Restore point for OnRestoreSelections. It is null until LoadUserSavedList or
        /// LoadAllSignals runs, and OnSelectSignal refills it only when it already exists.
        /// </summary>
        private ObservableCollection<ISignal> _lastUsedList;
        private readonly IUnitsService _unitsService;
        /// <summary>
        /// Experiment-time variable in seconds; Populate and LoadUserSavedList use it only for the
        /// display units and conversion of the time rows.
        /// </summary>
        private readonly IMercuryVariable _timeVariable;
        private IVariablePreferences Preferences { get; set; }
        protected ISignalsService _signalsService;
        protected IApplicationService _applicationService;
        private IExecutionService _executionService;
        private bool _displayCheckBoxColumn;
        private string _gridLabel;
        private bool _displayInstrumentName;
        /// <summary>
        /// Instrument signal IDs that the current user level may see and that the signals service
        /// knows for this instrument type. GetInstrumentList rebuilds it, and its count plus the
        /// three time rows gives the denominator of GridLabel.
        /// </summary>
        protected readonly List<int> _instSignalList = new List<int>();
        /// <summary>
        /// Time rows that OnSelectSignal and LoadAllSignals place at the head of the full list,
        /// before any instrument signal.
        /// </summary>
        protected ObservableCollection<ISignal> _remainingTimeSignals = new ObservableCollection<ISignal>
        {
            new Signal(Resources.MethodTime, @"0.0", Resources.min, true, MethodTime, "methodTime", true),
            new Signal(Resources.RemainingSegmentTime, @"0.0", Resources.min, true, RemainingSegmentTime, "RemainingSegmentTime", true),
            new Signal(Resources.RemainingTime, @"0.0", Resources.min, true, RemainingTime, "RemainingTime", true),
        };

        /// <summary>
        /// Shared by GetInstrumentList, OnSelectSignal, LoadAllSignals, Populate and the Signals
        /// setter, so rebuilding the ID list, replacing the collection and writing values cannot
        /// interleave.
        /// </summary>
        protected object _instrumentSignalsLock = new object();
        protected ObservableCollection<ISignal> _signals = new ObservableCollection<ISignal>();
        public ObservableCollection<ISignal> Signals
        {
            get => _signals;
            // Replacement takes the lock, so a new collection is never swapped in while a Populate
            // pass is writing values by index.
            protected set
            {
                lock (_instrumentSignalsLock)
                    RaisePropertyChanged(value, ref _signals, () => Signals);
            }
        }

        /// <summary>
        /// Text such as "Signals [3 of 23]". In checkbox mode the first number is the ticked count;
        /// otherwise it is the number of visible rows.
        /// </summary>
        public string GridLabel
        {
            get => _gridLabel;
            set => RaisePropertyChanged(value, ref _gridLabel, () => GridLabel);
        }
        public bool DisplayCheckBoxColumn
        {
            get => _displayCheckBoxColumn;
            set => RaisePropertyChanged(value, ref _displayCheckBoxColumn, () => DisplayCheckBoxColumn);
        }
        public bool DisplayInstrumentName
        {
            get => _displayInstrumentName;
            set => RaisePropertyChanged(value, ref _displayInstrumentName, () => DisplayInstrumentName);
        }
        public ICommand SelectSignalCommand { get; private set; }
        public ICommand ShowAllCommand { get; private set; }
        public ICommand ShowSignalsCommand { get; private set; }
        public ICommand ClearAllCommand { get; private set; }
        public ICommand ToggleSelectionsCommand { get; private set; }
        public ICommand RestoreSelectionsCommand { get; private set; }

        public SignalViewModel()
        {
            _signalsService = Resolve<ISignalsService>();
            _applicationService = Resolve<IApplicationService>();
            // The instrument name column is shown only for user levels that compare at or below
            // Operator.
            DisplayInstrumentName = _applicationService.UserLevel <= UserLevel.Operator;
            _unitsService = Resolve<IUnitsService>();
            _timeVariable = _signalsService.Factory.Create( _applicationService.VariablesHandler, VariableConstants.ExperimentTimeSeconds, @"", @"", null);

            // Every status event starts a value refresh; Dispose removes this handler.
            Model.Cortex.RealTimeSignalStatusChanged += CortexOnRealTimeSignalStatusChanged;
            // The row set is first built when the application announces ApplicationInitialized.
            _applicationService.PropertyChanged += (sender, args) =>
            {
                if (args.PropertyName == "ApplicationInitialized")
                    GetInstrumentList();
            };
            // Only these three instrument properties trigger a rebuild, and only after
            // initialization; any other property returns early.
            Model.Cortex.PropertyChanged += (sender, args) =>
            {
                if (args.PropertyName != "HeatFlowType" &&
                    args.PropertyName != "IsDtaEnabled" &&
                    args.PropertyName != "SamplingMode")
                    return;

                if (_applicationService.ApplicationInitialized)
                    GetInstrumentList();
            };
            // The blending unit may be absent. When it is present, its IsOnline changes also
            // rebuild the list.
            if (Model.BlendingGdm != null)
                Model.BlendingGdm.PropertyChanged += BlendingGdm_PropertyChanged;

            ShowAllCommand = new RelayCommand(OnShowAll);
            SelectSignalCommand = new RelayCommand(OnSelectSignal);
            ShowSignalsCommand = new RelayCommand(OnShowSignals);
            ClearAllCommand = new RelayCommand(OnClearAll);
            ToggleSelectionsCommand = new RelayCommand(OnToggleSelections);
            RestoreSelectionsCommand = new RelayCommand(OnRestoreSelections);

            _executionService = Resolve<IExecutionService>();
            // Formatting preferences used by Populate when it shows converted values at Supervisor
            // level and above.
            Preferences = (MainApp.App as IVariablesApp).VariablesHandler.VariablePreferences;
        }

        private void BlendingGdm_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsOnline")
                GetInstrumentList();
        }

        /// <summary>
        /// Senders of any other type are ignored. The refresh runs on a thread-pool task, so the
        /// event source does not wait while every row is formatted.
        /// </summary>
        private void CortexOnRealTimeSignalStatusChanged(object sender, EventArgs eventArgs)
        {
            if(sender is MercuryRealTimeSignalsStatus status)
                Task.Factory.StartNew(()=>Populate(status));
        }

        /// <summary>
        /// The list is rebuilt through the dispatcher because LoadAllSignals replaces a bound
        /// collection. The argument is not used.
        /// </summary>
        private void OnShowAll(object arg)
        {
            Dispatcher.BeginInvoke(new MethodInvoker(LoadAllSignals));
        }

        /// <summary>
        /// Enters checkbox mode. It builds the full list of time rows plus every permitted
        /// instrument signal, copies the current ticks onto it by EnumId, and makes that the new
        /// restore point.
        /// </summary>
        private void OnSelectSignal(object arg)
        {
            ObservableCollection<ISignal> signals = new ObservableCollection<ISignal>();
            signals.AddRange(_remainingTimeSignals);

            Signal s;
            var instrumentType = Model.GetInstrumentType;
            

            lock (_instrumentSignalsLock)
            {
                // An ID the signals service does not know gets a placeholder row with "?" units.
                // New rows start unticked, so only the ticks carried over from the visible rows
                // show.
                foreach (var signalId in _instSignalList)
                {
                    if (_signalsService.ContainsKey(instrumentType, signalId))
                    {
                        var variable = _signalsService.Find(instrumentType, signalId);
                        s = new Signal(variable.Description, variable.ToString(), variable.Units, true, signalId,
                        $@"{Model.GetSignalEnumToString(signalId)} {signalId}", false);
                    }
                    else
                        s = new Signal(Model.GetSignalEnumToString(signalId), @"0.0", @"?", true, signalId, signalId.ToString(CultureInfo.InvariantCulture), false);

                    signals.Add(s);
                    // The subscription keeps the count in GridLabel current as boxes are ticked
                    // and unticked.
                    s.PropertyChanged += OnSignalChanged;
                }

                // Each visible row is found in the full list by EnumId. This works because
                // LoadUserSavedList keeps only permitted IDs and the three time IDs. For example,
                // if rows 5 and -1 are shown ticked, those two rows are ticked in the new list.
                foreach (var signal in Signals)
                    signals[signals.IndexOf(signals.FirstOrDefault(p => p.EnumId == signal.EnumId))].SelectedCheckBox = signal.SelectedCheckBox;

                // The label counts the ticks carried over out of the new full list.
                int count = signals.Count(signal => signal.SelectedCheckBox);
                // For example, 3 ticked rows among 20 instrument signals plus 3 time rows give
                // "Signals [3 of 23]".
                GridLabel = $@"{Resources.Signals} [{count} of {signals.Count}]";
                Signals = signals;
            }
            DisplayCheckBoxColumn = true;
            // The restore point gets new rows that hold only name, ID, visibility and tick state.
            // It takes no values.
            if (_lastUsedList != null)
            {
                _lastUsedList.Clear();
                foreach (var signal in Signals)
                    _lastUsedList.Add(new Signal(signal.Name, "0.000", "", signal.Visible, signal.EnumId, "", signal.SelectedCheckBox));
            }
        }

        /// <summary>
        /// Leaves checkbox mode and saves the remaining IDs in their order. Unticked rows are
        /// removed while a copy is iterated, so removals do not disturb the enumeration.
        /// </summary>
        private void OnShowSignals(object arg)
        {
            foreach (var item in new ObservableCollection<ISignal>(Signals))
                if (!item.SelectedCheckBox)
                    Signals.RemoveAt(Signals.IndexOf(item));

            DisplayCheckBoxColumn = false;
            // The denominator is everything available. For example, 4 kept rows with 20 instrument
            // signals give "[4 of 23]".
            GridLabel = $@"{Resources.Signals} [{Signals.Count} of {_instSignalList.Count + _remainingTimeSignals.Count}]";
            SaveUserList();
        }

        /// <summary>
        /// Iterates a copy in the same order, so an item's index in the copy is its index in
        /// Signals.
        /// </summary>
        private void OnClearAll(object arg)
        {
            ObservableCollection<ISignal> signals = new ObservableCollection<ISignal>(Signals);
            foreach (var signal in signals)
                Signals[signals.IndexOf(signal)].SelectedCheckBox = false;
        }

        /// <summary>
        /// Uses the same copy-and-index pattern as OnClearAll to flip each tick. Each flip raises a
        /// SelectedCheckBox change, which recounts GridLabel.
        /// </summary>
        private void OnToggleSelections(object arg)
        {
            ObservableCollection<ISignal> signals = new ObservableCollection<ISignal>(Signals);
            foreach (var signal in signals)
                Signals[signals.IndexOf(signal)].SelectedCheckBox = !Signals[signals.IndexOf(signal)].SelectedCheckBox;
        }

        /// <summary>
        /// Puts back the ticks stored in _lastUsedList, matched by EnumId. Each stored ID must be
        /// present in Signals.
        /// </summary>
        private void OnRestoreSelections(object arg)
        {
            foreach (var signal in _lastUsedList)
                Signals[Signals.IndexOf(Signals.FirstOrDefault(p => p.EnumId == signal.EnumId))].SelectedCheckBox = signal.SelectedCheckBox;
        }

        /// <summary>
        /// Only tick changes trigger a recount; any other property change on a row is ignored.
        /// </summary>
        private void OnSignalChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            if (propertyChangedEventArgs.PropertyName != "SelectedCheckBox")
                return;

            int count = Signals.Count(signal => signal.SelectedCheckBox);
            GridLabel = $@"{Resources.Signals} [{count} of {Signals.Count}]";
        }

        /// <summary>
        /// Stops value refreshes and saves the rows that are shown. If checkbox mode is still open,
        /// the full list is saved, unticked rows included.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            Model.Cortex.RealTimeSignalStatusChanged -= CortexOnRealTimeSignalStatusChanged;
            SaveUserList();
        }

        /// <summary>
        /// Refreshes Value and Units for every row. It iterates a snapshot and writes through
        /// Signals[i], so a snapshot index addresses the same row while Signals is not replaced.
        /// The weight row is prefixed with "#" while the transducer is not balanced, for example
        /// "#12.5".
        /// </summary>
        private void Populate(MercuryRealTimeSignalsStatus status)
        {
            ObservableCollection<ISignal> snapshot = new ObservableCollection<ISignal>(Signals);
            var instrumentType = Model.GetInstrumentType;
            lock(_instrumentSignalsLock)
            {
                foreach (var signal in snapshot)
                {
                    int i = snapshot.IndexOf(signal);

                    // Time rows do not use the status; they read the execution service instead.
                    if (signal.EnumId < 0)
                    {
                        bool isTime = false;
                        TimeSpan time = TimeSpan.Zero;

                        switch (signal.EnumId)
                        {
                            // Elapsed time since the procedure started. It is zero unless a
                            // procedure is running and a current test exists.
                            case MethodTime:  // Method Time
                                isTime = true;
                                if(Model.Cortex.ProcedureRunStatus == MercuryProcedureRunStatus.Running)
                                {
                                    if(_executionService.CurrentTest != null)
                                        time = DateTime.Now - _executionService.CurrentTest.Procedure.StartTime;
                                    else
                                        time = TimeSpan.Zero;
                                }
                                else
                                    time = TimeSpan.Zero;
                                break;

                            case RemainingSegmentTime:  // Remaining Segment Time
                                isTime = true;
                                if (Model.Cortex.ProcedureRunStatus == MercuryProcedureRunStatus.Running)
                                {
                                    if (_executionService.CurrentTest != null)
                                    {
                                        // Before any segment is current, the first segment's
                                        // remaining time is shown.
                                        time = _executionService.CurrentSegment != null
                                                    ? _executionService.CurrentSegment.RemainingTime
                                                    : _executionService.CurrentTest.Procedure.Segments[0].RemainingTime;
                                    }
                                    else
                                        time = TimeSpan.Zero;
                                }
                                else
                                    time = TimeSpan.Zero;
                                break;

                            case RemainingTime:  // Remaining Test Time
                                isTime = true;
                                if (Model.Cortex.ProcedureRunStatus == MercuryProcedureRunStatus.Running)
                                {
                                    if (_executionService.CurrentTest != null)
                                        time = _executionService.CurrentTest.Procedure.RemainingTime;
                                    else
                                        time = TimeSpan.Zero;
                                }
                                else
                                    time = TimeSpan.Zero;
                                break;

                            // Any other negative ID shows "??".
                            default:
                                Signals[i].Value = @"??";
                                break;
                        }

                        if (isTime)
                        {
                            // TimeSpan.MaxValue is shown as the NA resource text. Any other time
                            // is passed in seconds to be converted to the time variable's display
                            // unit; for example, 90 s is passed as 90.0.
                            Signals[i].Value = time == TimeSpan.MaxValue
                                ? Resources.NA
                                : _unitsService.ConvertToDisplay(_timeVariable.VariableDisplay.Id, time.TotalSeconds, false, 0);

                            Signals[i].Units = _unitsService.GetDisplayUnits(_timeVariable.VariableDisplay.Id);
                        }
                              
                    }
                    else
                    {
                        // Instrument IDs are 1-based positions in status.SignalList, so ID 7 reads
                        // SignalList[6]. An ID larger than the list count shows "?".
                        if (_signalsService.ContainsKey(instrumentType, signal.EnumId))
                        {
                            var variable = _signalsService.Find(instrumentType, signal.EnumId);
                            if (signal.EnumId <= status.SignalList.Count)
                                if (_applicationService.UserLevel < UserLevel.Supervisor)
                                {
                                    Signals[i].Value = status.SignalList[signal.EnumId - 1].ToString("G9");
                                    Signals[i].Units = variable.BaseUnits;
                                }
                                else
                                {
                                    var value = status.SignalList[signal.EnumId - 1];
                                    _signalsService.Converter.ToDisplay(variable, ref value);
                                    Signals[i].Value = _signalsService.Formatter.Format(Preferences, variable, value);
                                    Signals[i].Units = variable.Units;
                                }
                            else
                                Signals[i].Value = @"?";
                        }

                        // Balance State
                        if (signal.EnumId == Model.GetWeightEnum() && Model.Transducer != null)
                            if (Model.Transducer.BalanceState != BalanceStates.Balanced)
                                Signals[i].Value = @"#" + Signals[i].Value;
                    }
                }
            }
        }

        /// <summary>
        /// The permitted IDs are rebuilt under the lock, and the saved list is applied after the
        /// lock is released.
        /// </summary>
        protected virtual void GetInstrumentList()
        {
            lock (_instrumentSignalsLock)
            {
                _instSignalList.Clear();

                // The instrument's list for this user level is filtered to IDs that the signals
                // service knows for this instrument type.
                var realTimeList = Model.GetRealTimeSignalList(_applicationService.UserLevel);
                foreach (var signalNum in realTimeList)
                    if (_signalsService.ContainsKey(Model.GetInstrumentType, signalNum))
                        _instSignalList.Add(signalNum);
            }

            LoadUserSavedList();
        }

        /// <summary>
        /// Builds the visible rows from the saved file. The path is the settings path, the user
        /// level's text, a space, the serial with characters invalid in file names removed, and the
        /// suffix; for example, serial "A/1" becomes "A1".
        /// </summary>
        protected void LoadUserSavedList()
        {
            var serial = Model.SerialNumber;
            var type = Model.GetInstrumentType;

            var invalidChars = Path.GetInvalidFileNameChars();
            serial = new string(serial.Where(x => !invalidChars.Contains(x)).ToArray());
            
            ObservableCollection<ISignal> signals = new ObservableCollection<ISignal>();
                            
            // Sets a provisional label from the current count. The end of this method overwrites
            // it when a file is read.
            GridLabel = $@"{Resources.Signals} [{Signals.Count} of {_instSignalList.Count + _remainingTimeSignals.Count}]";

            string fileName = string.Format(@"{0}{1} {2}_RealTimeSignal.setting",
                _applicationService.UserSettingsPath, _applicationService.UserLevel, serial);

            // With no file, OnShowAll queues LoadAllSignals on the dispatcher, so Signals is
            // replaced later rather than before this method returns.
            if (!File.Exists(fileName))
            {
                OnShowAll(null);
                return;
            }

            // The file holds an Int32 count followed by that many Int32 IDs, as SaveUserList
            // writes them.
            List<int> signalList = new List<int>();
            using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read))
            {
                BinaryReader reader = new BinaryReader(fs);
                int count = reader.ReadInt32();
                for (int i = 0; i < count; i++)
                    signalList.Add(reader.ReadInt32());

                reader.Close();
                fs.Close();
            }

            // Rows keep the order in the file and are created ticked. A saved ID that is neither
            // permitted now nor one of the three time IDs is dropped silently.
            foreach (var item in signalList)
            {
                if (_instSignalList.Contains(item))
                {
                    if (_signalsService.ContainsKey(type, item))
                    {
                        var variable = _signalsService.Find(type, item);
                        double value = 0.0;
                        _signalsService.Converter.ToDisplay(variable, ref value);

                        Signal s = new Signal(variable.Description, variable.ToString(), variable.Units, true, item,
                            $@"{Model.GetSignalEnumToString(item)} {item}", true);

                        signals.Add(s);
                        s.PropertyChanged += OnSignalChanged;
                    }
                    else
                    {
                        Signal s = new Signal(Model.GetSignalEnumToString(item), @"0.0", @"?", true, item,
                            item.ToString(CultureInfo.InvariantCulture), true);
                        signals.Add(s);
                        s.PropertyChanged += OnSignalChanged;
                    }
                }
                else
                {
                    Signal s;
                    switch (item)
                    {
                        case MethodTime: // Method Time
                            // Time rows rebuilt here take _timeVariable's units, not the
                            // Resources.min text used in _remainingTimeSignals.
                            s = new Signal(Resources.MethodTime, @"0.0", _timeVariable.Units, true, MethodTime, "methodTime", true);
                            signals.Add(s);
                            s.PropertyChanged += OnSignalChanged;
                            break;

                        case RemainingSegmentTime: // Remaining Segment Time
                            s = new Signal(Resources.RemainingSegmentTime, @"0.0", _timeVariable.Units, true,
                                RemainingSegmentTime, "RemainingSegmentTime", true);
                            signals.Add(s);
                            s.PropertyChanged += OnSignalChanged;
                            break;

                        case RemainingTime : // Remaining Test Time
                            s = new Signal(Resources.RemainingTime, @"0.0", _timeVariable.Units, true, RemainingTime, "RemainingTime", true);
                            signals.Add(s);
                            s.PropertyChanged += OnSignalChanged;
                            break;
                    }
                }
            }

            Signals = signals;
            // The restore point holds the same row objects as Signals, not copies.
            _lastUsedList = new ObservableCollection<ISignal>(Signals);
            int selectedCount = Signals.Count(signal => signal.SelectedCheckBox);
            // Every loaded row is ticked. For example, 5 saved IDs with 20 instrument signals give
            // "[5 of 23]".
            GridLabel = $@"{Resources.Signals} [{selectedCount} of {_instSignalList.Count + _remainingTimeSignals.Count}]";
        }

        /// <summary>
        /// Writes the count, then each visible EnumId in display order. File.Create overwrites any
        /// earlier file, and the directory is created first if it is missing.
        /// </summary>
        private void SaveUserList()
        {
            var serial = Model.SerialNumber;
            var invalidChars = Path.GetInvalidFileNameChars();
            serial = new string(serial.Where(x => !invalidChars.Contains(x)).ToArray());
            string fullPath = string.Format(@"{0}{1} {2}_RealTimeSignal.setting", 
                                _applicationService.UserSettingsPath, _applicationService.UserLevel, serial);
            var dir = Path.GetDirectoryName(fullPath);
            if (dir != null && !Directory.Exists(dir))
                Directory.CreateDirectory(dir);

            using(FileStream fs = File.Create(fullPath))
            {
                BinaryWriter writer = new BinaryWriter(fs);
                writer.Write(Signals.Count);

                foreach (var signal in Signals)
                    writer.Write(signal.EnumId);

                writer.Close();
                fs.Close();
            }
        }

        /// <summary>
        /// Builds the full list with every row ticked: the time rows first, then the instrument IDs
        /// in permitted order.
        /// </summary>
        private void LoadAllSignals()
        {
            var instrumentType = Model.GetInstrumentType;
            ObservableCollection<ISignal> signals = new ObservableCollection<ISignal>();
            signals.AddRange(_remainingTimeSignals);

            lock (_instrumentSignalsLock)
            {
                foreach (var signalId in _instSignalList)
                {
                    if (_signalsService.ContainsKey(instrumentType, signalId))
                    {
                        // If lookup or conversion throws, the signal gets no row at all, not even
                        // a placeholder.
                        try
                        {
                            var variable = _signalsService.Find(instrumentType, signalId);
                            double value = 0.0;
                            _signalsService.Converter.ToDisplay(variable, ref value);

                            Signal s = new Signal(variable.Description,
                                variable.ToString(), variable.Units, true, signalId,
                                $@"{Model.GetSignalEnumToString(signalId)} {signalId}", true);

                            signals.Add(s);
                            s.PropertyChanged += OnSignalChanged;
                            continue;
                        }
                        catch (Exception) { continue; }
                    }
                    
                    {
                        // Reached only for IDs that the signals service does not know for this
                        // instrument type.
                        Signal s = new Signal(Model.GetSignalEnumToString(signalId), "0.0", "?", true, signalId,
                            signalId.ToString(CultureInfo.InvariantCulture), true);
                        signals.Add(s);
                        s.PropertyChanged += OnSignalChanged;
                    }
                }
                Signals = signals;
            }
            _lastUsedList = new ObservableCollection<ISignal>(Signals);
            // Every row is visible, so with 20 instrument signals the label reads "[23 of 23]".
            GridLabel = $@"{Resources.Signals} [{Signals.Count} of {_instSignalList.Count + _remainingTimeSignals.Count}]";
        }
    }
}
