// Stand-in for the maker's MVVM utility library (outside code, not available): the command type
// and its re-evaluation helper, written from their callers in src/ (called members only).
using System;
using System.Windows.Input;
using System.Windows.Threading;

namespace CalroVex.PrismUtility
{
    /// <summary>A command whose CanExecuteChanged can be raised by its owner.</summary>
    internal interface ICanExecuteRaiser
    {
        void RaiseCanExecuteChanged();
    }

    /// <summary>
    /// ICommand over an execute and an optional can-execute delegate. CanExecuteChanged handlers
    /// are held by strong references, so a subscriber stays notified for as long as it is attached.
    /// </summary>
    public class StrongDelegateCommand<T> : ICommand, ICanExecuteRaiser
    {
        private readonly Action<T> _execute;
        private readonly Func<T, bool> _canExecute;

        public StrongDelegateCommand(Action<T> execute)
            : this(execute, null)
        {
        }

        public StrongDelegateCommand(Action<T> execute, Func<T, bool> canExecute)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return _canExecute == null || _canExecute(Cast(parameter));
        }

        public void Execute(object parameter)
        {
            _execute(Cast(parameter));
        }

        /// <summary>Tells every subscriber to query CanExecute again.</summary>
        public void RaiseCanExecuteChanged(EventArgs args)
        {
            CanExecuteChanged?.Invoke(this, args ?? EventArgs.Empty);
        }

        void ICanExecuteRaiser.RaiseCanExecuteChanged()
        {
            RaiseCanExecuteChanged(EventArgs.Empty);
        }

        private static T Cast(object parameter)
        {
            return parameter == null ? default(T) : (T)parameter;
        }
    }

    /// <summary>Re-evaluation of a command's CanExecute on the dispatcher's thread.</summary>
    public static class StrongDelegateCommandHelper
    {
        /// <summary>
        /// Raises CanExecuteChanged of <paramref name="command"/> (a StrongDelegateCommand or a
        /// DelegateCommand; other commands are left alone). On the dispatcher's own thread, or with
        /// no dispatcher, it is raised at once; from another thread it is queued to the dispatcher.
        /// </summary>
        public static void ReEvaluateCanExecutCommand(this ICommand command, Dispatcher dispatcher)
        {
            ICanExecuteRaiser raiser = command as ICanExecuteRaiser;
            if (raiser == null)
            {
                return;
            }
            if (dispatcher == null || dispatcher.CheckAccess())
            {
                raiser.RaiseCanExecuteChanged();
            }
            else
            {
                Queue(raiser, dispatcher);
            }
        }

        // Kept apart so the direct path never touches the cross-thread dispatcher call.
        private static void Queue(ICanExecuteRaiser raiser, Dispatcher dispatcher)
        {
            dispatcher.BeginInvoke(DispatcherPriority.Normal, (Action)raiser.RaiseCanExecuteChanged);
        }
    }
}
