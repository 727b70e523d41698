/*
 * Lets the user give one coupon to another account by typing the target's identifier. The window
 * is kept and reshown, so IsVisibleChanged clears the input, the error tip and the giving state
 * each time it appears. A click validates the target against the logged-in account, switches to
 * the giving state and sends the gift request with _couponManager as the reply handler. SetGiving
 * and UpdateBindings push values by hand because the text properties raise no change
 * notifications.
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
    /// Gives one coupon to another account through the coupon gift request. The reply goes to
    /// CouponManager, which reports it through MainViewController.OnGiveCouponSucceed/Error.
    /// </summary>
    public partial class Coupon_GiveGiftWindow : MetroWindow
    {
        /// <summary>
        /// Reply handler passed to every gift request; one instance serves the window's whole
        /// lifetime.
        /// </summary>
        private CouponManager _couponManager = new CouponManager(false);
        /// <summary>
        /// Set when a request is sent; drives the button text and keeps the button disabled so a
        /// second request is not sent while one is pending.
        /// </summary>
        private bool _giving;

        public IneCoupon Coupon { get; set; }

        public string GiveGiftLabelText => evvetiaTranslate.GetString("S_Label_GiveGift");
        public string CouponTitleText => Coupon?.title ?? "";
        public string TargetTipText => evvetiaTranslate.GetString("S_Label_GiveCouponTargetTip");
        public string TargetWatermarkText => evvetiaTranslate.GetString("S_Label_CouponEmail");
        public string GiveButtonText => _giving ? evvetiaTranslate.GetString("S_Label_GivingCoupon") : evvetiaTranslate.GetString("S_Label_ConfirmGiveCoupon");

        public Coupon_GiveGiftWindow()
        {
            InitializeComponent();
            DataContext = this;
            IsVisibleChanged += delegate
            {
                if (IsVisible)
                {
                    Text_Target.Text = "";
                    Label_ErrorTip.Text = "";
                    SetGiving(false);
                    UpdateBindings();
                }
            };
        }

        public void UpdateBindings()
        {
            GetBindingExpression(TitleProperty)?.UpdateTarget();
            Label_CouponTitle.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
            Label_TargetTip.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
            Text_Target.GetBindingExpression(TextBoxHelper.WatermarkProperty)?.UpdateTarget();
            Label_Give.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
        }

        /// <summary>
        /// Refreshes only the button label, since GiveButtonText is the one text that depends on
        /// _giving.
        /// </summary>
        public void SetGiving(bool giving)
        {
            _giving = giving;
            Button_Give.IsEnabled = !giving;
            Label_Give.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
        }

        /// <summary>
        /// Shows a generic failure text below the target input.
        /// </summary>
        public void OnGiveError()
        {
            Label_ErrorTip.Text = evvetiaTranslate.GetString("S_Title_OperationFailure");
        }

        private void Button_Give_OnClick(object sender, RoutedEventArgs e)
        {
            // Checks run in order: an empty target shows a tip, a missing login or coupon returns
            // silently, and a target equal to the user's own openId or to userId written as a
            // decimal string shows the giving-to-yourself tip.
            string target = Text_Target.Text.Trim();
            IneVpnLoginTable loginTable = MyMainViewModel.Instance.VpnLoginTable;
            if (target.Length == 0)
            {
                Label_ErrorTip.Text = evvetiaTranslate.GetString("S_Label_GiftTargetNotNull");
                return;
            }
            if (loginTable == null || Coupon == null)
            {
                return;
            }
            if (target == loginTable.openId || target == loginTable.userId.ToString())
            {
                Label_ErrorTip.Text = evvetiaTranslate.GetString("S_Label_GiftTargetIsYourself");
                return;
            }
            Label_ErrorTip.Text = "";
            SetGiving(true);
            // Coupon.id is narrowed to int for the request; the outcome arrives later through
            // _couponManager, not as a return value.
            new UserLoginManager().CouponGift(loginTable.userId, loginTable.evvetiaToken, (int)Coupon.id, target, loginTable.loginType, _couponManager);
        }

        private void Text_Target_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Any edit clears the previous error so a stale tip does not stay under new input.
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
            // The controller keeps this window for the whole run, so closing only hides it.
            e.Cancel = true;
            MainViewController.Instance.HideGiveCouponWindow();
        }
    }
}
