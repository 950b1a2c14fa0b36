/*
 * Drives the Design queue grid: only tests in Design status pass the filter, and a change to a
 * test's DesignStatus raises AbandonEdits and refreshes the view. The FillField overloads copy one
 * field from a selected test into other rows, either a given list or a range of the filtered view
 * chosen by FillType. The view-based overload hands each row to ModifyTest, which can also chain
 * sample pan numbers up or down. Commands load or save .tseq sequences through the model, open the
 * reset dialog, or create a new selected Design test; save and reset depend on the current user's
 * save-procedures permission.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;
using Microsoft.Win32;
using Prism.Services.Dialogs;
using CalroVex.InstrumentSupport;
using CalroVex.MercuryCommonApplicationService;
using CalroVex.MercuryCommonNotificationService;
using CalroVex.PrismUtility;
using CalroVex.ThermalResources.Properties;
using System.Windows;
using System.Collections.Generic;
using CalroVex.MercuryCommonTestService.Model;
using CalroVex.MercuryCommonTestService;
using System.Windows.Data;
using System.Linq;

using CalroVex.CommonComponents.General;
using CalroVex.MercuryCommonSchedulingService;
using CalroVex.PublicInterfaces.Guardian;

namespace CalroVex.MercuryCommonViewModels.ViewModel
{
    /// <summary>
    /// Prism ViewModel to for the Design queue View.
    /// Supports Save Sequence, Read Sequence, and Reset commands.
    /// </summary>
    public class DesignViewModel : BaseTestViewModel, IDesignViewModel
    {
        #region Members

        private readonly INotificationService _notificationService;
        private readonly IApplicationService _applicationService;
        private IMercuryInstrument _instrumentService;
        private ISchedulingService _schedulingService;

        #endregion Members

        #region Constructors

        /// <summary>
        /// Every dependency is required: each null argument throws ArgumentNullException before any
        /// field is assigned or any command is built.
        /// </summary>
        public DesignViewModel(IApplicationService applicationService,
                               IMercuryInstrument instrumentService,
                               INotificationService notificationService,
                               ISchedulingService schedulingService,
                               IDialogService dialogService)
        {
            if (applicationService == null)
                throw new ArgumentNullException(nameof(applicationService));

            if (instrumentService == null)
                throw new ArgumentNullException(nameof(instrumentService));

            if (notificationService == null)
                throw new ArgumentNullException(nameof(notificationService));

            if (schedulingService == null)
                throw new ArgumentNullException(nameof(schedulingService));

            if (dialogService == null)
                throw new ArgumentNullException(nameof(dialogService));

            _applicationService = applicationService;
            _instrumentService = instrumentService;
            _notificationService = notificationService;
            _schedulingService = schedulingService;
            _dialogService = dialogService;

            SaveSequenceCommand = new StrongDelegateCommand<object>(OnSaveSequence, CanSaveSequence);
            ReadSequenceCommand = new StrongDelegateCommand<object>(OnReadSequence, CanReadSequence);
            ResetCommand        = new StrongDelegateCommand<object>(OnReset, CanReset);
            // CreateNewCommand is built without a can-execute delegate, unlike the other three
            // commands.
            CreateNewCommand    = new StrongDelegateCommand<object>(OnCreateNew);

            // From here on, the scheduling service can open the add-schedule dialog through this
            // view model.
            _schedulingService.PropertyChanged += ScheduleServiceOnPropertyChanged;
        }

        private void ScheduleServiceOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            // Only this one notification name is acted on; every other property change of the
            // scheduling service is ignored. The dialog callback does nothing with its result.
            if (propertyChangedEventArgs.PropertyName == MercuryCommonSchedulingService.SchedulingService.PopUpAddScheduleNotification)
            {
                _dialogService.ShowDialog("ScheduleAddDialog", new DialogParameters($"title={Resources.CalroVexTitle}"), r => { });
            }
        }

        #endregion Constructors

        #region Overrides

        protected override bool OnFilter(CalroVex.MercuryCommonTestService.ITest test)
        {
            // Rows whose status is anything other than Design are hidden from this queue's view.
            return test.Status == MercuryTestStatus.Design;
        }

        protected override void Model_OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "DesignStatus":
                    // Listeners are told to drop in-progress edits before the view is refreshed,
                    // so a refresh does not run against half-edited rows.
                    if (AbandonEdits != null)
                    {
                        AbandonEdits(this, null);
                    }

                    // The model can raise this from a non-UI thread; the refresh is marshalled
                    // with a blocking Invoke when the calling thread has no dispatcher access.
                    if (!Dispatcher.CheckAccess())
                    {
                        Dispatcher.Invoke(() =>
                        {
                            Tests.View.Refresh();
                        });
                    }
                    else
                    {
                        Tests.View.Refresh();
                    }
                    break;
            }
            // The base handler runs for every property name, including DesignStatus.
            base.Model_OnPropertyChanged(sender, e);
        }
        #endregion Overrides

        #region Properties

        /// <summary>
        /// Gets the "Save Sequence" command.
        /// </summary>
        public ICommand SaveSequenceCommand { get; private set; }

        /// <summary>
        /// Gets the "Read Sequence" command.
        /// </summary>
        public ICommand ReadSequenceCommand { get; private set; }

        /// <summary>
        /// Gets the Reset command.
        /// </summary>
        public ICommand ResetCommand { get; private set; }

        /// <summary>
        /// Gets the Create New Command.
        /// </summary>
        public ICommand CreateNewCommand { get; private set; }

        /// <summary>
        /// Gets InstrumentService.
        /// </summary>
        public IMercuryInstrument InstrumentService
        {
            get { return _instrumentService; }
            protected set { SetProperty(ref _instrumentService, value, nameof(InstrumentService)); }
        }

        /// <summary>
        /// Gets SchedulingService.
        /// </summary>
        public ISchedulingService SchedulingService
        {
            get { return _schedulingService; }
            protected set { SetProperty(ref _schedulingService, value, nameof(SchedulingService)); }
        }

        /// <summary>
        /// Set only in the constructor; used for the add-schedule and reset dialogs.
        /// </summary>
        private IDialogService _dialogService { get; set; }
        #endregion Properties

        #region Method

        /// <summary>
        /// Fills field of data
        /// </summary>
        public void FillField(string field, Test selected, List<Test> rows)
        {
            object selectedValue;
            try
            {
                // GetObject reads the named field from the selected test; if it throws, the whole
                // selected test becomes the value written to each row.
                selectedValue = selected.GetObject(selected, field);
            }
            catch
            {
                selectedValue = selected;
            }
            foreach (Test row in rows)
            {
                // Every row in the list is written, including the selected test itself if the list
                // contains it.
                row.SetObject(row, field, selectedValue);
                if (field == "TestType" && row != selected)
                {
                    // Only Custom and Expand test types carry their procedure over: the other
                    // row's segments are cleared first, so the copy replaces them rather than
                    // adding to them.
                    if (selected.TestType == MercuryProcedureType.Custom || selected.TestType == MercuryProcedureType.Expand)
                    {
                        row.Procedure.ClearSegments();
                        row.Procedure.CopyFrom(selected.Procedure);
                    }
                }
            }
        }

        public void FillField(string field, Test selected, FillType fill)
        {
            // index ends as the selected test's position in the filtered view; if it is not found,
            // index equals the number of rows.
            int index = 0;
            object value;
            foreach (var test in Tests.View)
            {
                if ((Test)test == selected) break;
                else index++;
            }

            // Checked after the search loop, so a null selection still walks the view once before
            // returning.
            if (selected == null) return;
            try
            {
                value = selected.GetObject(selected, field);
            }
            catch
            {
                value = selected;
            }
            
            // Ranges are by position in the filtered, sorted view, not in the underlying
            // collection.
            CollectionView cv = Tests.View as CollectionView;
            if (cv == null) return;

            int rowCount = cv.Count;
            int panNumber = 0;
            int limit;
            int startLimit;

            switch (fill)
            {
                // Rows strictly below the selection; the selected row itself is not rewritten.
                case FillType.FillDownSelectedData:
                    startLimit = index + 1;
                    limit = rowCount;
                    break;
                // Rows strictly above the selection, from the top down to index - 1.
                case FillType.FillUpSelectedData:
                    startLimit = 0;
                    limit = index;
                    break;
                // Every visible row, including the selected one.
                case FillType.ApplyToAllRows:
                    startLimit = 0;
                    limit = rowCount;
                    break;
                case FillType.FillDownAndIncrement:
                    // The field's value must convert to an integer; it is clamped to
                    // 0..MaxPanNumber. The loop starts at the selected row itself, and ModifyTest
                    // leaves that row's pan number alone.
                    panNumber = Convert.ToInt32(value);
                    value = Math.Max(Math.Min(panNumber, Model.InstrumentService.MaxPanNumber), 0);
                    startLimit = index;
                    limit = rowCount;
                    break;
                case FillType.FillUpAndDecrement:
                    panNumber = Convert.ToInt32(value);
                    // Subtracting the selected row's index gives the value the top row would reach
                    // counting down one per row. Example: pan 5 at index 3 gives 2. ModifyTest
                    // then overwrites each row's pan number from its neighbour below.
                    panNumber -= index;
                    value = Math.Max(Math.Min( Math.Abs(panNumber), Model.InstrumentService.MaxPanNumber), 0);
                    limit = 0;
                    startLimit = index;
                    break;
                default:
                    return;
            }

            if (fill == FillType.FillUpAndDecrement)
            {
                // Walks upwards from the selected row to row 0; the selected row is skipped, so
                // each row's lower neighbour has already been set when ModifyTest reads it.
                for (int i = startLimit; i >= limit; i--)
                {
                    if (i != startLimit)
                    {
                        ModifyTest(i, field, value, selected, fill);
                    }
                }
            }
            else
            {
                // Ascending walk: with FillDownAndIncrement, ModifyTest reads the row just above,
                // which the previous iteration has already updated.
                for (int i = startLimit; i < limit; i++)
                {
                    ModifyTest(i, field, value, selected, fill);
                    panNumber++;
                }
            }
        }

        private void ModifyTest(int index, string field, object value, Test current, FillType fill)
        {
            // index is a position in the filtered view; the cast assumes Tests.View is a
            // CollectionView.
            var row = (Tests.View as CollectionView).GetItemAt(index) as ITest;
            // Running tests are left untouched, including their pan number, so a neighbour later
            // in the walk chains from the running row's existing pan number.
            if (row.Status == MercuryTestStatus.Running)
                return;

            // IsBeingReadFromDisk stays true from the field write until validation has run, and is
            // cleared before a new ProcedureId is assigned.
            row.IsBeingReadFromDisk = true;
            current.SetObject(row, field, value);
            
            // Unlike the list overload, the procedure is copied for any test type and without
            // clearing segments first.
            if (field == "TestType" && row != current)
            {
                // Starting from receiver model, so... "copy from" property to model
                row.Procedure.CopyFrom(current.Procedure);
            }

            ITest preTest;
            switch (fill)
            {
                case FillType.FillDownAndIncrement:
                    {
                        // The selected row keeps its own pan number; it only seeds the chain for
                        // the rows below.
                        if (row == current)
                            break;

                        preTest = (Tests.View as CollectionView).GetItemAt(index - 1) as ITest;
                        // Counts up from the previous row and wraps from MaxPanNumber back to 1.
                        // Example: if MaxPanNumber were 50 and the selected pan is 49, the next
                        // rows get 50, 1, 2.
                        row.SamplePanNumber = (preTest.SamplePanNumber == Model.InstrumentService.MaxPanNumber) ? 1 : preTest.SamplePanNumber + 1;
                        break;
                    }
                case FillType.FillUpAndDecrement:
                    {
                        preTest = (Tests.View as CollectionView).GetItemAt(index + 1) as ITest;
                        // Counts down from the row below and wraps from 1 up to MaxPanNumber.
                        // Example: if MaxPanNumber were 50 and the selected pan is 2, the rows
                        // above get 1, 50, 49.
                        row.SamplePanNumber = (preTest.SamplePanNumber == 1) ? Model.InstrumentService.MaxPanNumber : preTest.SamplePanNumber - 1;
                        break;
                    }
            }

            row.ValidateTest();
            row.IsBeingReadFromDisk = false;
            // Every row changed here gets a freshly generated ProcedureId, even when the written
            // value is unchanged.
            row.ProcedureId = Guid.NewGuid();
        }

        #endregion Method

        #region Events

        public event EventHandler AbandonEdits;

        #endregion Events

        #region Methods

        private void OnReadSequence(object arg)
        {
            _notificationService.LogDebugButtonPressMessage("Load Sequence button pressed on the Design Queue Context Menu");

            var dialog = new OpenFileDialog();
            
            dialog.DefaultExt = ".tseq";
            dialog.Filter = Resources.SequenceFiles + " (.tseq)|*.tseq";
            // The open dialog starts in the Sequences folder under the all-users instrument path;
            // the save dialog sets no initial folder.
            dialog.InitialDirectory = $"{_applicationService.AllUsersInstrumentPath}\\Sequences";
            var result = dialog.ShowDialog();

            // ShowDialog returns a nullable bool, so comparing with true treats both cancel and
            // null as no choice.
            if (result == true)
            {
                // Loaded tests are placed in Design status.
                Model.LoadSequenceAsync(MercuryTestStatus.Design, dialog.FileName);
            }
        }

        private bool CanReadSequence(object arg)
        {
            return true;
        }

        private void OnSaveSequence(object arg)
        {
            _notificationService.LogDebugButtonPressMessage("Save Sequence button pressed on the Design Queue Context Menu");

            var dialog = new SaveFileDialog();
            dialog.DefaultExt = ".tseq";
            dialog.Filter = Resources.SequenceFiles + " (.tseq)|*.tseq";
            var result = dialog.ShowDialog();

            if (result == true)
            {
                // Only tests matching the Selected filter are written to the file.
                Model.SaveSequence(CalroVex.MercuryCommonTestService.Model.Enums.FilterType.Selected, dialog.FileName);
            }
        }

        private bool CanSaveSequence(object arg)
        {
            // Saving needs the save-procedures permission and at least one designed test
            // (Model.HasDesigned); reset needs only the permission.
            if (!Model.ApplicationService.Guardian.CurrentUser.IsEnabled(SettingConstants.Modify_SaveProceduresSettingGuid))
                return false;

            return Model.HasDesigned;
        }

        private void OnReset(object arg)
        {
            _notificationService.LogDebugButtonPressMessage("Reset Sequence button pressed on the Design Queue Context Menu");

            // Only opens the reset dialog; the reset itself is not done in this method, and the
            // callback ignores the dialog result.
            _dialogService.ShowDialog("SequenceResetDialog",
                                      new DialogParameters($"title={Resources.ResetSequenceOptions}"),
                                      r => { });          
        }

        private bool CanReset(object arg)
        {
            return Model.ApplicationService.Guardian.CurrentUser.IsEnabled(SettingConstants.Modify_SaveProceduresSettingGuid);
        }

        private void OnCreateNew(object arg)
        {
            _notificationService.LogDebugButtonPressMessage("Create new button pressed on the Design Queue Context Menu");

            // Switching the filter to Selected before CreateClear(1) means later saves cover only
            // selected tests.
            Model.FilterType = CalroVex.MercuryCommonTestService.Model.Enums.FilterType.Selected;
            Model.CreateClear(1);

            // After the new test is created, every Design-status test in the model is marked
            // selected, not just the new one.
            foreach (var test in Model.Tests)
            {
                if (test.Status == MercuryTestStatus.Design)
                {
                    test.IsSelected = true;
                }
            }
        }

        #endregion Methods
    }
}
