// Stand-in for the maker's general components library (outside code, not available): the user's
// unit preferences, a small working replacement.
using System;
using System.Collections.Generic;
using CalroVex.CommonComponents.Variables;

namespace CalroVex.CommonComponents.General
{
    /// <summary>
    /// Which units each quantity is shown in.
    /// </summary>
    public interface IVariablePreferences
    {
        string GetDisplayUnits(UnitQuantity quantity);

        /// <summary>Chooses the display units of a quantity; they must be one of its units.</summary>
        void SetDisplayUnits(UnitQuantity quantity, string units);
    }

    public class VariablePreferences : IVariablePreferences
    {
        private readonly Dictionary<UnitQuantity, string> _units = new Dictionary<UnitQuantity, string>
        {
            { UnitQuantity.Time, "min" },
            { UnitQuantity.Temperature, "°C" },
            { UnitQuantity.Flow, "mL/min" },
            { UnitQuantity.Mass, "mg" },
            { UnitQuantity.Power, "mW" },
        };

        public string GetDisplayUnits(UnitQuantity quantity)
        {
            lock (_units)
                return _units[quantity];
        }

        public void SetDisplayUnits(UnitQuantity quantity, string units)
        {
            if (!UnitTable.IsUnitOf(quantity, units))
                throw new ArgumentException($"'{units}' is not a unit of {quantity}.", nameof(units));
            lock (_units)
                _units[quantity] = units;
        }
    }
}
