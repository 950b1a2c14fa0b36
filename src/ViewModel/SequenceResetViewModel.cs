/*
 * Drives the sequence reset dialog, where the user picks one main action (delete all, delete all
 * except selected, delete all except scheduled, or create) and, for create, a sub-mode (clear,
 * append, insert) plus a count. Selections arrive as command-parameter strings that are stored and
 * matched again in OnOk, which calls the matching model method and closes the dialog.
 * OnDialogOpened resets every choice and preselects the first delete option that has tests to act
 * on. EnableOk and the sub-selection commands follow the chosen action, the count and the model's
 * current test.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using Prism.Services.Dialogs;
using CalroVex.InstrumentSupport;
using CalroVex.MercuryCommonTestService;
using CalroVex.PrismUtility;

namespace CalroVex.MercuryCommonViewModels.ViewModel
{
    public class SequenceResetViewModel : DialogAwareViewModel<ITestService>, ISequenceResetViewModel
    {
        public SequenceResetViewModel()
        {
            this.OkCommand = new StrongDelegateCommand<object>(this.OnOk, this.CanOk);
            this.CancelCommand = new StrongDelegateCommand<object>(this.OnCancel);
            this.MainSelctionCommand = new StrongDelegateCommand<object>(this.OnMainSelection, this.CanMainSelection);
            this.SubSelctionCommand = new StrongDelegateCommand<object>(this.OnSubSelection, this.CanSubSelection);
            // Model property changes are handled on a task-pool task; a change of Current
            // re-evaluates the sub-selection commands, whose Insert option depends on the current
            // test, passing the dispatcher along.
            this.Model.PropertyChanged += (sender, args) => Task.Factory.StartNew(() =>
                {
                    if (args.PropertyName == nameof(this.Model.Current))
                    {
                        this.AssertCanExecuteChanges();
                    }
                });
        }

        public override void OnDialogOpened(IDialogParameters parameters)
        {
            base.OnDialogOpened(parameters);

            // The count is zeroed before the main action is chosen, so picking Create below leaves
            // EnableOk false until a non-zero count is entered.
            this.NumberToCreate = 0;
            this.ClearChecked = true;
            this.AppendChecked = false;
            this.InsertChecked = false;

            // Resets the stored sub-mode to Clear to match the checked flag set above.
            this.OnSubSelection("Clear");

            this.DeleteAllChecked = false;
            this.DeleteAllExceptSelectedChecked = false;
            this.DeleteAllExceptScheduledChecked = false;
            this.CreateChecked = false;

            // Delete options are tried in order and the first with a non-zero count is checked;
            // with no tests at all every count is 0 and Create is chosen.
            if (this.CanMainSelection("DeleteAll"))
            {
                this.DeleteAllChecked = true;
                this.OnMainSelection("DeleteAll");
            }
            else if (this.CanMainSelection("DeleteAllExceptSelected"))
            {
                this.DeleteAllExceptSelectedChecked = true;
                this.OnMainSelection("DeleteAllExceptSelected");
            }
            else if (this.CanMainSelection("DeleteAllExceptScheduled"))
            {
                this.DeleteAllExceptScheduledChecked = true;
                this.OnMainSelection("DeleteAllExceptScheduled");
            }
            else
            {
                this.CreateChecked = true;
                this.OnMainSelection("Create");
            }

            (this.MainSelctionCommand as StrongDelegateCommand<object>)?.RaiseCanExecuteChanged(null);
        }

        public ICommand OkCommand { get; private set; }

        public ICommand CancelCommand { get; private set; }

        public ICommand MainSelctionCommand { get; private set; }

        public ICommand SubSelctionCommand { get; private set; }

        private bool _enableSubCommands;

        public bool EnableSubCommands
        {
            get => this._enableSubCommands;
            private set
            {
                this.RaisePropertyChanged(value, ref this._enableSubCommands, () => this.EnableSubCommands);
                // EnableOk is recomputed from the new value: a delete action always allows OK,
                // while Create allows it only with a non-zero count.
                this.EnableOk = !this._enableSubCommands || this.NumberToCreate != 0;
            }
        }

        private bool _enableOk = true;

        public bool EnableOk
        {
            get => this._enableOk;
            private set => this.RaisePropertyChanged(value, ref this._enableOk, () => this.EnableOk);
        }

        private uint _numberToCreate;

        public uint NumberToCreate
        {
            get => this._numberToCreate;
            set
            {
                this.RaisePropertyChanged(value, ref this._numberToCreate, () => this.NumberToCreate);
                // Same rule as in EnableSubCommands, recomputed here because either input can
                // change.
                this.EnableOk = !this.EnableSubCommands || this._numberToCreate != 0;
            }
        }

        /// <summary>
        /// Holds the last main command parameter; OnOk matches it against the four literal names.
        /// </summary>
        private string MainSelection { get; set; } = "DeleteAll";

        /// <summary>
        /// Every option flag starts true; OnDialogOpened sets the intended values each time the
        /// dialog opens.
        /// </summary>
        private bool _deleteAllChecked = true;

        public bool DeleteAllChecked
        {
            get => this._deleteAllChecked;
            set => this.RaisePropertyChanged(value, ref this._deleteAllChecked, () => this.DeleteAllChecked);
        }

        private bool _deleteAllExceptSelectedChecked = true;

        public bool DeleteAllExceptSelectedChecked
        {
            get => this._deleteAllExceptSelectedChecked;
            set => this.RaisePropertyChanged(value, ref this._deleteAllExceptSelectedChecked, () => this.DeleteAllExceptSelectedChecked);
        }

        private bool _deleteAllExceptScheduledChecked = true;

        public bool DeleteAllExceptScheduledChecked
        {
            get => this._deleteAllExceptScheduledChecked;
            set => this.RaisePropertyChanged(value, ref this._deleteAllExceptScheduledChecked, () => this.DeleteAllExceptScheduledChecked);
        }

        private bool _createChecked = true;

        public bool CreateChecked
        {
            get => this._createChecked;
            set => this.RaisePropertyChanged(value, ref this._createChecked, () => this.CreateChecked);
        }

        private string SubSelection { get; set; } = "Clear";

        private bool _clearChecked = true;

        public bool ClearChecked
        {
            get => this._clearChecked;
            set => this.RaisePropertyChanged(value, ref this._clearChecked, () => this.ClearChecked);
        }

        private bool _appendChecked = true;

        public bool AppendChecked
        {
            get => this._appendChecked;
            set => this.RaisePropertyChanged(value, ref this._appendChecked, () => this.AppendChecked);
        }

        private bool _insertChecked = true;

        public bool InsertChecked
        {
            get => this._insertChecked;
            set => this.RaisePropertyChanged(value, ref this._insertChecked, () => this.InsertChecked);
        }

        private bool CanMainSelection(object arg)
        {
            // A delete option is available only when the model has at least one test it would
            // remove; Create, any other string and null fall to the default and are always
            // allowed.
            switch (arg as string)
            {
                case "DeleteAll":
                    return this.Model.CountAll() > 0;
                case "DeleteAllExceptSelected":
                    return this.Model.CountAllExceptSelected() > 0;
                case "DeleteAllExceptScheduled":
                    return this.Model.CountAllExceptScheduled() > 0;
                default:
                    return true;
            }
        }

        private void OnMainSelection(object arg)
        {
            // The cast throws for a non-string parameter, and only the exact string Create enables
            // the sub-commands.
            this.MainSelection = (string) arg;
            this.EnableSubCommands = this.MainSelection == "Create";
        }

        private bool CanSubSelection(object arg)
        {
            // Insert needs a current test that is not running; every other sub-mode, and null, is
            // allowed.
            if ((string) arg == "Insert" && (this.Model.Current == null || this.Model.Current.Status == MercuryTestStatus.Running))
            {
                return false;
            }

            return true;
        }

        private void OnSubSelection(object arg)
        {
            this.SubSelection = (string) arg;
        }

        private bool CanOk(object arg)
        {
            // Returns true in every case; the computed enable rule is held in EnableOk.
            return true;
        }

        private void OnOk(object arg)
        {
            // An unrecognised main or sub selection does nothing, but the dialog still closes.
            switch (this.MainSelection)
            {
                case "DeleteAll":
                    this.Model.DeleteAll();
                    break;
                case "DeleteAllExceptSelected":
                    this.Model.DeleteAllExceptSelected();
                    break;
                case "DeleteAllExceptScheduled":
                    this.Model.DeleteAllExceptScheduled();
                    break;
                case "Create":
                    switch (this.SubSelection)
                    {
                        case "Clear":
                            this.Model.CreateClear(this.NumberToCreate);
                            break;
                        case "Append":
                            this.Model.CreateAppend(this.NumberToCreate);
                            break;
                        case "Insert":
                            this.Model.CreateInsert(this.NumberToCreate);
                            break;
                    }

                    break;
            }

            // The dialog closes with null parameters whichever action ran.
            this.RaiseRequestClose(null);
        }

        private void OnCancel(object arg)
        {
            // Cancel closes the same way as OK, so the closing result does not tell the two apart.
            this.RaiseRequestClose(null);
        }

        private void AssertCanExecuteChanges()
        {
            this.SubSelctionCommand.ReEvaluateCanExecutCommand(this.Dispatcher);
        }
    }
}
