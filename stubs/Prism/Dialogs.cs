// Stand-in for the outside MVVM library's dialog contracts (outside code, not served here),
// written from their callers in src/ (called members only).
using System;
using System.Collections.Generic;

namespace Prism.Services.Dialogs
{
    /// <summary>Opens dialogs by their registered name.</summary>
    public interface IDialogService
    {
        /// <summary>Opens the dialog <paramref name="name"/> without blocking its caller.</summary>
        void Show(string name, IDialogParameters parameters, Action<IDialogResult> callback);

        /// <summary>Opens the dialog <paramref name="name"/> as a modal dialog.</summary>
        void ShowDialog(string name, IDialogParameters parameters, Action<IDialogResult> callback);
    }

    /// <summary>Named values handed to a dialog when it opens.</summary>
    public interface IDialogParameters
    {
        bool ContainsKey(string key);

        T GetValue<T>(string key);
    }

    /// <summary>What a dialog reports when it closes.</summary>
    public interface IDialogResult
    {
    }

    /// <summary>A view model that can be shown as a dialog by the dialog service.</summary>
    public interface IDialogAware
    {
        string Title { get; }

        event Action<IDialogResult> RequestClose;

        bool CanCloseDialog();

        void OnDialogClosed();

        void OnDialogOpened(IDialogParameters parameters);
    }

    /// <summary>
    /// Dialog parameters, filled from a query such as "title=Reset&amp;mode=all": pairs separated by
    /// '&amp;', key and value by the first '=', both URI-unescaped.
    /// </summary>
    public class DialogParameters : IDialogParameters
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public DialogParameters()
        {
        }

        public DialogParameters(string query)
        {
            if (string.IsNullOrEmpty(query))
            {
                return;
            }
            foreach (var pair in query.TrimStart('?').Split('&'))
            {
                if (pair.Length == 0)
                {
                    continue;
                }
                int eq = pair.IndexOf('=');
                string key = Uri.UnescapeDataString(eq < 0 ? pair : pair.Substring(0, eq));
                string value = eq < 0 ? string.Empty : Uri.UnescapeDataString(pair.Substring(eq + 1));
                _values[key] = value;
            }
        }

        public bool ContainsKey(string key)
        {
            return _values.ContainsKey(key);
        }

        /// <summary>
        /// The value under <paramref name="key"/> as <typeparamref name="T"/> (strings are converted
        /// to other simple types); default when the key is missing.
        /// </summary>
        public T GetValue<T>(string key)
        {
            if (!_values.TryGetValue(key, out object value) || value == null)
            {
                return default(T);
            }
            if (value is T typed)
            {
                return typed;
            }
            return (T)Convert.ChangeType(value, typeof(T), System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
