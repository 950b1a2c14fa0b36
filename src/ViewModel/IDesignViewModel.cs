/*
 * Extends the base test view model with commands to save, read, reset and create sequences, the
 * instrument and scheduling services, field filling and an AbandonEdits event.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using CalroVex.InstrumentSupport;
using CalroVex.MercuryCommonSchedulingService;
using CalroVex.MercuryCommonTestService.Model;

namespace CalroVex.MercuryCommonViewModels.ViewModel
{
    public interface IDesignViewModel : IBaseTestViewModel
    {
        ICommand SaveSequenceCommand { get; }
        ICommand ReadSequenceCommand { get; }
        ICommand ResetCommand { get; }
        IMercuryInstrument InstrumentService { get; }
        ISchedulingService SchedulingService { get;  }
        ICommand CreateNewCommand { get; }

        /// <summary>
        /// Two overloads: one fills a field from the selected test using a FillType mode, the other
        /// fills it across the given rows.
        /// </summary>
        void FillField(string field, Test selected, FillType fill);
        void FillField(string field, Test selected, List<Test> rows);

        event EventHandler AbandonEdits;
    }
}
