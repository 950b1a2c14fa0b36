// Stand-in for the maker's Windows Forms wrapper types (outside code, not available): the message box
// choices the application service takes and returns. Values match System.Windows.Forms, so a cast converts.
namespace CalroVex.SystemWindowsForms
{
    /// <summary>Buttons shown on a message box.</summary>
    public enum MessageBoxButtons
    {
        OK = 0,
        OKCancel = 1,
        AbortRetryIgnore = 2,
        YesNoCancel = 3,
        YesNo = 4,
        RetryCancel = 5
    }

    /// <summary>Icon shown on a message box.</summary>
    public enum MessageBoxIcon
    {
        None = 0,
        Hand = 16,
        Stop = 16,
        Error = 16,
        Question = 32,
        Exclamation = 48,
        Warning = 48,
        Asterisk = 64,
        Information = 64
    }

    /// <summary>The button the user closed a message box with.</summary>
    public enum DialogResult
    {
        None = 0,
        OK = 1,
        Cancel = 2,
        Abort = 3,
        Retry = 4,
        Ignore = 5,
        Yes = 6,
        No = 7
    }
}
