// Stand-in for the maker's XAML resources library, validators part (outside code, not available):
// a small working replacement, called members only. An input box's text checked against a range.
using System;
using System.ComponentModel;
using System.Globalization;
using CalroVex.CommonComponents.Variables;
using CalroVex.Utils.MainApp;

namespace CalroVex.TAResourcesXAML.SupportClasses.Validators
{
    /// <summary>
    /// A value typed by the user as text, checked against its limits; a view binds to Value and
    /// shows Error (IDataErrorInfo).
    /// </summary>
    public interface IValidatableProperty : INotifyPropertyChanged, IDataErrorInfo, IDisposable
    {
        /// <summary>The text in the input box, in display units.</summary>
        string Value { get; set; }

        /// <summary>The last value that passed validation, in base units.</summary>
        double DoubleValue { get; }

        bool IsValid { get; }
    }

    public class ValidatableVariableProperty : IValidatableProperty
    {
        private readonly Guid _displayId;
        private readonly bool _fixedDecimals;
        private readonly int _decimalPlaces;
        private string _value;
        private double _doubleValue;
        private string _error = "";

        /// <summary>
        /// minimum, maximum and defaultValue are in base units. displayId names the variable whose
        /// units the text is shown in (Guid.Empty: a plain number, no units). With fixedDecimals
        /// the text shows decimalPlaces decimals, otherwise the decimals the preferences give.
        /// </summary>
        public ValidatableVariableProperty(double minimum, double maximum, double defaultValue, Guid displayId, bool fixedDecimals = false, int decimalPlaces = 0)
        {
            Minimum = minimum;
            Maximum = maximum;
            _displayId = displayId;
            _fixedDecimals = fixedDecimals;
            _decimalPlaces = decimalPlaces;
            Value = ToText(defaultValue);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>Lower and upper limits, in base units.</summary>
        private double Minimum { get; }
        private double Maximum { get; }

        public string Value
        {
            get => _value;
            set
            {
                _value = value;
                Validate();
                OnPropertyChanged(nameof(Value));
            }
        }

        public double DoubleValue => _doubleValue;

        public bool IsValid => _error.Length == 0;

        public string Error => _error;

        public string this[string columnName] => columnName == nameof(Value) ? _error : "";

        /// <summary>Lets go of the view's handlers.</summary>
        public void Dispose()
        {
            PropertyChanged = null;
        }

        private void Validate()
        {
            bool wasValid = IsValid;
            if (!TryParse(_value, out double display))
            {
                _error = "Enter a number.";
            }
            else
            {
                double baseValue = ToBase(display);
                // A small tolerance keeps a limit shown rounded in other units inside the range.
                double tolerance = 1e-9 * Math.Max(1.0, Math.Max(Math.Abs(Minimum), Math.Abs(Maximum)));
                if (baseValue < Minimum - tolerance || baseValue > Maximum + tolerance)
                {
                    _error = string.Format(CultureInfo.CurrentCulture, "Enter a value from {0} to {1}{2}.",
                        ToText(Minimum), ToText(Maximum), Units.Length > 0 ? " " + Units : "");
                }
                else
                {
                    _error = "";
                    _doubleValue = baseValue;
                    OnPropertyChanged(nameof(DoubleValue));
                }
            }
            OnPropertyChanged(nameof(Error));
            if (wasValid != IsValid)
                OnPropertyChanged(nameof(IsValid));
        }

        private static bool TryParse(string text, out double value)
        {
            value = 0;
            if (string.IsNullOrWhiteSpace(text))
                return false;
            return (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value)
                    || double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out value))
                   && !double.IsNaN(value) && !double.IsInfinity(value);
        }

        private IVariableDisplay Display => _displayId == Guid.Empty ? null : MainApp.VariablesHandler.GetVariable(_displayId);

        private string Units => Display == null ? "" : MainApp.VariablesHandler.GetDisplayUnits(Display);

        private double ToBase(double display)
        {
            var variable = Display;
            return variable == null ? display : MainApp.VariablesHandler.FromDisplay(variable, display);
        }

        private string ToText(double baseValue)
        {
            var variable = Display;
            double display = variable == null ? baseValue : MainApp.VariablesHandler.ToDisplay(variable, baseValue);
            if (_fixedDecimals)
                return display.ToString("F" + Math.Max(0, _decimalPlaces), CultureInfo.InvariantCulture);
            if (variable == null)
                return display.ToString(CultureInfo.InvariantCulture);
            return MainApp.VariablesHandler.Format(variable, display);
        }

        private void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
