// Stand-in for the maker's test queue service (outside code, not available): the plain text file
// format of its sequences, procedures and trays, the tray pans and the plugin delegate; a small
// working replacement, called members only.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using CalroVex.MercuryCommonApplicationService;
using CalroVex.MercuryCommonTestService.Enums;
using CalroVex.MercuryCommonTestService.Model;

namespace CalroVex.MercuryCommonTestService
{
    /// <summary>A pan on the instrument tray.</summary>
    public interface IThermalPan : INotifyPropertyChanged
    {
        /// <summary>Tray position.</summary>
        int Number { get; }
        MercurySensorLocation SensorPosition { get; set; }
    }

    public class ThermalPan : ModelBase, IThermalPan, ICloneable
    {
        private MercurySensorLocation _sensorPosition;

        public ThermalPan(int number, MercurySensorLocation sensorPosition)
        {
            Number = number;
            _sensorPosition = sensorPosition;
        }

        public int Number { get; }

        public MercurySensorLocation SensorPosition
        {
            get => _sensorPosition;
            set => Set(ref _sensorPosition, value);
        }

        public object Clone() => new ThermalPan(Number, SensorPosition);
    }

    /// <summary>What the host program's plugin adds to the test service.</summary>
    public interface ITestPluginDelegate
    {
        /// <summary>Writes the tray to a tray file (.thermaltray).</summary>
        void SaveTray(IEnumerable<IThermalPan> tray, string path);

        /// <summary>Reads a tray file; false (and no tray) when it cannot be read.</summary>
        bool LoadTray(out List<IThermalPan> tray, string path);

        /// <summary>The test modes the user level may choose, with their display text.</summary>
        List<KeyValuePair<MercuryTestMode, string>> GetModeList(UserLevel userLevel);

        /// <summary>Signals offered beyond a procedure's own: the instrument's real-time signals for the user's level.</summary>
        IDictionary<int, string> ExtraSignalList(bool hasScriptSegment);
    }

    public class TestPluginDelegate : ITestPluginDelegate
    {
        /// <summary>Least privileged user level that may choose each mode (lower level = more privileges).</summary>
        private static readonly Dictionary<MercuryTestMode, UserLevel> ModeLevels = new Dictionary<MercuryTestMode, UserLevel>
        {
            { MercuryTestMode.Standard, UserLevel.Operator },
            { MercuryTestMode.Modulated, UserLevel.Supervisor },
            { MercuryTestMode.Diagnostic, UserLevel.ServiceEngineer },
        };

        private readonly ITestService _service;

        public TestPluginDelegate(ITestService service)
        {
            _service = service;
        }

        public void SaveTray(IEnumerable<IThermalPan> tray, string path)
        {
            var lines = new List<string> { "[Tray]" };
            lines.AddRange(tray.Select(p => $"Pan={p.Number};{p.SensorPosition}"));
            File.WriteAllLines(path, lines);
        }

        public bool LoadTray(out List<IThermalPan> tray, string path)
        {
            tray = null;
            try
            {
                var lines = File.ReadAllLines(path);
                if (lines.Length == 0 || lines[0] != "[Tray]")
                {
                    return false;
                }

                var pans = new List<IThermalPan>();
                foreach (var line in lines.Skip(1).Where(l => l.StartsWith("Pan=")))
                {
                    var parts = line.Substring(4).Split(';');
                    pans.Add(new ThermalPan(int.Parse(parts[0], CultureInfo.InvariantCulture),
                        (MercurySensorLocation)Enum.Parse(typeof(MercurySensorLocation), parts[1])));
                }

                tray = pans;
                return true;
            }
            catch (Exception e) when (e is IOException || e is FormatException || e is ArgumentException || e is OverflowException || e is UnauthorizedAccessException || e is IndexOutOfRangeException)
            {
                return false;
            }
        }

        public List<KeyValuePair<MercuryTestMode, string>> GetModeList(UserLevel userLevel) =>
            ModeLevels.Where(m => userLevel <= m.Value)
                .Select(m => new KeyValuePair<MercuryTestMode, string>(m.Key, TextFormat.Words(m.Key.ToString())))
                .ToList();

        public IDictionary<int, string> ExtraSignalList(bool hasScriptSegment)
        {
            var signals = new Dictionary<int, string>();
            var instrument = _service.InstrumentService;
            if (instrument != null)
            {
                var level = _service.ApplicationService?.UserLevel ?? UserLevel.Operator;
                foreach (int id in instrument.GetRealTimeSignalList(level) ?? new List<int>())
                {
                    signals[id] = instrument.SignalIdToName(id);
                }
            }

            return signals;
        }
    }

    /// <summary>
    /// The plain text format: a "[Test]" or "[Procedure]" line opens a block of "Key=Value" lines;
    /// "Signal=id;name" and "Segment=type;duration;value" lines hold the procedure.
    /// </summary>
    internal static class TextFormat
    {
        /// <summary>Test properties a sequence file keeps (the status is given on load).</summary>
        private static readonly string[] TestFields =
        {
            nameof(ITest.SampleName), nameof(ITest.TestType), nameof(ITest.SamplePanNumber), nameof(ITest.FileDirectory),
            nameof(ITest.AbsoluteFilePath), nameof(ITest.Tokens), nameof(ITest.UpperLimit), nameof(ITest.LowerLimit),
            nameof(ITest.ProcedureId),
        };

