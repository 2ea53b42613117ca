/*
 * Shows the main and vanilla X-Wing: Alliance directories and the update channel in text boxes,
 * filled from ManagerSettings.Default when the window opens. Each directory box can be refilled
 * from a folder dialog. OK writes all three boxes back to the shared settings, saves them, and
 * closes the window with a true result.
 */
using System.Windows;
using System.Windows.Controls;

namespace XwaInstallerManager
{
    /// <summary>
    /// Edits copies of the settings, so Cancel drops the changes and only OK writes and saves
    /// them.
    /// </summary>
    public partial class SettingsWindow : Window
    {
        public SettingsWindow(Window owner)
        {
            InitializeComponent();
            // Setting Owner ties this dialog to the calling window, so it stays above that window.
            Owner = owner;
            mainXwaDirectory.Text = ManagerSettings.Default.MainXwaDirectory;
            vanillaXwaDirectory.Text = ManagerSettings.Default.VanillaXwaDirectory;
            updateChannel.Text = ManagerSettings.Default.UpdateChannel;
        }

        private void BrowseMainXwaDirectory_Click(object sender, RoutedEventArgs e)
        {
            Browse(mainXwaDirectory, "Select the directory where the mods are installed.");
        }

        private void BrowseVanillaXwaDirectory_Click(object sender, RoutedEventArgs e)
        {
            Browse(vanillaXwaDirectory, "Select your vanilla X-Wing: Alliance directory.");
        }

        private static void Browse(TextBox textBox, string title)
        {
            // The dialog gets the box's current text as its starting path.
            FolderBrowserForWPF.Dialog openFileDialog = new()
            {
                Title = title,
                FileName = textBox.Text
            };
            // ShowDialog returns a nullable bool, and only true replaces the text, so cancelling
            // or closing the dialog keeps the old path.
            if (openFileDialog.ShowDialog() == true)
            {
                textBox.Text = openFileDialog.FileName;
            }
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            ManagerSettings.Default.MainXwaDirectory = mainXwaDirectory.Text;
            ManagerSettings.Default.VanillaXwaDirectory = vanillaXwaDirectory.Text;
            ManagerSettings.Default.UpdateChannel = updateChannel.Text;
            ManagerSettings.Default.Save();
            // Setting DialogResult closes the window and makes the caller's ShowDialog return
            // true. Without it the window would stay open after saving.
            DialogResult = true;
        }
    }
}
