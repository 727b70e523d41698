/*
 * Shows a prompt offering a VIP upgrade, visible while MyMainViewModel.Instance.ShowVipGuide is
 * true. Either button clears that flag and hides the prompt, and only the upgrade button goes on
 * to open the charge window.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using cc.brirazo.evvetia.Localization;
using cc.brirazo.evvetia.Views;


namespace cc.brirazo.evvetia.Views2
{
    /// <summary>
    /// Interaction logic for VipGuideWindow.xaml
    /// </summary>
    public partial class VipGuideWindow : UserControl
    {
        public string UpgradeNowLabelText => evvetiaTranslate.GetString("S2_Label_UpgradeNow");
        public string LaterLabelText => evvetiaTranslate.GetString("S2_Label_ForLater");

        /// <summary>
        /// Read each time the binding evaluates it, so the prompt appears or disappears only when
        /// UpdateBindings is called after the flag changes.
        /// </summary>
        public Visibility VipGuideVisibility
        {
            get
            {
                if (MyMainViewModel.Instance.ShowVipGuide)
                    return Visibility.Visible;
                else
                    return Visibility.Collapsed;
            }
        }

        public VipGuideWindow()
        {
            InitializeComponent();
            this.DataContext = this;
        }

        public void UpdateBindings()
        {
            // The binding here is on the control's own Visibility rather than a child's, so this
            // line refreshes whether the whole prompt is shown.
            this.GetBindingExpression(VisibilityProperty)?.UpdateTarget();
            Label_UpgradeNow.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
            Label_Later.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
        }

        private void Button_UpgradeNow_OnMouseEnter(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = System.Windows.Input.Cursors.Hand;
        }

        private void Button_UpgradeNow_OnMouseLeave(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = System.Windows.Input.Cursors.Arrow;
        }

        private void Button_UpgradeNow_OnClick(object sender, RoutedEventArgs e)
        {
            // The flag is cleared and the control hidden before the charge window is opened, so a
            // later UpdateBindings keeps the prompt hidden.
            MyMainViewModel.Instance.ShowVipGuide = false;
            this.Visibility = Visibility.Collapsed;
            MainViewController.Instance.ShowVipChargeWindow(2, false);
        }

        private void Button_Later_OnClick(object sender, RoutedEventArgs e)
        {
            MyMainViewModel.Instance.ShowVipGuide = false;
            this.Visibility = Visibility.Collapsed;
        }
    }
}
