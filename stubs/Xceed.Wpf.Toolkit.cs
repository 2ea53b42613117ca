// Stand-in for the BusyIndicator of the Extended WPF Toolkit, which no registry here serves.
// While IsBusy is set, its content is disabled and BusyContent shows over it.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Xceed.Wpf.Toolkit
{
    public class BusyIndicator : ContentControl
    {
        public static readonly DependencyProperty IsBusyProperty =
            DependencyProperty.Register(nameof(IsBusy), typeof(bool), typeof(BusyIndicator));

        public static readonly DependencyProperty BusyContentProperty =
            DependencyProperty.Register(nameof(BusyContent), typeof(object), typeof(BusyIndicator));

        public BusyIndicator()
        {
            var content = new FrameworkElementFactory(typeof(ContentPresenter), "content");
            var busyContent = new FrameworkElementFactory(typeof(ContentPresenter));
            busyContent.SetValue(ContentPresenter.ContentSourceProperty, nameof(BusyContent));
            busyContent.SetValue(HorizontalAlignmentProperty, HorizontalAlignment.Center);
            busyContent.SetValue(VerticalAlignmentProperty, VerticalAlignment.Center);
            var overlay = new FrameworkElementFactory(typeof(Border), "overlay");
            overlay.SetValue(Border.BackgroundProperty, new SolidColorBrush(Color.FromArgb(192, 255, 255, 255)));
            overlay.SetValue(VisibilityProperty, Visibility.Collapsed);
            overlay.AppendChild(busyContent);
            var grid = new FrameworkElementFactory(typeof(Grid));
            grid.AppendChild(content);
            grid.AppendChild(overlay);
            // In this stub the overlay shows as soon as IsBusy turns true, with no default text
            // and no progress bar. The toolkit's control shows "Please wait..." with a progress
            // bar after a short DisplayAfter delay.
            var busyTrigger = new Trigger { Property = IsBusyProperty, Value = true };
            busyTrigger.Setters.Add(new Setter(IsEnabledProperty, false, "content"));
            busyTrigger.Setters.Add(new Setter(VisibilityProperty, Visibility.Visible, "overlay"));
            Template = new ControlTemplate(typeof(BusyIndicator)) { VisualTree = grid, Triggers = { busyTrigger } };
        }

        public bool IsBusy
        {
            get => (bool)GetValue(IsBusyProperty);
            set => SetValue(IsBusyProperty, value);
        }

        public object BusyContent
        {
            get => GetValue(BusyContentProperty);
            set => SetValue(BusyContentProperty, value);
        }
    }
}