        private static readonly string[] ProcedureFields = { nameof(ITest.TestType), nameof(ITest.UpperLimit), nameof(ITest.LowerLimit) };

        public static IEnumerable<string> WriteTests(IEnumerable<ITest> tests)
        {
            foreach (var test in tests)
            {
                yield return "[Test]";
                foreach (var line in WriteFields(test, TestFields).Concat(WriteSegments(test.Procedure)))
                {
                    yield return line;
                }
            }
        }

        public static IEnumerable<string> WriteProcedure(ITest test) =>
            new[] { "[Procedure]" }.Concat(WriteFields(test, ProcedureFields)).Concat(WriteSegments(test.Procedure));

        public static List<Test> ReadTests(IEnumerable<string> lines)
        {
            var tests = new List<Test>();
            Test test = null;
            foreach (var line in lines)
            {
                if (line == "[Test]")
                {
                    test = new Test { IsBeingReadFromDisk = true };
                    tests.Add(test);
                }
                else if (test != null)
                {
                    ReadLine(test, line, TestFields);
                }
            }

            tests.ForEach(t => t.IsBeingReadFromDisk = false);
            return tests;
        }

        /// <summary>Replaces test's type, limits, segments and signals with the file's.</summary>
        public static void ReadProcedure(ITest test, string[] lines)
        {
            if (lines.Length == 0 || lines[0] != "[Procedure]")
            {
                throw new FormatException("Not a procedure file");
            }

            test.IsBeingReadFromDisk = true;
            test.Procedure.ClearSegments();
            test.Procedure.Signals = null;
            foreach (var line in lines.Skip(1))
            {
                ReadLine(test, line, ProcedureFields);
            }

            test.IsBeingReadFromDisk = false;
            test.ProcedureId = Guid.NewGuid();
        }

        private static IEnumerable<string> WriteFields(ITest test, IEnumerable<string> fields)
        {
            foreach (var field in fields)
            {
                var value = test.GetType().GetProperty(field).GetValue(test);
                if (value != null)
                {
                    yield return field + "=" + Escape(ToText(value));
                }
            }
        }

        private static IEnumerable<string> WriteSegments(Procedure procedure)
        {
            foreach (var signal in procedure.Signals)
            {
                yield return $"Signal={signal.Key.ToString(CultureInfo.InvariantCulture)};{Escape(signal.Value ?? "")}";
            }

            foreach (var segment in procedure.Segments)
            {
                var s = segment as Segment;
                yield return $"Segment={segment.Type};{(s?.Duration ?? TimeSpan.Zero).ToString("c", CultureInfo.InvariantCulture)};{ToText(s?.Value ?? 0.0)}";
            }
        }

        private static void ReadLine(ITest test, string line, string[] fields)
        {
            int eq = line.IndexOf('=');
            if (eq < 0)
            {
                return;
            }

            string key = line.Substring(0, eq);
            string value = line.Substring(eq + 1);
            if (key == "Signal")
            {
                var parts = value.Split(new[] { ';' }, 2);
                test.Procedure.Signals = test.Procedure.Signals
                    .Concat(new[] { new KeyValuePair<int, string>(int.Parse(parts[0], CultureInfo.InvariantCulture), Unescape(parts[1])) })
                    .ToArray();
            }
            else if (key == "Segment")
            {
                var parts = value.Split(';');
                test.Procedure.Segments.Add(new Segment(
                    (SegmentType)Enum.Parse(typeof(SegmentType), parts[0]),
                    TimeSpan.ParseExact(parts[1], "c", CultureInfo.InvariantCulture),
                    double.Parse(parts[2], CultureInfo.InvariantCulture)));
            }
            else if (fields.Contains(key))
            {
                var property = test.GetType().GetProperty(key);
                property.SetValue(test, Test.ConvertTo(Unescape(value), property.PropertyType));
            }
        }

        private static string ToText(object value) =>
            value is double d ? d.ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(value, CultureInfo.InvariantCulture);

        private static string Escape(string text) => text.Replace("\\", "\\\\").Replace("\r", "\\r").Replace("\n", "\\n");

        private static string Unescape(string text)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] == '\\' && i + 1 < text.Length)
                {
                    char next = text[++i];
                    sb.Append(next == 'n' ? '\n' : next == 'r' ? '\r' : next);
                }
                else
                {
                    sb.Append(text[i]);
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// A name as words for the user: a space and the small letter before each capital that
        /// follows a small letter ("HeatFlow" gives "Heat flow"; "TGA" stays as it is).
        /// </summary>
        public static string Words(string name)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < name.Length; i++)
            {
                if (i > 0 && char.IsUpper(name[i]) && !char.IsUpper(name[i - 1]))
                {
                    sb.Append(' ').Append(char.ToLowerInvariant(name[i]));
                }
                else
                {
                    sb.Append(name[i]);
                }
            }

            return sb.ToString();
        }
    }
}
