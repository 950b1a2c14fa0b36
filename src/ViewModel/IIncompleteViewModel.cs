/*
 * Declares a test-service view model for incomplete tests. It adds the instrument and a reset
 * command to the base test view model contract.
 */
namespace CalroVex.MercuryCommonViewModels.ViewModel
{
    #region Client Services
    using System;
    using System.ComponentModel;
    using System.Windows.Input;
    using CalroVex.InstrumentSupport;
    using CalroVex.PrismUtility;
    using CalroVex.MercuryCommonTestService;
    #endregion

    public interface IIncompleteViewModel : IBaseTestViewModel, IViewModel<ITestService>, INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Gets the instrument service.
        /// </summary>
        /// <value>
        /// The instrument service.
        /// </value>
        IMercuryInstrument InstrumentService { get; }

        /// <summary>
        /// This is the only command this interface adds.
        /// </summary>
        ICommand ResetCommand { get; }
    }
}
