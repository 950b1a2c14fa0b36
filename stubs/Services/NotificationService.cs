// Stand-in for the maker's notification service (outside code, not available): a small working
// replacement, called members only. Every message is kept with its level and code, written to
// Trace and appended to "Notifications.log" in the user settings folder.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using CalroVex.MercuryCommonApplicationService;
using CalroVex.PublicInterfaces.Utils.Enums;

namespace CalroVex.MercuryCommonNotificationService
{
    /// <summary>One logged message.</summary>
    public class NotificationMessage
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

        public DateTime Time { get; }

        public NotificationLevel Level { get; }

        /// <summary>Message code; 0 for debug messages.</summary>
        public int Code { get; }

        public string Text { get; }

        /// <summary>True when the message is meant to be shown to the user, not only logged.</summary>
        public bool ShowToUser { get; }

        /// <summary>True for a debug record of a button press.</summary>
        public bool IsButtonPress { get; }

        public Exception Exception { get; }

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

    /// <summary>The notification service; <see cref="Messages"/> holds every message logged.</summary>
    public class NotificationService : INotificationService
    {
        public const string LogFileName = "Notifications.log";

        private readonly object _lock = new object();
        private readonly List<NotificationMessage> _messages = new List<NotificationMessage>();
        private readonly IApplicationService _applicationService;

        public NotificationService(IApplicationService applicationService)
        {
            _applicationService = applicationService ?? throw new ArgumentNullException(nameof(applicationService));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>A copy of the messages logged so far, oldest first.</summary>
        public IReadOnlyList<NotificationMessage> Messages
        {
            get
            {
                lock (_lock)
                {
                    return _messages.ToArray();
                }
            }
        }

        /// <summary>Full path of the log file.</summary>
        public string LogFilePath => Path.Combine(_applicationService.UserSettingsPath, LogFileName);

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
                _messages.Add(message);
                Directory.CreateDirectory(Path.GetDirectoryName(LogFilePath));
                File.AppendAllText(LogFilePath, line + Environment.NewLine);
            }

            Trace.WriteLine(line, "Notification");
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Messages)));
        }
    }
}
