// Stand-in for the instrument (a device; outside code, not available): a plain stand-in. Identity,
// connection, run state, signal table and parts are state the host or a test sets; each change
// raises PropertyChanged and the events the view models subscribe to. No protocol, nothing sent
// anywhere; the answers of its methods are derived from that state.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using CalroVex.InstrumentMercury;
using CalroVex.InstrumentMercury.Nodes;
using CalroVex.MercuryCommonApplicationService;
using CalroVex.MercuryCommonTestService;
using CalroVex.MercuryDeviceSupport;

namespace CalroVex.InstrumentSupport
{
    /// <summary>Kinds of instrument.</summary>
    public enum MercuryInstrumentTypes
    {
        DSC,
        TGA,
        TGADSC,
        RheometerModular,
    }

    public interface IMercuryInstrumentBase
    {
        MercuryInstrumentTypes GetInstrumentType { get; }
    }

    /// <summary>The instrument as the view models see it.</summary>
    public interface IMercuryInstrument : IMercuryInstrumentBase, INotifyPropertyChanged
    {
        ICortex Cortex { get; }
        IGdm GDM { get; }
        IBlendingGdm BlendingGdm { get; }
        IAutoSampler AutoSampler { get; }
        ITransducer Transducer { get; }
        IEnumerable<IMercuryNode> Nodes { get; }

        string SerialNumber { get; }
        int MaxPanNumber { get; }
        bool IsConnected { get; }
        bool IsRunning { get; }
        HeatFlowType HeatFlowType { get; }
        int InstrumentProtocolVersion { get; }

        /// <summary>Raised when IsConnected changes.</summary>
        event Action<InstrumentConnectionState> ConnectionStateChanged;

        /// <summary>Tells the instrument that a firmware upgrade has begun.</summary>
        void UpgradeStarted();

        /// <summary>Tells the instrument that the firmware upgrade has ended.</summary>
        void UpgradeFinished();

        string SignalIdToName(int signalId);
        string GetSignalEnumToString(int signalId);
        List<int> GetRealTimeSignalList(UserLevel userLevel);
        int GetWeightEnum();
        int GetTemperatureEnum();
        float GetDefaultGdmFlow();
        IMercuryProcedure GetProcedureOfType(MercuryProcedureType type, double upperLimit, double lowerLimit);
        List<int> GetAccessoryBasedSignals();
    }

    /// <summary>One entry of the instrument's signal table.</summary>
    public class MercurySignal
    {
        /// <param name="id">Signal id; its value is at index id - 1 of a real-time status.</param>
        /// <param name="name">Signal name.</param>
        /// <param name="level">Least privileged user level that sees the signal.</param>
        /// <param name="isAccessorySignal">True when an accessory supplies the signal.</param>
        public MercurySignal(int id, string name, UserLevel level = UserLevel.Operator, bool isAccessorySignal = false)
        {
            Id = id;
            Name = name;
            Level = level;
            IsAccessorySignal = isAccessorySignal;
        }

        public int Id { get; }
        public string Name { get; }
        public UserLevel Level { get; }
        public bool IsAccessorySignal { get; }
    }

    /// <summary>A procedure of the instrument; only its signal section is used.</summary>
    public interface IMercuryProcedure
    {
        MercuryProcedureType Type { get; }
        MercurySignalSection SignalSection { get; }
    }

    /// <summary>The signal ids a procedure records, each once, in the order added.</summary>
    public class MercurySignalSection : IEnumerable<int>
    {
        private readonly List<int> _signals = new List<int>();

        public void Add(int signalId)
        {
            if (!_signals.Contains(signalId))
            {
                _signals.Add(signalId);
            }
        }

        public void AddList(IEnumerable<int> signalIds)
        {
            if (signalIds == null)
            {
                return;
            }

            foreach (var id in signalIds)
            {
                Add(id);
            }
        }

