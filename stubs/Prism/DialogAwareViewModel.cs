// Stand-in for the maker's MVVM utility library (outside code, not available): the base of the
// dialog view models, written from its callers in src/ (called members only).
using System;
using System.ComponentModel;
using Prism.Services.Dialogs;

namespace CalroVex.PrismUtility
{
    /// <summary>
    /// A view model shown as a dialog: takes its <see cref="Title"/> from the "title" parameter when
    /// opened and asks the dialog service to close it through <see cref="RaiseRequestClose"/>.
    /// </summary>
    public abstract class DialogAwareViewModel<TM> : ViewModel<TM>, IDialogAware
        where TM : INotifyPropertyChanged
    {
        private string _title;

        /// <summary>The dialog's title, from the "title" parameter.</summary>
        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value, nameof(Title));
        }

        /// <summary>Raised to ask the dialog service to close this dialog with a result.</summary>
        public event Action<IDialogResult> RequestClose;

        /// <summary>Whether the dialog may close now; always true here.</summary>
        public virtual bool CanCloseDialog()
        {
            return true;
        }

        /// <summary>Called by the dialog service after the dialog has closed.</summary>
        public virtual void OnDialogClosed()
        {
        }

        /// <summary>Called by the dialog service when the dialog opens; reads the title.</summary>
        public virtual void OnDialogOpened(IDialogParameters parameters)
        {
            if (parameters != null && parameters.ContainsKey("title"))
            {
                Title = parameters.GetValue<string>("title");
            }
        }

        /// <summary>Asks the dialog service to close this dialog with <paramref name="result"/>.</summary>
        protected void RaiseRequestClose(IDialogResult result)
        {
            RequestClose?.Invoke(result);
        }
    }
}
