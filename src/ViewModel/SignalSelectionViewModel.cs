/*
 * Runs a dialog where the user picks which instrument signals a test procedure records. On open it
 * builds a display-name map once, fills a default list from the procedure type, its segments and
 * accessories, and fills an extra list from the plugin delegate. Each extra signal's
 * PropertyChanged feeds OnSignalChanged, which keeps a temporary list of added signals and a
 * snapshot of the original selections in step. The toggle commands change selections in bulk while
 * a flag stops the snapshot from following them. On close, default plus temporary signals are
 * written back as the procedure's signal array, so OnDialogOpened must have run first.
 */
using Infragistics.Win.UltraWinGauge;
using Prism.Commands;
using Prism.Services.Dialogs;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using System.Windows.Forms;
using System.Windows.Input;
using CalroVex.InstrumentMercuryTypes.Statuses;
using CalroVex.InstrumentSupport;
using CalroVex.MercuryCommonApplicationService;
using CalroVex.MercuryCommonSignalsService;
using CalroVex.MercuryCommonTestService;
using CalroVex.MercuryCommonTestService.Enums;
using CalroVex.MercuryCommonTestService.Model;
using CalroVex.PrismUtility;
using CalroVex.ThermalResources.Properties;

namespace CalroVex.MercuryCommonViewModels.ViewModel
{
    public class SignalSelectionViewModel : DialogAwareViewModel<ITestService>, ISignalSelectionViewModel
    {
        #region Fields

        /// <summary>
        /// Used only in OnDialogOpened, to list the variables known for the connected instrument
        /// type.
        /// </summary>
        private readonly ISignalsService _signalsService;

        /// <summary>A mapping of all available signals to their user-readable names</summary>
        private Dictionary<int, string> _localizedStrings = null;

        /// <summary>
        /// When true, FilterHandler hides unselected extra signals; each dialog open resets it to
        /// false.
        /// </summary>
        private bool _showSelected;

        /// <summary>
        /// Clones of the extra signals with their selection, taken on the first open and again on
        /// every close; the default toggle restores from it and manual changes in OnSignalChanged
        /// update it.
        /// </summary>
        private List<IUiSignal> _originalExtraList = null;
        /// <summary>
        /// The same instance is the CollectionViewSource source, so it is cleared and refilled
        /// rather than replaced, keeping the view bound to it.
        /// </summary>
        private List<IUiSignal> _completeExtraList = new List<IUiSignal>();

        /// <summary>
        /// Extra signals chosen for the procedure; recreated on each open and still null before the
        /// first open, which ExtraSignalCount reports as zero.
        /// </summary>
        private List<KeyValuePair<int, string>> _tempAdditionalSignalList = null;

        private ObservableCollection<IUiSignal> _defaultSignalList = new ObservableCollection<IUiSignal>();
        private bool _basicVisible = true;
        /// <summary>
        /// Set for the length of OnToggleSelections so that OnSignalChanged leaves
        /// _originalExtraList alone during bulk changes.
        /// </summary>
        private bool _toggleInProcess = false;

        private IMercuryInstrument _instrumentService;
        private CollectionViewSource _extraSignalList;
        private string _listSelectButtonText;
        private bool _listSelectButtonVisibility;
        private IApplicationService _applicationService;
        /// <summary>
        /// Value the next MultiSample toggle assigns; it starts false, so the first press clears
        /// that group and the next one sets it.
        /// </summary>
        private bool multiToggledTrue;

