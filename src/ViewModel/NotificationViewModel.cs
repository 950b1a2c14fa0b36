/*
 * Binds a view model to the notification service through its generic base and adds no members.
 */
using CalroVex.MercuryCommonNotificationService;
using CalroVex.PrismUtility;

namespace CalroVex.MercuryCommonViewModels.ViewModel
{
    internal class NotificationViewModel : ViewModel<INotificationService>, INotificationViewModel
    {
        public NotificationViewModel()
        {
        }
    }
}
