/*
 * Supplies bound texts and banner state for the VIP detail panel, with DataContext = this so the
 * XAML binds directly to these properties. Banner state comes from
 * MyNewVipViewModel.Instance.GetLocalBanner("vip"). When a cached image exists, the server banner
 * shows it; otherwise a placeholder banner is shown. Values are computed on each read and reach
 * the screen only when UpdateBindings re-reads them.
 */
using System.Windows;
using System.Windows.Controls;
using cc.brirazo.evvetia.Localization;
using cc.brirazo.evvetia.Models;

namespace cc.brirazo.evvetia.Views.NewVipCharge
{
    /// <summary>
    /// NewVipCharge_VipDetail.xaml 的交互逻辑
    /// </summary>
    public partial class NewVipCharge_VipDetail : UserControl
    {
        public string VipDetailLinesText { get { return evvetiaTranslate.GetString("S_Label_VipDetailLines"); } }

        public string VipDetailUnlimitedText { get { return evvetiaTranslate.GetString("S_Label_VipDetailUnlimited"); } }

        public string VipDetailSpeedText { get { return evvetiaTranslate.GetString("S_Label_VipDetailSpeed"); } }

        public string VipDetailDeviceText { get { return evvetiaTranslate.GetString("S_Label_VipDetailDevice"); } }

        /// <summary>
        /// Complement of ServerBannerVisibility: for a given cache state, one of the placeholder
        /// and the server banner is visible. Hidden rather than Collapsed keeps the banner's layout
        /// space in both cases.
        /// </summary>
        public Visibility TempBannerVisibility
        {
            get
            {
                if (MyNewVipViewModel.Instance.GetLocalBanner("vip") != null)
                {
                    //有缓存的广告图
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
                if (MyNewVipViewModel.Instance.GetLocalBanner("vip") != null)
                {
                    //有缓存的广告图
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
            get
            {
                return MyNewVipViewModel.Instance.GetLocalBanner("vip");
            }
        }

        public NewVipCharge_VipDetail()
        {
            InitializeComponent();

            DataContext = this;
        }

        /// <summary>
        /// Refreshes the two banner-label elements and both the visibility and the source of the
        /// server banner; the localized detail texts are not re-read here.
        /// </summary>
        public void UpdateBindings()
        {
            Border_BannerLabel.GetBindingExpression(Border.VisibilityProperty)?.UpdateTarget();
            Grid_BannerLabel.GetBindingExpression(Grid.VisibilityProperty)?.UpdateTarget();
            Image_ServerBanner.GetBindingExpression(Image.VisibilityProperty)?.UpdateTarget();
            Image_ServerBanner.GetBindingExpression(Image.SourceProperty)?.UpdateTarget();
        }
    }
}
