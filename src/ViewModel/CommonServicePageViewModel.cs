/*
 * Holds two per-type stores: the editable rows the eight table properties expose, and separate
 * copies of the tables as last read from or sent to the instrument. Initialize must run first,
 * once Model is set, because it fills both stores from the GDM; until then the table properties
 * return null. Apply turns the selected rows into a table, sends it and keeps a copy. Reset
 * rebuilds the selected rows from that copy, and CsvFile writes every shown row to a file.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Input;
using CalroVex.InstrumentSupport;
using CalroVex.MercuryCommonApplicationService;
using CalroVex.MercuryCommonCalibrationService;
using CalroVex.MercuryCommonSignalsService;
using CalroVex.MercuryCommonTestService;
using CalroVex.PrismUtility;
using CalroVex.ThermalResources.Properties;

namespace CalroVex.MercuryCommonViewModels.ViewModel
{
    /// <summary>
    /// Service page that shows the instrument GDM's eight flow calibration tables as editable
    /// rows, sends one of them back to the instrument, resets it, and writes all of them to a
    /// .csv file.
    /// </summary>
    public class CommonServicePageViewModel : ViewModel<IMercuryInstrument>, ICommonServicePageViewModel
    {
        /// <summary>
        /// Shown rows per table type. A type that has not been set gives null through Rows.
        /// </summary>
        private readonly Dictionary<DisplayPanelTypes, ObservableCollection<GdmCalTableRepresentation>> _tables =
            new Dictionary<DisplayPanelTypes, ObservableCollection<GdmCalTableRepresentation>>();
        /// <summary>
        /// Instrument-side copies used by Reset. Rows are new objects built from these pairs, so
        /// editing a row never changes a copy here.
        /// </summary>
        private readonly Dictionary<DisplayPanelTypes, Dictionary<float, int>> _instrumentTables =
            new Dictionary<DisplayPanelTypes, Dictionary<float, int>>();
        private string _instrumentSerialNumber;
        private DisplayPanelTypes _typeToSend;

        /// <summary>
        /// Services are resolved from the container at construction, and each command is bound to
        /// its handler here.
        /// </summary>
        public CommonServicePageViewModel()
        {
            ApplicationService = Resolve<IApplicationService>();
            CalibrationService = Resolve<ICalibrationService>();
            SignalService = Resolve<ISignalsService>();
            TestService = Resolve<ITestService>();
            Apply = new StrongDelegateCommand<object>(OnApply);
            Reset = new StrongDelegateCommand<object>(OnReset);
            CsvFile = new StrongDelegateCommand<object>(OnCsvFile);
        }

        public ICommand Apply { get; private set; }
        public ICommand Reset { get; private set; }
        public ICommand CsvFile { get; private set; }

        public string InstrumentSerialNumber
        {
            get { return _instrumentSerialNumber; }
            set { SetProperty(ref _instrumentSerialNumber, value, nameof(InstrumentSerialNumber)); }
        }

        public IApplicationService ApplicationService { get; }
        public ICalibrationService CalibrationService { get; }
        public ISignalsService SignalService { get; }
        public ITestService TestService { get; }

        /// <summary>
        /// SetRows raises PropertyChanged with the enum member's name, which matches each
        /// property's name. Renaming either one on its own stops the view from updating.
        /// </summary>
        public ObservableCollection<GdmCalTableRepresentation> BaseNitrogen { get => Rows(DisplayPanelTypes.BaseNitrogen); set => SetRows(DisplayPanelTypes.BaseNitrogen, value); }
        public ObservableCollection<GdmCalTableRepresentation> BaseHelium { get => Rows(DisplayPanelTypes.BaseHelium); set => SetRows(DisplayPanelTypes.BaseHelium, value); }
        public ObservableCollection<GdmCalTableRepresentation> SampleNitrogen { get => Rows(DisplayPanelTypes.SampleNitrogen); set => SetRows(DisplayPanelTypes.SampleNitrogen, value); }
        public ObservableCollection<GdmCalTableRepresentation> SampleHelium { get => Rows(DisplayPanelTypes.SampleHelium); set => SetRows(DisplayPanelTypes.SampleHelium, value); }
        public ObservableCollection<GdmCalTableRepresentation> WetLine1Nitrogen { get => Rows(DisplayPanelTypes.WetLine1Nitrogen); set => SetRows(DisplayPanelTypes.WetLine1Nitrogen, value); }
        public ObservableCollection<GdmCalTableRepresentation> WetLine2Nitrogen { get => Rows(DisplayPanelTypes.WetLine2Nitrogen); set => SetRows(DisplayPanelTypes.WetLine2Nitrogen, value); }
        public ObservableCollection<GdmCalTableRepresentation> DryLine1Nitrogen { get => Rows(DisplayPanelTypes.DryLine1Nitrogen); set => SetRows(DisplayPanelTypes.DryLine1Nitrogen, value); }
        public ObservableCollection<GdmCalTableRepresentation> DryLine2Nitrogen { get => Rows(DisplayPanelTypes.DryLine2Nitrogen); set => SetRows(DisplayPanelTypes.DryLine2Nitrogen, value); }

        /// <summary>
        /// These setters store the given dictionary as it is and raise no PropertyChanged; whatever
        /// is stored becomes what Reset restores.
        /// </summary>
        public Dictionary<float, int> InstrumentBaseNitrogen { get => InstrumentTable(DisplayPanelTypes.BaseNitrogen); set => _instrumentTables[DisplayPanelTypes.BaseNitrogen] = value; }
        public Dictionary<float, int> InstrumentBaseHelium { get => InstrumentTable(DisplayPanelTypes.BaseHelium); set => _instrumentTables[DisplayPanelTypes.BaseHelium] = value; }
        public Dictionary<float, int> InstrumentSampleNitrogen { get => InstrumentTable(DisplayPanelTypes.SampleNitrogen); set => _instrumentTables[DisplayPanelTypes.SampleNitrogen] = value; }
        public Dictionary<float, int> InstrumentSampleHelium { get => InstrumentTable(DisplayPanelTypes.SampleHelium); set => _instrumentTables[DisplayPanelTypes.SampleHelium] = value; }
        public Dictionary<float, int> InstrumentWetLine1Nitrogen { get => InstrumentTable(DisplayPanelTypes.WetLine1Nitrogen); set => _instrumentTables[DisplayPanelTypes.WetLine1Nitrogen] = value; }
        public Dictionary<float, int> InstrumentWetLine2Nitrogen { get => InstrumentTable(DisplayPanelTypes.WetLine2Nitrogen); set => _instrumentTables[DisplayPanelTypes.WetLine2Nitrogen] = value; }
        public Dictionary<float, int> InstrumentDryLine1Nitrogen { get => InstrumentTable(DisplayPanelTypes.DryLine1Nitrogen); set => _instrumentTables[DisplayPanelTypes.DryLine1Nitrogen] = value; }
        public Dictionary<float, int> InstrumentDryLine2Nitrogen { get => InstrumentTable(DisplayPanelTypes.DryLine2Nitrogen); set => _instrumentTables[DisplayPanelTypes.DryLine2Nitrogen] = value; }

        public DisplayPanelTypes TypeToSend
        {
            get { return _typeToSend; }
            set { SetProperty(ref _typeToSend, value, nameof(TypeToSend)); }
        }

        /// <summary>
        /// Reads the eight tables from the instrument's GDM and shows each as rows.
        /// </summary>
        public void Initialize()
        {
            // Enum.GetValues walks all eight members in declaration order, so every table is read.
            foreach (DisplayPanelTypes type in System.Enum.GetValues(typeof(DisplayPanelTypes)))
            {
                // Copies the GDM's table so that the kept copy is not the object the GDM holds.
                _instrumentTables[type] = new Dictionary<float, int>(GdmTable(type));
                // One row per pair, in the dictionary's enumeration order.
                SetRows(type, ToRows(_instrumentTables[type]));
            }
            // Also the default file name that CsvFile offers.
            InstrumentSerialNumber = Model.SerialNumber;
        }

        private ObservableCollection<GdmCalTableRepresentation> Rows(DisplayPanelTypes type)
        {
            return _tables.TryGetValue(type, out var rows) ? rows : null;
        }

        private void SetRows(DisplayPanelTypes type, ObservableCollection<GdmCalTableRepresentation> rows)
        {
            _tables[type] = rows;
            RaisePropertyChanged(type.ToString());
        }

        private Dictionary<float, int> InstrumentTable(DisplayPanelTypes type)
        {
            return _instrumentTables.TryGetValue(type, out var table) ? table : null;
        }

        private static ObservableCollection<GdmCalTableRepresentation> ToRows(Dictionary<float, int> table)
        {
            // For example, {10: 512, 20: 1030} gives two rows, (10, 512) and (20, 1030).
            return new ObservableCollection<GdmCalTableRepresentation>(table.Select(pair => new GdmCalTableRepresentation(pair.Key, pair.Value)));
        }

        /// <summary>
        /// The instrument GDM's table of the given type.
        /// </summary>
        private Dictionary<float, int> GdmTable(DisplayPanelTypes type)
        {
            // Any value no case matches, including an undefined cast such as (DisplayPanelTypes)8,
            // falls to the DryLine2 table.
            switch (type)
            {
                case DisplayPanelTypes.BaseNitrogen: return Model.GDM.BaseNitrogenFlowCalTable;
                case DisplayPanelTypes.BaseHelium: return Model.GDM.BaseHeliumFlowCalTable;
                case DisplayPanelTypes.SampleNitrogen: return Model.GDM.SampleNitrogenFlowCalTable;
                case DisplayPanelTypes.SampleHelium: return Model.GDM.SampleHeliumFlowCalTable;
                case DisplayPanelTypes.WetLine1Nitrogen: return Model.GDM.WetLine1NitrogenFlowCalTable;
                case DisplayPanelTypes.WetLine2Nitrogen: return Model.GDM.WetLine2NitrogenFlowCalTable;
                case DisplayPanelTypes.DryLine1Nitrogen: return Model.GDM.DryLine1NitrogenFlowCalTable;
                default: return Model.GDM.DryLine2NitrogenFlowCalTable;
            }
        }

        /// <summary>
        /// Sends a table to the instrument's GDM in place of the one of the given type.
        /// </summary>
        private void SendGdmTable(DisplayPanelTypes type, Dictionary<float, int> table)
        {
            // Uses the same case-to-table mapping as GdmTable, so the two switches must be changed
            // together.
            switch (type)
            {
                case DisplayPanelTypes.BaseNitrogen: Model.GDM.BaseNitrogenFlowCalTable = table; break;
                case DisplayPanelTypes.BaseHelium: Model.GDM.BaseHeliumFlowCalTable = table; break;
                case DisplayPanelTypes.SampleNitrogen: Model.GDM.SampleNitrogenFlowCalTable = table; break;
                case DisplayPanelTypes.SampleHelium: Model.GDM.SampleHeliumFlowCalTable = table; break;
                case DisplayPanelTypes.WetLine1Nitrogen: Model.GDM.WetLine1NitrogenFlowCalTable = table; break;
                case DisplayPanelTypes.WetLine2Nitrogen: Model.GDM.WetLine2NitrogenFlowCalTable = table; break;
                case DisplayPanelTypes.DryLine1Nitrogen: Model.GDM.DryLine1NitrogenFlowCalTable = table; break;
                default: Model.GDM.DryLine2NitrogenFlowCalTable = table; break;
            }
        }

        /// <summary>
        /// Builds the table chosen by TypeToSend from its rows, sends it to the instrument and keeps
        /// it as the instrument's table. Two rows with the same flow are reported to the user and
        /// nothing is sent, as the instrument keys its table by flow.
        /// </summary>
        private void OnApply(object arg)
        {
            // Flows are compared as exact floats. For rows with flows 10, 20 and 10, the group for
            // 10 has two rows and is reported. Only the first such group is named, and the check
            // is needed because ToDictionary throws ArgumentException on a duplicate key.
            var duplicate = Rows(TypeToSend).GroupBy(row => row.Flow).FirstOrDefault(group => group.Count() > 1);
            if (duplicate != null)
            {
                ApplicationService.PostTAMessageBox(Resources.StringWarning_, string.Format(Resources.DuplicateFlowInTable, duplicate.Key),
                    SystemWindowsForms.MessageBoxButtons.OK, SystemWindowsForms.MessageBoxIcon.Warning);
                return;
            }
            // Throws on a null Rows result, so the table must have been loaded by Initialize
            // first.
            var table = Rows(TypeToSend).ToDictionary(row => row.Flow, row => row.Value);
            SendGdmTable(TypeToSend, table);
            // A new copy is stored, so Reset afterwards restores the values just sent, not those
            // read at Initialize.
            _instrumentTables[TypeToSend] = new Dictionary<float, int>(table);
        }

        /// <summary>
        /// Puts the rows of the table chosen by TypeToSend back to the instrument's values.
        /// </summary>
        private void OnReset(object arg)
        {
            // Replaces the whole collection rather than editing rows, so PropertyChanged makes the
            // view rebind. It throws KeyNotFoundException if Initialize has not filled the copy.
            SetRows(TypeToSend, ToRows(_instrumentTables[TypeToSend]));
        }

        /// <summary>
        /// Writes the eight tables, as shown, to a .csv file the user picks.
        /// </summary>
        private void OnCsvFile(object arg)
        {
            // The suggested name is the serial number followed by .csv.
            using (var dialog = new SaveFileDialog { Filter = "CSV files (*.csv)|*.csv", FileName = $"{InstrumentSerialNumber}.csv" })
            {
                // Cancelling the dialog writes nothing.
                if (dialog.ShowDialog() != DialogResult.OK)
                {
                    return;
                }
                var lines = new List<string> { "Table,Flow,Value" };
                foreach (var table in _tables)
                {
                    // InvariantCulture keeps a '.' decimal point, so a comma can only be a
                    // separator, as in BaseNitrogen,12.5,512. Tables appear in the dictionary's
                    // enumeration order.
                    lines.AddRange(table.Value.Select(row => string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}", table.Key, row.Flow, row.Value)));
                }
                // WriteAllLines replaces any existing file of that name.
                File.WriteAllLines(dialog.FileName, lines);
            }
        }
    }
}
