// Stand-in for the instrument's accessory modules (outside code, not available): plain stand-ins
// for the gas delivery module, the blending gas module, the autosampler and the balance
// transducer. Settings, readings and states are set by the host or the view models; each change
// raises PropertyChanged. Nothing is sent anywhere.
using System.Collections.Generic;
using System.ComponentModel;

namespace CalroVex.InstrumentSupport
{
    /// <summary>Which gas the sample line takes.</summary>
    public enum MercurySampleGasInputState
    {
        Gas1,
        Gas2,
        BalanceGas,
    }

    /// <summary>Kind of gas connected to a gas input.</summary>
    public enum GasSourceType
    {
        Nitrogen,
        Helium,
        Air,
        Argon,
    }

    /// <summary>Gas channel of the blending module (gas 1 to 4).</summary>
    public enum BlendingChannelSelectionEnum
    {
        GasA,
        GasB,
        GasC,
        GasD,
    }

    /// <summary>State of the balance.</summary>
    public enum BalanceStates
    {
        Balanced,
        Stabilizing,
        Overrange,
        Underrange,
    }

    /// <summary>Gas delivery module: two gas inputs, sample and balance flows, flow calibration tables.</summary>
    public interface IGdm : INotifyPropertyChanged
    {
        bool IsOnline { get; }
        GasSourceType Gas1Type { get; }
        GasSourceType Gas2Type { get; }
        MercurySampleGasInputState SampleGasInputState { get; set; }
        float SampleFlowRateSetting { get; set; }
        float SampleFlowRateReading { get; }
        float BalanceFlowRateReading { get; }
        bool AirCool { get; }

        /// <summary>Flow calibration tables, setpoint (mL/min) to raw count.</summary>
        Dictionary<float, int> BaseNitrogenFlowCalTable { get; set; }
        Dictionary<float, int> BaseHeliumFlowCalTable { get; set; }
        Dictionary<float, int> SampleNitrogenFlowCalTable { get; set; }
        Dictionary<float, int> SampleHeliumFlowCalTable { get; set; }
        Dictionary<float, int> WetLine1NitrogenFlowCalTable { get; set; }
        Dictionary<float, int> WetLine2NitrogenFlowCalTable { get; set; }
        Dictionary<float, int> DryLine1NitrogenFlowCalTable { get; set; }
        Dictionary<float, int> DryLine2NitrogenFlowCalTable { get; set; }
    }

    /// <summary>Blending gas module: gases 3 and 4, primary/secondary channel and mix.</summary>
    public interface IBlendingGdm : INotifyPropertyChanged
    {
        bool IsOnline { get; }
        GasSourceType Gas3Type { get; }
        GasSourceType Gas4Type { get; }
        BlendingChannelSelectionEnum PrimaryGas { get; set; }
        BlendingChannelSelectionEnum SecondaryGas { get; set; }
        float TotalFlowRate { get; set; }
        float PrimaryGasPercent { get; set; }
        float Gas3FlowRateReading { get; }
        float Gas4FlowRateReading { get; }
    }

    public interface IAutoSampler : INotifyPropertyChanged
    {
        bool IsAvailable { get; }
    }

    public interface ITransducer : INotifyPropertyChanged
    {
        BalanceStates BalanceState { get; }
    }

    /// <summary>Plain stand-in of the gas delivery module.</summary>
    public class MercuryGdm : DevicePart, IGdm
    {
        private bool _isOnline = true;
        private GasSourceType _gas1Type = GasSourceType.Nitrogen;
        private GasSourceType _gas2Type = GasSourceType.Helium;
        private MercurySampleGasInputState _sampleGasInputState;
        private float _sampleFlowRateSetting = 50;
        private float _sampleFlowRateReading;
        private float _balanceFlowRateReading;
        private bool _airCool;
        private Dictionary<float, int> _baseNitrogen = new Dictionary<float, int>();
        private Dictionary<float, int> _baseHelium = new Dictionary<float, int>();
        private Dictionary<float, int> _sampleNitrogen = new Dictionary<float, int>();
        private Dictionary<float, int> _sampleHelium = new Dictionary<float, int>();
        private Dictionary<float, int> _wetLine1Nitrogen = new Dictionary<float, int>();
        private Dictionary<float, int> _wetLine2Nitrogen = new Dictionary<float, int>();
        private Dictionary<float, int> _dryLine1Nitrogen = new Dictionary<float, int>();
        private Dictionary<float, int> _dryLine2Nitrogen = new Dictionary<float, int>();

