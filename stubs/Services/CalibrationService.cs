// Stand-in for the maker's calibration service (outside code, not available): a small working
// replacement, called members only. It keeps the calibrations known to the application, the user's
// calibration sets (a plain file in the instrument folder) and the default set, which follows the
// calibrations applied on the instrument.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using CalroVex.InstrumentMercury.Nodes;
using CalroVex.InstrumentSupport;
using CalroVex.MercuryCommonApplicationService;
using CalroVex.MercuryCommonCalibrationService.Enums;

namespace CalroVex.MercuryCommonCalibrationService
{
    /// <summary>Kinds of calibration an instrument holds, one of each at a time.</summary>
    public enum CalibrationTypes
    {
        Component,
        Instrument,
        Temperature,
        Weight,
    }

    /// <summary>Names of calibration types for display.</summary>
    public static class CalibrationTypesClass
    {
        /// <summary>The type's name as words.</summary>
        public static string GetCalibrationTypeLocalizedString(CalibrationTypes type)
        {
            return MercuryCommonTestService.TextFormat.Words(type.ToString());
        }
    }

    /// <summary>A calibration as the instrument sends and takes it.</summary>
    public class CalibrationResponse : ICalibrationResponse
    {
        public CalibrationResponse(CalibrationTypes calibrationType, Guid guid, bool isValid)
        {
            CalibrationType = calibrationType;
            GUID = guid;
            IsValid = isValid;
        }

        public CalibrationTypes CalibrationType { get; }

        public Guid GUID { get; }

        public bool IsValid { get; }
    }

    /// <summary>A calibration known to the application.</summary>
    public interface ICalibrationSummaryBase
    {
        ICalibrationResponse InstrumentResponse { get; }

        /// <summary>True while this calibration is the one applied on the instrument for its type.</summary>
        bool IsApplied { get; set; }

        DateTime Date { get; }
    }

    public class CalibrationSummary : ICalibrationSummaryBase, INotifyPropertyChanged
    {
        private bool _isApplied;

