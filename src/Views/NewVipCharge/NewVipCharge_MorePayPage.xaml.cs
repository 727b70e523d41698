/*
 * Code-behind for the third payment tab, shown only when pay tab 2 is selected, which sends the
 * user to a web page instead of paying inside the app. For a logged-in user with a selected
 * product, its button opens a purchase address that carries the user id, token and goods id in the
 * query; for a user who is not logged in it opens a home page, and for a logged-in user with
 * nothing selected it does nothing.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using cc.brirazo.evvetia.Localization;
using cc.brirazo.evvetia.Models;
using cc.brirazo.evvetia.Util;

namespace cc.brirazo.evvetia.Views.NewVipCharge
{
    /// <summary>
    /// NewVipCharge_MorePayPage.xaml 的交互逻辑
    /// </summary>
    public partial class NewVipCharge_MorePayPage : UserControl
    {
        #region 属性

        public Visibility MyVisibility
        {
            get
            {
                // Hidden rather than Collapsed for every tab other than 2, so the page keeps its
                // layout space.
                if (MyNewVipViewModel.Instance.SelectedPayTab == 2)
                    return Visibility.Visible;

                return Visibility.Hidden;
            }
        }

        public string MorePayText => evvetiaTranslate.GetString("S_Label_MorePay");

        #endregion

        #region 构造与绑定

        public NewVipCharge_MorePayPage()
        {
            InitializeComponent();
            DataContext = this;
        }

        /// <summary>
        /// Must be called after SelectedPayTab changes, since the visibility getter raises no
        /// change event.
        /// </summary>
        public void UpdateBinding()
        {
            GetBindingExpression(VisibilityProperty)?.UpdateTarget();
            Label_MorePay.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
        }

        #endregion

        #region 交互

        private void title_close_button_MouseEnter(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Hand;
        }

        private void title_close_button_MouseLeave(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Arrow;

        }

        private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            if (IneVpnLoginTable.isLogin(MyMainViewModel.Instance.VpnLoginTable))
            {
                // A logged-in user with no selected product gets no action at all.
                if (MyNewVipViewModel.Instance.SelectedType != null)
                {
                    var selectedGood = MyNewVipViewModel.Instance.SelectedType;

                    // The query values are appended exactly as stored in the login table and the
                    // selected goods entry.
                    Utils.OpenUri("https://vip.vpnshop.example?userId=" + MyMainViewModel.Instance.VpnLoginTable.userId +
                                  "&token=" + MyMainViewModel.Instance.VpnLoginTable.evvetiaToken + "&goodsId=" +
                                  selectedGood.goodsId);
                }
            }
            else
            {
                Utils.OpenUri("http://www.vpnhome.example");
            }
        }

        #endregion
        
    }
}
