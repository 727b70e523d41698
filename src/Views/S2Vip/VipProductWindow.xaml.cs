/*
 * Exposes computed properties that this control's own XAML binds to, reading the selected tab,
 * both product lists and the banners from MyNewVipViewModel.Instance and login state from
 * MyMainViewModel.Instance. Nothing here raises change notifications, so the screen changes only
 * when UpdateBindings or UpdateAdImages calls UpdateTarget to make each binding re-read these
 * getters. The two back-tab click handlers switch ProductTabIndex and then run that refresh, which
 * also refills both product lists and refreshes the embedded VipTitleBar. ShowAnimation and
 * HideLoadingAnimation run the loading overlay on the UI thread.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using cc.brirazo.evvetia.Controller.evvetia.login;
using cc.brirazo.evvetia.Localization;
using cc.brirazo.evvetia.Models;
using cc.brirazo.evvetia.Util;

namespace cc.brirazo.evvetia.Views.S2Vip
{
    /// <summary>
    /// VipProductWindow.xaml 的交互逻辑
    /// </summary>
    public partial class VipProductWindow : UserControl
    {
        /// <summary>
        /// True only when both product lists hold more than one item; for example, 3 VIP types and
        /// 1 SVIP type give false, which collapses the tab grid and shows the placeholder instead.
        /// </summary>
        private bool HasMoreProductTypes
        {
            get { return MyNewVipViewModel.Instance.TypeList.Count > 1 && MyNewVipViewModel.Instance.STypeList.Count > 1; }
        }

        /// <summary>
        /// Always the opposite of TabPlaceholderGridVisibility, so exactly one of the tab grid and
        /// the placeholder shows.
        /// </summary>
        public Visibility ProductTabGridVisibility
        {
            get
            {
                return HasMoreProductTypes ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public Visibility TabPlaceholderGridVisibility
        {
            get
            {
                return HasMoreProductTypes ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        /// <summary>
        /// Each front/back pair is complementary, so exactly one button of a pair is visible. With
        /// a ProductTabIndex outside 0 and 1, say 2, both back buttons show, while both front
        /// buttons and both product grids collapse and VipAdImage returns null.
        /// </summary>
        public Visibility VipFrontTabVisibility
        {
            get
            {
                return MyNewVipViewModel.Instance.ProductTabIndex == 0 ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public Visibility VipBackTabVisibility
        {
            get
            {
                return MyNewVipViewModel.Instance.ProductTabIndex == 0 ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        public Visibility SVipFrontTabVisibility
        {
            get
            {
                return MyNewVipViewModel.Instance.ProductTabIndex == 1 ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public Visibility SVipBackTabVisibility
        {
            get
            {
                return MyNewVipViewModel.Instance.ProductTabIndex == 1 ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        public Visibility VipProductsGridVisibility
        {
            get
            {
                return MyNewVipViewModel.Instance.ProductTabIndex == 0 ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public Visibility SVipProductsGridVisibility
        {
            get
            {
                return MyNewVipViewModel.Instance.ProductTabIndex == 1 ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public string VipTabLabelText
        {
            get { return evvetiaTranslate.GetString("S2_Label_VipMemberName"); }
        }

        public string SVipTabLabelText
        {
            get { return evvetiaTranslate.GetString("S2_Label_SVipMemberName"); }
        }

        /// <summary>
        /// Shown only on tab 0 for a logged-in user whose login table has isCustomer set;
        /// isCustomer is read only after isLogin has accepted the table.
        /// </summary>
        public Visibility CustomerBorderVisibility
        {
            get
            {
                if (MyNewVipViewModel.Instance.ProductTabIndex != 0) return Visibility.Collapsed;
                if (!IneVpnLoginTable.isLogin(MyMainViewModel.Instance.VpnLoginTable)) return Visibility.Collapsed;

                return MyMainViewModel.Instance.VpnLoginTable.isCustomer ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Builds a new horizontal gradient on every read, running from the first colour at the
        /// left edge to the second at the right.
        /// </summary>
        public Brush CustomizedVipLabelBrush
        {
            get
            {
                return new LinearGradientBrush
                {
                    GradientStops =
                     {
                         new GradientStop(Color.FromRgb(0xDD, 0xE8, 0xF2), 0),
                         new GradientStop(Color.FromRgb(0xE3, 0xC6, 0x5A), 1), 
                     },
                    StartPoint = new Point(0, 0),
                    EndPoint = new Point(1, 0)
                };
            }
        }

        public string CustomizedVipLabelText
        {
            get { return evvetiaTranslate.GetString("S2_Label_CustomizedVip"); }
        }

        /// <summary>
        /// Joins the translated label and the customer end time with an ASCII colon, giving the
        /// date and 24-hour time to the minute; with no login table the null-conditional yields
        /// null and the text ends at the colon.
        /// </summary>
        public string CustomerExpirationLabelText
        {
            get
            {
                string expirationTime = MyMainViewModel.Instance.VpnLoginTable?.customerEndTime.ToString("yyyy-MM-dd HH:mm");
                return evvetiaTranslate.GetString("S2_Label_CustomerMemberName") + ":" + expirationTime;
            }
        }

        /// <summary>
        /// Prefers a locally stored banner and falls back to a bundled resource when GetLocalBanner
        /// returns null: tab 0 uses pcvipadvantage or s2vipad.png, tab 1 uses pcsvipadvantage or
        /// s2vipadgray.png, and any other index leaves the image empty.
        /// </summary>
        public BitmapImage VipAdImage
        {
            get
            {
                if (MyNewVipViewModel.Instance.ProductTabIndex == 0)
                {
                    var remoteImage = MyNewVipViewModel.Instance.GetLocalBanner("pcvipadvantage");

                    if (remoteImage != null) return remoteImage;
                    else return Utils.CreateBitmapImageFromResource("s2vipad.png");
                }
                else if (MyNewVipViewModel.Instance.ProductTabIndex == 1)
                { 
                    var remoteImage = MyNewVipViewModel.Instance.GetLocalBanner("pcsvipadvantage");

                    if (remoteImage != null) return remoteImage;
                    else return Utils.CreateBitmapImageFromResource("s2vipadgray.png");
                }

                return null;
            }
        }

        public VipProductWindow()
        {
            InitializeComponent();
            // Points the XAML bindings at this control's own properties.
            this.DataContext = this;

            // The spinner's look is set once here, before ShowAnimation can start it.
            Loading_Product.SetColor(Color.FromRgb(0, 190, 153));
            Loading_Product.SetThickness(5);
        }

        public void ShowAnimation()
        {
            // Invoke runs synchronously on the UI thread, so a background caller blocks until the
            // overlay shows; the inner checks skip the controls if the application or its
            // dispatcher is gone.
            Application.Current.Dispatcher?.Invoke(() =>
            {
                if (Application.Current == null) return;
                if (Application.Current.Dispatcher == null) return;

                Loading_Product.StartAnimation();
                Grid_Loading.Visibility = Visibility.Visible;
            });
        }

        public void HideLoadingAnimation()
        {
            // Mirrors ShowAnimation, but the overlay becomes Hidden rather than Collapsed and so
            // keeps its layout space.
            Application.Current.Dispatcher?.Invoke(() =>
            {
                if (Application.Current == null) return;
                if (Application.Current.Dispatcher == null) return;

                Loading_Product.StopAnimation();
                Grid_Loading.Visibility = Visibility.Hidden;
            });
        }

        public void UpdateVipTitle()
        {
            VipTitleBar.UpdateBindings();
        }

        /// <summary>
        /// Refreshes the title bar first, then the product lists' items, then each visibility and
        /// text binding, then the lists' own bindings, and finally the banners. The
        /// null-conditional skips any element that has no binding on that property.
        /// </summary>
        public void UpdateBindings()
        {
            UpdateVipTitle();
            UpdateVipProducts();

            Grid_TabPlaceholder.GetBindingExpression(VisibilityProperty)?.UpdateTarget();

            Grid_ProductTab.GetBindingExpression(VisibilityProperty)?.UpdateTarget();

            Button_VipFrontTab.GetBindingExpression(VisibilityProperty)?.UpdateTarget();
            Button_VipBackTab.GetBindingExpression(VisibilityProperty)?.UpdateTarget();

            Button_SVipFrontTab.GetBindingExpression(VisibilityProperty)?.UpdateTarget();
            Button_SVipBackTab.GetBindingExpression(VisibilityProperty)?.UpdateTarget();

            Label_VipFrontTab.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
            Label_VipBackTab.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();

            Label_SVipFrontTab.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
            Label_SVipBackTab.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();

            Border_Customer.GetBindingExpression(VisibilityProperty)?.UpdateTarget();
            Label_CustomerExpiration.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();

            Grid_VipProducts.GetBindingExpression(VisibilityProperty)?.UpdateTarget();
            Grid_SVipProducts.GetBindingExpression(VisibilityProperty)?.UpdateTarget();

            // Runs after UpdateVipProducts has handed the lists their new items.
            Stack_VipProducts.UpdateBindings();
            Stack_SVipProducts.UpdateBindings();

            // VipTitleBar.UpdateBindings leaves its image source alone, so the banners need this
            // separate call.
            UpdateAdImages();
        }

        /// <summary>
        /// Re-reads the title bar's guide image and this control's ad image, both of which depend
        /// on the tab and on the stored banners; it can be called on its own.
        /// </summary>
        public void UpdateAdImages()
        {
            VipTitleBar.UpdateAdImages();
            Image_VipAd.GetBindingExpression(Image.SourceProperty)?.UpdateTarget();
        }

        /// <summary>
        /// Refills Stack_VipProducts from TypeList and Stack_SVipProducts from STypeList.
        /// </summary>
        public void UpdateVipProducts()
        {
            UpdateProductVip();
            UpdateProductSVip();
        }

        public void UpdateProductVip()
        {
            UpdateProductStack(Stack_VipProducts, MyNewVipViewModel.Instance.TypeList);
        }

        public void UpdateProductSVip()
        {
            UpdateProductStack(Stack_SVipProducts, MyNewVipViewModel.Instance.STypeList);
        }

        public void UpdateProductStack(VipProductList uiList, List<EvvetiaGoodsGoodsListResponseTable.Good> dataList)
        {
            uiList.UpdateItems(dataList);
        }
        
        private void Button_VipFrontTab_OnMouseEnter(object sender, MouseEventArgs e)
        {
            // OverrideCursor applies to the whole application, so the leave handler must reset it
            // to null or the hand cursor stays everywhere.
            Mouse.OverrideCursor = Cursors.Hand;
        }

        private void Button_VipFrontTab_OnMouseLeave(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = null;
        }

        private void Button_VipBackTab_OnClick(object sender, RoutedEventArgs e)
        {
            // A click while tab 0 is already selected does nothing and skips a full refresh;
            // otherwise every getter above follows the new index once UpdateBindings re-reads
            // them.
            if (MyNewVipViewModel.Instance.ProductTabIndex != 0)
            {
                MyNewVipViewModel.Instance.ProductTabIndex = 0;
                UpdateBindings();
            }
        }

        private void Button_SVipBackTab_OnClick(object sender, RoutedEventArgs e)
        {
            if (MyNewVipViewModel.Instance.ProductTabIndex != 1)
            {
                MyNewVipViewModel.Instance.ProductTabIndex = 1;
                UpdateBindings();
            }
        }
    }
}
