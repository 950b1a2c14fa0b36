// Stand-in for the instrument's main controller (outside code, not available): a plain stand-in.
// Run status, progress mode, real-time signal values, versions and calibrations are state the host
// or a test sets; each change raises PropertyChanged, and a new signal status also raises
// RealTimeSignalStatusChanged. Nothing is sent anywhere.
using System;
using System.Collections.Generic;
using System.Linq;
using CalroVex.InstrumentMercury;
using CalroVex.InstrumentMercuryTypes.Statuses;

namespace CalroVex.InstrumentSupport
{
    /// <summary>Run status of the instrument's procedure.</summary>
    public enum MercuryProcedureRunStatus
    {
        None,
        Idle,
        Editing,
        PreTest,
        InProgress,
        Running,
        PostTest,
        Complete,
    }

    /// <summary>What keeps the instrument busy; several can be set at once.</summary>
    [Flags]
    public enum MercuryProgressModeEnum
    {
        None = 0,
        RunInProgress = 1,
        Calibrating = 4,
    }

    /// <summary>Heat flow measurement type of the cell.</summary>
    public enum HeatFlowType
    {
        Standard,
        Alternate,
    }

    /// <summary>Sampling mode of the real-time signals.</summary>
    public enum SamplingMode
    {
        Normal,
        Fast,
    }

    /// <summary>A set of progress mode flags.</summary>
    public class MercuryProgressMode
    {
        public MercuryProgressMode(MercuryProgressModeEnum value)
        {
            Value = value;
        }

        public MercuryProgressModeEnum Value { get; }

        /// <summary>True when <paramref name="mode"/> is among the set flags.</summary>
        public bool isSet(MercuryProgressModeEnum mode)
        {
            return mode != MercuryProgressModeEnum.None && (Value & mode) == mode;
        }

        /// <summary>The name of the lowest set flag, or None when nothing is set.</summary>
        public string ToStringSingleValue()
        {
            foreach (MercuryProgressModeEnum mode in Enum.GetValues(typeof(MercuryProgressModeEnum)))
            {
                if (isSet(mode))
                {
                    return mode.ToString();
                }
            }

            return MercuryProgressModeEnum.None.ToString();
        }

        public override string ToString() => Value.ToString();
    }

    /// <summary>
    /// A calibration as the instrument holds it (the InstrumentResponse of a calibration summary).
    /// </summary>
    public interface ICalibrationResponse
    {
        MercuryCommonCalibrationService.CalibrationTypes CalibrationType { get; }
        Guid GUID { get; }
        bool IsValid { get; }
    }

    /// <summary>The instrument's main controller.</summary>
    public interface ICortex : IMercuryNode
    {
        /// <summary>Null until the instrument has reported a status.</summary>
        MercuryProcedureRunStatus? ProcedureRunStatus { get; }

        /// <summary>True while any progress mode is set.</summary>
        bool InstrumentIsBusy { get; }

        bool NodeInitialized { get; }

        MercuryProgressMode ProgressMode { get; }

        MercuryRealTimeSignalsStatus RealTimeSignalsStatus { get; }

        /// <summary>Number of signal values in the current real-time status.</summary>
        int RealTimeSignalCount { get; }

        HeatFlowType HeatFlowType { get; }

        bool IsDtaEnabled { get; }

        SamplingMode SamplingMode { get; }

        int CommonIDDVersion { get; }

        string TouchscreenVersion { get; }

        /// <summary>Raised with the new MercuryRealTimeSignalsStatus as sender.</summary>
        event EventHandler RealTimeSignalStatusChanged;

        /// <summary>Applies a calibration on the instrument (replaces one of the same type).</summary>
        void SetCalibration(ICalibrationResponse calibration);

        /// <summary>Removes the applied calibration of that type.</summary>
        void UnsetCalibration(MercuryCommonCalibrationService.CalibrationTypes calibrationType);

        /// <summary>The signals the given procedure segments need, each id once.</summary>
        List<int> GetProcedureSegmentSignals(IEnumerable<object> segments);
    }
}

namespace CalroVex.InstrumentMercury.Nodes
{
    using CalroVex.InstrumentSupport;
    using CalroVex.MercuryCommonCalibrationService;

    /// <summary>Plain stand-in of the main controller; it is also the Cortex node.</summary>
    public class MercuryCortexNode : MercuryNode, ICortex
    {
        private readonly object _lock = new object();
        private MercuryProcedureRunStatus? _procedureRunStatus = MercuryProcedureRunStatus.None;
        private bool _nodeInitialized = true;
        private MercuryProgressMode _progressMode = new MercuryProgressMode(MercuryProgressModeEnum.None);
        private MercuryRealTimeSignalsStatus _realTimeSignalsStatus;
        private HeatFlowType _heatFlowType;
        private bool _isDtaEnabled;
        private SamplingMode _samplingMode;
        private int _commonIddVersion;
        private string _touchscreenVersion = "";

