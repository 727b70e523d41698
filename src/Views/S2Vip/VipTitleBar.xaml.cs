/*
 * Header strip whose getters combine login state from MyMainViewModel.Instance, the selected
 * ProductTabIndex from MyNewVipViewModel.Instance and the EnterFromLine flag set by its owner. The
 * control is its own data context and raises no notifications, so after an input changes the owner
 * must call UpdateBindings for texts and visibilities and UpdateAdImages for the guide image. A
 * visitor, or anyone not logged in, counts as a null user, who gets the hand cursor over the user
 * area and can click it to start login.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using cc.brirazo.evvetia.Localization;
using cc.brirazo.evvetia.Models;
using cc.brirazo.evvetia.Util;

namespace cc.brirazo.evvetia.Views.S2Vip
{
    /// <summary>
    /// VipTitleBar.xaml 的交互逻辑
    /// </summary>
    public partial class VipTitleBar : UserControl
    {
        /// <summary>
        /// Either condition alone makes the user a null user.
        /// </summary>
        private bool IsNullUser
        {
            get
            {
                return IneVpnLoginTable.CheckVisitor(MyMainViewModel.Instance.VpnLoginTable) ||
                       !IneVpnLoginTable.isLogin(MyMainViewModel.Instance.VpnLoginTable);
            }
        }

        public BitmapImage UserIconImage
        {
            get { return IsNullUser ? Utils.CreateBitmapImageFromResource("s2usernull2x.png") : 
                                      Utils.CreateBitmapImageFromResource("s2userfree2x.png"); }
        }

        public string LoginNowLabelText
        {
            get { return evvetiaTranslate.GetString("S2_Label_LoginNow"); }
        }

        public string UserIdLabelText
        {
            // Null when there is no login table, which leaves the bound text empty.
            get { return MyMainViewModel.Instance.VpnLoginTable?.GetUserIdTitle(); }
        }

        /// <summary>
        /// string.Format turns a null end time, caused by a missing login table, into an empty
        /// string, so the template still formats with the date left blank.
        /// </summary>
        public string SVipExpirationLabelText
        {
            get
            {
                string endTime = MyMainViewModel.Instance.VpnLoginTable?.svipEndTime.ToString("yyyy-MM-dd HH:mm");
                return string.Format(evvetiaTranslate.GetString("S2_Label_Expiration"), endTime);
            }
        }

        /// <summary>
        /// Visible only for a non-member who did not enter from line, on any tab but 1. On tab 0,
        /// LineTipStackVisibility covers the other non-member case, so the user sees exactly one of
        /// the guide image and the line tip, chosen by EnterFromLine.
        /// </summary>
        public Visibility Vip150PlusImageVisibility
        {
            get
            {
                if (MyNewVipViewModel.Instance.ProductTabIndex == 1) return Visibility.Collapsed;

                if (MyMainViewModel.Instance.IsInVip) return Visibility.Collapsed;
                if (MyMainViewModel.Instance.IsInSVip) return Visibility.Collapsed;
                if (EnterFromLine) return Visibility.Collapsed;

                return Visibility.Visible;
            }
        }

        /// <summary>
        /// Uses the same two tests as UserTitleAndExpirationLabelText, so the label is visible
        /// exactly when that text is non-empty.
        /// </summary>
        public Visibility UserTitleAndExpirationLabelVisibility
        {
            get
            {
                if (MyMainViewModel.Instance.IsInSVip && MyNewVipViewModel.Instance.ProductTabIndex == 1)
                    return Visibility.Visible;

                if (MyMainViewModel.Instance.IsInVip && MyNewVipViewModel.Instance.ProductTabIndex == 0)
                    return Visibility.Visible;

                return Visibility.Collapsed;
            }
        }

        public string UserTitleAndExpirationLabelText
        {
            get
            {
                // Each test also requires its own tab, so at most one branch matches, and a member
                // of both tiers on tab 0 gets the VIP text. Here dots separate the date parts and
                // a full-width colon joins the label to the date.
                if (MyMainViewModel.Instance.IsInSVip && MyNewVipViewModel.Instance.ProductTabIndex == 1)
                {
                    string endTime = MyMainViewModel.Instance.VpnLoginTable?.svipEndTime.ToString("yyyy.MM.dd HH:mm");
                    return evvetiaTranslate.GetString("S2_Label_SVipMemberName") + "：" + endTime;
                }
                else if (MyMainViewModel.Instance.IsInVip && MyNewVipViewModel.Instance.ProductTabIndex == 0)
                {
                    string endTime = MyMainViewModel.Instance.VpnLoginTable?.vipEndTime.ToString("yyyy.MM.dd HH:mm");
                    return evvetiaTranslate.GetString("S2_Label_VipMemberName") + "：" + endTime;
                }
                else
                    return "";
            }
        }

        /// <summary>
        /// Visible only for a non-member with EnterFromLine set, whatever the selected tab.
        /// </summary>
        public Visibility LineTipStackVisibility
        {
            get
            {
                if (MyMainViewModel.Instance.IsInVip) return Visibility.Collapsed;
                if (MyMainViewModel.Instance.IsInSVip) return Visibility.Collapsed;
                if (EnterFromLine) return Visibility.Visible;

                return Visibility.Collapsed;
            }
        }

        public string LineTipBecomeMemberLabelText
        {
            get { return evvetiaTranslate.GetString("S2_Label_LineTipBecomeMember"); }
        }

        public string VipExpirationLabelText
        {
            get
            {
                string endTime = MyMainViewModel.Instance.VpnLoginTable?.vipEndTime.ToString("yyyy-MM-dd HH:mm");
                return string.Format(evvetiaTranslate.GetString("S2_Label_Expiration"), endTime);
            }
        }

        /// <summary>
        /// Same fallback scheme as VipProductWindow.VipAdImage, using the pcvipguide and
        /// pcsvipguide keys; an index other than 0 or 1 yields null.
        /// </summary>
        public BitmapImage Vip150PlusImage
        {
            get
            {
                if (MyNewVipViewModel.Instance.ProductTabIndex == 0)
                {
                    var remoteImage = MyNewVipViewModel.Instance.GetLocalBanner("pcvipguide");

                    if (remoteImage != null) return remoteImage;
                    else return Utils.CreateBitmapImageFromResource("s2vip150plus.png");
                }
                else if(MyNewVipViewModel.Instance.ProductTabIndex == 1)
                {
                    var remoteImage = MyNewVipViewModel.Instance.GetLocalBanner("pcsvipguide");

                    if (remoteImage != null) return remoteImage;
                    else return Utils.CreateBitmapImageFromResource("s2vip150plusgray.png");
                }

                return null;
            }
        }

        /// <summary>
        /// Plain auto-property, so a new value reaches the two visibilities that read it only after
        /// UpdateBindings.
        /// </summary>
        public bool EnterFromLine { get; set; }

        public VipTitleBar()
        {
            InitializeComponent();
            this.DataContext = this;
        }

        public void UpdateBindings()
        {
            Image_UserIcon.GetBindingExpression(Image.SourceProperty)?.UpdateTarget();
            Label_UserId.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
            Label_UserId.GetBindingExpression(VisibilityProperty)?.UpdateTarget();

            Image_Vip150Plus.GetBindingExpression(VisibilityProperty)?.UpdateTarget();

            Label_UserTitleAndExpiration.GetBindingExpression(VisibilityProperty)?.UpdateTarget();
            Label_UserTitleAndExpiration.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();

            Stack_LineTip.GetBindingExpression(VisibilityProperty)?.UpdateTarget();
            Label_LineTipBecomeMember.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
        }

        public void UpdateAdImages()
        {
            Image_Vip150Plus.GetBindingExpression(Image.SourceProperty)?.UpdateTarget();
        }

        /// <summary>
        /// The hand cursor appears only when a click would start login.
        /// </summary>
        private void Button_UserContent_OnMouseEnter(object sender, MouseEventArgs e)
        {
            if (IsNullUser)
                Mouse.OverrideCursor = Cursors.Hand;
        }

        private void Button_UserContent_OnMouseLeave(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = null;
        }

        /// <summary>
        /// Clicks from logged-in, non-visitor users are ignored.
        /// </summary>
        private void Button_UserContent_OnClick(object sender, RoutedEventArgs e)
        {
            if (IsNullUser)
            {
                MainViewController.Instance.OnEvvetiaLoginCommand(true, null, false);
            }
        }
    }
}
