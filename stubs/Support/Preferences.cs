// Stand-in for the maker's general components library (outside code, not available): the user's
// unit and number-format preferences, a small working replacement.
using System;
using System.Collections.Generic;
using CalroVex.CommonComponents.Variables;

namespace CalroVex.CommonComponents.General
{
    /// <summary>
    /// Which units each quantity is shown in and how many digits a value is shown with.
    /// </summary>
    public interface IVariablePreferences
    {
        string GetDisplayUnits(UnitQuantity quantity);

        /// <summary>Chooses the display units of a quantity; they must be one of its units.</summary>
        void SetDisplayUnits(UnitQuantity quantity, string units);

        /// <summary>Decimal places for a variable: the user's choice, else the variable's own.</summary>
        int GetDecimalPlaces(IVariableDisplay variable);

        void SetDecimalPlaces(Guid variableId, int decimalPlaces);

        /// <summary>When true, values are shown with SignificantDigits digits instead of decimal places.</summary>
        bool UseSignificantDigits { get; set; }

        int SignificantDigits { get; set; }
    }

    public class VariablePreferences : IVariablePreferences
    {
        private readonly Dictionary<UnitQuantity, string> _units = new Dictionary<UnitQuantity, string>
        {
            { UnitQuantity.None, "" },
            { UnitQuantity.Time, "min" },
            { UnitQuantity.Temperature, "°C" },
            { UnitQuantity.Flow, "mL/min" },
            { UnitQuantity.Mass, "mg" },
            { UnitQuantity.Power, "mW" },
            { UnitQuantity.Percent, "%" },
        };

        private readonly Dictionary<Guid, int> _decimalPlaces = new Dictionary<Guid, int>();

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

        public int GetDecimalPlaces(IVariableDisplay variable)
        {
            lock (_decimalPlaces)
                return _decimalPlaces.TryGetValue(variable.Id, out var places) ? places : variable.DecimalPlaces;
        }

        public void SetDecimalPlaces(Guid variableId, int decimalPlaces)
        {
            if (decimalPlaces < 0)
                throw new ArgumentOutOfRangeException(nameof(decimalPlaces));
            lock (_decimalPlaces)
                _decimalPlaces[variableId] = decimalPlaces;
        }

        public bool UseSignificantDigits { get; set; }

        public int SignificantDigits { get; set; } = 5;
    }
}
