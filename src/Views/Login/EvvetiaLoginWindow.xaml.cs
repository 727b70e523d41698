using MahApps.Metro.Controls;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using cc.brirazo.evvetia.Localization;

namespace cc.brirazo.evvetia.Views.Login
{
    /// <summary>
    /// The account login dialog. Login_LeftPanel holds the user id, password, remember-password,
    /// login, register and forgot-password parts, Login_RightAd the advert beside them.
    /// </summary>
    public partial class EvvetiaLoginWindow : MetroWindow
    {
        /// <summary>
        /// The in-app URL to open after this login; Login_LeftPanel hands it to LoginInternal.
        /// </summary>
        public string LoginJumpUrl { get; set; }

        public EvvetiaLoginWindow()
        {
            InitializeComponent();
            // The window shares the main view model instance.
            this.DataContext = MyMainViewModel.Instance;
        }

        /// <summary>
        /// Texts follow the current language; the user id, remember flag and password are read
        /// again from the view model, so a new registration shows up here.
        /// </summary>
        public void UpdateBindings()
        {
            Title = evvetiaTranslate.GetString("S_Label_TitleLog");
            LeftPanel.label_loginUserid.Content = evvetiaTranslate.GetString("S_Label_UserIdWaterMark");
            LeftPanel.label_loginPassword.Content = evvetiaTranslate.GetString("S_Label_UserPasswordWaterMark");
            LeftPanel.run_passwordForgotten.Text = evvetiaTranslate.GetString("S_Label_PasswordForgotton");
            LeftPanel.checkBox_rememberPassword.Content = evvetiaTranslate.GetString("S_Check_RememberPassword");
            LeftPanel.button_login.Content = evvetiaTranslate.GetString("S_Label_TitleLog");
            LeftPanel.button_register.Content = evvetiaTranslate.GetString("S_Label_RegisterAccount");
            label_logging.Text = evvetiaTranslate.GetString("S_Label_IsLogining");
            button_barcodeLogin.Content = evvetiaTranslate.GetString("S_Label_TitleBarcodeLogin");

            LeftPanel.textBox_loginUserid.GetBindingExpression(TextBox.TextProperty)?.UpdateTarget();
            LeftPanel.checkBox_rememberPassword.GetBindingExpression(ToggleButton.IsCheckedProperty)?.UpdateTarget();
            LeftPanel.textBox_loginPassword.Password = MyMainViewModel.Instance.ManualLoginPassword ?? "";
        }

        public void EnableLoginButton()
        {
            LeftPanel.button_login.IsEnabled = true;
        }

        public void InitFocus()
        {
            UpdateBindings();
            FocusManager.SetFocusedElement(this, LeftPanel.textBox_loginUserid);
        }

        /// <summary>
        /// Logs in with what the fields hold, as the login button does, only while the window is shown.
        /// </summary>
        public void LoginCallback()
        {
            if (!IsVisible)
            {
                return;
            }
            LeftPanel.button_login.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
        }

        public void StartLoginAnimation()
        {
            LeftPanel.button_login.IsEnabled = false;
            Panel_Logging.Visibility = Visibility.Visible;
            Loading_Login.StartAnimation();
        }

        public void StopLoginAnimation()
        {
            Loading_Login.StopAnimation();
            Panel_Logging.Visibility = Visibility.Collapsed;
        }

        private void button_barcodeLogin_Click(object sender, RoutedEventArgs e)
        {
            MainViewController.Instance.ChangeToBarcodeLogin();
        }

        /// <summary>
        /// Closing by the user hides the window and gives up the login. A hidden window is only
        /// closed when the application shuts down, and then nothing is done.
        /// </summary>
        private void loginWindow_Closing(object sender, CancelEventArgs e)
        {
            if (!IsVisible)
            {
                return;
            }
            e.Cancel = true;
            MainViewController.Instance.OnCloseEvvetiaLoginWindow();
            MainViewController.Instance.OnQuitLogin();
        }

        /// <summary>
        /// The controller is told whenever this window closes, however it was closed.
        /// </summary>
        private void loginWindow_Closed(object sender, EventArgs e)
        {
            MainViewController.Instance.OnLoginWindowClosed();
        }
    }
}
