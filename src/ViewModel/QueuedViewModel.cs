/*
 * Lists the queued and running tests and offers editing tools for that list: filling a column
 * across rows, loading and saving sequence files, opening the reset dialog and creating a new
 * test. The fill methods walk the filtered view by index, write one field through Test.SetObject
 * and revalidate each row, with the increment and decrement modes renumbering SamplePanNumber from
 * the neighbouring row. Model RunningStatus changes raise AbandonEdits and refresh the view so
 * tests move in or out of the filter. The instance registers itself with the request center and
 * answers the OnCreateNew request.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Microsoft.Win32;
using Prism.Commands;
using Prism.Services.Dialogs;
using RequestCenter;
using CalroVex.CommonComponents.General;
using CalroVex.InstrumentSupport;
using CalroVex.MercuryCommonApplicationService;
using CalroVex.MercuryCommonNotificationService;
using CalroVex.MercuryCommonSchedulingService;
using CalroVex.MercuryCommonTestService;
using CalroVex.MercuryCommonTestService.Model;
using CalroVex.MercuryCommonTestService.Model.Enums;
using CalroVex.PrismUtility;
using CalroVex.PublicInterfaces.Guardian;
using CalroVex.ThermalResources.Properties;

namespace CalroVex.MercuryCommonViewModels.ViewModel
{
    public class QueuedViewModel : BaseTestViewModel, IQueuedViewModel, IRequestHandler
    {
        public QueuedViewModel(IMercuryInstrument instrumentService, INotificationService notificationService, ISchedulingService schedulingService, IDialogService dialogService)
        {
            this._instrumentService = instrumentService ?? throw new ArgumentNullException(nameof(instrumentService));
            this.NotificationService = notificationService ?? throw new ArgumentNullException(nameof(notificationService));
            this._schedulingService = schedulingService ?? throw new ArgumentNullException(nameof(schedulingService));
            this.DialogService = dialogService ?? throw new ArgumentNullException(nameof(dialogService));

            this.SaveSequenceCommand = new StrongDelegateCommand<object>(this.OnSaveSequence, this.CanSaveSequence);
            this.ReadSequenceCommand = new DelegateCommand<object>(this.OnReadSequence, this.CanReadSequence);
            this.ResetCommand = new DelegateCommand<object>(this.OnReset, this.CanReset);
            this.CreateNewCommand = new DelegateCommand<object>(this.OnCreateNew);
            this._applicationService = this.Resolve<IApplicationService>();
            // Model and Tests are already set up by the base constructor here. Registering hands
            // this instance to the request manager so HandleRequest receives requests.
            RequestCenter.RequestCenter.Manager.RegisterHandler(this);
        }

        public bool HandleRequest(IRequest request)
        {
            // Only the OnCreateNew command string is acted on; the result is false in every case,
            // including after the command runs.
            if (request.Command == "OnCreateNew")
            {
                this.OnCreateNew(null);
            }

            return false;
        }

        /// <summary>
        /// Running and Queued tests both pass, so a test stays listed while it moves from queued to
        /// running.
        /// </summary>
        protected override bool OnFilter(ITest test) => test.Status == MercuryTestStatus.Running || test.Status == MercuryTestStatus.Queued;

        protected override void Model_OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(this.Model.RunningStatus):
                    // AbandonEdits is raised with null event data before the refresh, on whichever
                    // thread raised the model change.
                    this.AbandonEdits?.Invoke(this, null);
                    // Refresh re-runs OnFilter over all tests; off the UI thread it is marshalled
                    // with a synchronous Dispatcher.Invoke.
                    if (!this.Dispatcher.CheckAccess())
                    {
                        this.Dispatcher.Invoke(() => { this.Tests.View.Refresh(); });
                    }
                    else
                    {
                        this.Tests.View.Refresh();
                    }

                    break;
            }

            base.Model_OnPropertyChanged(sender, e);
        }

        public ICommand SaveSequenceCommand { get; private set; }
        public ICommand ReadSequenceCommand { get; private set; }

        public ICommand ResetCommand { get; private set; }

        public ICommand CreateNewCommand { get; private set; }

        private readonly IApplicationService _applicationService;
        private IMercuryInstrument _instrumentService;

        public IMercuryInstrument InstrumentService
        {
            get => this._instrumentService;
            protected set => this.RaisePropertyChanged(value, ref this._instrumentService, () => this.InstrumentService);
        }

        private ISchedulingService _schedulingService;

        public ISchedulingService SchedulingService
        {
            get => this._schedulingService;
            protected set => this.RaisePropertyChanged(value, ref this._schedulingService, () => this.SchedulingService);
        }

        public INotificationService NotificationService { get; protected set; }

        protected IDialogService DialogService { get; }


        /// <summary>
        /// Copies one field of selected into every test in rows, including selected itself if it is
        /// in the list. The value is read once; if reading it throws, the selected test object
        /// itself becomes the value. Each row is flagged IsBeingReadFromDisk during the write,
        /// validated, unflagged and then given a fresh ProcedureId.
        /// </summary>
        public void FillField(string field, Test selected, List<Test> rows)
        {
            object value;
            try
            {
                value = selected.GetObject(selected, field);
            }
            catch
            {
                value = selected;
            }

            foreach (Test test in rows)
            {
                // Prevent calculations while loading so that the calculated values loaded from the file are preserved
                test.IsBeingReadFromDisk = true;
                // When field is TestType the procedure is copied from selected only if selected is
                // a POP or LongTermCreep test, while ModifyTest copies it for every type.
                selected.SetObject(test, field, value);
                // If we are changing the method type, we need to be certain to set the procedure to match
                if ((field == "TestType") && (test != selected))
                {
                    //Take the Procedure from the selected and copy it into the found Procedure instance
                    if ((selected.TestType == MercuryProcedureType.POP) || (selected.TestType == MercuryProcedureType.LongTermCreep))
                        ((IDeepCopyableFrom) test.Procedure).CopyFrom(selected.Procedure);
                }

                test.ValidateTest();
                test.IsBeingReadFromDisk = false;
                // Every filled row gets its own new ProcedureId.
                test.ProcedureId = Guid.NewGuid();
            }
        }

        /// <summary>
        /// Applies selected's field value to a range of rows in the filtered view, chosen by fill
        /// relative to selected's position. Rows are reached by index through ModifyTest, which
        /// leaves running tests unchanged.
        /// </summary>
        public void FillField(string field, Test selected, FillType fill)
        {
            int selectedIndex = 0;
            // Finds selected's position in the view by reference; if it is not found the loop ends
            // with selectedIndex equal to the row count.
            foreach (var row in this.Tests.View)
            {
                if ((Test) row == selected)
                {
                    break;
                }

                selectedIndex++;
            }

            if (selected == null)
            {
                return;
            }

            object value;
            try
            {
                value = selected.GetObject(selected, field);
            }
            catch
            {
                value = selected;
            }

            int numItems = (this.Tests.View as System.Windows.Data.CollectionView).Count;
            int panNumber = 0;
            int start;
            int end;

            switch (fill)
            {
                case FillType.FillDownSelectedData: // FillDown
                    // Fill down covers the rows after selected and fill up the rows before it,
                    // both excluding selected; apply-to-all covers every row.
                    start = selectedIndex + 1;
                    end = numItems;
                    break;
                case FillType.FillUpSelectedData: // FillUp
                    start = 0;
                    end = selectedIndex;
                    break;
                case FillType.ApplyToAllRows: // Fill All
                    start = 0;
                    end = numItems;
                    break;
                case FillType.FillDownAndIncrement:
                    panNumber = Convert.ToInt32(value);
                    // The pan number is clamped to 0..MaxPanNumber, so with a maximum of 10 a
                    // value of 12 becomes 10. The range starts at selected itself, which
                    // ModifyTest leaves with its own number.
                    value = Math.Max(Math.Min(panNumber, this.Model.InstrumentService.MaxPanNumber), 0);
                    start = selectedIndex;
                    end = numItems;
                    break;
                case FillType.FillUpAndDecrement:
                    panNumber = Convert.ToInt32(value);
                    panNumber = panNumber - selectedIndex;
                    // The value is selected's pan number minus its index, made non-negative and
                    // clamped; for example pan 3 at index 5 gives |3 - 5| = 2. ModifyTest then
                    // sets each row's SamplePanNumber again from the row below it.
                    value = Math.Max(Math.Min(Math.Abs(panNumber), this.Model.InstrumentService.MaxPanNumber), 0);
                    end = 0;
                    start = selectedIndex;
                    break;
                default:
                    return;
            }

            if (fill == FillType.FillUpAndDecrement)
            {
                // Walks upward from selected toward index 0, skipping selected itself, so each row
                // can take its number from the row below, which is already done.
                for (int i = start; i >= end; i--)
                {
                    if (i != start)
                        this.ModifyTest(i, field, value, selected, fill);
                }
            }
            else
            {
                for (int i = start; i < end; i++)
                {
                    this.ModifyTest(i, field, value, selected, fill);
                    panNumber++;
                }
            }
        }

        /// <summary>
        /// Writes value into field of the row at index and, for the increment and decrement fills,
        /// renumbers SamplePanNumber from the adjacent row. Running rows are skipped entirely, so
        /// the next row counts on from a running row's existing pan number.
        /// </summary>
        private void ModifyTest(int index, string field, object value, Test current, FillType fill)
        {
            ITest row = (ITest)(this.Tests.View as System.Windows.Data.CollectionView).GetItemAt(index);
            if (row.Status == MercuryTestStatus.Running)
            {
                return;
            }

            // Prevent calculations while loading so that the calculated values loaded from the file are preserved
            row.IsBeingReadFromDisk = true;
            current.SetObject(row, field, value);

            //If we are changing the method type, we need to be certain to set the procedure to match
            if ((field == "TestType") && (row != current))
            {
                //Take the Procedure from the selected and copy it into the found Procedure instance
                ((IDeepCopyableFrom) row.Procedure).CopyFrom(current.Procedure);
            }

            ITest prev;

            switch (fill)
            {
                case FillType.FillDownAndIncrement:
                    // The selected row keeps its number and starts the count.
                    if (row == current)
                        break;
                    prev = (ITest)(this.Tests.View as System.Windows.Data.CollectionView).GetItemAt(index - 1);
                    // Numbers wrap after MaxPanNumber: with a maximum of 10, the row after pan 10
                    // gets 1 and the row after pan 7 gets 8.
                    if (prev.SamplePanNumber == this.Model.InstrumentService.MaxPanNumber)
                    {
                        row.SamplePanNumber = 1;
                    }
                    else
                    {
                        row.SamplePanNumber = prev.SamplePanNumber + 1;
                    }

                    break;
                case FillType.FillUpAndDecrement:
                    // The row below (index + 1) has already been handled because this loop runs
                    // upward; numbers wrap from 1 back to MaxPanNumber, so the row above pan 1
                    // gets the maximum.
                    prev = (ITest)(this.Tests.View as System.Windows.Data.CollectionView).GetItemAt(index + 1);
                    if (prev.SamplePanNumber == 1)
                    {
                        row.SamplePanNumber = this.Model.InstrumentService.MaxPanNumber;
                    }
                    else
                    {
                        row.SamplePanNumber = prev.SamplePanNumber - 1;
                    }

                    break;
            }

            // The field write and renumbering both happen while IsBeingReadFromDisk is set, so
            // validation sees the final values before the row gets a new ProcedureId.
            row.ValidateTest();
            row.IsBeingReadFromDisk = false;
            row.ProcedureId = Guid.NewGuid();
        }

        /// <summary>
        /// Raised with null arguments whenever the model's RunningStatus changes.
        /// </summary>
        public event EventHandler AbandonEdits;

        private void OnReadSequence(object arg)
        {
            this.NotificationService.LogDebugButtonPressMessage("Load Sequence button pressed on the Running Queue Context Menu");
            var openFileDialog = new OpenFileDialog
            {
                DefaultExt = ".tseq", 
                Filter = $"{Resources.SequenceFiles} (.tseq)|*.tseq",
                InitialDirectory = $"{_applicationService.AllUsersInstrumentPath}\\Sequences"
            };

            bool? result = openFileDialog.ShowDialog();

            // Only a confirmed dialog loads, and the file's tests are loaded with Queued status.
            if (result == true)
            {
                this.Model.LoadSequenceAsync(MercuryTestStatus.Queued, openFileDialog.FileName);
            }
        }

        private bool CanReadSequence(object arg)
        {
            return true;
        }

        private void OnSaveSequence(object arg)
        {
            this.NotificationService.LogDebugButtonPressMessage("Save Sequence button pressed on the Running Queue Context Menu");
            var saveFileDialog = new SaveFileDialog
            {
                DefaultExt = ".tseq", 
                Filter = $"{Resources.SequenceFiles} (.tseq)|*.tseq"
            };
            bool? result = saveFileDialog.ShowDialog();

            if (result == true)
            {
                // Only scheduled tests are written to the chosen file.
                this.Model.SaveSequence(FilterType.Scheduled, saveFileDialog.FileName);
            }
        }

        private bool CanSaveSequence(object arg)
        {
            // Saving needs the current user's save-procedures permission and at least one
            // scheduled test; the permission is checked first.
            if (!this.Model.ApplicationService.Guardian.CurrentUser.IsEnabled(SettingConstants.Modify_SaveProceduresSettingGuid))
            {
                return false;
            }

            return this.Model.HasScheduled;
        }

        private void OnReset(object arg)
        {
            this.NotificationService.LogDebugButtonPressMessage("Reset Sequence button pressed on the Running Queue Context Menu");
            IDialogParameters parameters = new DialogParameters($"title={Resources.ResetSequenceOptions}");
            // The callback discards the dialog result, so whatever is chosen in the reset dialog
            // has to be carried out by the dialog itself.
            this.DialogService.ShowDialog("SequenceResetDialog", parameters, r => { });
        }

        private bool CanReset(object arg)
        {
            // Reset uses the same permission as saving but does not require any scheduled tests.
            return this.Model.ApplicationService.Guardian.CurrentUser.IsEnabled(SettingConstants.Modify_SaveProceduresSettingGuid);
        }

        private void OnCreateNew(object arg)
        {
            this.NotificationService.LogDebugButtonPressMessage("Create new button pressed on the Running Queue Context Menu");
            this.Model.FilterType = FilterType.Scheduled;
            this.Model.CreateClear(1); //this creates and adds a new test to the scheduling queue - we are editing the Running queue, not creating a scheduled test
            // Afterwards every Queued test in Model.Tests is selected, not only the newly created
            // one.
            foreach (ITest test in this.Model.Tests)
            {
                if (test.Status == MercuryTestStatus.Queued)
                {
                    test.IsSelected = true;
                }
            }
        }
    }
}
