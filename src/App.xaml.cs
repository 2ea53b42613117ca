using System.Windows;

namespace XwaInstallerManager
{
    /// <summary>
    /// The start: App.xaml opens MainWindow.
    /// </summary>
    public partial class App : Application
    {
    }
}