        #endregion 
        public SignalSelectionViewModel(IApplicationService applicationService, IMercuryInstrument instrumentService, ISignalsService signalsService)
        {
            // This instrumentation service contains methods used to poll and dictate which signals are sampled.
            _applicationService = applicationService ?? throw new ArgumentNullException(nameof(applicationService));
            // Going through the property setter also makes the list-select button visible.
            InstrumentService = instrumentService ?? throw new ArgumentNullException(nameof(instrumentService));
            _signalsService = signalsService ?? throw new ArgumentNullException(nameof(signalsService));

            ListSelectButton = new StrongDelegateCommand<object>(OnListSelectButton);
            ShowSelectedOnlyButton = new StrongDelegateCommand<object>(OnShowSelectedOnlyButton);
            ToggleSelections = new StrongDelegateCommand<object>(OnToggleSelections);
            ExtraSignalList = new CollectionViewSource();

            // The filter is attached once here and detached in Dispose; it runs on every
            // View.Refresh.
            ExtraSignalList.Filter += FilterHandler;

            ExtraSignalList.Source = _completeExtraList;

            // Replaces the injected application service with the one resolved from the container.
            ApplicationService = Resolve<IApplicationService>();
        }

        /// <summary>
        /// Snapshots the extra selections, then writes default signals followed by any temporary
        /// extras whose ids are not already present to the procedure.
        /// </summary>
        public override void OnDialogClosed()
        {
            base.OnDialogClosed();
            _originalExtraList = _completeExtraList.Select(x => x.Clone()).ToList();
            List<KeyValuePair<int, string>> newSignalList = DefaultSignalList.Select(signal =>
                new KeyValuePair<int, string>(signal.IddEnum, InstrumentService.SignalIdToName(signal.IddEnum))
            ).ToList();
            // Add any additional signals that are selected
            _tempAdditionalSignalList.Where(signal => !newSignalList.Exists(item => item.Key == signal.Key)).ToList().ForEach(p => newSignalList.Add(new KeyValuePair<int, string>(p.Key, InstrumentService.SignalIdToName(p.Key))));
            // Example: default ids {5, 7} and temporary ids {7, 12} give the array [5, 7, 12],
            // each paired with its SignalIdToName name.
            Model.Current.Procedure.Signals = newSignalList.ToArray();
        }

        public IMercuryInstrument InstrumentService
        {
            get => _instrumentService;
            protected set
            {
                RaisePropertyChanged(value, ref _instrumentService, () => InstrumentService);
                ListSelectButtonVisibility = true;
            }
        }

        public CollectionViewSource ExtraSignalList
        {
            get => _extraSignalList;
            protected set => RaisePropertyChanged(value, ref _extraSignalList, () => ExtraSignalList);
        }

        public ObservableCollection<IUiSignal> DefaultSignalList
        {
            get => _defaultSignalList;
            protected set => RaisePropertyChanged(value, ref _defaultSignalList, () => DefaultSignalList);
        }

        public bool BasicVisible
        {
            get => _basicVisible;
            protected set
            {
                // The button text names the view the user would switch to, so it is set from the
                // new value before the change is raised.
                ListSelectButtonText = value ? Resources.ShowExtendedSignals : Resources.ShowBasicSignals;
                RaisePropertyChanged(value, ref _basicVisible, () => BasicVisible);
            }
        }

        public string ListSelectButtonText
        {
            get => _listSelectButtonText;
            protected set => RaisePropertyChanged(value, ref _listSelectButtonText, () => ListSelectButtonText);
        }

        public bool ListSelectButtonVisibility
        {
            get => _listSelectButtonVisibility;
            protected set => RaisePropertyChanged(value, ref _listSelectButtonVisibility, () => ListSelectButtonVisibility);
        }

        public ICommand ListSelectButton { get; protected set; }

        public ICommand ShowSelectedOnlyButton { get; protected set; }

        public ICommand ToggleSelections { get; protected set; }

        public ICommand ToggleModulatedSelections { get; protected set; }

        public ICommand ToggleMultiSelections { get; protected set; }

        /// <summary>
        /// Read by the view after RaisePropertyChanged(nameof(ExtraSignalCount)), which is raised
        /// whenever the temporary list changes.
        /// </summary>
        public int ExtraSignalCount
        {
            get
            {
                if (_tempAdditionalSignalList == null)
                {
                    return 0;
                }
                else
                {
                    return _tempAdditionalSignalList.Count;
                }
            }
        }

        public IApplicationService ApplicationService
        {
            get => _applicationService;
            set
            {
                _applicationService = value;
                RaisePropertyChanged(nameof(ApplicationService));
            }
        }

