/*
 * Shows a banner urging logged-in users without VIP to upgrade, and picks between a fallback text
 * label and an image the view model may supply under the "notvip" key. Each property is a plain
 * getter over shared singletons with no change notification, so the displayed values change only
 * when UpdateBindings forces the bindings to reread them.
 */
using System.Windows;
using System.Windows.Controls;
using cc.brirazo.evvetia.Localization;
using cc.brirazo.evvetia.Models;

namespace cc.brirazo.evvetia.Views.NewVipCharge
{
    /// <summary>
    /// Interaction logic for NewVipCharge_NoVipBanner.xaml
    /// </summary>
    public partial class NewVipCharge_NoVipBanner : UserControl
    {
        /// <summary>
        /// Visible only when the login table reports a login and the user is not VIP. Both other
        /// cases hide the banner, and Hidden still keeps its layout space.
        /// </summary>
        public Visibility MyVisibility
        {
            get
            {
                if( IneVpnLoginTable.isLogin(MyMainViewModel.Instance.VpnLoginTable) )
                {
                    if (MyMainViewModel.Instance.IsInVip)
                    {
                        return Visibility.Hidden;
                    }
                    else
                    {
                        return Visibility.Visible;
                    }
                }
                else
                {
                    return Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// The opposite of ServerBannerVisibility: the fallback shows only when GetLocalBanner
        /// finds no image under "notvip".
        /// </summary>
        public Visibility TempBannerVisibility
        {
            get
            {
                if (MyNewVipViewModel.Instance.GetLocalBanner("notvip") != null)
                {
                    return Visibility.Hidden;
                }
                else
                {
                    return Visibility.Visible;
                }
            }
        }

        public Visibility ServerBannerVisibility
        {
            get
            {
                if (MyNewVipViewModel.Instance.GetLocalBanner("notvip") != null)
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Hidden;
                }
            }
        }

        public System.Windows.Media.Imaging.BitmapImage ServerBannerImage
        {
            get { return MyNewVipViewModel.Instance.GetLocalBanner("notvip"); }
        }

        public string BannerLabelText
        {
            get { return evvetiaTranslate.GetString("S_Label_VipBecomeVip"); }
        }

        public NewVipCharge_NoVipBanner()
        {
            InitializeComponent();

            DataContext = this;
        }

        /// <summary>
        /// Rereads the control's own Visibility plus the label and image bindings, and `?.` skips
        /// any property that has no binding. Each banner getter calls GetLocalBanner again on every
        /// refresh.
        /// </summary>
        public void UpdateBindings()
        {
            GetBindingExpression(VisibilityProperty)?.UpdateTarget();
            Text_BannerLabel.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
            Text_BannerLabel.GetBindingExpression(VisibilityProperty)?.UpdateTarget();
            Image_ServerBanner.GetBindingExpression(VisibilityProperty)?.UpdateTarget();
            Image_ServerBanner.GetBindingExpression(Image.SourceProperty)?.UpdateTarget();
        }
    }
}
