/*
 * Code-behind for the login form panel. The login button checks that the user id and password
 * boxes are both non-empty, then passes them to the shared MainViewController together with the
 * hosting login window's jump URL. On load, the password box is prefilled from the shared view
 * model. Toggling the remember-password checkbox writes the new state into the view model and then
 * notifies the controller.
 */
using System.Windows;
using cc.brirazo.evvetia.Views.viewControl;

namespace cc.brirazo.evvetia.Views
{
    /// <summary>
    /// Login_LeftPanel.xaml 的交互逻辑
    /// </summary>
    public partial class Login_LeftPanel
    {
        public Login_LeftPanel()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Each empty-field check shows the same message and returns early, so LoginInternal is
        /// reached only when both fields hold at least one character.
        /// </summary>
        private void button_login_Click(object sender, RoutedEventArgs e)
        {
            if (textBox_loginUserid.Text.Length == 0)
            {
                evvetiaMessageBox.Show(Resource1.ResourceManager.GetString("S_Label_EmptyNotAllowedForUseridOrPassword"),
                    Resource1.ResourceManager.GetString("S_Title_CannotLogin"), MessageBoxButton.OK);
                return;
            }
            // A PasswordBox exposes its content through Password rather than Text, so the second
            // check reads that property.
            if (textBox_loginPassword.Password.Length == 0)
            {
                evvetiaMessageBox.Show(Resource1.ResourceManager.GetString("S_Label_EmptyNotAllowedForUseridOrPassword"),
                    Resource1.ResourceManager.GetString("S_Title_CannotLogin"), MessageBoxButton.OK);
                return;
            }
            // The "as" cast followed by "?." passes a null jump URL whenever the hosting window is
            // not an EvvetiaLoginWindow.
            MainViewController.Instance.LoginInternal(textBox_loginUserid.Text, textBox_loginPassword.Password,
                (Window.GetWindow(this) as Login.EvvetiaLoginWindow)?.LoginJumpUrl);
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Falls back to an empty string when the view model holds no saved password.
            textBox_loginPassword.Password = MyMainViewModel.Instance.ManualLoginPassword ?? "";
        }

        private void checkBox_rememberPassword_Checked(object sender, RoutedEventArgs e)
        {
            // The flag is written before the controller call, so any read of
            // ShouldRememberPassword during that call already sees the new state.
            MyMainViewModel.Instance.ShouldRememberPassword = true;
            MainViewController.Instance.OnRememberPasswordClick();
        }

        private void checkBox_rememberPassword_Unchecked(object sender, RoutedEventArgs e)
        {
            MyMainViewModel.Instance.ShouldRememberPassword = false;
            MainViewController.Instance.OnRememberPasswordClick();
        }
    }
}
