/*
 * Shared behaviour for calibration tab view models. The constructor resolves the instrument,
 * notification, application and dialog services and builds the Set, Unset, Delete,
 * apply-from-file, save-to-file and add-cal-set commands. It then has subclasses fill their lists
 * and selections through abstract hooks. Those hooks run from the base constructor, before any
 * derived constructor body, so overrides must not rely on state that body sets. A calibration
 * service change either rebuilds the lists or works out which cal set matches the selected
 * calibrations. A change in run status or node initialization re-evaluates the Set, Unset and
 * apply-from-file commands.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using Prism.Services.Dialogs;
using CalroVex.InstrumentSupport;
using CalroVex.MercuryCommonApplicationService;
using CalroVex.MercuryCommonCalibrationService;
using CalroVex.MercuryCommonNotificationService;
using CalroVex.PrismUtility;
using System.Windows.Input;
using CalroVex.SystemWindowsForms;
using CalroVex.ThermalResources.Properties;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.Win32;

namespace CalroVex.MercuryCommonViewModels.ViewModel.CalibrationViewModels
{
    public abstract class BaseCalibrationDataTabViewModel : ViewModel<ICalibrationService>, IBaseCalibrationDataTabViewModel
    {
        #region Public Members

        #region Properties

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
        /// Resolved once in the constructor and used only to show the add cal set dialog.
        /// </summary>
        protected IDialogService DialogService { get; }
        #endregion


        #region ICommands

        public ICommand SetCalibration { get; set; }
        public ICommand UnsetCalibration { get; set; }
        

        /// <summary>
        /// Applies the cal values in the file to the instrument
        /// </summary>
        public ICommand ApplyCalibrationsFromFile { get; private set; }

        /// <summary>
        /// Saves the currently applied cal values on the instrument into a file
        /// </summary>
        public ICommand SaveAppliedCalibrationsToFile { get; private set; }

        /// <summary>
        /// Opens the add calset dialog
        /// </summary>
        public ICommand SaveSelectedCalSet { get; private set; }

        /// <summary>
        /// Deletes the last selected cal data
        /// </summary>
        public ICommand DeleteCalData { get; set; }

        #endregion

        /// <summary>
        /// Target of DeleteCalData; while it is null or already applied, the delete command cannot
        /// execute.
        /// </summary>
        public ICalibrationSummaryBase LastSelectedCalData { get; set; }

        /// <summary>
        /// Assigning through the setter also calls UpdateSelectedCalSets, but the service change
        /// handler writes the backing field directly and only raises the notification, so that hook
        /// does not run there.
        /// </summary>
        public ICalSet SelectedCalSet
        {
            get => selectedCalSet;

            set
            {
                selectedCalSet = value;
                RaisePropertyChanged(nameof(SelectedCalSet));
                UpdateSelectedCalSets();
            }
        }

        #endregion
        #region Private Members.
        private IApplicationService applicationService;
        private IMercuryInstrument instrumentService;

        #endregion

        protected BaseCalibrationDataTabViewModel()
        {
            // Services are resolved before the commands are built and before the Cortex
            // subscription, because the command predicates and the event handler read
            // InstrumentService.Cortex.
            InstrumentService = Resolve<IMercuryInstrument>();
            NotificationService = Resolve<INotificationService>();
            ApplicationService = Resolve<IApplicationService>();
            DialogService = Resolve<IDialogService>();

            SetCalibration = new StrongDelegateCommand<object>(OnSetCalibration, CanSetCalibration);
            UnsetCalibration = new StrongDelegateCommand<object>(OnUnsetCalibration, CanUnsetCalibration);
            DeleteCalData = new StrongDelegateCommand<object>(OnDeleteCalData, CanDeleteCalData);
            ApplyCalibrationsFromFile = new StrongDelegateCommand<object>(OnApplyFromFile, CanApplyFromFile);
            SaveAppliedCalibrationsToFile =
                new StrongDelegateCommand<object>(OnSaveAppliedCalibrationsToFile, CanSaveFromFile);
            // No predicate is supplied, so the add cal set command can always execute.
            SaveSelectedCalSet = new StrongDelegateCommand<object>(OnSaveNewCalset);

            // Each pass rebuilds the subclass lists first and then picks selections from them; the
            // pair runs twice in a row.
            UpdateLists();
            InitializeSelected();

            UpdateLists();
            InitializeSelected();
            // Subscribed after the initial population, so only later service changes flow through
            // CalibrationServiceOnPropertyChanged.
            Model.PropertyChanged += CalibrationServiceOnPropertyChanged;

            // Only run status and node initialization feed the Set, Unset and apply-from-file
            // predicates, so other property changes are ignored to avoid re-evaluating commands
            // needlessly.
            InstrumentService.Cortex.PropertyChanged += (sender, args) =>
            {
                if (args.PropertyName != nameof(InstrumentService.Cortex.ProcedureRunStatus)
                    && args.PropertyName != nameof(InstrumentService.Cortex.NodeInitialized))
                    return;
                AssertCanExecuteChanges();
            };
        }

        #region Private Members

        #region Command Handlers

        /// <summary>
        /// Lets the user pick a .tcalset file, then loads its calibration summaries and applies
        /// them in one call. A cancelled dialog does nothing, success shows a confirmation box, and
        /// failure logs error 1086 with the final flag true.
        /// </summary>
        private void OnApplyFromFile(object obj)
        {
            var loadFileDialog = new OpenFileDialog
            {
                DefaultExt = ".tcalset",
                Filter = "Calibration Set (.tcalset)|*.tcalset"
            };

            // ShowDialog returns a nullable bool, so both false and null count as cancelled.
            if (loadFileDialog.ShowDialog() != true)
            {
                return;
            }

            NotificationService.LogDebugMessage("Apply Cal Set to instrument from: " + loadFileDialog.FileName);

            var result =
                Model.TriosPluginDelegate.ApplyCalibration(
                    Model.TriosPluginDelegate.LoadCalibrationSummaries(loadFileDialog.FileName), true);
            
                if (result)
                {
                    ApplicationService.PostTAMessageBox(
                            Resources.Complete,
                            string.Format(Resources.CalibrationSentToInstrumentSuccessfully,
                            Resources.CalibrationSet),
                            MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                else
                {
                    NotificationService.LogErrorMessage(1086, string.Format(
                        Resources.FailedToSendCalibrationToInstrument,
                        Resources.CalibrationSet),
                        true);
                }
        }

        /// <summary>
        /// Blocked while the instrument is running; the Cortex event handler re-evaluates it when
        /// the procedure run status changes.
        /// </summary>
        private bool CanApplyFromFile(object arg)
        {
            return !InstrumentService.IsRunning;
        }

        /// <summary>
        /// Proposes a default file name built from the current culture's short date and time
        /// patterns, then writes only the calibrations marked applied to the chosen .tcalset file.
        /// </summary>
        private void OnSaveAppliedCalibrationsToFile(object obj)
        {
            var timeFormat = Thread.CurrentThread.CurrentCulture.DateTimeFormat.ShortTimePattern;
            var dateFormat = Thread.CurrentThread.CurrentCulture.DateTimeFormat.ShortDatePattern;

            // Separators are stripped from the date pattern itself, so for example dd.MM.yyyy
            // becomes ddMMyyyy and the formatted date carries no punctuation.
            dateFormat = dateFormat.Replace("/", "");
            dateFormat = dateFormat.Replace(".", "");
            dateFormat = dateFormat.Replace("-", "");

            // The name is the resource text, the date and the time joined by underscores; the time
            // pattern keeps its separators, which the following filter handles.
            var defaultFileName =
                $"{Resources.CalibrationSet}_{DateTime.Now.ToString(dateFormat, CultureInfo.CurrentCulture)}_{DateTime.Now.ToString(timeFormat, CultureInfo.CurrentCulture)}";


            // remove invalid characters from file name except backslash
            defaultFileName =
                Path.GetInvalidFileNameChars()
                    .Where(invalidFChar => invalidFChar != '\\')
                    .Aggregate(defaultFileName,
                        (current, invalidFChar) => current.Replace(invalidFChar.ToString(CultureInfo.InvariantCulture), ""));

            // With a pattern such as h:mm tt, the time 3:05 PM loses its colon to the filter above
            // and appears as 305 PM in the proposed name.
            var saveFileDialog = new SaveFileDialog() { FileName = defaultFileName , DefaultExt = ".tcalset", Filter = "Calibration Set Files (.tcalset)|*.tcalset"};

            if (saveFileDialog.ShowDialog() == true)
            {
                // Only summaries with IsApplied set are written; stored calibrations that are not
                // applied are left out.
                List<ICalibrationSummaryBase> calibrationSummaries = Model.AllCalibrations.Where(x => x.IsApplied).ToList();

                Model.TriosPluginDelegate.SaveCalibrationSummaries(calibrationSummaries, saveFileDialog.FileName);
            }
        }

        /// <summary>
        /// Always true, so saving is offered even while the instrument runs.
        /// </summary>
        private bool CanSaveFromFile(object arg)
        {
            return true;
        }

        #endregion

        /// <summary>
        /// An AllCalibrations change rebuilds the lists and selections. A SelectedCalibrations or
        /// UserCalibrationSets change works out which cal set matches the current selection. Other
        /// property names are ignored.
        /// </summary>
        private void CalibrationServiceOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            switch (propertyChangedEventArgs.PropertyName)
            {
                case nameof(Model.AllCalibrations):
                    UpdateLists();
                    InitializeSelected();
                    UpdateLists();
                    InitializeSelected();
                    break;
                case nameof(Model.SelectedCalibrations):
                case nameof(Model.UserCalibrationSets):
                    // Works on a copy so sets can be removed while the service collection is
                    // enumerated. A user set survives only if each type-to-GUID pair it holds
                    // matches a selected calibration with that type and GUID.
                    var tempList = new List<ICalSet>(Model.UserCalibrationSets);

                    foreach (var userCalibrationSet in Model.UserCalibrationSets)
                    {
                        foreach (var cal in userCalibrationSet.Calibrations.Where(cal =>
                            !Model.SelectedCalibrations.Any(
                                x => x.InstrumentResponse.GUID == cal.Value && x.InstrumentResponse.CalibrationType == cal.Key)))
                        {
                            // A set with several unmatched entries is removed repeatedly; after
                            // the first call List.Remove returns false and leaves the list
                            // unchanged.
                            tempList.Remove(userCalibrationSet);
                        }
                    }

                    // The first surviving user set, in service order, wins.
                    selectedCalSet = tempList.Count > 0 ? tempList[0] : null; 
                    if (selectedCalSet == null)
                    {
                        // Fallback: the default set is chosen when each selected calibration's
                        // GUID equals the default set's entry for its type. Example: two selected
                        // calibrations whose types are both in the default set with matching GUIDs
                        // select it, while one missing type leaves the selection null. An empty
                        // selection keeps allDefault true and picks the default set.
                        var allDefault = true;
                        foreach (var calibrationSummary in Model.SelectedCalibrations)
                        {
                            if (!Model.DefaultCalibrationSet.Calibrations.ContainsKey(calibrationSummary.InstrumentResponse.CalibrationType) ||
                                !(Model.DefaultCalibrationSet.Calibrations[calibrationSummary.InstrumentResponse.CalibrationType] ==
                                  calibrationSummary.InstrumentResponse.GUID))
                            {
                                allDefault=false;
                            }
                        }

                        if (allDefault)
                        {
                            selectedCalSet = Model.DefaultCalibrationSet;
                        }
                    }

                    // Raised even when no set matched, so bindings see the null selection.
                    RaisePropertyChanged(nameof(SelectedCalSet));
                    break;
            }
        }

        /// <summary>
        /// Opens a dialog for the user to add a CalSet
        /// </summary>
        /// <param name="obj"></param>
        private void OnSaveNewCalset(object obj)
        {
            // Opens the dialog registered as CalSetAddDialog with a title parameter; the callback
            // ignores its result.
            DialogService.ShowDialog("CalSetAddDialog",
                                     new DialogParameters($"title={Resources.CalroVexTitle}"),
                                     _ => { });
        }

        /// <summary>
        /// True only when LastUnsetCal is set, its GUID still exists in AllCalibrations, and its
        /// type equals the requested one.
        /// </summary>
        protected bool ValidateLastUnsetCal(CalibrationTypes type)
        {
            if (LastUnsetCal == null)
            {
                return false;
            }

            if (Model.AllCalibrations.All(x => x.InstrumentResponse.GUID != LastUnsetCal.InstrumentResponse.GUID))
            {
                return false;
            }

            return LastUnsetCal.InstrumentResponse.CalibrationType == type;
        }

        /// <summary>
        /// Recorded by OnUnsetCalibration and read by ValidateLastUnsetCal.
        /// </summary>
        protected ICalibrationSummaryBase LastUnsetCal;
        /// <summary>
        /// Resolved in the constructor; the set and unset handlers also use it to log errors.
        /// </summary>
        protected INotificationService NotificationService;

        private ICalSet selectedCalSet;
        protected abstract void UpdateSelectedCalibrations();
        /// <summary>
        /// Subclass hooks. UpdateLists and InitializeSelected run together from the constructor,
        /// from an AllCalibrations change and after a deletion, while UpdateSelectedCalSets runs
        /// from the SelectedCalSet setter.
        /// </summary>
        protected abstract void UpdateLists();
        protected abstract void InitializeSelected();
        protected abstract void UpdateSelectedCalSets();

        #region ICommands Private

        /// <summary>
        /// Guards run in order. An offline instrument or an argument that is not a summary returns
        /// silently, and a non-idle instrument logs error 2008. A summary without a response
        /// returns, and invalid data logs error 2008. Only then is the response sent and the
        /// default set refreshed.
        /// </summary>
        protected virtual void OnSetCalibration(object arg)
        {
            if (InstrumentService.Cortex.IsOnline == false)
            {
                return;
            }

            if (!(arg is ICalibrationSummaryBase))
            {
                return;
            }

            // Idle status is checked again here, with a logged error, independently of
            // CanSetCalibration.
            if (InstrumentService.Cortex.ProcedureRunStatus != MercuryProcedureRunStatus.Idle)
            {
                var errorString = Resources.InstrumentNotIdle;
                NotificationService.LogErrorMessage(2008, errorString, true);
                return;
            }

            if ((arg as ICalibrationSummaryBase).InstrumentResponse is null)
            {
                return;
            }

            if (((ICalibrationSummaryBase)arg).InstrumentResponse.IsValid == false)
            {
                var errorMessage = Resources.CalibrationContainsBadData;
                NotificationService.LogErrorMessage(2008, errorMessage, true);
                return;
            }

            InstrumentService.Cortex.SetCalibration((arg as ICalibrationSummaryBase).InstrumentResponse);

            Model.UpdateDefaultSet();
        }

        /// <summary>
        /// Same guards as OnSetCalibration except the validity check; it unsets by calibration type
        /// rather than by sending the response.
        /// </summary>
        protected virtual void OnUnsetCalibration(object arg)
        {
            if (InstrumentService.Cortex.IsOnline == false) return;

            if (!(arg is ICalibrationSummaryBase))
            {
                return;
            }

            if (InstrumentService.Cortex.ProcedureRunStatus !=  MercuryProcedureRunStatus.Idle)
            {
                var errorString = Resources.InstrumentNotIdle;
                NotificationService.LogErrorMessage(2008, errorString, true);
                return;
            }

            if ((arg as ICalibrationSummaryBase).InstrumentResponse is null) return;

            // Remembered before the unset call so ValidateLastUnsetCal can check it later.
            LastUnsetCal = arg as ICalibrationSummaryBase;

            InstrumentService.Cortex.UnsetCalibration((arg as ICalibrationSummaryBase).InstrumentResponse.CalibrationType);

            Model.UpdateDefaultSet();
        }

        /// <summary>
        /// Ignores its argument and requires an idle procedure status and an initialized node; it
        /// is re-evaluated when either of these changes.
        /// </summary>
        private bool CanSetCalibration(object arg)
        {
            return InstrumentService.Cortex.ProcedureRunStatus ==
                   MercuryProcedureRunStatus.Idle &&
                   InstrumentService.Cortex.NodeInitialized;
        }

        private bool CanUnsetCalibration(object arg)
        {
            return InstrumentService.Cortex.ProcedureRunStatus ==
                   MercuryProcedureRunStatus.Idle && InstrumentService.Cortex.NodeInitialized;
        }

        /// <summary>
        /// Re-evaluates Set, Unset and apply-from-file on the dispatcher, since only their
        /// predicates depend on the instrument events.
        /// </summary>
        private void AssertCanExecuteChanges()
        {
            StrongDelegateCommandHelper.ReEvaluateCanExecutCommand(ApplyCalibrationsFromFile, Dispatcher);
            StrongDelegateCommandHelper.ReEvaluateCanExecutCommand(SetCalibration, Dispatcher);
            StrongDelegateCommandHelper.ReEvaluateCanExecutCommand(UnsetCalibration, Dispatcher);
        }

        /// <summary>
        /// Removes the selection from the service list, persists the remaining list through
        /// SaveCalibrationSummaries, and rebuilds the subclass lists and selections.
        /// </summary>
        private void OnDeleteCalData(object arg)
        {
            Model.AllCalibrations.Remove(LastSelectedCalData);
            Model.TriosPluginDelegate.SaveCalibrationSummaries(Model.AllCalibrations, "");
            UpdateLists();
            InitializeSelected();
        }

        /// <summary>
        /// Only an existing selection that is not applied can be deleted.
        /// </summary>
        private bool CanDeleteCalData(object arg)
        {
            if (LastSelectedCalData == null || LastSelectedCalData.IsApplied)
            {
                return false;
            }

            return true;
        }
        #endregion
        #endregion
    }
}
