// Stand-in for the outside MVVM library's command type (outside code, not served here), written
// from its callers in src/ (called members only).
using System;
using System.Windows.Input;
using CalroVex.PrismUtility;

namespace Prism.Commands
{
    /// <summary>
    /// ICommand over an execute and an optional can-execute delegate. CanExecute is queried again
    /// only when <see cref="RaiseCanExecuteChanged"/> is called.
    /// </summary>
    public class DelegateCommand<T> : ICommand, ICanExecuteRaiser
    {
        private readonly Action<T> _execute;
        private readonly Func<T, bool> _canExecute;

        public DelegateCommand(Action<T> executeMethod)
            : this(executeMethod, null)
        {
        }

        public DelegateCommand(Action<T> executeMethod, Func<T, bool> canExecuteMethod)
        {
            _execute = executeMethod ?? throw new ArgumentNullException(nameof(executeMethod));
            _canExecute = canExecuteMethod;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return _canExecute == null || _canExecute(parameter == null ? default(T) : (T)parameter);
        }

        public void Execute(object parameter)
        {
            _execute(parameter == null ? default(T) : (T)parameter);
        }

        /// <summary>Tells every subscriber to query CanExecute again.</summary>
        public void RaiseCanExecuteChanged()
        {
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
