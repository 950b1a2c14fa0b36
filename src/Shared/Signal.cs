/*
 * Holds one signal's display data as a bindable object: name, value, units, visibility, an enum id
 * with its text, and a checkbox flag. Each property setter stores the value and then raises a
 * change notification with the property's name through the base NotificationObject, so bound views
 * refresh. Setters notify even when the new value equals the old one.
 */
using CalroVex.PrismUtility;

namespace CalroVex.MercuryCommonViewModels.Shared
{
    public class Signal : NotificationObject, ISignal
    {
        #region Ctor
        /// <summary>
        /// Assigns through the property setters, so seven change notifications are raised during
        /// construction, before any caller can subscribe.
        /// </summary>
        public Signal(string name, string value, string units, bool visible, int enumId, string enumString, bool selectedCheckBox)
        {
            Name = name;
            Value = value;
            Units = units;
            Visible = visible;
            EnumId = enumId;
            EnumString = enumString;
            SelectedCheckBox = selectedCheckBox;
        }
        /// <summary>
        /// Leaves the string properties null, both flags false and EnumId zero until they are set.
        /// </summary>
        public Signal() { }
        #endregion

        #region Properties
        private string _name;
        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                // The string passed must match the property name exactly, or views bound to Name
                // will not refresh.
                RaisePropertyChanged("Name");
            }
        }
       

        private string _value;
        public string Value
        {
            get { return _value; }
            set
            {
                _value = value;
                RaisePropertyChanged("Value");
            }
        }
       

        private string _units;
        public string Units
        {
            get { return _units; }
            set
            {
                _units = value;
                RaisePropertyChanged("Units");
            }
        }
       

        private bool _visible;
        public bool Visible
        {
            get { return _visible; }
            set
            {
                _visible = value;
                RaisePropertyChanged("Visible");
            }
        }
       

        /// <summary>
        /// EnumId and EnumString are stored and notified independently; nothing here keeps the two
        /// consistent.
        /// </summary>
        private int _enumId;
        public int EnumId
        {
            get { return _enumId; }
            set
            {
                _enumId = value;
                RaisePropertyChanged("EnumId");
            }
        }
       

        private string _enumString;
        public string EnumString
        {
            get { return _enumString; }
            set
            {
                _enumString = value;
                RaisePropertyChanged("EnumString");
            }
        }


        private bool _selectedCheckBox;
        public bool SelectedCheckBox
        {
            get { return _selectedCheckBox; }
            set
            {
                _selectedCheckBox = value;
                // Only the flag is stored here; it has no link to Visible or to any other
                // property.
                RaisePropertyChanged("SelectedCheckBox");
            }
        }
        #endregion
    }
}