        public IEnumerator<int> GetEnumerator() => _signals.GetEnumerator();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class MercuryProcedure : IMercuryProcedure
    {
        public MercuryProcedure(MercuryProcedureType type, double upperLimit, double lowerLimit)
        {
            Type = type;
            UpperLimit = upperLimit;
            LowerLimit = lowerLimit;
        }

        public MercuryProcedureType Type { get; }
        public double UpperLimit { get; }
        public double LowerLimit { get; }
        public MercurySignalSection SignalSection { get; } = new MercurySignalSection();
    }

    /// <summary>
    /// The plain instrument stand-in the host registers as IMercuryInstrument.
    /// </summary>
    public class MercuryInstrument : DevicePart, IMercuryInstrument
    {
        /// <summary>Name of the signal GetTemperatureEnum looks for.</summary>
        private const string TemperatureSignalName = "Temperature";

        /// <summary>Name of the signal GetWeightEnum looks for.</summary>
        private const string WeightSignalName = "Weight";

        private readonly MercuryCortexNode _cortex = new MercuryCortexNode();
        private IGdm _gdm = new MercuryGdm();
        private IBlendingGdm _blendingGdm = new MercuryBlendingGdm();
        private IAutoSampler _autoSampler = new MercuryAutoSampler();
        private ITransducer _transducer = new MercuryTransducer();
        private MercuryInstrumentTypes _instrumentType = MercuryInstrumentTypes.DSC;
        private string _serialNumber = "";
        private int _maxPanNumber = 50;
        private bool _isConnected;
        private bool _isUpgrading;
        private int _instrumentProtocolVersion;

        public MercuryInstrument()
        {
            Nodes = new List<IMercuryNode> { _cortex };
            Signals = new List<MercurySignal>
            {
                new MercurySignal(1, TemperatureSignalName),
                new MercurySignal(2, WeightSignalName),
                new MercurySignal(3, "HeatFlow"),
                new MercurySignal(4, "SampleFlow"),
                new MercurySignal(5, "BalanceFlow"),
                new MercurySignal(6, "HeaterPower", UserLevel.ServiceEngineer),
                new MercurySignal(7, "Gas3Flow", UserLevel.Operator, true),
                new MercurySignal(8, "Gas4Flow", UserLevel.Operator, true),
            };

            _cortex.PropertyChanged += OnCortexPropertyChanged;
        }

        public event Action<InstrumentConnectionState> ConnectionStateChanged;

        public ICortex Cortex => _cortex;

        /// <summary>The concrete main controller, for the host to set its state.</summary>
        public MercuryCortexNode CortexNode => _cortex;

        public IGdm GDM { get => _gdm; set => Set(ref _gdm, value); }
        public IBlendingGdm BlendingGdm { get => _blendingGdm; set => Set(ref _blendingGdm, value); }
        public IAutoSampler AutoSampler { get => _autoSampler; set => Set(ref _autoSampler, value); }
        public ITransducer Transducer { get => _transducer; set => Set(ref _transducer, value); }

        /// <summary>The instrument's modules; the Cortex is the first. The host adds more.</summary>
        public List<IMercuryNode> Nodes { get; }

        IEnumerable<IMercuryNode> IMercuryInstrument.Nodes => Nodes;

        /// <summary>The signal table (id, name, user level, accessory). The host may change it.</summary>
        public List<MercurySignal> Signals { get; }

        /// <summary>Base signals per procedure type; types not listed use temperature and weight.</summary>
        public Dictionary<MercuryProcedureType, List<int>> ProcedureSignals { get; } =
            new Dictionary<MercuryProcedureType, List<int>>();

        public MercuryInstrumentTypes GetInstrumentType { get => _instrumentType; set => Set(ref _instrumentType, value); }
        public string SerialNumber { get => _serialNumber; set => Set(ref _serialNumber, value); }
        public int MaxPanNumber { get => _maxPanNumber; set => Set(ref _maxPanNumber, value); }
        public int InstrumentProtocolVersion { get => _instrumentProtocolVersion; set => Set(ref _instrumentProtocolVersion, value); }

        /// <summary>Setting it raises PropertyChanged and ConnectionStateChanged.</summary>
        public bool IsConnected
        {
            get => _isConnected;
            set
            {
                if (Set(ref _isConnected, value))
                {
                    ConnectionStateChanged?.Invoke(value ? InstrumentConnectionState.Connected : InstrumentConnectionState.Disconnected);
                }
            }
        }

