/*
 * Renders one coupon card whose bindable properties read straight from the coupon model given at
 * construction, with the control bound to itself as data context. The properties have no change
 * notification, so bound values are fixed when the card loads unless refreshed explicitly.
 * Clicking "use now" closes the new-coupon window through the main view controller and then jumps
 * to the coupon list, passing along this coupon's type.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using cc.brirazo.evvetia.Localization;
using cc.brirazo.evvetia.Models;

namespace cc.brirazo.evvetia.Views.Coupon
{
	/// <summary>
	/// Interaction logic for Coupon_NewCouponItem.xaml
	/// </summary>
	public partial class Coupon_NewCouponItem : UserControl
	{
	    private IneCoupon _model;
	    public string TitleLabelText => _model.title;

        /// <summary>
        /// Reduce-price coupons reverse the order of the discount stack's children compared with
        /// every other coupon type.
        /// </summary>
        public FlowDirection DiscountStackFlowDirection
        {
            get
            {
                if (_model.couponType == IneCoupon.COUPON_TYPE_REDUCE_PRICE)
                {
                    return FlowDirection.RightToLeft;
                }

                return FlowDirection.LeftToRight;
            }
        }

        /// <summary>
        /// Both dates use the same custom pattern, so the label reads as start and expiry joined by
        /// a hyphen, for example "yyyy.MM.dd-yyyy.MM.dd" filled in with each date's digits.
        /// </summary>
        public string DurationLabelText => _model.startTime.ToString("yyyy.MM.dd") + "-" +
                                           _model.expireTime.ToString("yyyy.MM.dd");

        public string DiscountValueLabelText => _model.GetDiscountLabel();
        public string DiscountUnitLabelText => _model.GetDiscountUnitLabel();
        public string UseNowLabelText => evvetiaTranslate.GetString("S2_Label_UseNowLong");

        public Coupon_NewCouponItem(IneCoupon model)
        {
            // The model is stored before InitializeComponent so that any property a binding reads
            // during loading finds it set.
            _model = model;
            InitializeComponent();

            this.DataContext = this;
        }

        /// <summary>
        /// Only the flow-direction binding is refreshed here; the text labels keep the values they
        /// read when the card was built.
        /// </summary>
        public void UpdateBindings()
        {
            this.Stack_Discount.GetBindingExpression(FlowDirectionProperty)?.UpdateTarget();
        }

        private void Button_UseNow_OnMouseEnter(object sender, MouseEventArgs e)
        {
            // OverrideCursor applies to the whole application, so the leave handler must clear it.
            Mouse.OverrideCursor = Cursors.Hand;
        }

        private void Button_UseNow_OnMouseLeave(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = null;
        }

        /// <summary>
        /// The window is closed before the jump.
        /// </summary>
        private void Button_UseNow_OnClick(object sender, RoutedEventArgs e)
        {
            MainViewController.Instance.OnCloseNewCouponWindow();
            MainViewController.Instance.JumpToMyCoupons(_model.couponType);
        }
    }
}
