namespace CalroVex.MercuryCommonViewModels.ViewModel
{
    #region Using Directives

    using System.ComponentModel;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using MercuryCommonTestService;
    using MercuryCommonTestService.Model;
    using MercuryCommonTestService.Model.Enums;
    using PrismUtility;
    using MercuryCommonExecutionService;
    using MercuryCommonNotificationService;
    using InstrumentSupport;
    using PublicInterfaces.Guardian;
    using ThermalResources.Properties;
    using Prism.Services.Dialogs;

    #endregion

    /// <summary>
    /// View model for the Modify Running Method panel, which edits the Running segment collection
    /// while a procedure runs, unlike CustomViewModel, which edits the Read collection.
    /// </summary>
    internal class RunningMethodCustomViewModel : ViewModel<ITestService>, IRunningMethodCustomViewModel
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the RunningMethodCustomViewModel class.
        /// </summary>
        public RunningMethodCustomViewModel()
        {
            this.EditCommand = new StrongDelegateCommand<object>(this.OnEdit, this.CanEdit);
            this.CancelCommand = new StrongDelegateCommand<object>(this.OnCancel, this.CanCancel);
            this.ShowProcedureCommand = new StrongDelegateCommand<object>(this.OnShowProcedureCommand);
            this.PopupSegmentsCommand = new StrongDelegateCommand<object>(this.OnPopupSegments, this.CanPopupSegments);

            NotificationService = this.Resolve<INotificationService>();
            ExecutionService = this.Resolve<IExecutionService>();
            DialogService = this.Resolve<IDialogService>();

            // New pattern to handle Model.PropertyChanged event
            ExecutionService.PropertyChanged += this.ExecutionService_PropertyChanged;
            // Two handlers watch Model changes: this one and the Model_OnPropertyChanged override;
            // each raises different notifications for RunningSegmentCollection.
            this.Model.PropertyChanged += this.ModelOnPropertyChanged;
        }

