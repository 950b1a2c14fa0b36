// Stand-in for the outside MVVM library's command type (outside code, not served here), written
// from its callers in src/ (called members only).
using System;
using CalroVex.PrismUtility;

namespace Prism.Commands
{
    /// <summary>
    /// ICommand over an execute and an optional can-execute delegate, as StrongDelegateCommand does.
    /// CanExecute is queried again only when CanExecuteChanged is raised.
    /// </summary>
    public class DelegateCommand<T> : StrongDelegateCommand<T>
    {
        public DelegateCommand(Action<T> executeMethod)
            : base(executeMethod)
        {
        }

        public DelegateCommand(Action<T> executeMethod, Func<T, bool> canExecuteMethod)
            : base(executeMethod, canExecuteMethod)
        {
        }
    }
}
