namespace CalroVex.MercuryCommonViewModels.ViewModel
{
    #region Client Services
    using System;
    using System.ComponentModel;
    using CalroVex.PrismUtility;
    using CalroVex.MercuryCommonNotificationService;
    #endregion

    /// <summary>
    /// Holds the notification service as its model.
    /// </summary>
    public interface INotificationViewModel : IViewModel<INotificationService>, INotifyPropertyChanged, IDisposable
    {
    }
}