        public CalibrationSummary(ICalibrationResponse instrumentResponse, DateTime date)
        {
            InstrumentResponse = instrumentResponse;
            Date = date;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public ICalibrationResponse InstrumentResponse { get; }

        public DateTime Date { get; }

        public bool IsApplied
        {
            get => _isApplied;
            set
            {
                if (_isApplied == value)
                {
                    return;
                }

                _isApplied = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsApplied)));
            }
        }
    }

    /// <summary>A named set of calibrations: calibration type to the GUID of the calibration.</summary>
    public interface ICalSet : INotifyPropertyChanged
    {
        CalSetType Type { get; }

        string Name { get; set; }

        Dictionary<CalibrationTypes, Guid> Calibrations { get; }
    }

    public class CalSet : ICalSet
    {
        private string _name;

        public CalSet(CalSetType type, string name, Dictionary<CalibrationTypes, Guid> calibrations)
        {
            Type = type;
            _name = name;
            Calibrations = calibrations ?? new Dictionary<CalibrationTypes, Guid>();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public CalSetType Type { get; }

        public string Name
        {
            get => _name;
            set
            {
                _name = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Name)));
            }
        }

        public Dictionary<CalibrationTypes, Guid> Calibrations { get; }

        public override string ToString() => Name;
    }

    /// <summary>Reads and writes calibration set files (.tcalset).</summary>
    /// <remarks>
    /// Plain text: the first line is "tcalset 1", then one calibration a line, tab separated:
    /// type, GUID, valid (True/False), date (round-trip format).
    /// </remarks>
    public static class CalibrationSetFile
    {
        private const string Header = "tcalset 1";

        public static void Write(string path, IEnumerable<ICalibrationSummaryBase> summaries)
        {
            var lines = new List<string> { Header };
            foreach (var summary in summaries.Where(s => s?.InstrumentResponse != null))
            {
                var response = summary.InstrumentResponse;
                lines.Add(string.Join("\t",
                    response.CalibrationType.ToString(),
                    response.GUID.ToString("D"),
                    response.IsValid.ToString(CultureInfo.InvariantCulture),
                    summary.Date.ToString("o", CultureInfo.InvariantCulture)));
            }

            var folder = Path.GetDirectoryName(Path.GetFullPath(path));
            Directory.CreateDirectory(folder);
            File.WriteAllLines(path, lines);
        }

        public static List<ICalibrationSummaryBase> Read(string path)
        {
            var lines = File.ReadAllLines(path);
            if (lines.Length == 0 || lines[0] != Header)
            {
                throw new FormatException($"{path} is not a calibration set file.");
            }

            var summaries = new List<ICalibrationSummaryBase>();
            foreach (var line in lines.Skip(1).Where(l => l.Length > 0))
            {
                var parts = line.Split('\t');
                if (parts.Length != 4)
                {
                    throw new FormatException($"Bad calibration line in {path}: {line}");
                }

                var response = new CalibrationResponse(
                    (CalibrationTypes)Enum.Parse(typeof(CalibrationTypes), parts[0]),
                    Guid.Parse(parts[1]),
                    bool.Parse(parts[2]));
                summaries.Add(new CalibrationSummary(response, DateTime.Parse(parts[3], CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind)));
            }

            return summaries;
        }
    }

    /// <summary>The calibrations of the instrument as the modules see them.</summary>
    public interface ICalibrationService : INotifyPropertyChanged
    {
        /// <summary>Every calibration known to the application.</summary>
        ObservableCollection<ICalibrationSummaryBase> AllCalibrations { get; }

        /// <summary>The calibrations applied on the instrument (one per type).</summary>
        IReadOnlyList<ICalibrationSummaryBase> SelectedCalibrations { get; }

        ObservableCollection<ICalSet> UserCalibrationSets { get; }

        /// <summary>The set of the calibrations applied on the instrument.</summary>
        ICalSet DefaultCalibrationSet { get; }

        IPluginDelegate TriosPluginDelegate { get; }

        void AddCalibrationSet(ICalSet calSet);

        /// <summary>Re-reads the calibrations applied on the instrument.</summary>
        void UpdateDefaultSet();
    }

    /// <summary>
    /// The calibration service. Known calibrations are the plug-in's default store; user sets are
    /// kept in "CalibrationSets.txt" in the instrument folder, one set a line: the name (URI-escaped),
    /// a tab, then "Type=GUID" pairs separated by ';'.
    /// </summary>
    public class CalibrationService : ICalibrationService
    {
        private const string UserSetsFileName = "CalibrationSets.txt";

        private readonly IApplicationService _applicationService;
        private readonly IMercuryInstrument _instrument;
        private IReadOnlyList<ICalibrationSummaryBase> _selectedCalibrations = new List<ICalibrationSummaryBase>();
        private ICalSet _defaultCalibrationSet = new CalSet(CalSetType.Default, "Default", null);

        public CalibrationService(IApplicationService applicationService, IMercuryInstrument instrument, IPluginDelegate pluginDelegate)
        {
            _applicationService = applicationService ?? throw new ArgumentNullException(nameof(applicationService));
            _instrument = instrument ?? throw new ArgumentNullException(nameof(instrument));
            TriosPluginDelegate = pluginDelegate ?? throw new ArgumentNullException(nameof(pluginDelegate));

            AllCalibrations = new ObservableCollection<ICalibrationSummaryBase>(TriosPluginDelegate.LoadCalibrationSummaries(""));
            AllCalibrations.CollectionChanged += (sender, args) => OnPropertyChanged(nameof(AllCalibrations));
            UserCalibrationSets = new ObservableCollection<ICalSet>(ReadUserSets());
            TriosPluginDelegate.CalibrationsApplied += (sender, summaries) => OnCalibrationsApplied(summaries);
            UpdateDefaultSet();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public ObservableCollection<ICalibrationSummaryBase> AllCalibrations { get; }

        public IReadOnlyList<ICalibrationSummaryBase> SelectedCalibrations => _selectedCalibrations;

        public ObservableCollection<ICalSet> UserCalibrationSets { get; }

        public ICalSet DefaultCalibrationSet => _defaultCalibrationSet;

        public IPluginDelegate TriosPluginDelegate { get; }

        private string UserSetsPath => Path.Combine(_applicationService.AllUsersInstrumentPath, UserSetsFileName);

        public void AddCalibrationSet(ICalSet calSet)
        {
            UserCalibrationSets.Add(calSet);
            WriteUserSets();
            OnPropertyChanged(nameof(UserCalibrationSets));
        }

        public void UpdateDefaultSet()
        {
            // Until the instrument interface offers the applied calibrations, the stand-in's Cortex
            // node is asked directly.
            var applied = (_instrument.Cortex as MercuryCortexNode)?.AppliedCalibrations
                          ?? new Dictionary<CalibrationTypes, ICalibrationResponse>();

            // A calibration applied on the instrument that the application does not know yet is
            // added to the known calibrations.
            var added = false;
            foreach (var response in applied.Values)
            {
                if (AllCalibrations.All(s => s.InstrumentResponse?.GUID != response.GUID))
                {
                    AllCalibrations.Add(new CalibrationSummary(response, DateTime.Now));
                    added = true;
                }
            }

            if (added)
            {
                TriosPluginDelegate.SaveCalibrationSummaries(AllCalibrations, "");
            }

            foreach (var summary in AllCalibrations.Where(s => s.InstrumentResponse != null))
            {
                summary.IsApplied = applied.TryGetValue(summary.InstrumentResponse.CalibrationType, out var response)
                                    && response.GUID == summary.InstrumentResponse.GUID;
            }

            _selectedCalibrations = AllCalibrations.Where(s => s.IsApplied).ToList();
            _defaultCalibrationSet = new CalSet(CalSetType.Default, "Default",
                applied.Values.ToDictionary(r => r.CalibrationType, r => r.GUID));
            OnPropertyChanged(nameof(DefaultCalibrationSet));
            OnPropertyChanged(nameof(SelectedCalibrations));
        }

        private void OnCalibrationsApplied(IEnumerable<ICalibrationSummaryBase> summaries)
        {
            var added = false;
            foreach (var summary in summaries)
            {
                if (AllCalibrations.All(s => s.InstrumentResponse?.GUID != summary.InstrumentResponse.GUID))
                {
                    AllCalibrations.Add(summary);
                    added = true;
                }
            }

            if (added)
            {
                TriosPluginDelegate.SaveCalibrationSummaries(AllCalibrations, "");
            }

            UpdateDefaultSet();
        }

        private IEnumerable<ICalSet> ReadUserSets()
        {
            if (!File.Exists(UserSetsPath))
            {
                yield break;
            }

            foreach (var line in File.ReadAllLines(UserSetsPath).Where(l => l.Length > 0))
            {
                var parts = line.Split('\t');
                var calibrations = new Dictionary<CalibrationTypes, Guid>();
                foreach (var pair in parts.Length > 1 ? parts[1].Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries) : new string[0])
                {
                    var typeAndGuid = pair.Split('=');
                    calibrations[(CalibrationTypes)Enum.Parse(typeof(CalibrationTypes), typeAndGuid[0])] = Guid.Parse(typeAndGuid[1]);
                }

                yield return new CalSet(CalSetType.User, Uri.UnescapeDataString(parts[0]), calibrations);
            }
        }

        private void WriteUserSets()
        {
            var lines = UserCalibrationSets.Select(set =>
                Uri.EscapeDataString(set.Name ?? "") + "\t" +
                string.Join(";", set.Calibrations.Select(pair => pair.Key + "=" + pair.Value.ToString("D"))));
            Directory.CreateDirectory(_applicationService.AllUsersInstrumentPath);
            File.WriteAllLines(UserSetsPath, lines);
        }

        private void OnPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}

namespace CalroVex.MercuryCommonCalibrationService.Enums
{
    /// <summary>Who made a calibration set.</summary>
    public enum CalSetType
    {
        /// <summary>Saved by the user.</summary>
        User,

        /// <summary>The calibrations applied on the instrument.</summary>
        Default,
    }
}
