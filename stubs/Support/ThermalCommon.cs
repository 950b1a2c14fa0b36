// Stand-in for the maker's thermal common library (outside code, not available): a small working
// replacement, called members only: the thermal variable ids and the gas type display names.
using System;
using CalroVex.InstrumentSupport;

namespace CalroVex.ThermalCommon
{
    /// <summary>
    /// Ids of the thermal variables; the variables handler's table describes each one.
    /// </summary>
    public static class ThermalVariableConstants
    {
        /// <summary>A gas flow that is always shown in mL/min, whatever the unit preferences.</summary>
        public static readonly Guid mLPerMinOnly = new Guid("5b1f0c6e-2d4a-4c1e-9a51-000000000101");

        /// <summary>Sample weight, reported in mg.</summary>
        public static readonly Guid Weight = new Guid("5b1f0c6e-2d4a-4c1e-9a51-000000000102");

        /// <summary>Heat flow, reported in mW.</summary>
        public static readonly Guid HeatFlow = new Guid("5b1f0c6e-2d4a-4c1e-9a51-000000000103");

        /// <summary>A gas flow, reported in mL/min and shown in the preferred flow units.</summary>
        public static readonly Guid GasFlow = new Guid("5b1f0c6e-2d4a-4c1e-9a51-000000000104");

        /// <summary>Furnace heater power, reported in W.</summary>
        public static readonly Guid HeaterPower = new Guid("5b1f0c6e-2d4a-4c1e-9a51-000000000105");
    }

    /// <summary>
    /// Display text of enum values.
    /// </summary>
    public static class LocalizedEnums
    {
        /// <summary>The gas type as words for the user, e.g. "Nitrogen".</summary>
        public static string GasSourceTypeToUserString(this GasSourceType gasSourceType)
        {
            return MercuryCommonTestService.TextFormat.Words(gasSourceType.ToString());
        }
    }
}
