/*
 * Shows a payment barcode for a VIP order, letting the user pick WeChat or Alipay when the
 * selected type's payPlatform offers them. Each visibility, brush and text getter is computed from
 * the shared MyNewVipViewModel singleton (and the login table in MyMainViewModel) on every read.
 * The getters raise no change notifications, so after any model change UpdateBindings must be
 * called to push the new values to the screen. Choosing a method or retrying after a failure goes
 * through StartLoadingPayBarcode, which resets the order flags and hands off to the main
 * controller. A timer started in the constructor spins the loading image.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using cc.brirazo.evvetia.Models;
using cc.brirazo.evvetia.Localization;
using System.Windows.Media;
using System.Windows.Threading;
using System.Windows.Input;

namespace cc.brirazo.evvetia.Views.NewVipCharge
{
    /// <summary>
    /// NewVipCharge_BarcodePage.xaml 的交互逻辑
    /// </summary>
    public partial class NewVipCharge_BarcodePage : UserControl
    {
        /// <summary>
        /// Current rotation in degrees of the loading image; only the timer tick reads and advances
        /// it, and nothing resets it, so it grows by 15 on every tick.
        /// </summary>
        private double _loadingBarcodeAnimationAngle = 0;

        public Visibility MyVisibility
        {
            get
            {
                // Hidden rather than Collapsed, so the page keeps its layout space while any
                // SelectedPayTab other than 0 is active.
                return MyNewVipViewModel.Instance.SelectedPayTab == 0 ? Visibility.Visible : Visibility.Hidden;
            }
        }

        public Visibility WechatPayButtonVisibility
        {
            get
            {
                if (MyNewVipViewModel.Instance.SelectedType == null)
                {
                    return Visibility.Hidden;
                }
                // payPlatform is matched by substring, so a single value can enable both this and
                // the Alipay button; with no selected type both buttons are hidden.
                return MyNewVipViewModel.Instance.SelectedType.payPlatform.Contains("WEIXIN") ? Visibility.Visible : Visibility.Hidden;
            }
        }

        public Brush WechatPayButtonBorderBrush
        {
            get
            {
                // SelectedBarcodePayIndex encodes the choice: 0 is WeChat, 1 is Alipay, and a
                // negative value means no method has been chosen yet. A null brush leaves the
                // unselected border without a brush.
                if (MyNewVipViewModel.Instance.SelectedBarcodePayIndex == 0)
                {
                    return new SolidColorBrush(System.Windows.Media.Color.FromRgb(28, 186, 155));
                }
                return null;
            }
        }

        public Brush WechatPayBackgroundBrush
        {
            get
            {
                return MyNewVipViewModel.Instance.SelectedBarcodePayIndex == 0
                    ? new SolidColorBrush(System.Windows.Media.Color.FromRgb(28, 186, 155))
                    : new SolidColorBrush(System.Windows.Media.Color.FromRgb(255, 255, 255));
            }
        }

        public Visibility WechatPayCheckVisibility
        {
            get
            {
                return MyNewVipViewModel.Instance.SelectedBarcodePayIndex == 0 ? Visibility.Visible : Visibility.Hidden;
            }
        }

        public string WechatPayText
        {
            get
            {
                return evvetiaTranslate.GetString("S_Label_Wechat");
            }
        }

        public Visibility AlipayButtonVisibility
        {
            get
            {
                if (MyNewVipViewModel.Instance.SelectedType == null)
                {
                    return Visibility.Hidden;
                }
                return MyNewVipViewModel.Instance.SelectedType.payPlatform.Contains("ALIPAY") ? Visibility.Visible : Visibility.Hidden;
            }
        }

        public Brush AlipayButtonBorderBrush
        {
            get
            {
                if (MyNewVipViewModel.Instance.SelectedBarcodePayIndex == 1)
                {
                    return new SolidColorBrush(System.Windows.Media.Color.FromRgb(28, 186, 155));
                }
                return null;
            }
        }

        public Brush AliPayBackgroundBrush
        {
            get
            {
                return MyNewVipViewModel.Instance.SelectedBarcodePayIndex == 1
                    ? new SolidColorBrush(System.Windows.Media.Color.FromRgb(28, 186, 155))
                    : new SolidColorBrush(System.Windows.Media.Color.FromRgb(255, 255, 255));
            }
        }

        public Visibility AlipayCheckVisibility
        {
            get
            {
                return MyNewVipViewModel.Instance.SelectedBarcodePayIndex == 1 ? Visibility.Visible : Visibility.Hidden;
            }
        }

        public string AlipayText
        {
            get
            {
                return evvetiaTranslate.GetString("S_Label_Alipay");
            }
        }

        private bool NeedLogin
        {
            get
            {
                // The login state comes from the main view model's table, not from this page's
                // model.
                return !IneVpnLoginTable.isLogin(MyMainViewModel.Instance.VpnLoginTable);
            }
        }

        private bool ShowRefresh
        {
            get
            {
                // Before a pay method is chosen, the select-pay prompt takes precedence over
                // refresh, even when login is missing or the order failed.
                return (this.NeedLogin || MyNewVipViewModel.Instance.OrderFailed) && !this.ShowSelectPay;
            }
        }

        private bool ShowSelectPay
        {
            get
            {
                return MyNewVipViewModel.Instance.SelectedBarcodePayIndex < 0;
            }
        }

        public Visibility TempBarcodeImageVisibility
        {
            get
            {
                // The placeholder image sits under any of the three overlays (refresh, select pay,
                // loading) but is hidden whenever the real barcode is shown; e.g. loading with
                // ShowPayBarcode true yields Hidden.
                if (this.ShowRefresh == true || this.ShowSelectPay == true || MyNewVipViewModel.Instance.ShowLoadingBarcode == true)
                {
                    if (MyNewVipViewModel.Instance.ShowPayBarcode == false)
                    {
                        return Visibility.Visible;
                    }
                }

                return Visibility.Hidden;
            }
        }

        public Visibility RefreshGridVisibility
        {
            get
            {
                return this.ShowRefresh == true ? Visibility.Visible : Visibility.Hidden;
            }
        }

        public string PleaseSelectRefreshText
        {
            get
            {
                return evvetiaTranslate.GetString("S_Label_PleaseSelectRefresh");
            }
        }

        public Visibility SelectPayGridVisibility
        {
            get
            {
                // Example: with index -1 and no login, ShowRefresh is false and ShowSelectPay is
                // true, so this grid shows; once the index becomes 0 it hides, and the refresh
                // grid can show instead.
                return this.ShowRefresh == false && this.ShowSelectPay == true ? Visibility.Visible : Visibility.Hidden;
            }
        }

        public string PleaseSelectPayText
        {
            get
            {
                return evvetiaTranslate.GetString("S_Label_PleaseSelectPay");
            }
        }

        public Visibility LoadingBarcodeGridVisibility
        {
            get
            {
                return MyNewVipViewModel.Instance.ShowLoadingBarcode == true ? Visibility.Visible : Visibility.Hidden;
            }
        }

        public Visibility PayBarcodeVisibility
        {
            get
            {
                return MyNewVipViewModel.Instance.ShowPayBarcode == true ? Visibility.Visible : Visibility.Hidden;
            }
        }

        public BitmapImage PayBarcodeImage
        {
            get
            {
                return MyNewVipViewModel.Instance.PayBarcode;
            }
        }

        public Visibility FeedbackGridVisibility
        {
            get
            {
                return MyNewVipViewModel.Instance.BarcodePayFeedbackVisible == false ? Visibility.Hidden : Visibility.Visible;
            }
        }

        public string PayFeedbackText
        {
            get
            {
                // A feedback message from the model takes priority. Only when
                // StringEx.IsNullOrEmpty reports it empty does the text fall back to the
                // per-method hint. With no method chosen, the model value is returned as it is.
                if (StringEx.IsNullOrEmpty(MyNewVipViewModel.Instance.BarcodePayFeedbackText))
                {
                    if (MyNewVipViewModel.Instance.SelectedBarcodePayIndex == 0)
                    {
                        return evvetiaTranslate.GetString("S_Label_PayWithWechatApp");
                    }
                    else if (MyNewVipViewModel.Instance.SelectedBarcodePayIndex == 1)
                    {
                        return evvetiaTranslate.GetString("S_Label_PayWithAlipayApp");
                    }
                }

                return MyNewVipViewModel.Instance.BarcodePayFeedbackText;
            }
        }

        public NewVipCharge_BarcodePage()
        {
            InitializeComponent();
            // Binding the control to itself lets the XAML bind straight to these computed
            // properties.
            this.DataContext = this;

            // The spinner starts at construction and runs for the life of the page, whether or not
            // the loading grid is visible.
            this.StartLoadingBarcodeAnimation();
        }

        private void title_close_button_MouseEnter(object sender, MouseEventArgs e)
        {
            // Mouse.OverrideCursor applies to the whole application, so MouseLeave must clear it
            // or the hand cursor would stay everywhere.
            Mouse.OverrideCursor = System.Windows.Input.Cursors.Hand;
        }

        private void title_close_button_MouseLeave(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = null;
        }

        /// <summary>
        /// Each dependent binding is refreshed by hand here because the getters raise no
        /// notifications; a binding added in XAML must also be listed here or it will keep showing
        /// stale values. The ?. skips any target that has no binding.
        /// </summary>
        public void UpdateBindings()
        {
            this.GetBindingExpression(UserControl.VisibilityProperty)?.UpdateTarget();
            this.Border_WechatPay.GetBindingExpression(Border.BorderBrushProperty)?.UpdateTarget();
            this.Button_WechatPay.GetBindingExpression(UserControl.VisibilityProperty)?.UpdateTarget();
            this.Grid_WechatPayBackground.GetBindingExpression(Grid.BackgroundProperty)?.UpdateTarget();
            this.Label_Wechat.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
            this.Image_WechatPayCheck.GetBindingExpression(Image.VisibilityProperty)?.UpdateTarget();
            this.Border_AliPay.GetBindingExpression(Border.BorderBrushProperty)?.UpdateTarget();
            this.Button_Alipay.GetBindingExpression(UserControl.VisibilityProperty)?.UpdateTarget();
            this.Grid_AliPayBackground.GetBindingExpression(Grid.BackgroundProperty)?.UpdateTarget();
            this.Label_Alipay.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
            this.Image_AlipayCheck.GetBindingExpression(Image.VisibilityProperty)?.UpdateTarget();
            this.Image_PayBarcoe.GetBindingExpression(Image.VisibilityProperty)?.UpdateTarget();
            this.Image_PayBarcoe.GetBindingExpression(Image.SourceProperty)?.UpdateTarget();
            this.Image_TempBarcode.GetBindingExpression(Image.VisibilityProperty)?.UpdateTarget();
            this.Grid_TempBarcodeMask.GetBindingExpression(Grid.VisibilityProperty)?.UpdateTarget();
            this.Grid_RefreshPay.GetBindingExpression(Grid.VisibilityProperty)?.UpdateTarget();
            this.Grid_SelectPay.GetBindingExpression(Grid.VisibilityProperty)?.UpdateTarget();
            this.Grid_LoadingBarcode.GetBindingExpression(Grid.VisibilityProperty)?.UpdateTarget();
            this.Label_PleaseSelectRefresh.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
            this.Label_PleaseSelectPay.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
            // The price panel refreshes its own bindings.
            this.Panel_Price.UpdateBindings();
            this.Grid_Feedback.GetBindingExpression(Grid.VisibilityProperty)?.UpdateTarget();
            this.Label_PayFeedback.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
            this.Grid_Success.GetBindingExpression(UserControl.VisibilityProperty)?.UpdateTarget();
        }

        public void Button_WechatPay_OnClick(object sender, RoutedEventArgs e)
        {
            MyNewVipViewModel.Instance.SelectedBarcodePayIndex = 0;
            this.UpdateBindings();
            // The selection and bindings are updated before loading starts, so the chosen method's
            // highlight appears at once. StartLoadingPayBarcode then changes the model flags but
            // does not refresh bindings itself.
            this.StartLoadingPayBarcode();
        }

        private void Button_Alipay_OnClick(object sender, RoutedEventArgs e)
        {
            MyNewVipViewModel.Instance.SelectedBarcodePayIndex = 1;
            this.UpdateBindings();
            this.StartLoadingPayBarcode();
        }

        private void Button_Barcode_OnClick(object sender, RoutedEventArgs e)
        {
            // A click on the barcode area works as the refresh button: without login it opens the
            // login flow and stops there.
            if (NeedLogin == true)
            {
                MainViewController.Instance.OnEvvetiaLoginCommand(false, null, false);
                return;
            }

            // A retry happens only when a method is chosen and the last order failed; clicks on a
            // shown or loading barcode do nothing.
            if (this.ShowSelectPay == false && MyNewVipViewModel.Instance.OrderFailed == true)
            {
                this.StartLoadingPayBarcode();
            }
        }

        private void StartLoadingBarcodeAnimation()
        {
            // The timer is local and never stored, so nothing here can stop it. A DispatcherTimer
            // ticks on the dispatcher of the thread that created it, here the UI thread, so the
            // tick handler may touch the image directly.
            DispatcherTimer timer = new DispatcherTimer();

            timer.Tick += new EventHandler((object sender, EventArgs args) =>
            {
                this.Image_LoadingBarcodeAnimation.LayoutTransform = new RotateTransform(_loadingBarcodeAnimationAngle, 0.5, 0.5);
                // The transform is built before the angle is incremented, so the first tick shows
                // 0 degrees and the second 15. A full turn takes 24 ticks, 2.4 seconds at the 100
                // ms interval.
                _loadingBarcodeAnimationAngle += 15;
            });

            timer.Interval = TimeSpan.FromMilliseconds(100);
            timer.Start();
        }

        private void StartLoadingPayBarcode()
        {
            // These flags drive the temp image, loading grid, refresh grid and barcode visibility.
            // Clearing OrderFailed and ShowPayBarcode while setting ShowLoadingBarcode switches
            // the page to the loading overlay on the next UpdateBindings. The controller is then
            // asked to refresh the coupon list and then load the barcode.
            MyNewVipViewModel.Instance.OrderFailed = false;
            MyNewVipViewModel.Instance.ShowPayBarcode = false;
            MyNewVipViewModel.Instance.ShowLoadingBarcode = true;
            MyNewVipViewModel.Instance.BarcodePayOrderDone = false;
            MainViewController.Instance.RefreshVipCouponListThenLoadBarcode();
        }

        public void SetFinalPriceLabels(string finalPrice, string unitText)
        {
            // This only forwards to the price panel; the panel's bindings are refreshed separately
            // through UpdateBindings.
            this.Panel_Price.SetFinalPriceLabels(finalPrice, unitText);
        }

        private void NewVipCharge_BarcodePage_OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }
    }
}