        private void FilterHandler(object sender, FilterEventArgs e)
        {
            // Items that are not IUiSignal keep the default acceptance.
            if (!(e.Item is IUiSignal viewSignal))
            {
                return;
            }
            if (_showSelected == true)
            {
                e.Accepted = viewSignal.Selected;
            }
            else
            {
                e.Accepted = true;
            }
        }

        /// <summary>
        /// Rebuilds both lists from the current test's procedure. Dialog state is reset first, so
        /// each open starts in the basic view with all extra signals shown.
        /// </summary>
        public override void OnDialogOpened(IDialogParameters parameters)
        {
            base.OnDialogOpened(parameters);
            _tempAdditionalSignalList = new List<KeyValuePair<int, string>>();
            BasicVisible = true;
            _showSelected = false;

            IMercuryProcedure tempProcedure;

            // The name map is built only on the first open and reused later. An entry reads
            // "Description (Units)", or just the description when Units is empty.
            if (_localizedStrings == null)
            {
                _localizedStrings = new Dictionary<int, string>();

                foreach (KeyValuePair<int, IMercuryVariable> p in _signalsService.GetEnumerator(InstrumentService.GetInstrumentType))
                {
                    string displayName = "";
                    if (p.Value.Units != "")
                    {
                        displayName = string.Format("{0} ({1})", p.Value.Description, p.Value.Units);
                    }
                    else
                    {
                        displayName = string.Format("{0}", p.Value.Description);
                    }

                    // Dictionary.Add throws if the enumeration yields the same key twice.
                    _localizedStrings.Add(p.Key, displayName);
                }
            }
            // Basic Signal List already defined in Model
            tempProcedure = InstrumentService.GetProcedureOfType(Model.Current.TestType, Model.Current.UpperLimit, Model.Current.LowerLimit);
            // If no procedure of this type exists, both AddList calls are skipped and the default
            // list stays empty.
            tempProcedure?.SignalSection.AddList(InstrumentService.Cortex.GetProcedureSegmentSignals(Model.Current.Procedure.Segments.Select(segment => segment.InstrumentItemSegment).ToList()));
            tempProcedure?.SignalSection.AddList(InstrumentService.GetAccessoryBasedSignals());

            DefaultSignalList.Clear();

            if (tempProcedure != null)
            {
                // A default signal is shown only if it has a display name and its (id, name) pair
                // is already in the procedure's signals. When connected, its id must also not
                // exceed the real-time signal count. For example, with 300 real-time signals, id
                // 310 is dropped.
                foreach (int signal in tempProcedure.SignalSection)
                {
                    if (_localizedStrings.ContainsKey(signal))
                    {
                        string displayName = _localizedStrings[signal];
                        //Check if signal is selected in CurrentTest
                        if (Model.Current.Procedure.Signals.Contains(new KeyValuePair<int, string>(signal, InstrumentService.SignalIdToName(signal))))
                        {
                            if (InstrumentService.IsConnected)
                            {
                                // A clone of the status is read, so the count check does not touch
                                // the live object.
                                MercuryRealTimeSignalsStatus realtime = InstrumentService.Cortex.RealTimeSignalsStatus.Clone() as MercuryRealTimeSignalsStatus;
                                if (realtime.SignalList.Count >= signal)
                                {
                                    DefaultSignalList.Add(new UiSignal(displayName, InstrumentService.SignalIdToName(signal), signal, false));
                                }
                            }
                            else
                            {
                                DefaultSignalList.Add(new UiSignal(displayName, InstrumentService.SignalIdToName(signal), signal, false));
                            }
                        }
                    }
                }
            }

            // Additional Signals, function of CurrentTest Procedure Segment Types and Plugins
            _completeExtraList.Clear();
            // The plugin is told whether any segment is a TrioScript; its result is copied so the
            // later lookups work on a stable dictionary.
            Dictionary<int, string> triosPluginSignals = new Dictionary<int, string>(Model.TriosPluginDelegate.ExtraSignalList(Model.Current.Procedure.Segments.Any(x => x.Type == SegmentType.TrioScript)));
            foreach (KeyValuePair<int, string> signal in triosPluginSignals)
            {
                // Signals already in the default list are skipped. Selection is matched against
                // the procedure by id only, not by name.
                if (!DefaultSignalList.Any(item => item.IddEnum == signal.Key))
                {
                    bool selected = Model.Current.Procedure.Signals.Any(item => item.Key == signal.Key);
                    if (_localizedStrings.ContainsKey(signal.Key))
                    {
                        UiSignal newUiSignal = new UiSignal(_localizedStrings[signal.Key], InstrumentService.SignalIdToName(signal.Key), signal.Key, selected);
                        if (InstrumentService.IsConnected)
                        {
                            MercuryRealTimeSignalsStatus realtime = InstrumentService.Cortex.RealTimeSignalsStatus.Clone() as MercuryRealTimeSignalsStatus;
                            if (realtime.SignalList.Count >= signal.Key)
                            {
                                _completeExtraList.Add(newUiSignal);
                            }
                        }
                        else
                        {
                            _completeExtraList.Add(newUiSignal);
                        }
                        // The handler is attached even when the connection check kept the signal
                        // out of the list.
                        newUiSignal.PropertyChanged += OnSignalChanged;
                    }
                }
            }

            // Procedure signals that are in neither list but have a display name are added to the
            // defaults as selected, so the write on close keeps them.
            foreach (KeyValuePair<int, string> signal in Model.Current.Procedure.Signals)
            {
                if (DefaultSignalList.All(x => x.IddEnum != signal.Key) && triosPluginSignals.All(x => x.Key != signal.Key) && _localizedStrings.ContainsKey(signal.Key))
                {
                    DefaultSignalList.Add(new UiSignal(_localizedStrings[signal.Key], InstrumentService.SignalIdToName(signal.Key), signal.Key, true));
                }
            }

            // Seeds the temporary list with extras that start selected, so ExtraSignalCount begins
            // at their number.
            foreach (IUiSignal signal in _completeExtraList.Where(signal => signal.Selected))
            {
                _tempAdditionalSignalList.Add(new KeyValuePair<int, string>(signal.IddEnum, InstrumentService.SignalIdToName(signal.IddEnum)));
            }

            // The snapshot is taken only when none exists; afterwards OnDialogClosed keeps it
            // current.
            if (_originalExtraList == null)
            {
                _originalExtraList = _completeExtraList.Select(x => x.Clone()).ToList();
            }
            RaisePropertyChanged(nameof(ExtraSignalCount));
            // Re-runs the filter over the refilled list.
            ExtraSignalList.View.Refresh();
        }

