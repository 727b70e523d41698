/*
 * Shows the coupon currently chosen in MyNewVipViewModel and opens the full coupon list on click.
 * When no coupon is selected, the title falls back in two steps, and the check mark appears only
 * while a coupon is selected. The click handler sets ShowAllCoupons and triggers the window
 * update, and does nothing when no valid coupon exists.
 */
using System.Windows;
using System.Windows.Controls;
using cc.brirazo.evvetia.Localization;
using cc.brirazo.evvetia.Models;

namespace cc.brirazo.evvetia.Views.NewVipCharge
{
    /// <summary>
    /// Interaction logic for NewVipCharge_VipCoupon.xaml
    /// </summary>
    public partial class NewVipCharge_VipCoupon : UserControl
    {
        public Visibility MyVisibility => Visibility.Visible;

        IneCoupon SelectedCoupon => MyNewVipViewModel.Instance.SelectedCoupon;

        public string DiscountTipText => evvetiaTranslate.GetString("S_Label_VipDiscountTip");

        /// <summary>
        /// Priority is the selected coupon's title first. Failing that, the "don't use coupon"
        /// label is shown if any valid coupon exists, and otherwise the no-valid-coupon label. So
        /// having no coupons at all reads differently from having coupons but none chosen.
        /// </summary>
        public string DiscountTitleText
        {
            get
            {
                if (SelectedCoupon != null)
                    return SelectedCoupon.title;
                if (MyNewVipViewModel.Instance.ValidCoupons.Count > 0)
                    return evvetiaTranslate.GetString("S_Label_VipDontUseCoupon");
                return evvetiaTranslate.GetString("S2_Label_NoValidCoupon");
            }
        }

        public Visibility CheckImageVisibility
        {
            get
            {
                if (SelectedCoupon != null)
                    return Visibility.Visible;
                return Visibility.Collapsed;
            }
        }

        public NewVipCharge_VipCoupon()
        {
            InitializeComponent();
            DataContext = this;
        }

        public void UpdateBindings()
        {
            GetBindingExpression(VisibilityProperty)?.UpdateTarget();

            Label_DiscountTip.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
            Label_DiscountTitle.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
            Image_CouponCheck.GetBindingExpression(VisibilityProperty)?.UpdateTarget();
        }

        /// <summary>
        /// With zero valid coupons the click is ignored, which matches the title saying none are
        /// available.
        /// </summary>
        private void Button_ShowCashCoupons_OnClick(object sender, RoutedEventArgs e)
        {
            if (1 > MyNewVipViewModel.Instance.ValidCoupons.Count)
                return;

            // The flag is set before the window update so that the update sees the request.
            MyNewVipViewModel.Instance.ShowAllCoupons = true;

            MainViewController.Instance.UpdateNewVipChargeWindow(false);
        }

        /// <summary>
        /// Hover sets the application-wide hand cursor. The leave handler restores Arrow.
        /// </summary>
        private void title_close_button_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Hand;
        }

        private void title_close_button_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Arrow;
        }
    }
}
