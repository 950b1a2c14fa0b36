// Stand-in for the maker's UI components library (outside code, not available): the folder
// browser, a real Windows Forms folder dialog. Called members only.
using System.Windows.Forms;

namespace CalroVex.UIComponents
{
    /// <summary>
    /// Lets the user pick a folder; SelectedDirectory holds the choice after OK.
    /// </summary>
    public class TAFolderBrowser
    {
        /// <summary>The folder chosen; set it beforehand to start the dialog there.</summary>
        public string SelectedDirectory { get; set; }

        public DialogResult ShowDialog()
        {
            using (var dialog = new FolderBrowserDialog())
            {
                if (!string.IsNullOrEmpty(SelectedDirectory))
                    dialog.SelectedPath = SelectedDirectory;
                var result = dialog.ShowDialog();
                if (result == DialogResult.OK)
                    SelectedDirectory = dialog.SelectedPath;
                return result;
            }
        }
    }
}
