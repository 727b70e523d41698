/*
 * Code-behind for the start banner: UpdateBindings pushes the current source value into
 * Label_Start's text, and hovering the start button shows a hand cursor until the pointer leaves.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace cc.brirazo.evvetia.Views.App
{
    /// <summary>
    /// App_OneStartBanner.xaml 的交互逻辑
    /// </summary>
    public partial class App_OneStartBanner : UserControl
    {
        public App_OneStartBanner()
        {
            InitializeComponent();
        }

        private void Border_Banner_OnMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
        }

        public void UpdateBindings()
        {
            // UpdateTarget re-reads the source, which matters when it changes without a change
            // notification; a label with no binding gives null and is skipped.
            BindingExpression startLabelBinding =
                Label_Start.GetBindingExpression(TextBlock.TextProperty);
            startLabelBinding?.UpdateTarget();
        }

        private void Button_Start_OnClick(object sender, RoutedEventArgs e)
        {
        }

        private void Button_Start_OnMouseEnter(object sender, MouseEventArgs e)
        {
            // The cursor override is application-wide. The leave handler clears it again.
            Mouse.OverrideCursor = Cursors.Hand;
        }

        private void Button_Start_OnMouseLeave(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = null;
        }
    }
}
