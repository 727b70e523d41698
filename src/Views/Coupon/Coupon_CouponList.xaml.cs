/*
 * Lists the user's coupons of a single type and offers, for each, using it now or giving it away.
 * UpdateBindings re-reads the shared coupon list through MyCoupons, wraps each coupon in a
 * CouponRow for the row template to bind to, and shows the no-coupon tip when nothing matches. The
 * click handlers take the coupon from the clicked button's DataContext and pass it to
 * MainViewController, which carries out the use or opens the gift window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using cc.brirazo.evvetia.Localization;
using cc.brirazo.evvetia.Models;

namespace cc.brirazo.evvetia.Views.Coupon
{
    /// <summary>
    /// The user's coupons of one type (Tag: "3" redeem, "2" discount), taken from
    /// MyMainViewModel.AllCoupons. The DataContext is left to the parent, whose style triggers bind
    /// against it; the rows get their own.
    /// </summary>
    public partial class Coupon_CouponList : UserControl
    {
        /// <summary>
        /// Wraps one coupon as the DataContext of a list row; every label is computed from the
        /// coupon on each read and raises no change notification.
        /// </summary>
        public class CouponRow
        {
            public IneCoupon Coupon { get; }

            public CouponRow(IneCoupon coupon)
            {
                Coupon = coupon;
            }

            public string TitleText => Coupon.title;
            public string DurationText => Coupon.startTime.ToString("yyyy.MM.dd") + "-" + Coupon.expireTime.ToString("yyyy.MM.dd");
            public string DiscountText => Coupon.GetDiscountLabel();
            public string DiscountUnitText => Coupon.GetDiscountUnitLabel();
            /// <summary>
            /// Reduce-price coupons are laid out right to left, which swaps the visual order of the
            /// amount and its unit label; every other type stays left to right.
            /// </summary>
            public FlowDirection DiscountFlowDirection => Coupon.couponType == IneCoupon.COUPON_TYPE_REDUCE_PRICE ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;
            public string UseNowText => evvetiaTranslate.GetString("S_Label_CouponUseNow");
            public string GiveGiftText => evvetiaTranslate.GetString("S_Label_CouponGiveGift");
        }

        public List<IneCoupon> MyCoupons
        {
            get
            {
                // Convert.ToInt32 turns a null Tag into 0 and throws on non-numeric text; with Tag
                // "2" only coupons whose couponType is 2 are returned. The filter runs on every
                // read, so each call sees the current AllCoupons.
                int couponType = Convert.ToInt32(Tag as string);
                List<IneCoupon> all = MyMainViewModel.Instance.AllCoupons;
                if (all == null)
                {
                    return new List<IneCoupon>();
                }
                return all.Where(c => c.couponType == couponType).ToList();
            }
        }

        public Coupon_CouponList()
        {
            InitializeComponent();
        }

        public void UpdateBindings()
        {
            // Read once so the rows and the empty-tip check come from the same list.
            List<IneCoupon> coupons = MyCoupons;
            List_Coupons.ItemsSource = coupons.Select(c => new CouponRow(c)).ToList();
            Label_NoCoupon.Text = evvetiaTranslate.GetString("S_Label_NoCouponTip");
            Label_NoCoupon.Visibility = coupons.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
        }

        private void Button_OnMouseEnter(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Hand;
        }

        private void Button_OnMouseLeave(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Arrow;
        }

        private void Button_UseNow_OnClick(object sender, RoutedEventArgs e)
        {
            // Each row's button inherits its CouponRow as DataContext; any other sender or context
            // yields null and the click is ignored.
            IneCoupon coupon = ((sender as FrameworkElement)?.DataContext as CouponRow)?.Coupon;
            if (coupon == null)
            {
                return;
            }
            // Only an explicit Yes uses the coupon; any other result leaves it untouched.
            if (evvetiaMessageBox.Show(string.Format(evvetiaTranslate.GetString("S_Label_ConfirmToUseCoupon"), coupon.title),
                    evvetiaTranslate.GetString("S_Title_NeedConfirmation"), MessageBoxButton.YesNo, true,
                    evvetiaTranslate.GetString("S_Label_UseCouponNow"), evvetiaTranslate.GetString("S_Label_UseCouponLater")) == MessageBoxResult.Yes)
            {
                MainViewController.Instance.UseCoupon(coupon);
            }
        }

        private void Button_GiveGift_OnClick(object sender, RoutedEventArgs e)
        {
            IneCoupon coupon = ((sender as FrameworkElement)?.DataContext as CouponRow)?.Coupon;
            if (coupon != null)
            {
                MainViewController.Instance.ShowGiveCouponWindow(coupon);
            }
        }
    }
}
