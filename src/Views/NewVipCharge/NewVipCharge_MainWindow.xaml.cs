/*
 * Code-behind for the VIP charge window. It owns a CouponManager, resets the hosted payment pages
 * and the coupon list, and exposes the product name and labels for binding, with itself as
 * DataContext. Init clears the credit card fields, fetches coupons when a user is logged in,
 * selects pay tab 0, and then resets the pay panels, in that order. Like the pages it hosts, it
 * refreshes through an explicit UpdateBindings that forwards to the coupon views and the pay
 * panel, and a left click outside the expanded coupon list collapses it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using cc.brirazo.evvetia.Coupon;
using cc.brirazo.evvetia.Localization;
using cc.brirazo.evvetia.Models;

namespace cc.brirazo.evvetia.Views.NewVipCharge
{
    /// <summary>
    /// NewVipCharge_MainWindow.xaml 弹出充值界面
    /// </summary>
    public partial class NewVipCharge_MainWindow : UserControl
    {
        #region 属性及变量
        
        // Variables
        private CouponManager _couponManager = new CouponManager(true);
        public Visibility CouponVisibility
        {
            get
            {
                return Visibility.Visible;
            }
        }

        #endregion

        #region 界面初始化
        public NewVipCharge_MainWindow()
        {
            InitializeComponent();

            DataContext = this;
        }
        /// <summary>
        /// The shared coupon list is emptied before the reduce-price request, so it starts clean;
        /// this call passes 1 where ResetDataPanel passes 0.
        /// </summary>
        public void GetVipCouponThenLoadBarcode()
        {
            MyNewVipViewModel.Instance.AllCoupons.Clear();
            _couponManager.GetCouponFromServer(IneCoupon.COUPON_TYPE_REDUCE_PRICE, 1);
        }

        public void ResetDataPanel()
        {
            // Coupons are fetched only for a logged-in user, but the card fields below are cleared
            // in every case.
            if(Models.IneVpnLoginTable.isLogin(MyMainViewModel.Instance.VpnLoginTable))
            {
                MyNewVipViewModel.Instance.AllCoupons.Clear();
                _couponManager.GetCouponFromServer(IneCoupon.COUPON_TYPE_REDUCE_PRICE, 0);
            }

            // Clears the boxes and the properties behind them separately, then sets both combos to
            // index -1, so the click handler's selection checks fail until the user chooses again.
            VipPayPanel.Page_CreditCard.Text_CardNumber.Text = "";
            VipPayPanel.Page_CreditCard.Text_CardCVV.Text = "";
            VipPayPanel.Page_CreditCard.CardCVVText = "";
            VipPayPanel.Page_CreditCard.CardNumberText = "";
            VipPayPanel.Page_CreditCard.Combo_Years.SelectedIndex = -1;
            VipPayPanel.Page_CreditCard.Combo_Months.SelectedIndex = -1;
        }

        public void Init()
        {
            ResetDataPanel();
            // Tab 0 matches neither the credit card page (1) nor the more-pay page (2), so both
            // report Hidden after this.
            MyNewVipViewModel.Instance.SelectedPayTab = 0;
            ResetPayPanel();
        }

        public void ResetPayPanel()
        {
            VipPayPanel.ResetPanels();
        }

        #endregion

        #region 绑定
        public string YourVIPLabel
        {
            get
            {
                return evvetiaTranslate.GetString("S_Label_MyVIP");
            }

        }

        public string TitleLabel
        {
            get
            {
                return evvetiaTranslate.GetString("S_Label_MyVIP");
            }
        }

        public string ProductNameLabelText
        {
            get
            {
                // With no product selected, an empty string is shown instead of a name.
                if (MyNewVipViewModel.Instance.SelectedType != null)
                {
                    return MyNewVipViewModel.Instance.SelectedType.name;
                }

                return "";
            }
        }
        
        #endregion
        
        private void MetroWindow_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                if (MyNewVipViewModel.Instance.ShowAllCoupons)
                {
                    // Nothing happens if the element under the mouse is not a FrameworkElement.
                    if (Mouse.DirectlyOver is FrameworkElement element)
                    {
                        // Walks up from the clicked element through the logical parent, falling
                        // back to the visual parent, and stops at this window, at the coupon list,
                        // or at a parent that is not a FrameworkElement.
                        while (element != null && element != this && element != AllVipCoupons)
                        {
                            element = (element.Parent ?? VisualTreeHelper.GetParent(element)) as FrameworkElement;
                        }

                        // Any stop other than AllVipCoupons means the click landed outside the
                        // list, so the list is hidden and the window is re-bound.
                        if (element != AllVipCoupons)
                        {
                            MyNewVipViewModel.Instance.ShowAllCoupons = false;
                            UpdateBindings();
                        }
                    }
                }
            }
        }

        #region 绑定显示

        /// <summary>
        /// The window's own two targets are refreshed first; the coupon views and the pay panel
        /// then refresh through their own methods.
        /// </summary>
        public void UpdateBindings()
        {
            Label_ProductName.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
            Grid_PurchaseDiscount.GetBindingExpression(VisibilityProperty)?.UpdateTarget();

            VipCoupon.UpdateBindings();


            AllVipCoupons.UpdateBindings();
            VipPayPanel.UpateBindings();
        }

        public void SetFinalPriceLabels(string finalPrice, string unitText)
        {
            VipPayPanel.SetFinalPriceLabels(finalPrice, unitText);
        }

        #endregion

        #region UI交互

        private void Button_Back_OnMouseEnter(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Hand;
        }

        private void Button_Back_OnMouseLeave(object sender, MouseEventArgs e)
        {
            // Setting null removes the override, so each element's own cursor applies again.
            Mouse.OverrideCursor = null;
        }

        private void Button_Back_OnClick(object sender, RoutedEventArgs e)
        {
            MainViewController.Instance.OnCloseVipChargeWindow();
        }

        #endregion
    }
}
