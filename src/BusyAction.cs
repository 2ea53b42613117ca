using System;
using System.Threading.Tasks;
using System.Windows;
using Xceed.Wpf.Toolkit;
using MessageBox = iNKORE.UI.WPF.Modern.Controls.MessageBox;

namespace XwaInstallerManager
{
    internal static class BusyAction
    {
        /// <summary>
        /// Runs work off the UI thread while the indicator shows busy. The dispatcher handed to
        /// work runs each action on the UI thread and returns only once it has finished, so work
        /// can read what the action set.
        /// </summary>
        public static async void Run(BusyIndicator busyIndicator, Action<Action<Action>> work)
        {
            busyIndicator.IsBusy = true;
            try
            {
                await Task.Run(() => work(action => busyIndicator.Dispatcher.Invoke(action)));
            }
            catch (Exception ex)
            {
                MessageBox.Show(Application.Current.MainWindow, ex.ToString(), "Press Ctrl+C to copy this error message", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                busyIndicator.IsBusy = false;
            }
        }
    }
}