        public bool IsOnline { get => _isOnline; set => Set(ref _isOnline, value); }
        public GasSourceType Gas1Type { get => _gas1Type; set => Set(ref _gas1Type, value); }
        public GasSourceType Gas2Type { get => _gas2Type; set => Set(ref _gas2Type, value); }
        public MercurySampleGasInputState SampleGasInputState { get => _sampleGasInputState; set => Set(ref _sampleGasInputState, value); }
        public float SampleFlowRateSetting { get => _sampleFlowRateSetting; set => Set(ref _sampleFlowRateSetting, value); }
        public float SampleFlowRateReading { get => _sampleFlowRateReading; set => Set(ref _sampleFlowRateReading, value); }
        public float BalanceFlowRateReading { get => _balanceFlowRateReading; set => Set(ref _balanceFlowRateReading, value); }
        public bool AirCool { get => _airCool; set => Set(ref _airCool, value); }

        // A table set to null is kept as an empty table.
        public Dictionary<float, int> BaseNitrogenFlowCalTable { get => _baseNitrogen; set => Set(ref _baseNitrogen, Table(value)); }
        public Dictionary<float, int> BaseHeliumFlowCalTable { get => _baseHelium; set => Set(ref _baseHelium, Table(value)); }
        public Dictionary<float, int> SampleNitrogenFlowCalTable { get => _sampleNitrogen; set => Set(ref _sampleNitrogen, Table(value)); }
        public Dictionary<float, int> SampleHeliumFlowCalTable { get => _sampleHelium; set => Set(ref _sampleHelium, Table(value)); }
        public Dictionary<float, int> WetLine1NitrogenFlowCalTable { get => _wetLine1Nitrogen; set => Set(ref _wetLine1Nitrogen, Table(value)); }
        public Dictionary<float, int> WetLine2NitrogenFlowCalTable { get => _wetLine2Nitrogen; set => Set(ref _wetLine2Nitrogen, Table(value)); }
        public Dictionary<float, int> DryLine1NitrogenFlowCalTable { get => _dryLine1Nitrogen; set => Set(ref _dryLine1Nitrogen, Table(value)); }
        public Dictionary<float, int> DryLine2NitrogenFlowCalTable { get => _dryLine2Nitrogen; set => Set(ref _dryLine2Nitrogen, Table(value)); }

        private static Dictionary<float, int> Table(Dictionary<float, int> value) => value ?? new Dictionary<float, int>();
    }

    /// <summary>Plain stand-in of the blending gas module.</summary>
    public class MercuryBlendingGdm : DevicePart, IBlendingGdm
    {
        private bool _isOnline;
        private GasSourceType _gas3Type = GasSourceType.Air;
        private GasSourceType _gas4Type = GasSourceType.Argon;
        private BlendingChannelSelectionEnum _primaryGas = BlendingChannelSelectionEnum.GasA;
        private BlendingChannelSelectionEnum _secondaryGas = BlendingChannelSelectionEnum.GasC;
        private float _totalFlowRate = 50;
        private float _primaryGasPercent = 50;
        private float _gas3FlowRateReading;
        private float _gas4FlowRateReading;

        public bool IsOnline { get => _isOnline; set => Set(ref _isOnline, value); }
        public GasSourceType Gas3Type { get => _gas3Type; set => Set(ref _gas3Type, value); }
        public GasSourceType Gas4Type { get => _gas4Type; set => Set(ref _gas4Type, value); }
        public BlendingChannelSelectionEnum PrimaryGas { get => _primaryGas; set => Set(ref _primaryGas, value); }
        public BlendingChannelSelectionEnum SecondaryGas { get => _secondaryGas; set => Set(ref _secondaryGas, value); }
        public float TotalFlowRate { get => _totalFlowRate; set => Set(ref _totalFlowRate, value); }
        public float PrimaryGasPercent { get => _primaryGasPercent; set => Set(ref _primaryGasPercent, value); }
        public float Gas3FlowRateReading { get => _gas3FlowRateReading; set => Set(ref _gas3FlowRateReading, value); }
        public float Gas4FlowRateReading { get => _gas4FlowRateReading; set => Set(ref _gas4FlowRateReading, value); }
    }

    /// <summary>Plain stand-in of the autosampler.</summary>
    public class MercuryAutoSampler : DevicePart, IAutoSampler
    {
        private bool _isAvailable = true;

        public bool IsAvailable { get => _isAvailable; set => Set(ref _isAvailable, value); }
    }

    /// <summary>Plain stand-in of the balance transducer.</summary>
    public class MercuryTransducer : DevicePart, ITransducer
    {
        private BalanceStates _balanceState;

        public BalanceStates BalanceState { get => _balanceState; set => Set(ref _balanceState, value); }
    }
}
