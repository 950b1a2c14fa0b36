using Prism.Services.Dialogs;
using CalroVex.InstrumentSupport;
using CalroVex.MercuryCommonApplicationService;
using CalroVex.MercuryCommonNotificationService;
using CalroVex.MercuryCommonSchedulingService;
using CalroVex.MercuryCommonTestService;
using CalroVex.MercuryCommonTestService.Model;
using CalroVex.MercuryCommonTestService.Model.Enums;
using CalroVex.PrismUtility;
using CalroVex.ThermalResources.Properties;

namespace CalroVex.MercuryCommonViewModels.ViewModel.Scheduling
{
    /// <summary>
    /// ViewModel class in charge of user inputs to add a Test(s). The View is called when there is "Add" command.
    /// </summary>
    public class SchedulingAddViewModel : DialogAwareViewModel<ISchedulingService>, ISchedulingAddViewModel
    {
        private INotificationService _notificationService;

        private readonly IApplicationService _applicationService;


        private IMercuryInstrument _instrumentService;

        public IMercuryInstrument InstrumentService
        {
            get => this._instrumentService;
            set
            {
                this._instrumentService = value;
                this.RaisePropertyChanged(nameof(InstrumentService));
            }
        }


        /// <summary>
        /// This function is implemented from the interface <see cref="ISchedulingAddViewModel"/>
        /// </summary>
        public void RequestCloseDialog()
        {
            this.RaiseRequestClose(null);
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="SchedulingAddViewModel" /> class.
        /// </summary>
        public SchedulingAddViewModel(IApplicationService appService)
        {
            this._applicationService = appService;
            this._notificationService = this.Resolve<INotificationService>();
            this.InstrumentService = this.Resolve<IMercuryInstrument>();
        }

        public override void OnDialogOpened(IDialogParameters parameters)
        {
            base.OnDialogOpened(parameters);
        }

        public override void OnDialogClosed() {
            base.OnDialogClosed();
        }
    }
}
