/*
 * Takes a promotion code from the user and sends it to the server for redemption. A click trims
 * the code, rejects an empty one, sends a logged-out user to the login window instead, and
 * otherwise disables the redeem button and sends the request with _couponManager as the reply
 * handler. The result comes back through SetErrorTip, which both shows the message and re-enables
 * the button.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using cc.brirazo.evvetia.Controller.evvetia;
using cc.brirazo.evvetia.Coupon;
using cc.brirazo.evvetia.Localization;
using cc.brirazo.evvetia.Models;
using MahApps.Metro.Controls;

namespace cc.brirazo.evvetia.Views.Coupon
{
    /// <summary>
    /// Redeems a promotion code through the activity convert request. CouponManager takes the
    /// reply and reports it through MainViewController.OnActivityConvertSucceed/Error, which writes
    /// the result back with SetErrorTip.
    /// </summary>
    public partial class Coupon_PromoteCodeWindow : MetroWindow
    {
        private CouponManager _couponManager = new CouponManager(false);

        public string PromoteCodeLabelText => evvetiaTranslate.GetString("S2_Label_PromoteCode");
        public string PromoteCodeTipText => evvetiaTranslate.GetString("S2_Label_PromoteCodeTip");
        public string InputPromoteCodeText => evvetiaTranslate.GetString("S2_Label_InputPromoteCode");
        public string RedeemButtonText => evvetiaTranslate.GetString("S2_Label_RedeemButtonText");

        public Coupon_PromoteCodeWindow()
        {
            InitializeComponent();
            DataContext = this;
        }

        public void UpdateBindings()
        {
            GetBindingExpression(TitleProperty)?.UpdateTarget();
            Label_PromoteCodeTip.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
            Text_PromoteCode.GetBindingExpression(TextBoxHelper.WatermarkProperty)?.UpdateTarget();
            Label_Redeem.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
        }

        /// <summary>
        /// Re-enabling the button here means that reporting any result through this method also
        /// lets the user try again.
        /// </summary>
        public void SetErrorTip(string tip)
        {
            Label_ErrorTip.Text = tip;
            Button_Redeem.IsEnabled = true;
        }

        private void Button_Redeem_OnClick(object sender, RoutedEventArgs e)
        {
            string code = Text_PromoteCode.Text.Trim();
            if (code.Length == 0)
            {
                SetErrorTip(evvetiaTranslate.GetString("S2_Label_PleaseInputPromoteCode"));
                return;
            }
            IneVpnLoginTable loginTable = MyMainViewModel.Instance.VpnLoginTable;
            // A logged-out user gets this window closed and the login window opened in its place;
            // no request is sent.
            if (!IneVpnLoginTable.isLogin(loginTable))
            {
                MainViewController.Instance.OnClosePromoteCodeWindow();
                MainViewController.Instance.ShowLoginOrVipWindow(0);
                return;
            }
            // Order matters: SetErrorTip re-enables the button, so it has to run before the button
            // is disabled for the pending request.
            SetErrorTip("");
            Button_Redeem.IsEnabled = false;
            new UserLoginManager().ActivityConvert(loginTable.userId, loginTable.evvetiaToken, code, _couponManager);
        }

        private void Text_PromoteCode_TextChanged(object sender, TextChangedEventArgs e)
        {
            Label_ErrorTip.Text = "";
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
            // The close is cancelled and left to the controller, which decides what becomes of
            // this window.
            e.Cancel = true;
            MainViewController.Instance.OnClosePromoteCodeWindow();
        }
    }
}
