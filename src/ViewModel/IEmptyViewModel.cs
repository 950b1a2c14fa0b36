namespace CalroVex.MercuryCommonViewModels.ViewModel
{
    #region Client Services
    using System;
    using System.ComponentModel;
    using CalroVex.PrismUtility;
    using CalroVex.MercuryCommonTestService;
    #endregion

    /// <summary>
    /// View model with no behaviour of its own, with the test service as its model.
    /// </summary>
    public interface IEmptyViewModel : IViewModel<ITestService>, INotifyPropertyChanged, IDisposable
    {
    }
}
