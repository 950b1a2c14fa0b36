// Stand-in for the maker's variables library (outside code, not available): a small working
// replacement, called members only. It holds a table of the variables the module names, converts
// values between base and display units, and formats them by the user's preferences.
using System;
using System.Collections.Generic;
using System.Globalization;
using CalroVex.CommonComponents.General;
using CalroVex.ThermalCommon;

namespace CalroVex.CommonComponents.Variables
{
    /// <summary>
    /// The physical quantity a variable measures; it selects the units a value can be shown in.
    /// </summary>
    public enum UnitQuantity
    {
        Time,
        Temperature,
        Flow,
        Mass,
        Power
    }

    /// <summary>
    /// One row of the variable table: what a variable is and how its values are shown.
    /// </summary>
    public interface IVariableDisplay
    {
        /// <summary>Display id the units service and validators look the variable up by.</summary>
        Guid Id { get; }
        string Description { get; }
        UnitQuantity Quantity { get; }
        /// <summary>Units the instrument reports the value in.</summary>
        string BaseUnits { get; }
        /// <summary>True when the value is always shown in its base units, whatever the preferences.</summary>
        bool FixedUnits { get; }
        /// <summary>Decimal places used when the preferences set none for this variable.</summary>
        int DecimalPlaces { get; }
    }

    public class VariableDisplay : IVariableDisplay
    {
        public VariableDisplay(Guid id, string description, UnitQuantity quantity, string baseUnits, int decimalPlaces, bool fixedUnits = false)
        {
            Id = id;
            Description = description;
            Quantity = quantity;
            BaseUnits = baseUnits;
            DecimalPlaces = decimalPlaces;
            FixedUnits = fixedUnits;
        }

        public Guid Id { get; }
        public string Description { get; }
        public UnitQuantity Quantity { get; }
        public string BaseUnits { get; }
        public bool FixedUnits { get; }
        public int DecimalPlaces { get; }
    }

    /// <summary>
    /// Ids of the general variables.
    /// </summary>
    public static class VariableConstants
    {
        /// <summary>Time since the start of the experiment, reported in seconds.</summary>
        public static readonly Guid ExperimentTimeSeconds = new Guid("5b1f0c6e-2d4a-4c1e-9a51-000000000001");

        /// <summary>Sample temperature, reported in degrees Celsius.</summary>
        public static readonly Guid Temperature = new Guid("5b1f0c6e-2d4a-4c1e-9a51-000000000002");
    }

    /// <summary>
    /// Units each quantity can be shown in: display = base * Factor + Offset.
    /// </summary>
    public static class UnitTable
    {
        private sealed class Unit
        {
            public Unit(string name, double factor, double offset = 0)
            {
                Name = name;
                Factor = factor;
                Offset = offset;
            }

            public string Name { get; }
            public double Factor { get; }
            public double Offset { get; }
        }

        // The first unit of each quantity is its base unit.
        private static readonly Dictionary<UnitQuantity, Unit[]> Units = new Dictionary<UnitQuantity, Unit[]>
        {
            { UnitQuantity.Time, new[] { new Unit("s", 1), new Unit("min", 1.0 / 60), new Unit("h", 1.0 / 3600) } },
            { UnitQuantity.Temperature, new[] { new Unit("°C", 1), new Unit("K", 1, 273.15), new Unit("°F", 1.8, 32) } },
            { UnitQuantity.Flow, new[] { new Unit("mL/min", 1), new Unit("L/min", 0.001), new Unit("mL/s", 1.0 / 60) } },
            { UnitQuantity.Mass, new[] { new Unit("mg", 1), new Unit("g", 0.001), new Unit("µg", 1000) } },
            { UnitQuantity.Power, new[] { new Unit("mW", 1), new Unit("W", 0.001), new Unit("µW", 1000) } },
        };

        public static bool IsUnitOf(UnitQuantity quantity, string units)
        {
            return Find(quantity, units) != null;
        }

        /// <summary>
        /// Converts a value in the quantity's base unit to the given unit. A difference (isDelta)
        /// is scaled without the offset, so a 10 °C rise is an 18 °F rise.
        /// </summary>
        public static double FromBase(UnitQuantity quantity, string units, double value, bool isDelta = false)
        {
            var unit = Get(quantity, units);
            return value * unit.Factor + (isDelta ? 0 : unit.Offset);
        }

        /// <summary>Converts a value in the given unit to the quantity's base unit.</summary>
        public static double ToBase(UnitQuantity quantity, string units, double value, bool isDelta = false)
        {
            var unit = Get(quantity, units);
            return (value - (isDelta ? 0 : unit.Offset)) / unit.Factor;
        }

        private static Unit Find(UnitQuantity quantity, string units)
        {
            foreach (var unit in Units[quantity])
                if (unit.Name == units)
                    return unit;
            return null;
        }

        private static Unit Get(UnitQuantity quantity, string units)
        {
            return Find(quantity, units) ?? throw new ArgumentException($"'{units}' is not a unit of {quantity}.", nameof(units));
        }
    }

