/*
 * A WPF user control that shows the user's coupons on two switchable pages, with a wait overlay
 * during loading. LoadCoupons shows the overlay, empties the shared AllCoupons collection and asks
 * CouponManager for two coupon kinds. RefreshCouponList hides the overlay and the client loading
 * window, picks a starting page on its first call, then refreshes the labels and both pages. The
 * selected page index is held by MainViewController. Setting it raises change notifications for
 * the brush properties that the XAML binds to.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using cc.brirazo.evvetia.Coupon;
using cc.brirazo.evvetia.Localization;
using cc.brirazo.evvetia.Models;

namespace cc.brirazo.evvetia.Views.Coupon
{
    public partial class Coupon_MainWindow : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Stays true until the first RefreshCouponList call. This lets ResetListVisibility choose
        /// the default page only once, so later refreshes keep the page the user picked.
        /// </summary>
        private bool FirstShown { get; set; } = true;
        private CouponManager _couponManager = new CouponManager(false);

        public Coupon_MainWindow()
        {
            InitializeComponent();
            // Bindings in the XAML resolve against this control's own label and brush properties.
            DataContext = this;
        }

         public void LoadCoupons()
        {
            // Invoke runs the overlay change on the UI thread and blocks until it finishes, so
            // LoadCoupons can start off the UI thread. The checks inside return early if the
            // application or its dispatcher is gone.
            Application.Current.Dispatcher?.Invoke(() =>
            {
                if (Application.Current == null) return;
                if (Application.Current.Dispatcher == null) return;

                Page_WaitList.Visibility = Visibility.Visible;

            });

            // The shared collection is emptied before either request is issued, so the lists start
            // fresh on every load.
            MyMainViewModel.Instance.AllCoupons.Clear();

            // One request is sent per coupon kind. Both pass 0 as the second argument.
            _couponManager.GetCouponFromServer(3, 0);
            _couponManager.GetCouponFromServer(IneCoupon.COUPON_TYPE_REDUCE_PRICE, 0);
        }

        private void Button_Back_OnMouseEnter(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Hand;
        }

        private void Button_Back_OnMouseLeave(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = null;
        }

        private void Button_Back_OnClick(object sender, RoutedEventArgs e)
        {
            MainViewController.Instance.OnCloseMyCouponWindow();
        }

        public void RefreshCouponList()
        {
            // This touches a UI element without going through the dispatcher, so callers must
            // already be on the UI thread.
            Page_WaitList.Visibility = Visibility.Collapsed;

            // Hide the loading window now
            MainViewController.Instance.HideClientLoadingWindow();

            if (FirstShown)
            {
                FirstShown = false;
                ResetListVisibility();
            }
            // This runs on every refresh, while the page choice above runs only on the first.
            UpdateBindings();
        }
        #region switch buttons
        public void RedeemCouponButton_Click(object sender, RoutedEventArgs e)
        {
            // Index 0 selects the redeem page and 1 the discount page. This matches the mapping in
            // ResetListVisibility.
            PageSwitchIndex = 0;
            UpdateListVisibilities();
        }

        public void DiscountCouponButton_Click(object sender, RoutedEventArgs e)
        {
            PageSwitchIndex = 1;
            UpdateListVisibilities();
        }

        private void SwitchButtonsLabel_MouseEnter(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Hand;
        }

        private void SwitchButtonsLabel_MouseLeave(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = null;
        }
        #endregion
        public void UseCoupon(IneCoupon coupon)
        {
            // The coupon id is narrowed to int before it is passed to the manager.
            _couponManager.ConsumeCoupon((int)coupon.id);
        }

        #region Label
        public string MyCouponLabelText
        {
            get
            {
                return evvetiaTranslate.GetString("S2_Label_MyCoupon");
            }
        }
    

        public string RedeemCouponLabel
        {
            get
            {
                // The count is read from the page's list when the binding is refreshed. For
                // example, 5 coupons produce the translated text followed by "(5)", and 150
                // produce "(99+)".
                int count = Page_RedeemCoupon.MyCoupons.Count;
                string s = count.ToString() ?? string.Empty;
                if (count > 99) s = "99+";

                return evvetiaTranslate.GetString("S_Label_RedeemCoupon") + "(" + s + ")";
            }
        }

        public string DiscountCouponLabel
        {
            get
            {
                int count = Page_DiscountCoupon.MyCoupons.Count;
                string s = count.ToString() ?? string.Empty;
                if (count > 99) s = "99+";

                return evvetiaTranslate.GetString("S_Label_DiscountCoupon") + "(" + s + ")";
            }
        }

        public string PromteCodeLabelText
        {
            get
            {
                return evvetiaTranslate.GetString("S2_Label_PromoteCode");
            }
        }

        #endregion

        #region Switch button background
        /// <summary>
        /// The index is stored in MainViewController, not here. Setting it re-raises the two border
        /// brushes and PageSwitchBrush, and the XAML also uses those brushes to collapse the coupon lists.
        /// </summary>
        public int PageSwitchIndex
        {
            get { return MainViewController.Instance.GetCouponPageIndex(); }
            set
            {
                MainViewController.Instance.SetCouponPageIndex(value);
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(DiscountPageBorderBackground)));               
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(RedeemPageBorderBackground)));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(PageSwitchBrush)));
            }
        }
        public Brush PageSwitchBrush
        {
            get
            {
                // Each index maps to a gradient resource from the application. Any index other
                // than 0 or 1 gives Transparent.
                switch (PageSwitchIndex)
                {
                    case 0:
                        return Application.Current.FindResource("evvetiaFilterSwitchLeftGradientBrush") as Brush;

                    case 1:
                        return Application.Current.FindResource("evvetiaFilterSwitchRightGradientBrush") as Brush;

                }

                return Brushes.Transparent;
            }
        }

        public Brush DiscountPageBorderBackground
        {
            get
            {
                // The discount button's border gets the dark fill only while the redeem page is
                // selected. Null leaves it unpainted, and RedeemPageBorderBackground mirrors this
                // for index 1.
                if (PageSwitchIndex == 0) return new SolidColorBrush(Color.FromRgb(55, 60, 81));
                return null;
            }
        }

        public Brush RedeemPageBorderBackground
        {
            get
            {
                if (PageSwitchIndex == 1) return new SolidColorBrush(Color.FromRgb(55, 60, 81));
                return null;
            }
        }
        #endregion
        /// <summary>
        /// Refreshes the three labels, then has each page rebind its own content.
        /// </summary>
        public void UpdateBindings()
        {
            UpdateButtons();
            Page_RedeemCoupon.UpdateBindings();
            Page_DiscountCoupon.UpdateBindings();
        }

        public void UpdateListVisibilities()
        {
            UpdateButtons();

            // UpdateTarget re-reads the Visibility binding from its source. Without it, the lists
            // would keep showing the previous page after a switch.
            Page_RedeemCoupon.GetBindingExpression(VisibilityProperty)?.UpdateTarget();
            Page_DiscountCoupon.GetBindingExpression(VisibilityProperty)?.UpdateTarget();
        }

        private void UpdateButtons()
        {
            // The label properties raise no change notification of their own. These calls are the
            // only way the counts and translated text get re-read.
            Label_MyCoupon.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
            Label_RedeemCoupon.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
            Label_DiscountCoupon.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
        }

        private void ResetListVisibility()
        {
            // For example, 3 redeem and 0 discount coupons select index 0, while 0 and 2 select
            // index 1. If both lists are empty or both have coupons, the code falls through to
            // index 1.
            int redeemCount = Page_RedeemCoupon.MyCoupons.Count;
            int discountCount = Page_DiscountCoupon.MyCoupons.Count;

            if (redeemCount >0 && discountCount == 0)
            {
                PageSwitchIndex = 0;
                return;
            }
            else if (redeemCount == 0 && discountCount > 0)
            {
                PageSwitchIndex = 1;
                return;
            }

            PageSwitchIndex = 1;
        }
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling property's name when no argument is passed.
        /// </summary>
        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private void Button_PromoteCode_OnClick(object sender, RoutedEventArgs e)
        {
            // The promo-code window is opened by the controller, not by this control.
            MainViewController.Instance.ShowPromoteCodeWindow();
        }
    }
}
