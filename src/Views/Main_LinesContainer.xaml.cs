/*
 * Code-behind for the lines page. The XAML binds to this control's own properties, which read the
 * current translations and the login and advert state on each read but raise no change notice. A
 * caller brings them up to date with UpdateBindings (the labels, the failed page and then the
 * adverts) or with UpdateAdvertisement alone (the adverts and the options page). Clicks on back,
 * refresh and the adverts are passed on to the MainViewController and AdvertiseManager singletons.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using cc.brirazo.evvetia.Advertise;
using cc.brirazo.evvetia.Localization;
using cc.brirazo.evvetia.Util;
using cc.brirazo.evvetia.Models;

namespace cc.brirazo.evvetia.Views
{
    /// <summary>
    /// The lines page that slides over the home page: a title bar with the way back and the
    /// refresh button, the mainland lines list with its "getting lines" and "failed" pages, and
    /// the advert strip under them.
    /// </summary>
    public partial class Main_LinesContainer : UserControl
    {
        public string PickLineLabel => evvetiaTranslate.GetString("S2_Label_PickLine");
        public string RefreshLabel => evvetiaTranslate.GetString("S_Label_Refresh");

        /// <summary>
        /// The same choice as Lines_Options.ContainerHeight: ad "1700" for visitors who are not
        /// logged in, ad "900" for logged-in users without VIP.
        /// </summary>
        public Visibility AdvertiseNoLoginVisibility
        {
            get
            {
                // The no-login advert shows only when both hold: the user is not logged in, and
                // AdvertiseManager has this advert position enabled.
                if (!IneVpnLoginTable.isLogin(MyMainViewModel.Instance.VpnLoginTable)
                    && AdvertiseManager.Instance.IsAdEnabled(ConstConfig.NoLoginAdPositionId))
                {
                    return Visibility.Visible;
                }
                return Visibility.Collapsed;
            }
        }

        public Visibility AdvertiseNoVipVisibility
        {
            get
            {
                // The two adverts never show together. Once the no-login advert is visible, this
                // one stays collapsed, whatever the VIP state.
                if (AdvertiseNoLoginVisibility == Visibility.Visible)
                {
                    return Visibility.Collapsed;
                }
                // A null login table does not count as VIP. So a logged-in user without VIP, with
                // the no-VIP position enabled, gets Visible.
                if ((MyMainViewModel.Instance.VpnLoginTable != null && MyMainViewModel.Instance.VpnLoginTable.isVip)
                    || !AdvertiseManager.Instance.IsAdEnabled(ConstConfig.NoVipAdPositionId))
                {
                    return Visibility.Collapsed;
                }
                return Visibility.Visible;
            }
        }

        public Main_LinesContainer()
        {
            InitializeComponent();
            DataContext = this;
            // This link is set once, when the control is built.
            PageChinaLinesOptions.VipBar = PageChinaLinesOptions.Bar_VipZone;
        }

        /// <summary>
        /// Ends with UpdateAdvertisement, so one call also refreshes the adverts and the options
        /// page.
        /// </summary>
        public void UpdateBindings()
        {
            Label_PickLine.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
            Label_Refresh.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
            PageLinesConnectionFailed.UpdateBindings();
            UpdateAdvertisement();
        }

        /// <summary>
        /// Each getter is read again here, so call this after a login, logout or advert setting
        /// change; otherwise the old visibility stays.
        /// </summary>
        public void UpdateAdvertisement()
        {
            Image_AdvertiseNoLogin.GetBindingExpression(VisibilityProperty)?.UpdateTarget();
            Image_AdvertiseNoVip.GetBindingExpression(VisibilityProperty)?.UpdateTarget();
            // The options page is refreshed along with the adverts.
            PageChinaLinesOptions.UpdateBindings();
        }

        public void EnableRefreshButton(bool enable)
        {
            Button_Refresh.IsEnabled = enable;
        }

        /// <summary>
        /// Mouse.OverrideCursor applies to the whole application, so the leave handler must set it
        /// back.
        /// </summary>
        private void Button_OnMouseEnter(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Hand;
        }

        private void Button_OnMouseLeave(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Arrow;
        }

        /// <summary>
        /// Handling the press keeps it from reaching the window, which would start a drag.
        /// </summary>
        private void Back_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        private void Back_OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The page is left on button release. The press was already handled, so the window
            // does not move.
            MainViewController.Instance.LeaveLinesPage(1);
        }

        private void Button_Refresh_OnClick(object sender, RoutedEventArgs e)
        {
            MainViewController.Instance.RefreshLinesPage(true);
        }

        /// <summary>
        /// A right click opens the context menu for all lines; it does not refresh.
        /// </summary>
        private void Button_Refresh_OnMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            MainViewController.Instance.ShowAllLineContextMenu();
        }

        private void Advertise_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Like the back button's press, it is handled so it does not reach the window.
            e.Handled = true;
        }

        private void Image_AdvertiseNoLogin_OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Each advert reports its own position id, the same one its visibility check uses.
            AdvertiseManager.Instance.OnAdvertiseClick(ConstConfig.NoLoginAdPositionId);
        }

        private void Image_AdvertiseNoVip_OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            AdvertiseManager.Instance.OnAdvertiseClick(ConstConfig.NoVipAdPositionId);
        }
    }
}
