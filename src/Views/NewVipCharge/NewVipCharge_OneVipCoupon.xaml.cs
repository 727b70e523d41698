/*
 * Draws one row of a coupon chooser, tied by its index to the shared view model's ValidCoupons
 * list and SelectedCouponIndex. Clicking a row records the choice, resets the pay-order state and
 * asks the main controller to refresh the charge window. The getters raise no change
 * notifications, so UpdateBindings must run before the title and check mark show new values.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using cc.brirazo.evvetia.Localization;
using cc.brirazo.evvetia.Models;

namespace cc.brirazo.evvetia.Views.NewVipCharge
{
    /// <summary>
    /// Interaction logic for NewVipCharge_OneVipCoupon.xaml
    /// </summary>
    public partial class NewVipCharge_OneVipCoupon : UserControl
    {
        /// <summary>
        /// Position in ValidCoupons. A value at or past its Count stands for the no-coupon option.
        /// </summary>
        private int _index;

        /// <summary>
        /// With two valid coupons, indices 0 and 1 show their titles and index 2 shows the
        /// translated no-coupon label.
        /// </summary>
        public string CouponTitleText
        {
            get
            {
                if (_index < MyNewVipViewModel.Instance.ValidCoupons.Count)
                {
                    return MyNewVipViewModel.Instance.ValidCoupons[_index].title;
                }
                else
                {
                    return evvetiaTranslate.GetString("S_Label_VipDontUseCoupon");
                }
            }
        }

        public Visibility CheckImageVisibility
        {
            get
            {
                if (_index == MyNewVipViewModel.Instance.SelectedCouponIndex)
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Hidden;
                }
            }
        }

        public NewVipCharge_OneVipCoupon(int index)
        {
            _index = index;

            InitializeComponent();

            DataContext = this;
        }

        /// <summary>
        /// Hover swaps the row background and sets the application-wide cursor override to a hand.
        /// MouseLeave restores both.
        /// </summary>
        private void title_close_button_MouseEnter(object sender, MouseEventArgs e)
        {
            Background = new SolidColorBrush(Color.FromRgb(0x1a, 0x1d, 0x2f));

            Mouse.OverrideCursor = Cursors.Hand;
        }

        private void title_close_button_MouseLeave(object sender, MouseEventArgs e)
        {
            Background = new SolidColorBrush(Color.FromRgb(0x38, 0x3e, 0x5e));

            Mouse.OverrideCursor = Cursors.Arrow;
        }

        public void UpdateBindings()
        {
            Label_CouponTitle.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
            Image_SelectCheck.GetBindingExpression(VisibilityProperty)?.UpdateTarget();
        }

        /// <summary>
        /// The pay barcode is cleared only when the selection actually changes, so clicking the row
        /// that is already selected keeps it. Both order-done flags are reset and the coupon list
        /// collapses before the window refresh.
        /// </summary>
        private void Button_SelectCoupon_OnClick(object sender, RoutedEventArgs e)
        {
            if (MyNewVipViewModel.Instance.SelectedCouponIndex != _index)
            {
                MyNewVipViewModel.Instance.ClearPayBarcode();
            }

            MyNewVipViewModel.Instance.SelectedCouponIndex = _index;

            MyNewVipViewModel.Instance.CreditCardPayOrderDone = false;
            MyNewVipViewModel.Instance.BarcodePayOrderDone = false;

            MyNewVipViewModel.Instance.ShowAllCoupons = false;

            MainViewController.Instance.UpdateNewVipChargeWindow(false);
        }
    }
}
