/*
 * Contract for the add cal set view model: cancel and save commands, the cal set being saved, a
 * settable instrument service and a list of descriptions.
 */
using System.Collections.Generic;
using System.Windows.Input;
using CalroVex.InstrumentSupport;
using CalroVex.MercuryCommonCalibrationService;
using CalroVex.PrismUtility;

namespace CalroVex.MercuryCommonViewModels.ViewModel
{
    public interface ICalSetAddViewModel : IViewModel<ICalibrationService>
    {
        ICommand Cancel { get; }
        ICommand SaveSet { get; }
        ICalSet CalSetToSave { get; }
        IMercuryInstrument InstrumentService { get; set; }
        List<string> Descriptions { get; }
    }
}
