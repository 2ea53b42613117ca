// Stand-in for the FolderBrowserForWPF package, which no registry here serves. Its Dialog hands
// on to the WinForms FolderBrowserDialog, so the folder choice is real.
using System.Windows.Forms;

namespace FolderBrowserForWPF
{
    public class Dialog
    {
        public string Title { get; set; }

        /// <summary>
        /// The folder that the dialog starts at, and the chosen folder once it returns true.
        /// </summary>
        public string FileName { get; set; }

        public bool? ShowDialog()
        {
            using (var dialog = new FolderBrowserDialog { Description = Title, SelectedPath = FileName })
            {
                if (dialog.ShowDialog() != DialogResult.OK)
                {
                    return false;
                }
                FileName = dialog.SelectedPath;
                return true;
            }
        }
    }
}
