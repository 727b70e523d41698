/*
 * Collects the old password and the new one typed twice, then checks them with AccountFieldCheck.
 * If they pass, the confirm button is disabled and the change is sent through
 * UserAccountController. The button stays disabled until EnableButtons is called. Labels come from
 * the translation table, and UpdateBindings re-reads them after a language change.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using cc.brirazo.evvetia.Controller;
using cc.brirazo.evvetia.Localization;
using MahApps.Metro.Controls;

namespace cc.brirazo.evvetia.Views.Login
{
    /// <summary>
    /// Changes the password of the logged-in account. The reply reaches
    /// MainViewController.OnChangePasswordSuccess or OnChangePasswordFailure.
    /// </summary>
    public partial class ChangePasswordWindow : MetroWindow
    {
        public string TitleLabel => evvetiaTranslate.GetString("S_Menu_ChangePassword");
        public string OldPasswordLabel => evvetiaTranslate.GetString("S2_Label_OldPasswordWatermark");
        public string NewPasswordLabel => evvetiaTranslate.GetString("S2_Label_NewPasswordWatermark");
        public string NewPasswordConfirmLabel => evvetiaTranslate.GetString("S2_Label_NewPasswordConfirmWatermark");
        public string ConfirmLabel => evvetiaTranslate.GetString("S2_Label_ConfirmChange");

        public ChangePasswordWindow()
        {
            InitializeComponent();
            this.DataContext = this;
        }

        public void UpdateBindings()
        {
            this.GetBindingExpression(Window.TitleProperty)?.UpdateTarget();
            Label_OldPassword.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
            Label_NewPassword.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
            Label_NewPasswordConfirm.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
            Button_Confirm.GetBindingExpression(ContentControl.ContentProperty)?.UpdateTarget();
        }

        public void EnableButtons()
        {
            Button_Confirm.IsEnabled = true;
        }

        private void Button_Confirm_OnClick(object sender, RoutedEventArgs e)
        {
            // The order of the tuples decides which tip shows first. Example: an empty old
            // password shows its own tip even if the two new ones differ. With all three filled,
            // "abc" and "abd" give the mismatch tip.
            if (!AccountFieldCheck.Passes(Password_New.Password, Password_NewConfirm.Password,
                    (Password_Old.Password, "S2_Label_PleaseInputOldPassword"),
                    (Password_New.Password, "S2_Label_PleaseInputNewPassword"),
                    (Password_NewConfirm.Password, "S2_Label_PleaseInputNewPasswordConfirm")))
            {
                return;
            }

            // Disabled before the request so that a second click cannot send it again; only
            // EnableButtons turns it back on.
            Button_Confirm.IsEnabled = false;
            UserAccountController.Instance.UpdatePassword(Password_Old.Password, Password_New.Password);
        }

        private void ChangePasswordWindow_OnClosing(object sender, CancelEventArgs e)
        {
            // Cancelling keeps the window object and hands the close to the controller.
            e.Cancel = true;
            MainViewController.Instance.OnCloseChangePasswordWindow();
        }
    }
}