    /// <summary>
    /// The variable table and the conversions and formatting by preferences.
    /// </summary>
    public interface IVariablesHandler
    {
        /// <summary>The user's unit and number-format choices.</summary>
        IVariablePreferences VariablePreferences { get; }

        /// <summary>Looks a variable up by its id; throws if the table has no such variable.</summary>
        IVariableDisplay GetVariable(Guid id);

        /// <summary>Units the variable is shown in under the given (or the handler's) preferences.</summary>
        string GetDisplayUnits(IVariableDisplay variable, IVariablePreferences preferences = null);

        /// <summary>Converts a base-unit value to the display units.</summary>
        double ToDisplay(IVariableDisplay variable, double value, IVariablePreferences preferences = null, bool isDelta = false);

        /// <summary>Converts a display-unit value back to the base units.</summary>
        double FromDisplay(IVariableDisplay variable, double value, IVariablePreferences preferences = null, bool isDelta = false);

        /// <summary>
        /// Formats a value that is already in display units: by significant digits when the
        /// preferences ask for them, otherwise by decimal places. A decimalPlaces above 0 overrides
        /// the preferences.
        /// </summary>
        string Format(IVariableDisplay variable, double value, int decimalPlaces = 0);
    }

    public class VariablesHandler : IVariablesHandler
    {
        private readonly Dictionary<Guid, IVariableDisplay> _variables = new Dictionary<Guid, IVariableDisplay>();
        private readonly object _lock = new object();

        public VariablesHandler() : this(new VariablePreferences())
        {
        }

        public VariablesHandler(IVariablePreferences preferences)
        {
            VariablePreferences = preferences ?? throw new ArgumentNullException(nameof(preferences));
            Add(new VariableDisplay(VariableConstants.ExperimentTimeSeconds, "Time", UnitQuantity.Time, "s", 2));
            Add(new VariableDisplay(VariableConstants.Temperature, "Temperature", UnitQuantity.Temperature, "°C", 2));
            Add(new VariableDisplay(ThermalVariableConstants.Weight, "Weight", UnitQuantity.Mass, "mg", 4));
            Add(new VariableDisplay(ThermalVariableConstants.HeatFlow, "Heat flow", UnitQuantity.Power, "mW", 3));
            Add(new VariableDisplay(ThermalVariableConstants.GasFlow, "Gas flow", UnitQuantity.Flow, "mL/min", 1));
            Add(new VariableDisplay(ThermalVariableConstants.HeaterPower, "Heater power", UnitQuantity.Power, "W", 3));
            Add(new VariableDisplay(ThermalVariableConstants.mLPerMinOnly, "Flow", UnitQuantity.Flow, "mL/min", 1, true));
        }

        public IVariablePreferences VariablePreferences { get; }

        public IVariableDisplay GetVariable(Guid id)
        {
            lock (_lock)
            {
                if (_variables.TryGetValue(id, out var variable))
                    return variable;
            }
            throw new KeyNotFoundException($"No variable with id {id}.");
        }

        /// <summary>Adds a variable to the table, or replaces the one with the same id.</summary>
        private void Add(IVariableDisplay variable)
        {
            if (variable == null)
                throw new ArgumentNullException(nameof(variable));
            lock (_lock)
                _variables[variable.Id] = variable;
        }

        public string GetDisplayUnits(IVariableDisplay variable, IVariablePreferences preferences = null)
        {
            if (variable.FixedUnits)
                return variable.BaseUnits;
            var units = (preferences ?? VariablePreferences).GetDisplayUnits(variable.Quantity);
            // A preference that is not a unit of this quantity leaves the value in its base units.
            return UnitTable.IsUnitOf(variable.Quantity, units) ? units : variable.BaseUnits;
        }

        public double ToDisplay(IVariableDisplay variable, double value, IVariablePreferences preferences = null, bool isDelta = false)
        {
            var baseInQuantityBase = UnitTable.ToBase(variable.Quantity, variable.BaseUnits, value, isDelta);
            return UnitTable.FromBase(variable.Quantity, GetDisplayUnits(variable, preferences), baseInQuantityBase, isDelta);
        }

        public double FromDisplay(IVariableDisplay variable, double value, IVariablePreferences preferences = null, bool isDelta = false)
        {
            var inQuantityBase = UnitTable.ToBase(variable.Quantity, GetDisplayUnits(variable, preferences), value, isDelta);
            return UnitTable.FromBase(variable.Quantity, variable.BaseUnits, inQuantityBase, isDelta);
        }

        public string Format(IVariableDisplay variable, double value, int decimalPlaces = 0)
        {
            if (double.IsNaN(value) || double.IsInfinity(value))
                return value.ToString(CultureInfo.CurrentCulture);
            if (decimalPlaces > 0)
                return value.ToString("F" + decimalPlaces, CultureInfo.CurrentCulture);
            return value.ToString("F" + variable.DecimalPlaces, CultureInfo.CurrentCulture);
        }
    }

    /// <summary>
    /// An application that owns a variables handler (the host's main application object).
    /// </summary>
    public interface IVariablesApp
    {
        IVariablesHandler VariablesHandler { get; }
    }
}
