// Stand-in for the maker's notification service (outside code, not available): a small working
// replacement, called members only. Every message is written with its level and code to Trace and
// appended to "Notifications.log" in the user settings folder.
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using CalroVex.MercuryCommonApplicationService;
using CalroVex.PublicInterfaces.Utils.Enums;

namespace CalroVex.MercuryCommonNotificationService
{
    /// <summary>One logged message.</summary>
    internal class NotificationMessage
    {
        public NotificationMessage(DateTime time, NotificationLevel level, int code, string text, bool showToUser, bool isButtonPress, Exception exception)
        {
            Time = time;
            Level = level;
            Code = code;
            Text = text;
            ShowToUser = showToUser;
            IsButtonPress = isButtonPress;
            Exception = exception;
        }

        private DateTime Time { get; }

        private NotificationLevel Level { get; }

        /// <summary>Message code; 0 for debug messages.</summary>
        private int Code { get; }

        private string Text { get; }

        /// <summary>True when the message is meant to be shown to the user, not only logged.</summary>
        private bool ShowToUser { get; }

        /// <summary>True for a debug record of a button press.</summary>
        private bool IsButtonPress { get; }

        private Exception Exception { get; }

        public override string ToString()
        {
            var line = string.Join("\t",
                Time.ToString("o", CultureInfo.InvariantCulture),
                Level.ToString(),
                Code.ToString(CultureInfo.InvariantCulture),
                IsButtonPress ? "button" : "",
                ShowToUser ? "user" : "",
                Text?.Replace("\r", "\\r").Replace("\n", "\\n"));
            return Exception == null ? line : line + "\t" + Exception.GetType().Name + ": " + Exception.Message;
        }
    }

    /// <summary>Takes the messages of the modules.</summary>
    public interface INotificationService : INotifyPropertyChanged
    {
        void LogMessage(NotificationLevel level, int code, string message, bool showToUser, Exception exception);

        void LogDebugMessage(string message, bool showToUser = false, Exception exception = null);

        void LogDebugButtonPressMessage(string message, bool showToUser = false, Exception exception = null);

        void LogInfoMessage(int code, string message, bool showToUser = false, Exception exception = null);

        void LogErrorMessage(int code, string message, bool showToUser = false, Exception exception = null);
    }

    /// <summary>The notification service; it logs every message.</summary>
    public class NotificationService : INotificationService
    {
        private const string LogFileName = "Notifications.log";

        private readonly object _lock = new object();
        private readonly IApplicationService _applicationService;

        public NotificationService(IApplicationService applicationService)
        {
            _applicationService = applicationService ?? throw new ArgumentNullException(nameof(applicationService));
        }

        /// <summary>No property of the service changes.</summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { }
            remove { }
        }

        /// <summary>Full path of the log file.</summary>
        private string LogFilePath => Path.Combine(_applicationService.UserSettingsPath, LogFileName);

        public void LogMessage(NotificationLevel level, int code, string message, bool showToUser, Exception exception)
        {
            Add(new NotificationMessage(DateTime.Now, level, code, message, showToUser, false, exception));
        }

        public void LogDebugMessage(string message, bool showToUser = false, Exception exception = null)
        {
            Add(new NotificationMessage(DateTime.Now, NotificationLevel.Debug, 0, message, showToUser, false, exception));
        }

        public void LogDebugButtonPressMessage(string message, bool showToUser = false, Exception exception = null)
        {
            Add(new NotificationMessage(DateTime.Now, NotificationLevel.Debug, 0, message, showToUser, true, exception));
        }

        public void LogInfoMessage(int code, string message, bool showToUser = false, Exception exception = null)
        {
            LogMessage(NotificationLevel.Info, code, message, showToUser, exception);
        }

        public void LogErrorMessage(int code, string message, bool showToUser = false, Exception exception = null)
        {
            LogMessage(NotificationLevel.Error, code, message, showToUser, exception);
        }

        private void Add(NotificationMessage message)
        {
            var line = message.ToString();
            lock (_lock)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(LogFilePath));
                File.AppendAllText(LogFilePath, line + Environment.NewLine);
            }

            Trace.WriteLine(line, "Notification");
        }
    }
}
