/*
 * Code-behind for a banner shown only when no user is logged in, inviting the user to register. It
 * chooses between a built-in banner panel and a server-supplied image by asking MyNewVipViewModel
 * for the local banner keyed "notuser": a null result shows the built-in panel, and anything else
 * shows the image. Like the other pages, it binds to itself and refreshes only through
 * UpdateBindings.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using cc.brirazo.evvetia.Localization;
using cc.brirazo.evvetia.Models;

namespace cc.brirazo.evvetia.Views.NewVipCharge
{
    /// <summary>
    /// NewVipCharge_NoUserBanner.xaml 的交互逻辑
    /// </summary>
    public partial class NewVipCharge_NoUserBanner : UserControl
    {
        #region 属性

        public Visibility MyVisibility
        {
            get
            {
                // A logged-in user hides the whole banner, including whichever of the two banner
                // forms is chosen below.
                if (IneVpnLoginTable.isLogin(MyMainViewModel.Instance.VpnLoginTable))
                    return Visibility.Hidden;

                return Visibility.Visible;
            }
        }

        public string BannerLabelText => evvetiaTranslate.GetString("S_Label_VipNoUserBanner");

        public string  RegisterButtonText => evvetiaTranslate.GetString("S_Label_VipRegisterButton");

        public Visibility TempBannerVisibility
        {
            get
            {
                // Each of the three banner getters calls GetLocalBanner again, so every refresh
                // re-queries; for one result, this getter and ServerBannerVisibility are always
                // opposite.
                var localBanner = MyNewVipViewModel.Instance.GetLocalBanner("notuser");

                if (localBanner == null)
                    return Visibility.Visible;

                return Visibility.Hidden;
            }
        } 

        public Visibility ServerBannerVisibility
        {
            get
            {
                var localBanner = MyNewVipViewModel.Instance.GetLocalBanner("notuser");

                if (localBanner != null)
                    return Visibility.Visible;

                return Visibility.Hidden;
            }
        }

        public BitmapImage ServerBannerImage
        {
            get
            {
                // The image is returned as is; when it is null, ServerBannerVisibility is Hidden,
                // so the empty source is not shown.
                return MyNewVipViewModel.Instance.GetLocalBanner("notuser");
            }
        }
        #endregion

        #region 构造与绑定

        public NewVipCharge_NoUserBanner()
        {
            InitializeComponent();
            DataContext = this;
        }

        /// <summary>
        /// Both the visibility and the source of the server image are refreshed, so a banner that
        /// arrives later appears on the next call.
        /// </summary>
        public void UpdateBindings()
        {
            GetBindingExpression(VisibilityProperty)?.UpdateTarget();
            Text_BannerLabel.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
            Button_Register.GetBindingExpression(ContentProperty)?.UpdateTarget();
            Panel_MyBanner.GetBindingExpression(VisibilityProperty)?.UpdateTarget();
            Image_ServerBanner.GetBindingExpression(VisibilityProperty)?.UpdateTarget();
            Image_ServerBanner.GetBindingExpression(Image.SourceProperty)?.UpdateTarget();
        }

        #endregion

        #region 交互

        private void Button_Register_OnClick(object sender, RoutedEventArgs e)
        {
            // Registration is handed to the main controller; the banner only stays visible until a
            // later refresh finds a logged-in user.
            MainViewController.Instance.OnRegisterAccountCommand();
        }

        private void title_close_button_MouseEnter(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Hand;
        }

        private void title_close_button_MouseLeave(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Arrow;
        }

        #endregion
    }
}
