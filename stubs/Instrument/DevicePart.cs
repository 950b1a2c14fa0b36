// Stand-in for the instrument's support library (outside code, not available): the shared base of
// the plain device stand-ins. State is set by the host or a test; each change raises PropertyChanged.
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace CalroVex.InstrumentSupport
{
    /// <summary>
    /// Base of every part of the instrument stand-in: holds state and raises PropertyChanged when
    /// a value really changes.
    /// </summary>
    public abstract class DevicePart : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>Sets a field and raises PropertyChanged when the value changed.</summary>
        protected bool Set<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }

            field = value;
            RaisePropertyChanged(propertyName);
            return true;
        }

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
