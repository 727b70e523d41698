using System.Windows;
using System.Windows.Controls;
using cc.brirazo.evvetia.Localization;

namespace cc.brirazo.evvetia.Views.My
{
    /// <summary>
    /// The invite-friends page of the My tab (CharacterWindow.Page_InviteFriend). Back collapses
    /// it through MainViewController.OnCloseMyFriendPage.
    /// </summary>
    public partial class My_InviteFriend : UserControl
    {
        public string MyFriendLabel => evvetiaTranslate.GetString("S2_Label_MyFriend");

        public My_InviteFriend()
        {
            InitializeComponent();
            this.DataContext = this;
        }

        private void Button_Back_OnClick(object sender, RoutedEventArgs e)
        {
            MainViewController.Instance.OnCloseMyFriendPage();
        }
    }
}
