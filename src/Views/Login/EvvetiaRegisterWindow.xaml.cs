using System.ComponentModel;
using System.Windows;
using cc.brirazo.evvetia.Controller;
using cc.brirazo.evvetia.Localization;
using MahApps.Metro.Controls;

namespace cc.brirazo.evvetia.Views.Login
{
    /// <summary>
    /// Registers an e-mail account by binding this machine's visitor account to it. The reply
    /// reaches MainViewController.OnBindEmailSuccess or OnRegisterFailure, which re-enable the
    /// button; on success the new account logs in.
    /// </summary>
    public partial class EvvetiaRegisterWindow : MetroWindow
    {
        public string TitleLabel => evvetiaTranslate.GetString("S2_Label_Register");
        public string EmailLabel => evvetiaTranslate.GetString("S_Label_UserIdWaterMark");
        public string PasswordLabel => evvetiaTranslate.GetString("S_Label_UserPasswordWaterMark");
        public string PasswordConfirmLabel => evvetiaTranslate.GetString("S2_Label_NewPasswordConfirmWatermark");

        public EvvetiaRegisterWindow()
        {
            InitializeComponent();
            this.DataContext = this;
        }

        public void EnableButtons()
        {
            Button_Register.IsEnabled = true;
        }

        private void Button_Register_OnClick(object sender, RoutedEventArgs e)
        {
            if (!AccountFieldCheck.Passes(Password_Password.Password, Password_Confirm.Password,
                    (Text_Email.Text, "S_Label_PleaseInputOneEmail"),
                    (Password_Password.Password, "S_Label_PleaseInputOnePassword"),
                    (Password_Confirm.Password, "S2_Label_InputNewPasswordTwice")))
            {
                return;
            }

            // MainViewController logs in or fills the login window with these once the server agrees.
            MyMainViewModel.Instance.ManualRegisterUserId = Text_Email.Text;
            MyMainViewModel.Instance.ManualRegisterPassword = Password_Password.Password;
            Button_Register.IsEnabled = false;
            UserAccountController.Instance.RegsiterNewAccount(Text_Email.Text, Password_Password.Password);
        }

        private void EvvetiaRegisterWindow_OnClosing(object sender, CancelEventArgs e)
        {
            e.Cancel = true;
            MainViewController.Instance.OnCloseEvvetiaRegisterWindow();
        }
    }
}
