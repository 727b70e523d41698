/*
 * Drives the account panel: read-only properties that the XAML binds to through DataContext =
 * this, each computed on read from the login table and VIP flags of MyMainViewModel.Instance. The
 * class raises no change notifications, so shown values change only when a caller invokes
 * UpdateBindings or UpdateAdBindings, which re-read each binding with UpdateTarget. Click handlers
 * route to MainViewController.Instance for login, the user menu, the coupon window and the invite
 * window, and to AdvertiseManager for the ad slot. Hover handlers swap the application-wide cursor
 * and, for the lower menu buttons, set a background highlight.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using cc.brirazo.evvetia.Localization;
using cc.brirazo.evvetia.Util;
using cc.brirazo.evvetia.Advertise;
using System.Windows.Media.Imaging;

namespace cc.brirazo.evvetia.Views.My
{
    /// <summary>
    /// CharacterWindow.xaml 的交互逻辑
    /// </summary>
    public partial class CharacterWindow : UserControl
    {
        /// <summary>
        /// Picks one of four icon resources by account tier. SVip is tested before Vip, so an
        /// account flagged as both shows the SVip icon, and a logged-out state shows the null icon
        /// whatever the VIP flags say.
        /// </summary>
        public BitmapImage UserIconImage
        {
            get
            {
                if(MyMainViewModel.Instance.VpnLoginTable.isLogin())
                {
                    if(MyMainViewModel.Instance.IsInSVip)
                    {
                        return Utils.CreateBitmapImageFromResource("s2usersvip2x.png");
                    }
                    else if(MyMainViewModel.Instance.IsInVip)
                    {
                        return Utils.CreateBitmapImageFromResource("s2uservip2x.png");
                    }
                    else
                    {
                        return Utils.CreateBitmapImageFromResource("s2userfree2x.png");
                    }                    
                }
                else
                {
                    return Utils.CreateBitmapImageFromResource("s2usernull2x.png");
                }                
            }
        }

        /// <summary>
        /// Tied to IsUserLogin rather than plain isLogin, so a logged-in visitor still sees the
        /// login button, next to the user ID button that UserIdButtonVisibility shows.
        /// </summary>
        public Visibility LoginButtonVisibility
        {
            get
            {
                if(IsUserLogin)
                {
                    return Visibility.Collapsed;
                }
                else
                {
                    return Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Uses isLogin alone, so visitor sessions count as logged in here, unlike IsUserLogin.
        /// </summary>
        public Visibility UserIdButtonVisibility
        {
            get
            {
                if(MyMainViewModel.Instance.VpnLoginTable.isLogin())
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Returns an empty string when logged out, so the label is blank and GetUserIdTitle is
        /// never called in that state.
        /// </summary>
        public string UserIdLabelText
        {
            get
            {
                if(!MyMainViewModel.Instance.VpnLoginTable.isLogin())
                {
                    return "";
                }

                return MyMainViewModel.Instance.VpnLoginTable.GetUserIdTitle();
            }
        }

        public string LoginNowLabelText
        {
            get
            {
                return evvetiaTranslate.GetString("S2_Label_LoginNow");
            }
        }

        /// <summary>
        /// Collapsed only for a logged-in session whose openId is empty or that IsThirdParty
        /// reports as third-party. Logged-out users always see the tip, which then carries the
        /// login prompt from UserTipLabelText.
        /// </summary>
        public Visibility UserTipLabelVisibility
        {
            get
            {
                if(MyMainViewModel.Instance.VpnLoginTable.isLogin())
                {
                    if(StringEx.IsNullOrEmpty(MyMainViewModel.Instance.VpnLoginTable.openId)
                        || MyMainViewModel.Instance.VpnLoginTable.IsThirdParty())
                    {
                        return Visibility.Collapsed;
                    }
                }

                return Visibility.Visible;
            }
        }

        /// <summary>
        /// A visitor does not pass IsUserLogin, so a visitor whose tip is visible gets the
        /// login-for-bonus prompt rather than the openId.
        /// </summary>
        public string UserTipLabelText
        {
            get
            {
                if(IsUserLogin)
                {
                    return MyMainViewModel.Instance.VpnLoginTable.openId;
                }
                else
                {
                    return evvetiaTranslate.GetString("S2_Label_LoginForBonus");
                }
            }
        }

        /// <summary>
        /// Reads the Source of the Image_UserAd element at evaluation time. After an ad image is
        /// assigned or cleared, the button follows only once UpdateAdBindings refreshes this
        /// binding.
        /// </summary>
        public Visibility UserAdButtonVisibility
        {
            get
            {
                if (Image_UserAd.Source != null)
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Shown under the same IsUserLogin condition that lets Button_UserId_OnClick open the user
        /// context menu.
        /// </summary>
        public Visibility ArrowDownImageVisibility
        {
            get
            {
                if (IsUserLogin)
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Collapsed;
                }
            }
        }

        #region 原本底部的控件
        /// <summary>
        /// Login test used by most of this control: a session counts only if isLogin is true and
        /// CheckVisitor is false. Visitor sessions are therefore treated as logged out for the
        /// login button, tip text, arrow and user-ID clicks.
        /// </summary>
        private bool IsUserLogin
        {
            get
            {
                if(MyMainViewModel.Instance.VpnLoginTable.isLogin() && !MyMainViewModel.Instance.VpnLoginTable.CheckVisitor())
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Each label text is looked up again through localization on every read, so refreshing the
        /// bindings shows the current localized string.
        /// </summary>
        public string MyCouponLabelText { get { return evvetiaTranslate.GetString("S2_Label_MyCoupon"); } }

        public string MyFriendLabelText { get { return evvetiaTranslate.GetString("S2_Label_MyFriend"); } }

        public string MyDeviceLabelText { get { return evvetiaTranslate.GetString("S2_Label_MyDevice"); } }

        public string DeviceDownloadLabelText { get { return evvetiaTranslate.GetString("S2_Label_DeviceDownload"); } }

        public string MyAboutLabelText { get { return evvetiaTranslate.GetString("S2_Label_MyAbout"); } }
        #endregion

        public CharacterWindow()
        {
            InitializeComponent();

            // Bindings in the XAML resolve against this control's own properties, not a separate
            // view model.
            DataContext = this;
        }

        public void ShowLoginLoading()
        {
        }

        public void HideLoginLoading()
        {
        }

        /// <summary>
        /// Pushes every computed property back into its element after login or VIP state changes.
        /// The ?. skips any element whose property carries no binding, and the call also cascades
        /// into UpdateAdBindings and the embedded Page_Coupon control.
        /// </summary>
        public void UpdateBindings()
        {
            Image_UserIcon.GetBindingExpression(Image.SourceProperty)?.UpdateTarget();
            Button_Login.GetBindingExpression(Button.VisibilityProperty)?.UpdateTarget();
            Button_UserId.GetBindingExpression(Button.VisibilityProperty)?.UpdateTarget();
            Label_UserId.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
            Image_ArrowDown.GetBindingExpression(Image.VisibilityProperty)?.UpdateTarget();
            Label_UserTip.GetBindingExpression(TextBlock.VisibilityProperty)?.UpdateTarget();
            Label_UserTip.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
            UpdateAdBindings();

            Label_MyCoupon.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
            Label_MyFriend.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
            Label_MyDevice.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
            Label_MyAbout.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
            Page_Coupon.UpdateBindings();
        }

        /// <summary>
        /// Refreshes only the ad button's visibility, so it can be called without re-reading the
        /// login-dependent bindings; UpdateBindings calls it too.
        /// </summary>
        public void UpdateAdBindings()
        {
            Button_UserAd.GetBindingExpression(Button.VisibilityProperty)?.UpdateTarget();
        }

        #region 【用户名称】
        /// <summary>
        /// Mouse.OverrideCursor applies to the whole application until it is set again, so each
        /// enter handler here is paired with a leave handler that sets Arrow.
        /// </summary>
        private void Button_Login_OnMouseEnter(Object sender, System.Windows.Input.MouseEventArgs e)
        {
            // The login button acts only when logged out, so the cursor change uses the same
            // condition.
            if(!IsUserLogin)
            {
                System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Hand;
            }
        }

        private void Button_Login_OnMouseLeave(Object sender, System.Windows.Input.MouseEventArgs e)
        {
            if(!IsUserLogin)
            {
                // Sets Arrow rather than clearing the override to null, so after leaving, the
                // application cursor stays forced to Arrow until another handler changes it.
                System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Arrow;
            }
        }

        private void Button_Login_OnClick(Object sender, RoutedEventArgs e)
        {
            // Ignores clicks when already logged in; otherwise it starts the login flow through
            // MainViewController with the same arguments the coupon button uses.
            if(!IsUserLogin)
            {
                MainViewController.Instance.OnEvvetiaLoginCommand(true, null, false);
            }
        }

        private void Button_UserId_OnMouseEnter(Object sender, System.Windows.Input.MouseEventArgs e)
        {
            if(IsUserLogin)
            {
                System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Hand;
            }
        }

        private void Button_UserId_OnMouseLeave(Object sender, System.Windows.Input.MouseEventArgs e)
        {
            if(IsUserLogin)
            {
                System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Arrow;
            }
        }

        private void Button_UserId_OnClick(Object sender, RoutedEventArgs e)
        {
            // Opens the user context menu only for a full, non-visitor login. The enter and leave
            // handlers above use the same condition.
            if(IsUserLogin)
            {
                MainViewController.Instance.ShowUserContextMenu();
            }
        }
        #endregion

        #region 【用户广告】
        private void Button_UserAd_OnClick(Object sender, RoutedEventArgs e)
        {
            // Reports the click for the ad slot identified by ConstConfig.UserPagePositionId;
            // AdvertiseManager decides what happens next.
            AdvertiseManager.Instance.OnAdvertiseClick(ConstConfig.UserPagePositionId);
        }

        private void Button_UserAd_OnMouseEnter(Object sender, System.Windows.Input.MouseEventArgs e)
        {
            System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Hand;
        }

        private void Button_UserAd_OnMouseLeave(Object sender, System.Windows.Input.MouseEventArgs e)
        {
            System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Arrow;
        }
        #endregion

        #region 原本底部的控件
        private void Button_MyCoupon_OnMouseEnter(Object sender, System.Windows.Input.MouseEventArgs e)
        {
            System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Hand;
            // Hover highlight: a fixed RGB background is set on enter and cleared to null on
            // leave. The friend, device and about buttons repeat the same pattern.
            Button_MyCoupon.Background = new SolidColorBrush(Color.FromRgb(58, 63, 84));
        }

        private void Button_MyCoupon_OnMouseLeave(Object sender, System.Windows.Input.MouseEventArgs e)
        {
            System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Arrow;
            Button_MyCoupon.Background = null;
        }

        private void Button_MyCoupon_OnClick(Object sender, RoutedEventArgs e)
        {
            // Same check as IsUserLogin, written inline. Full users open the coupon window, while
            // logged-out users and visitors are sent to login instead.
            if (MyMainViewModel.Instance.VpnLoginTable.isLogin() && !MyMainViewModel.Instance.VpnLoginTable.CheckVisitor())
            {
                MainViewController.Instance.ShowMyCouponWindow();
            }
            else
            {
                MainViewController.Instance.OnEvvetiaLoginCommand(true, null, false);
            }
        }

        private void Button_MyFriend_OnMouseEnter(Object sender, System.Windows.Input.MouseEventArgs e)
        {
            System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Hand;
            Button_MyFriend.Background = new SolidColorBrush(Color.FromRgb(58, 63, 84));
        }

        private void Button_MyFriend_OnMouseLeave(Object sender, System.Windows.Input.MouseEventArgs e)
        {
            System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Arrow;
            Button_MyFriend.Background = null;
        }

        private void Button_MyFriend_OnClick(Object sender, RoutedEventArgs e)
        {
            // Opens the invite window with no login check, unlike the coupon button.
            MainViewController.Instance.ShowInviteFriendWindow();
        }

        private void Button_MyDevice_OnMouseEnter(Object sender, System.Windows.Input.MouseEventArgs e)
        {
            System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Hand;
            Button_MyDevice.Background = new SolidColorBrush(Color.FromRgb(58, 63, 84));
        }

        private void Button_MyDevice_OnMouseLeave(Object sender, System.Windows.Input.MouseEventArgs e)
        {
            System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Arrow;
            Button_MyDevice.Background = null;
        }

        private void Button_MyDevice_OnClick(Object sender, RoutedEventArgs e)
        {
            // Passes a fixed download page address to Process.Start.
            System.Diagnostics.Process.Start("https://www.vpn-client.example/download.html");
        }

        private void Button_MyAbout_OnMouseEnter(Object sender, System.Windows.Input.MouseEventArgs e)
        {
            System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Hand;
            Button_MyAbout.Background = new SolidColorBrush(Color.FromRgb(58, 63, 84));
        }

        private void Button_MyAbout_OnMouseLeave(Object sender, System.Windows.Input.MouseEventArgs e)
        {
            System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Arrow;
            Button_MyAbout.Background = null;
        }

        private void Button_MyAbout_OnClick(Object sender, RoutedEventArgs e)
        {
            // Shows the about page embedded in this control; this class has no code that hides it
            // again.
            Page_AboutUs.Visibility = Visibility.Visible;
        }
        #endregion
    }
}