        #region Private Methods

        private void OnListSelectButton(object arg)
        {
            // Going through the property also swaps the button text.
            BasicVisible = !BasicVisible;
        }

        private void OnShowSelectedOnlyButton(object arg)
        {
            _showSelected = !_showSelected;
            // Refresh is needed because the filter reads _showSelected only when the view is
            // refreshed.
            ExtraSignalList.View.Refresh();
        }

        /// <summary>
        /// The argument names a signal group. The three named groups act only when the user level
        /// is not ServiceEngineer. Each Selected change raises OnSignalChanged, which updates the
        /// temporary list but, with the flag set, not the snapshot.
        /// </summary>
        private void OnToggleSelections(object arg)
        {
            _toggleInProcess = true;
            switch ((string)arg)
            {
                case "Modulation":
                    if (Model.ApplicationService.UserLevel != UserLevel.ServiceEngineer)
                    {
                        // Takes the ids of extra signals whose display text contains "Modulated"
                        // or "MDSC" and flips each of them separately, so mixed states stay mixed.
                        List<int> predefinedList = PredifinedSignalSets.GetPredifinedList(GroupedSignalsEnum.ServiceModulated, _completeExtraList);
                        foreach (IUiSignal signal in _completeExtraList.Where(signal => predefinedList.Any(x => x == signal.IddEnum)))
                        {
                            signal.Selected = !signal.Selected;
                        }
                    }
                    break;

                case "MultiSample":
                    if (Model.ApplicationService.UserLevel != UserLevel.ServiceEngineer)
                    {
                        List<int> predefinedList = new List<int>();
                        // Collects ids from 310 up to the real-time signal count inclusive,
                        // keeping those below 579 and those from 582 to 584. For example, a count
                        // of 583 gives 310–578 plus 582 and 583. A count below 310 gives an empty
                        // list, and only the flag flips.
                        for (int i = 310; i <= InstrumentService.Cortex.RealTimeSignalCount; i++)
                        {
                            if (i < 579)
                            {
                                predefinedList.Add(i);
                            }
                            else if (i > 581 && i < 585 && i != 579 && i != 580 && i != 581)
                            {
                                predefinedList.Add(i);
                            }
                        }

                        foreach (IUiSignal signal in _completeExtraList.Where(signal => predefinedList.Any(x => x == signal.IddEnum)))
                        {
                            // Every signal in the group gets the same value, unlike the other
                            // groups, which flip each signal.
                            signal.Selected = multiToggledTrue;
                        }

                        multiToggledTrue = !multiToggledTrue;
                    }
                    break;

                case "FilterConstants":
                    if (Model.ApplicationService.UserLevel != UserLevel.ServiceEngineer)
                    {
                        List<int> predefinedList = new List<int>();
                        // Ids 470 to 481 inclusive, twelve in all.
                        for (int i = 470; i <= 481; i++)
                        {
                            predefinedList.Add(i);
                        }

                        foreach (IUiSignal signal in _completeExtraList.Where(signal => predefinedList.Any(x => x == signal.IddEnum)))
                        {
                            signal.Selected = !signal.Selected;
                        }
                    }

                    break;

                default:
                    // Cycles three ways: none selected restores the snapshot (or selects all if
                    // the snapshot is also empty), all selected clears all, and a mix selects all.
                    // An empty extra list takes the first branch and changes nothing.
                    if (_completeExtraList.All(x => x.Selected == false))
                    {
                        // If nothing is selected in the list, select based on whether the last selection was select-all or select-none.
                        if (_originalExtraList.All(x => x.Selected == false))
                        {
                            // If nothing was selected in the original list, select everything
                            foreach (IUiSignal signal in _completeExtraList)
                            {
                                signal.Selected = true;
                            }
                        }
                        else
                        {
                            // Otherwise go through and select every signal in the list that was selected in the original list
                            foreach (IUiSignal signal in _completeExtraList)
                            {
                                // Signals missing from the snapshot keep their cleared state.
                                IUiSignal originalSignal = _originalExtraList.FirstOrDefault(x => x.IddEnum == signal.IddEnum);
                                if (originalSignal != null)
                                {
                                    signal.Selected = originalSignal.Selected;
                                }
                            }
                        }
                    }
                    else if (_completeExtraList.All(x => x.Selected == true))
                    {
                        // Unselect everything
                        foreach (IUiSignal signal in _completeExtraList)
                        {
                            signal.Selected = false;
                        }
                    }
                    else
                    {
                        // Select everything
                        foreach (IUiSignal signal in _completeExtraList)
                        {
                            signal.Selected = true;
                        }
                    }
                    break;
            }
            // Refreshes so the selected-only view matches the new selections.
            ExtraSignalList.View.Refresh();
            // Cleared only after the loops, because OnSignalChanged runs synchronously inside
            // them.
            _toggleInProcess = false;
        }

