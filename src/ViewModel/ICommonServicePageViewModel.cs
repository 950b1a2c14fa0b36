/*
 * Contract for a service page view model over the instrument. It exposes Apply, Reset and CsvFile
 * commands, the application, calibration, signals and test services, the instrument serial number,
 * and eight paired tables. Each GdmCalTableRepresentation collection has a Dictionary<float, int>
 * of the same name prefixed with Instrument.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using CalroVex.InstrumentSupport;
using CalroVex.MercuryCommonApplicationService;
using CalroVex.MercuryCommonCalibrationService;
using CalroVex.MercuryCommonSignalsService;
using CalroVex.MercuryCommonTestService;
using CalroVex.PrismUtility;

namespace CalroVex.MercuryCommonViewModels.ViewModel
{
    public interface ICommonServicePageViewModel : IViewModel<IMercuryInstrument>
    {
        ICommand Apply { get; }
        ICommand Reset { get; }
        ICommand CsvFile { get; }

        string InstrumentSerialNumber { get; set; }
        IApplicationService ApplicationService { get; }
        ICalibrationService CalibrationService { get; }
        ISignalsService SignalService { get; }
        ITestService TestService { get; }
        /// <summary>
        /// Bindable table rows, one collection for each base, sample, wet line and dry line gas
        /// combination named here.
        /// </summary>
        ObservableCollection<GdmCalTableRepresentation> BaseNitrogen { get; set; }
        ObservableCollection<GdmCalTableRepresentation> BaseHelium { get;  set; }
        ObservableCollection<GdmCalTableRepresentation> SampleNitrogen { get; set; }
        ObservableCollection<GdmCalTableRepresentation> SampleHelium { get; set; }
        ObservableCollection<GdmCalTableRepresentation> WetLine1Nitrogen { get; set; }
        ObservableCollection<GdmCalTableRepresentation> WetLine2Nitrogen { get; set; }
        ObservableCollection<GdmCalTableRepresentation> DryLine1Nitrogen { get;  set; }
        ObservableCollection<GdmCalTableRepresentation> DryLine2Nitrogen { get; set; }
        /// <summary>
        /// Instrument-side counterparts keyed by float with int values; their names mirror the
        /// collections above.
        /// </summary>
        Dictionary<float, int> InstrumentBaseNitrogen { get; set; }
        Dictionary<float, int> InstrumentBaseHelium { get; set; }
        Dictionary<float, int> InstrumentSampleNitrogen { get; set; }
        Dictionary<float, int> InstrumentSampleHelium { get; set; }
        Dictionary<float, int> InstrumentWetLine1Nitrogen { get; set; }
        Dictionary<float, int> InstrumentWetLine2Nitrogen { get; set; }
        Dictionary<float, int> InstrumentDryLine1Nitrogen { get; set; }
        Dictionary<float, int> InstrumentDryLine2Nitrogen { get; set; }
        DisplayPanelTypes TypeToSend { get; set; }

        void Initialize();
    }
}
