/*
 * Code-behind for a banner showing an app's icon, title and enable toggle: UpdateBindings re-reads
 * those three bound values from their source on demand, and the toggle's hover handlers switch the
 * cursor to a hand.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using cc.brirazo.evvetia.Views.common;

namespace cc.brirazo.evvetia.Views.App
{
    /// <summary>
    /// App_OneBanner.xaml 的交互逻辑
    /// </summary>
    public partial class App_OneBanner : UserControl
    {
        public App_OneBanner()
        {
            InitializeComponent();
        }

        private void Border_Banner_OnMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

        private void Border_Banner_OnMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
        }

        public void UpdateBindings()
        {
            // GetBindingExpression returns null when the property has no binding, so each refresh
            // uses ?. and a missing binding is skipped.
            BindingExpression iconBinding =
                Image_Icon.GetBindingExpression(System.Windows.Controls.Image.SourceProperty);
            iconBinding?.UpdateTarget();

            BindingExpression titleBinding =
                Label_Title.GetBindingExpression(TextBlock.TextProperty);
            titleBinding?.UpdateTarget();

            BindingExpression toggleBinding =
                Toggle_Enable.GetBindingExpression(RoundToggleButton.IsCheckedProperty);
            toggleBinding?.UpdateTarget();
        }

        private void Toggle_Enable_OnMouseEnter(object sender, MouseEventArgs e)
        {
            // OverrideCursor applies to the whole application, so the leave handler must set it
            // back to null or the hand cursor stays everywhere.
            Mouse.OverrideCursor = Cursors.Hand;
        }

        private void Toggle_Enable_OnMouseLeave(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = null;
        }
    }
}
