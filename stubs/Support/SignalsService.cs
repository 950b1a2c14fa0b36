// Stand-in for the maker's signals service (outside code, not available): a small working
// replacement, called members only. It names the instrument's signals by id, makes display
// variables from the variables table, and converts and formats their values.
using System;
using System.Collections.Generic;
using CalroVex.CommonComponents.General;
using CalroVex.CommonComponents.Variables;
using CalroVex.Utils.MainApp;
using CalroVex.InstrumentSupport;
using CalroVex.ThermalCommon;

namespace CalroVex.MercuryCommonSignalsService
{
    /// <summary>
    /// A variable as the user sees it: its description, its units and its current value.
    /// </summary>
    public interface IMercuryVariable
    {
        string Name { get; }
        string Description { get; }
        /// <summary>Units the value is shown in, from the preferences.</summary>
        string Units { get; }
        /// <summary>Units the instrument reports the value in.</summary>
        string BaseUnits { get; }
        IVariableDisplay VariableDisplay { get; }
        IVariablesHandler Handler { get; }
        /// <summary>The preferences the variable is shown by.</summary>
        IVariablePreferences Preferences { get; }
        /// <summary>Current value in base units; ToString shows it converted and formatted.</summary>
        double Value { get; set; }
    }

    public class MercuryVariable : IMercuryVariable
    {
        private readonly IVariablePreferences _preferences;

        public MercuryVariable(IVariablesHandler handler, IVariableDisplay display, string name = "", string description = "", IVariablePreferences preferences = null)
        {
            Handler = handler ?? throw new ArgumentNullException(nameof(handler));
            VariableDisplay = display ?? throw new ArgumentNullException(nameof(display));
            Description = string.IsNullOrEmpty(description) ? display.Description : description;
            Name = string.IsNullOrEmpty(name) ? Description : name;
            _preferences = preferences;
        }

        public string Name { get; }
        public string Description { get; }
        public string Units => Handler.GetDisplayUnits(VariableDisplay, Preferences);
        public string BaseUnits => VariableDisplay.BaseUnits;
        public IVariableDisplay VariableDisplay { get; }
        public IVariablesHandler Handler { get; }
        public IVariablePreferences Preferences => _preferences ?? Handler.VariablePreferences;
        public double Value { get; set; }

        /// <summary>The current value in display units, formatted by the preferences, without units.</summary>
        public override string ToString()
        {
            return Handler.Format(VariableDisplay, Handler.ToDisplay(VariableDisplay, Value, Preferences));
        }
    }

    /// <summary>Makes display variables from the variables table.</summary>
    public class VariableFactory
    {
        /// <summary>
        /// Makes a variable for the table entry variableId. An empty name or description takes the
        /// table's description; null preferences follow the handler's preferences.
        /// </summary>
        public IMercuryVariable Create(IVariablesHandler handler, Guid variableId, string name = "", string description = "", IVariablePreferences preferences = null)
        {
            if (handler == null)
                throw new ArgumentNullException(nameof(handler));
            return new MercuryVariable(handler, handler.GetVariable(variableId), name, description, preferences);
        }
    }

    /// <summary>
    /// Converts values of a variable from its base units (as the instrument reports them) to its
    /// display units, in place.
    /// </summary>
    public class VariableConverter
    {
        public void ToDisplay(IMercuryVariable variable, ref double value)
        {
            value = variable.Handler.ToDisplay(variable.VariableDisplay, value, variable.Preferences);
        }

        public void ToDisplay(IMercuryVariable variable, ref float value)
        {
            value = (float)variable.Handler.ToDisplay(variable.VariableDisplay, value, variable.Preferences);
        }
    }

    /// <summary>Formats display-unit values of a variable.</summary>
    public class VariableFormatter
    {
        /// <summary>Formats a value already in display units, with the variable's decimal places.</summary>
        public string Format(IVariablePreferences preferences, IMercuryVariable variable, double value)
        {
            return variable.Handler.Format(variable.VariableDisplay, value);
        }
    }

    /// <summary>
    /// The instrument's signals by id, per instrument type, and the variable helpers.
    /// </summary>
    public interface ISignalsService
    {
        VariableFactory Factory { get; }
        VariableConverter Converter { get; }
        VariableFormatter Formatter { get; }

        bool ContainsKey(MercuryInstrumentTypes instrumentType, int signalId);

        /// <summary>The variable of a signal; throws if the instrument type has no such signal.</summary>
        IMercuryVariable Find(MercuryInstrumentTypes instrumentType, int signalId);

        /// <summary>Every signal of the instrument type, by id in ascending order.</summary>
        IEnumerable<KeyValuePair<int, IMercuryVariable>> GetEnumerator(MercuryInstrumentTypes instrumentType);
    }

    public class SignalsService : ISignalsService
    {
        /// <summary>
        /// The signals every instrument type starts with: id, variable, description. The ids are
        /// those of the instrument stand-in's signal table.
        /// </summary>
        private static readonly (int Id, Guid Variable, string Description)[] DefaultSignals =
        {
            (1, VariableConstants.Temperature, "Temperature"),
            (2, ThermalVariableConstants.Weight, "Weight"),
            (3, ThermalVariableConstants.HeatFlow, "Heat flow"),
            (4, ThermalVariableConstants.GasFlow, "Sample gas flow"),
            (5, ThermalVariableConstants.GasFlow, "Balance gas flow"),
            (6, ThermalVariableConstants.HeaterPower, "Heater power"),
            (7, ThermalVariableConstants.GasFlow, "Gas 3 flow"),
            (8, ThermalVariableConstants.GasFlow, "Gas 4 flow"),
        };

        private readonly Dictionary<MercuryInstrumentTypes, SortedDictionary<int, IMercuryVariable>> _signals =
            new Dictionary<MercuryInstrumentTypes, SortedDictionary<int, IMercuryVariable>>();
        private readonly Func<IVariablesHandler> _handler;

        /// <summary>Variables are made with the application's shared variables handler.</summary>
        public SignalsService()
        {
            _handler = () => MainApp.VariablesHandler;
        }

        public VariableFactory Factory { get; } = new VariableFactory();
        public VariableConverter Converter { get; } = new VariableConverter();
        public VariableFormatter Formatter { get; } = new VariableFormatter();

        public bool ContainsKey(MercuryInstrumentTypes instrumentType, int signalId)
        {
            lock (_signals)
                return SignalsOf(instrumentType).ContainsKey(signalId);
        }

        public IMercuryVariable Find(MercuryInstrumentTypes instrumentType, int signalId)
        {
            lock (_signals)
            {
                if (SignalsOf(instrumentType).TryGetValue(signalId, out var variable))
                    return variable;
            }
            throw new KeyNotFoundException($"{instrumentType} has no signal {signalId}.");
        }

        public IEnumerable<KeyValuePair<int, IMercuryVariable>> GetEnumerator(MercuryInstrumentTypes instrumentType)
        {
            lock (_signals)
                return new List<KeyValuePair<int, IMercuryVariable>>(SignalsOf(instrumentType));
        }

        private SortedDictionary<int, IMercuryVariable> SignalsOf(MercuryInstrumentTypes instrumentType)
        {
            if (!_signals.TryGetValue(instrumentType, out var signals))
            {
                signals = new SortedDictionary<int, IMercuryVariable>();
                foreach (var s in DefaultSignals)
                    signals[s.Id] = Factory.Create(_handler(), s.Variable, "", s.Description);
                _signals[instrumentType] = signals;
            }
            return signals;
        }
    }
}
