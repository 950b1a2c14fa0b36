/*
 * Declares a queued-tests view model with commands to save, read, reset and create sequences. It
 * exposes instrument and scheduling services and fills a field across tests.
 */
namespace CalroVex.MercuryCommonViewModels.ViewModel
{
    #region Client Services
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows.Input;
    using CalroVex.InstrumentSupport;
    using CalroVex.MercuryCommonSchedulingService;
    using CalroVex.MercuryCommonTestService.Model;
    using CalroVex.PrismUtility;
    using CalroVex.MercuryCommonTestService;
    #endregion

    public interface IQueuedViewModel : IBaseTestViewModel, IViewModel<ITestService>, INotifyPropertyChanged, IDisposable
    {
        ICommand SaveSequenceCommand { get; }
        ICommand ReadSequenceCommand { get; }
        ICommand ResetCommand        { get; }
        ICommand CreateNewCommand { get; }

        IMercuryInstrument InstrumentService { get; }
        ISchedulingService SchedulingService { get; }

        /// <summary>
        /// The field named by the string is filled from the selected test, and the fill type
        /// chooses how.
        /// </summary>
        void FillField(string field, Test selected, FillType fill);
        /// <summary>
        /// This overload takes an explicit list of target rows instead of a fill type.
        /// </summary>
        void FillField(string field, Test selected, List<Test> rows);

        /// <summary>
        /// A plain EventHandler with no extra event data.
        /// </summary>
        event EventHandler AbandonEdits;
    }
}
