// Stand-in for the device support library (outside code, not available): the connection state
// and model enums, called members only.
namespace CalroVex.MercuryDeviceSupport
{
    /// <summary>Connection state reported by IMercuryInstrument.ConnectionStateChanged.</summary>
    public enum InstrumentConnectionState
    {
        Disconnected,
        Connected,
    }

    /// <summary>Instrument models; the T1400, T2500 and T3200 use the multi-sample autosampler view.</summary>
    public enum InstrumentModels
    {
        Unknown,
        T1400,
        T2500,
        T3200,
    }
}