        /// <summary>
        /// Keeps the temporary list and ExtraSignalCount in step with each extra signal's
        /// selection. Outside bulk toggles, it also copies the change into the snapshot that the
        /// default toggle restores from.
        /// </summary>
        private void OnSignalChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only want the event to fire when the Selected property changes
            if (e.PropertyName == nameof(UiSignal.Selected))
            {
                // Don't want to have to cast my sender over and over, this should be the only time this event is fired
                UiSignal signal = sender as UiSignal;
                if (signal == null)
                {
                    return;
                }

                // If the OnToggle has been triggered, we don't want to go through this part of the if statement
                if (_toggleInProcess == false)
                {
                    // Set the original selection to the new selection only if the new selection is an unintentional selection.
                    IUiSignal originalSignal = _originalExtraList.FirstOrDefault(x => x.IddEnum == signal.IddEnum);
                    if (originalSignal != null)
                    {
                        originalSignal.Selected = signal.Selected;
                    }
                }

                // A selected signal is added only if the procedure does not already hold its id.
                if (signal.Selected == true && !Model.Current.Procedure.Signals.Any(item => item.Key == signal.IddEnum))
                {
                    _tempAdditionalSignalList.Add(new KeyValuePair<int, string>(signal.IddEnum, InstrumentService.SignalIdToName(signal.IddEnum)));
                    RaisePropertyChanged(nameof(ExtraSignalCount));
                }
                else if (signal.Selected == false && _tempAdditionalSignalList.Exists(item => item.Key == signal.IddEnum))
                {
                    // List.Remove matches the whole pair, so the name must equal the one stored
                    // when it was added; both come from SignalIdToName. Only the first equal entry
                    // is removed.
                    _tempAdditionalSignalList.Remove(new KeyValuePair<int, string>(signal.IddEnum, InstrumentService.SignalIdToName(signal.IddEnum)));
                    RaisePropertyChanged(nameof(ExtraSignalCount));
                }
            }
        }

