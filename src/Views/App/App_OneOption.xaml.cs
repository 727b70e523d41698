/*
 * Code-behind for one option tile. Hovering the click area shows a hand cursor and the
 * evvetiaWindowBackgroundBrush resource, while a left or right press captures the mouse to this
 * control and mouse-up or leaving releases it. UpdateBindings refreshes the bound image and label
 * from their source.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace cc.brirazo.evvetia.Views.App
{
    /// <summary>
    /// App_OneOption.xaml 的交互逻辑
    /// </summary>
    public partial class App_OneOption : UserControl
    {
        public App_OneOption()
        {
            InitializeComponent();
        }

        private void ClickArea_OnMouseEnter(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Hand;
            // FindResource throws if the key is missing from the application's resources, so the
            // key must exist whenever the pointer can enter this area.
            ClickArea.Background = (Brush)Application.Current.FindResource("evvetiaWindowBackgroundBrush");
        }

        private void ClickArea_OnMouseLeave(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = null;
            // Transparent rather than null keeps the area hit-testable, so hover events keep
            // firing over its empty parts.
            ClickArea.Background = Brushes.Transparent;
            this.ReleaseMouseCapture();
        }

        private void ClickArea_OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            switch (e.ChangedButton)
            {
                case MouseButton.Left:
                    this.CaptureMouse();
                    // Marking the event handled stops it from routing further up to parent
                    // elements; other buttons fall through without capture.
                    e.Handled = true;
                    break;
                default:
                    break;
            }
        }

        private void ClickArea_OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            this.ReleaseMouseCapture();
        }

        private void ClickArea_OnMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.CaptureMouse();
            e.Handled = true;
        }

        private void ClickArea_OnMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
        }

        public void UpdateBindings()
        {
            BindingExpression imageBinding = Image_WfpEnable.GetBindingExpression(Image.SourceProperty);
            imageBinding?.UpdateTarget();
            BindingExpression labelBinding = Label_OpenLabel.GetBindingExpression(TextBlock.TextProperty);
            labelBinding?.UpdateTarget();
        }

        private void Button_WfpEnable_OnClick(object sender, RoutedEventArgs e)
        {
        }
    }
}
