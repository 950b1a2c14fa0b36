namespace CalroVex.MercuryCommonViewModels.ViewModel
{
    #region Using Directives

    using MercuryCommonTestService;
    using MercuryCommonTestService.Model;
    using MercuryCommonTestService.Model.Enums;
    using PrismUtility;
    using System.Windows.Input;
    using MercuryCommonNotificationService;

    #endregion

    /// <summary>
    /// Provides an instance of the CustomViewModel Class.
    /// </summary>
    internal class CustomViewModel : ViewModel<ITestService>, ICustomViewModel
    {
        #region Fields
        private INotificationService _notificationService;
        #endregion
       #region Constructors

        /// <summary>
        /// Initializes a new instance of the CustomViewModel class.
        /// </summary>
        public CustomViewModel()
        {
            this.EditCommand = new StrongDelegateCommand<object>(this.OnEdit, this.CanEdit);
            _notificationService = this.Resolve<INotificationService>();
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets the edit command
        /// </summary>
        /// <value>Delegate command</value>
        public ICommand EditCommand { get; private set; }
        #endregion
        #region Methods
        /// <summary>
        /// Called when the user clicks the edit button.
        /// </summary>
        /// <param name="arg">Unused Parameter of type Object.</param>
        private void OnEdit(object arg)
        {
            // Can't edit invalid segments
            if (Model.IsEditingSegments)
            {
                // Changes have already been applied, so revalidate the procedure
                ((ICurrenTestSupport)Model).Current.Procedure.Validate(false);
                // If validation fails, editing stays open and nothing is logged or applied, so the
                // user must correct the segments before Apply succeeds.
                if (!((ICurrenTestSupport)Model).Current.Procedure.IsValid)
                {
                    return;
                }

                //Log that the apply button was pressed.
                _notificationService.LogDebugButtonPressMessage("Apply segment list button pressed", false, null);
                // Toggle to Apply
                Model.ApplyEdit(SegmentCollection.Read);
                ((ICurrenTestSupport)Model).NotifyCurrent();

            }
            else
            {
                //Log that the edit button was pressed.
                _notificationService.LogDebugButtonPressMessage("Edit segment list button pressed", false, null);
                // Toggle to Edit
                Model.BeginEdit(SegmentCollection.Read);
                ((ICurrenTestSupport)Model).NotifyCurrent();
            }
        }
        /// <summary>
        /// Called by WPF ICommand Invocation protocol to determine whether button should be enabled.
        /// </summary>
        /// <param name="arg">Unused Parameter of type Object.</param>
        /// <returns>True(edit button enabled) otherwise false.</returns>
        private bool CanEdit(object arg)
        {
            // Allow Edit or Apply
            return true;
        }
        #endregion
    }
}