        #endregion Private Methods

        /// <summary>
        /// Unhooks the filter handler that the constructor attached.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            if (ExtraSignalList != null)
            {
                ExtraSignalList.Filter -= FilterHandler;
            }
        }
    }

    /// <summary>
    /// Pair of user-string and IDD value
    /// </summary>
    internal class UiSignal : NotificationObject, IUiSignal
    {
        /// <summary>
        /// The id is appended to the display string; for example, iddString "X" with iddEnum 42
        /// gives IddString "X 42".
        /// </summary>
        internal UiSignal(string userString, string iddString, int iddEnum, bool selected)
        {
            IddEnum = iddEnum;
            UserString = userString;
            Selected = selected;
            IddString = string.Format("{0} {1}", iddString, iddEnum);
        }

        #region Properties

        private string _userString;
        public string UserString
        {
            get => _userString;
            set
            {
                _userString = value;
                RaisePropertyChanged(nameof(UserString));
            }
        }

        private bool _selected;
        public bool Selected
        {
            get => _selected;
            set => RaisePropertyChanged(value, ref _selected, () => Selected);
        }

        private int _iddEnum;

        public int IddEnum
        {
            get => _iddEnum;
            set
            {
                _iddEnum = value;
                RaisePropertyChanged(nameof(IddEnum));
            }
        }

        private string _iddString;
        public string IddString
        {
            get => _iddString;
            set
            {
                _iddString = value;
                RaisePropertyChanged(nameof(IddString));
            }
        }

        #endregion

        #region Public Methods

        public IUiSignal Clone()
        {
            // The constructor would append the id a second time to the already combined IddString,
            // so the initializer puts back the exact value.
            return new UiSignal(UserString, IddString, IddEnum, Selected) { IddString = IddString };
        }

        #endregion
    }

    /// <summary>
    /// Only ServiceModulated produces ids; any other group, or a null signal list, gives an empty
    /// list.
    /// </summary>
    public static class PredifinedSignalSets
    {
        public static List<int> GetPredifinedList(GroupedSignalsEnum group, List<IUiSignal> availableSignals = null)
        {
            List<int> predefinedList = new List<int>();

            switch (group)
            {
                case GroupedSignalsEnum.ServiceModulated:
                    if (availableSignals != null)
                    {
                        foreach (IUiSignal signal in availableSignals.Where(signal => signal.UserString.Contains("Modulated") || signal.UserString.Contains("MDSC")))
                        {
                            predefinedList.Add(signal.IddEnum);
                        }
                    }

                    break;

                default:
                    break;
            }

            return predefinedList;
        }
    }
}
