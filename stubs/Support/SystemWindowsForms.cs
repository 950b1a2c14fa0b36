// Stand-in for the maker's Windows Forms wrapper types (outside code, not available): the message box
// choices the application service takes and returns. Values match System.Windows.Forms, so a cast converts.
namespace CalroVex.SystemWindowsForms
{
    /// <summary>Buttons shown on a message box.</summary>
    public enum MessageBoxButtons
    {
        OK = 0,
        YesNo = 4
    }

    /// <summary>Icon shown on a message box.</summary>
    public enum MessageBoxIcon
    {
        Question = 32,
        Warning = 48,
        Information = 64
    }

    /// <summary>The button the user closed a message box with.</summary>
    public enum DialogResult
    {
        OK = 1,
        Yes = 6,
        No = 7
    }
}
