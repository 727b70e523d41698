// Stand-in for MahApps.Metro: only the members evvetia calls. A MetroWindow is a plain Window,
// the watermark is a plain attached property and the tree helper gives the logical or visual parent.
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;

[assembly: XmlnsDefinition("http://metro.mahapps.com/winfx/xaml/controls", "MahApps.Metro.Controls")]

namespace MahApps.Metro.Controls
{
    public class MetroWindow : Window
    {
    }

    public static class TextBoxHelper
    {
        public static readonly DependencyProperty WatermarkProperty =
            DependencyProperty.RegisterAttached("Watermark", typeof(string), typeof(TextBoxHelper), new PropertyMetadata(null));

        public static string GetWatermark(DependencyObject obj)
        {
            return (string)obj.GetValue(WatermarkProperty);
        }

        public static void SetWatermark(DependencyObject obj, string value)
        {
            obj.SetValue(WatermarkProperty, value);
        }
    }

    public static class TreeHelper
    {
        /// <summary>The parent of an element: its logical parent where it has one, else its visual parent.</summary>
        public static DependencyObject GetParentObject(DependencyObject child)
        {
            return (child as FrameworkElement)?.Parent ?? VisualTreeHelper.GetParent(child);
        }
    }
}
