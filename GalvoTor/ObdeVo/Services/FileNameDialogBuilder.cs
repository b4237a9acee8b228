namespace ValbeLia.ObdeVo.Services
{
    using System.Windows.Forms;
    using ValbeLia.Properties;

    /// <summary>
    /// Builds the file and folder dialogs.
    /// </summary>
    public static class FileNameDialogBuilder
    {
        /// <summary>
        /// Creates a dialog that lets the user pick a folder.
        /// </summary>
        public static FolderBrowseDialog CreateFolderBrowseDialog()
        {
            return new FolderBrowseDialog();
        }
    }

    /// <summary>
    /// A folder dialog; FolderPath is empty until a folder is chosen.
    /// </summary>
    public class FolderBrowseDialog
    {
        public string FolderPath { get; private set; } = string.Empty;

        /// <summary>
        /// Shows the dialog and returns true when the user chose a folder.
        /// </summary>
        public bool ShowDialog()
        {
            using (var dialog = new FolderBrowserDialog { Description = Resources.BrowseForFolder })
            {
                var chosen = dialog.ShowDialog() == DialogResult.OK;
                this.FolderPath = chosen ? dialog.SelectedPath : string.Empty;
                return chosen;
            }
        }
    }
}
