/*
 * Builds the main window from its markup and binds it to a new ViewModel.
 */
using System.Windows;

namespace XwaInstallerManager
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            DataContext = new ViewModel();
        }
    }
}
