/*
 * Code-behind for the "My VIP" window. The banners and plan panels are child controls, each with
 * its own UpdateBindings. This window's UpdateBindings refreshes its title and labels, then calls
 * each child's UpdateBindings in turn. Both ways to charge first pass the close of this window to
 * the controller, then ask it for the next window. A close from the title bar is cancelled and
 * also passed to the controller.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using cc.brirazo.evvetia.Localization;
using cc.brirazo.evvetia.Models;
using MahApps.Metro.Controls;

namespace cc.brirazo.evvetia.Views.VipCharge
{
    /// <summary>
    /// "My VIP" window: the banner for the account's state (no account, not VIP, VIP time left),
    /// what VIP gives, the plans from MyNewVipViewModel.TypeList, and the way to the charge page.
    /// </summary>
    public partial class EvvetiaVipWindow : MetroWindow
    {
        public string TitleLabel => evvetiaTranslate.GetString("S_Label_MyVIP");
        public string ChargeButtonText => evvetiaTranslate.GetString("S_Label_ConfirmBuyText");
        public string ChargeOnWebText => evvetiaTranslate.GetString("S_Label_PleaseChargeAccount");

        public Visibility ChargeOnWebVisibility
        {
            get
            {
                // The web charge link shows only to a logged-in user.
                return IneVpnLoginTable.isLogin(MyMainViewModel.Instance.VpnLoginTable) ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public EvvetiaVipWindow()
        {
            InitializeComponent();
            DataContext = this;
        }

        /// <summary>
        /// The three banners are refreshed together; which one shows depends on the account state.
        /// </summary>
        public void UpdateBindings()
        {
            GetBindingExpression(TitleProperty)?.UpdateTarget();
            Label_Charge.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
            Label_ChargeOnWeb.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
            Label_ChargeOnWeb.GetBindingExpression(VisibilityProperty)?.UpdateTarget();
            Banner_NoUser.UpdateBindings();
            Banner_NoVip.UpdateBindings();
            Banner_Vip.UpdateBindings();
            Panel_VipDetail.UpdateBindings();
            Panel_VipType.UpdateBindings();
            Panel_VipTypeDetail.UpdateBindings();
        }

        private void Button_Charge_OnClick(object sender, RoutedEventArgs e)
        {
            // The controller closes this window first, then opens the login or VIP window with the
            // argument 1.
            MainViewController.Instance.OnCloseEvvetiaVipWindow();
            MainViewController.Instance.ShowLoginOrVipWindow(1);
        }

        private void Label_ChargeOnWeb_OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Same order as the charge button: the close goes through the controller first, then
            // the web charge window is opened.
            MainViewController.Instance.OnCloseEvvetiaVipWindow();
            MainViewController.Instance.ShowOldVipChargeWindow();
        }

        private void Button_OnMouseEnter(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Hand;
        }

        private void Button_OnMouseLeave(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Arrow;
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // The window is not destroyed here; OnCloseEvvetiaVipWindow decides how it goes away.
            e.Cancel = true;
            MainViewController.Instance.OnCloseEvvetiaVipWindow();
        }
    }
}
