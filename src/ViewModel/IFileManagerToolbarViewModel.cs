/*
 * Contract for a file manager toolbar over the test service, exposing the execution, notification
 * and application services plus reset and save-sequence commands.
 */
using System.Windows.Input;
using CalroVex.MercuryCommonApplicationService;
using CalroVex.MercuryCommonExecutionService;
using CalroVex.MercuryCommonNotificationService;
using CalroVex.MercuryCommonTestService;
using CalroVex.PrismUtility;

namespace CalroVex.MercuryCommonViewModels.ViewModel
{
    public interface IFileManagerToolbarViewModel : IViewModel<ITestService>
    {
        IExecutionService ExecutionService { get; }
        ICommand ResetCommand { get; }
        INotificationService NotificationService { get; }
        IApplicationService ApplicationService { get; }
        ICommand SaveSequenceCommand { get;  }
    }
}