        private void ModelOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            if (propertyChangedEventArgs.PropertyName == "RunningSegmentCollection")
            {
                // CanEdit inspects the running segments for errors, so a replaced collection must
                // re-query the edit button.
                StrongDelegateCommandHelper.ReEvaluateCanExecutCommand(EditCommand, Dispatcher);
            }
        }

        private void ExecutionService_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The handler body is queued to a background task, so the event thread does not wait
            // on it; the command re-evaluation takes the Dispatcher so the UI refresh can be
            // marshalled.
            Task.Factory.StartNew(() =>
            {
                switch (e.PropertyName)
                {
                    case "ProcedureRunStatus":
                        this.RaisePropertyChanged("AllowEdit");
                        // AllowEdit and CanEdit both depend on ProcedureRunStatus, so a status
                        // change must refresh the binding and the button's enabled state together.
                        StrongDelegateCommandHelper.ReEvaluateCanExecutCommand(this.EditCommand, this.Dispatcher);
                        break;
                }
            });
        }

        #endregion

        #region Methods

        /// <summary>
        /// Default override for handle running method change
        /// </summary>
        /// <param name="sender">Instance of ITestService</param>
        /// <param name="e">Details about the PropertyChanged event</param>
        protected override void Model_OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.Model_OnPropertyChanged(sender, e);

            switch (e.PropertyName)
            {
                case "RunningSegmentCollection":
                    // IsRunning is derived from RunningSegmentCollection being non-null, so it
                    // must be raised whenever that collection changes.
                    this.RaisePropertyChanged("IsRunning");
                    break;
                default:
                    // Do nothing
                    break;
            }
        }

        /// <summary>
        /// Called when the user clicks the edit button.
        /// </summary>
        /// <param name="arg">Unused Parameter of type Object.</param>
        private void OnEdit(object arg)
        {
            // One command toggles Edit and Apply: while running segments are being edited, a press
            // applies them, otherwise it starts editing.
            if (((IRunningTestSupport)Model).IsEditingRunningSegments)
            {
                //Log that the apply button was pressed.
                NotificationService.LogDebugButtonPressMessage("Apply Segment List pressed on Modify Running Method in the Control Panel", false, null);
                // Running segments with errors are not applied; editing stays open.
                if (((IRunningTestSupport)Model).RunningSegmentCollection.Any(x => x.HasErrors))
                    return;
                Model.ApplyEdit(SegmentCollection.Running);
            }
            else
            {
                //Log that the edit button was pressed.
                NotificationService.LogDebugButtonPressMessage("Edit Segment List pressed on Modify Running Method in the Control Panel", false, null);
                Model.BeginEdit(SegmentCollection.Running);
            }
        }

        /// <summary>
        /// Called by WPF ICommand Invocation protocol to determine whether button should be enabled.
        /// </summary>
        /// <param name="arg">Unused Parameter of type Object.</param>
        /// <returns>True(edit button enabled) otherwise false.</returns>
        private bool CanEdit(object arg)
        {
            // Disallow when running and any segments are invalid
            if (((IRunningTestSupport)Model).RunningSegmentCollection != null && ((IRunningTestSupport)Model).RunningSegmentCollection.Any(x => x.HasErrors))
            {
                // A null running collection skips this check and falls through to the entitlement
                // and run-status test.
                return false;
            }

            // Allow when entitled and procedure is running
            return Model.ApplicationService.Guardian.CurrentUser.IsEnabled(SettingConstants.ModifyRunningMethodSettingGuid) && this.ExecutionService.ProcedureRunStatus == MercuryProcedureRunStatus.Running;
        }

        /// <summary>
        /// Called when the user clicks the cancel button.
        /// </summary>
        /// <param name="arg">Unused Parameter of type Object.</param>
        private void OnCancel(object arg)
        {
            //Log that the cancel button was pressed.
            NotificationService.LogDebugButtonPressMessage("Cancel Modify Segment List pressed on Modify Running Method in the Control Panel", false, null);
            Model.CancelEdit(SegmentCollection.Running);
        }

        /// <summary>
        /// Called by WPF ICommand Invocation protocol to determine whether button should be enabled.
        /// </summary>
        /// <param name="arg">Unused Parameter of type Object.</param>
        /// <returns>True(cancel button enabled) otherwise false.</returns>
        private bool CanCancel(object arg)
        {
            return true;
        }

        /// <summary>
        /// Called to switch to experiments view
        /// </summary>
        /// <param name="arg">Unused Parameter of type Object.</param>
        private void OnShowProcedureCommand(object arg)
        {
            Model.ApplicationService.SetTriosViewContext("Experiments");
        }

        /// <summary>
        /// Called to show the segment selection dialog
        /// </summary>
        /// <param name="arg">Unused Parameter of type Object.</param>
        private void OnPopupSegments(object arg)
        {
            // The dialog title is passed as a "title=" query-style parameter; the result callback
            // is empty, so the dialog's outcome is not handled here.
            this.DialogService.ShowDialog("RunningMethodSegmentSelectionDialog", new DialogParameters($"title=" + Resources.SelectSegments), (r) => {} );
        }

        /// <summary>
        /// Called by WPF ICommand Invocation protocol to determine whether button should be enabled.
        /// </summary>
        /// <param name="arg">Unused Parameter of type Object.</param>
        /// <returns>Always true</returns>
        private bool CanPopupSegments(object arg)
        {
            return true;
        }

        #endregion

        #region Properties
        /// <summary>
        /// Gets the ExecutionService Service
        /// </summary>
        /// <value>ExecutionService</value>
        public IExecutionService ExecutionService
        {
            get;
            protected set;
        }

        /// <summary>
        /// Notification Service
        /// </summary>
        public INotificationService NotificationService { get; protected set; }

        /// <summary>
        /// Gets the DialogService.
        /// </summary>
        /// <value>DialogService.</value>
        public IDialogService DialogService { get; }

        /// <summary>
        /// Gets the Edit command
        /// </summary>
        /// <value>Delegate command</value>
        public ICommand EditCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the Skip command of the ExecutionService
        /// </summary>
        public ICommand SkipCommand => this.ExecutionService.Skip;

        /// <summary>
        /// Gets the Cancel command
        /// </summary>
        /// <value>Delegate command</value>
        public ICommand CancelCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the ShowProcedureCommand command
        /// </summary>
        public ICommand ShowProcedureCommand { get; private set; }

        /// <summary>
        /// Gets the PopupSegmentsCommand command
        /// </summary>
        public ICommand PopupSegmentsCommand { get; private set; }

        /// <summary>
        /// Gets whether a running segment collection exists
        /// </summary>
        public bool IsRunning => ((IRunningTestSupport)Model).RunningSegmentCollection != null;

        /// <summary>
        /// Gets whether edit should be allowed
        /// </summary>
        public bool AllowEdit => this.ExecutionService.ProcedureRunStatus == MercuryProcedureRunStatus.Running;
        #endregion
    }
}