        /// <summary>True while the Cortex reports a procedure between pre-test and post-test.</summary>
        public bool IsRunning
        {
            get
            {
                switch (_cortex.ProcedureRunStatus)
                {
                    case MercuryProcedureRunStatus.PreTest:
                    case MercuryProcedureRunStatus.InProgress:
                    case MercuryProcedureRunStatus.Running:
                    case MercuryProcedureRunStatus.Editing:
                    case MercuryProcedureRunStatus.PostTest:
                        return true;
                    default:
                        return false;
                }
            }
        }

        /// <summary>The Cortex's heat flow type.</summary>
        public HeatFlowType HeatFlowType
        {
            get => _cortex.HeatFlowType;
            set => _cortex.HeatFlowType = value;
        }

        /// <summary>True between UpgradeStarted and UpgradeFinished.</summary>
        public bool IsUpgrading { get => _isUpgrading; private set => Set(ref _isUpgrading, value); }

        public void UpgradeStarted() => IsUpgrading = true;

        public void UpgradeFinished() => IsUpgrading = false;

        public string SignalIdToName(int signalId)
        {
            return FindSignal(signalId)?.Name ?? "Signal" + signalId.ToString(CultureInfo.InvariantCulture);
        }

        public string GetSignalEnumToString(int signalId) => SignalIdToName(signalId);

        /// <summary>Ids of the table signals the given user level may see, in id order.</summary>
        public List<int> GetRealTimeSignalList(UserLevel userLevel)
        {
            lock (Signals)
            {
                return Signals.Where(s => userLevel <= s.Level).Select(s => s.Id).Distinct().OrderBy(id => id).ToList();
            }
        }

        /// <summary>Id of the signal named Weight; 0 when the table has none.</summary>
        public int GetWeightEnum() => FindSignal(WeightSignalName)?.Id ?? 0;

        /// <summary>Id of the signal named Temperature; 0 when the table has none.</summary>
        public int GetTemperatureEnum() => FindSignal(TemperatureSignalName)?.Id ?? 0;

        /// <summary>The gas delivery module's current sample flow setting (0 without a module).</summary>
        public float GetDefaultGdmFlow() => GDM?.SampleFlowRateSetting ?? 0;

        /// <summary>
        /// A new procedure of that type whose signal section starts with the type's base signals
        /// (ProcedureSignals), or with temperature and, when a balance is present, weight.
        /// </summary>
        public IMercuryProcedure GetProcedureOfType(MercuryProcedureType type, double upperLimit, double lowerLimit)
        {
            var procedure = new MercuryProcedure(type, upperLimit, lowerLimit);
            if (ProcedureSignals.TryGetValue(type, out var signals))
            {
                procedure.SignalSection.AddList(signals);
            }
            else
            {
                var basic = new List<int> { GetTemperatureEnum() };
                if (Transducer != null)
                {
                    basic.Add(GetWeightEnum());
                }

                procedure.SignalSection.AddList(basic.Where(id => id > 0));
            }

            return procedure;
        }

        /// <summary>Ids of the table signals that accessories supply, in id order.</summary>
        public List<int> GetAccessoryBasedSignals()
        {
            lock (Signals)
            {
                return Signals.Where(s => s.IsAccessorySignal).Select(s => s.Id).Distinct().OrderBy(id => id).ToList();
            }
        }

        private MercurySignal FindSignal(int signalId)
        {
            lock (Signals)
            {
                return Signals.FirstOrDefault(s => s.Id == signalId);
            }
        }

        private MercurySignal FindSignal(string name)
        {
            lock (Signals)
            {
                return Signals.FirstOrDefault(s => s.Name == name);
            }
        }

        private void OnCortexPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(ICortex.HeatFlowType))
            {
                RaisePropertyChanged(nameof(HeatFlowType));
            }
            else if (e.PropertyName == nameof(ICortex.ProcedureRunStatus))
            {
                RaisePropertyChanged(nameof(IsRunning));
            }
        }
    }
}
