// Stand-in for the host's dialog service (outside code, not served here): dialogs are opened by name
// on view models from the container, with no window (views are not part of this module).
using System;
using System.Collections.Generic;
using Unity;

namespace Prism.Services.Dialogs
{
    /// <summary>
    /// Opens dialogs registered by name. Opening resolves the registered view model from the
    /// container and calls <see cref="IDialogAware.OnDialogOpened"/>; when the view model raises
    /// RequestClose (and <see cref="IDialogAware.CanCloseDialog"/> allows it) the dialog closes:
    /// <see cref="IDialogAware.OnDialogClosed"/>, then the caller's callback with the result.
    /// Show and ShowDialog behave alike here, since no window is shown.
    /// </summary>
    public class DialogService : IDialogService
    {
        private readonly IUnityContainer _container;
        private readonly Dictionary<string, Type> _dialogs = new Dictionary<string, Type>();

        public DialogService(IUnityContainer container)
        {
            _container = container ?? throw new ArgumentNullException(nameof(container));
        }

        /// <summary>
        /// Registers <paramref name="name"/> to a view model type (an interface registered in the
        /// container, or a class) whose resolved instance implements IDialogAware.
        /// </summary>
        public void RegisterDialog(string name, Type viewModelType)
        {
            _dialogs[name] = viewModelType ?? throw new ArgumentNullException(nameof(viewModelType));
        }

        /// <summary>Registers <paramref name="name"/> to <typeparamref name="TViewModel"/>.</summary>
        public void RegisterDialog<TViewModel>(string name)
        {
            RegisterDialog(name, typeof(TViewModel));
        }

        public void Show(string name, IDialogParameters parameters, Action<IDialogResult> callback)
        {
            Open(name, parameters, callback);
        }

        public void ShowDialog(string name, IDialogParameters parameters, Action<IDialogResult> callback)
        {
            Open(name, parameters, callback);
        }

        private void Open(string name, IDialogParameters parameters, Action<IDialogResult> callback)
        {
            if (!_dialogs.TryGetValue(name, out Type type))
            {
                throw new InvalidOperationException($"No dialog is registered under the name '{name}'.");
            }
            if (!(_container.Resolve(type) is IDialogAware viewModel))
            {
                throw new InvalidOperationException($"The view model of dialog '{name}' does not implement IDialogAware.");
            }

            Action<IDialogResult> onRequestClose = null;
            onRequestClose = result =>
            {
                if (!viewModel.CanCloseDialog())
                {
                    return;
                }
                viewModel.RequestClose -= onRequestClose;
                viewModel.OnDialogClosed();
                callback?.Invoke(result);
            };
            viewModel.RequestClose += onRequestClose;
            viewModel.OnDialogOpened(parameters ?? new DialogParameters());
        }
    }
}
