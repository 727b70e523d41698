/*
 * Builds a list of VIP coupon rows from the shared view model singleton. SetupCoupons clears the
 * stack and adds one row per valid coupon, then one extra row whose index is one past the last
 * coupon. It then sizes the scroll area so that at most four 40-pixel rows are visible. The
 * getters read the singleton directly and raise no change notifications, so UpdateBindings
 * rebuilds the rows and pushes the values to the screen. The tip button hides the list through the
 * model and asks the main controller to update the window.
 */
using System.Windows;
using System.Windows.Controls;
using cc.brirazo.evvetia.Models;
using cc.brirazo.evvetia.Localization;

namespace cc.brirazo.evvetia.Views.NewVipCharge
{
    /// <summary>
    /// NewVipCharge_AllVipCoupons.xaml 的交互逻辑
    /// </summary>
    public partial class NewVipCharge_AllVipCoupons : UserControl
    {
        public Visibility MyVisibility
        {
            get
            {
                if (MyNewVipViewModel.Instance.ShowAllCoupons)
                {
                    return Visibility.Visible;
                }

                return Visibility.Collapsed;
            }
        }

        public string DiscountTipText
        {
            get
            {
                return evvetiaTranslate.GetString("S_Label_VipDiscountTip");
            }
        }

        public NewVipCharge_AllVipCoupons()
        {
            InitializeComponent();
            this.DataContext = this;
        }

        private void SetupCoupons()
        {
            this.Stack_VipCoupons.Children.Clear();
            
            var couponCount = MyNewVipViewModel.Instance.ValidCoupons.Count;
            for (var i = 0; i < couponCount; i++)
            {
                var coupon = new NewVipCharge_OneVipCoupon(i);
                this.Stack_VipCoupons.Children.Add(coupon);
            }

            // The extra row gets index couponCount, one past the last coupon, so with no valid
            // coupons it is the only row.
            var noCoupon = new NewVipCharge_OneVipCoupon(couponCount);
            this.Stack_VipCoupons.Children.Add(noCoupon);

            this.Stack_VipCoupons.Height = (couponCount + 1) * 40;
            // Capping at 3 limits the viewport to four rows; e.g. 5 coupons give a 240-high stack
            // inside a 160-high scroll viewer, and the control itself is 200 high.
            if (couponCount > 3)
            {
                couponCount = 3;
            }

            this.Scroll_VipCoupons.Height = (couponCount + 1) * 40;

            this.Height = 40 + (couponCount + 1) * 40;
            this.Margin = new Thickness(0, 55, 0, 0);
        }

        public void UpdateBindings()
        {
            this.SetupCoupons();
            this.GetBindingExpression(UserControl.VisibilityProperty)?.UpdateTarget();
            this.Text_DiscountTip.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
        }

        private void Button_DiscountTip_OnClick(object sender, RoutedEventArgs e)
        {
            MyNewVipViewModel.Instance.ShowAllCoupons = false;
            MainViewController.Instance.UpdateNewVipChargeWindow(false);
        }
    }
}