        public MercuryCortexNode()
            : base(MercuryNodeRole.Cortex)
        {
        }

        public event EventHandler RealTimeSignalStatusChanged;

        public MercuryProcedureRunStatus? ProcedureRunStatus
        {
            get => _procedureRunStatus;
            set => Set(ref _procedureRunStatus, value);
        }

        public bool InstrumentIsBusy => ProgressMode.Value != MercuryProgressModeEnum.None;

        public bool NodeInitialized
        {
            get => _nodeInitialized;
            set => Set(ref _nodeInitialized, value);
        }

        /// <summary>Setting it also raises PropertyChanged for InstrumentIsBusy.</summary>
        public MercuryProgressMode ProgressMode
        {
            get => _progressMode;
            set
            {
                bool wasBusy = InstrumentIsBusy;
                _progressMode = value ?? new MercuryProgressMode(MercuryProgressModeEnum.None);
                RaisePropertyChanged(nameof(ProgressMode));
                if (wasBusy != InstrumentIsBusy)
                {
                    RaisePropertyChanged(nameof(InstrumentIsBusy));
                }
            }
        }

        /// <summary>
        /// Setting a new status raises PropertyChanged and then RealTimeSignalStatusChanged with
        /// the status as sender.
        /// </summary>
        public MercuryRealTimeSignalsStatus RealTimeSignalsStatus
        {
            get => _realTimeSignalsStatus;
            set
            {
                _realTimeSignalsStatus = value;
                RaisePropertyChanged(nameof(RealTimeSignalsStatus));
                RaisePropertyChanged(nameof(RealTimeSignalCount));
                RealTimeSignalStatusChanged?.Invoke(value, EventArgs.Empty);
            }
        }

        public int RealTimeSignalCount => _realTimeSignalsStatus?.SignalList.Count ?? 0;

        public HeatFlowType HeatFlowType
        {
            get => _heatFlowType;
            set => Set(ref _heatFlowType, value);
        }

        public bool IsDtaEnabled
        {
            get => _isDtaEnabled;
            set => Set(ref _isDtaEnabled, value);
        }

        public SamplingMode SamplingMode
        {
            get => _samplingMode;
            set => Set(ref _samplingMode, value);
        }

        public int CommonIDDVersion
        {
            get => _commonIddVersion;
            set => Set(ref _commonIddVersion, value);
        }

        public string TouchscreenVersion
        {
            get => _touchscreenVersion;
            set => Set(ref _touchscreenVersion, value);
        }

        /// <summary>The calibrations applied on the instrument, by type.</summary>
        public Dictionary<CalibrationTypes, ICalibrationResponse> AppliedCalibrations { get; } =
            new Dictionary<CalibrationTypes, ICalibrationResponse>();

        /// <summary>
        /// Signal ids each kind of segment needs, keyed by the segment's text (its ToString()).
        /// The host fills it.
        /// </summary>
        public Dictionary<string, List<int>> SegmentSignals { get; } = new Dictionary<string, List<int>>();

        public void SetCalibration(ICalibrationResponse calibration)
        {
            if (calibration == null)
            {
                throw new ArgumentNullException(nameof(calibration));
            }

            lock (_lock)
            {
                AppliedCalibrations[calibration.CalibrationType] = calibration;
            }

            RaisePropertyChanged(nameof(AppliedCalibrations));
        }

        public void UnsetCalibration(CalibrationTypes calibrationType)
        {
            bool removed;
            lock (_lock)
            {
                removed = AppliedCalibrations.Remove(calibrationType);
            }

            if (removed)
            {
                RaisePropertyChanged(nameof(AppliedCalibrations));
            }
        }

        public List<int> GetProcedureSegmentSignals(IEnumerable<object> segments)
        {
            var signals = new List<int>();
            if (segments == null)
            {
                return signals;
            }

            foreach (var segment in segments.Where(s => s != null))
            {
                if (SegmentSignals.TryGetValue(segment.ToString(), out var ids))
                {
                    signals.AddRange(ids.Where(id => !signals.Contains(id)));
                }
            }

            return signals;
        }
    }
}

namespace CalroVex.InstrumentMercuryTypes.Statuses
{
    /// <summary>
    /// One real-time status of the instrument: the signal values, where signal id N is at index
    /// N - 1.
    /// </summary>
    public class MercuryRealTimeSignalsStatus : ICloneable
    {
        public MercuryRealTimeSignalsStatus()
        {
            SignalList = new List<float>();
        }

        public MercuryRealTimeSignalsStatus(IEnumerable<float> values)
        {
            SignalList = new List<float>(values ?? Enumerable.Empty<float>());
        }

        public List<float> SignalList { get; }

        /// <summary>A copy with its own list of values.</summary>
        public object Clone()
        {
            return new MercuryRealTimeSignalsStatus(SignalList);
        }
    }
}
