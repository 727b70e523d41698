/*
 * Checks that the e-mail field is filled and that the shared wait since the last send has passed.
 * Then it disables the send button and asks UserAccountController to mail a code.
 * EmailVerifyIntervalSeconds is also read by PasswordVerifyWindow for its resend countdown, so
 * both screens use the same wait.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using cc.brirazo.evvetia.Controller;
using cc.brirazo.evvetia.Localization;
using MahApps.Metro.Controls;

namespace cc.brirazo.evvetia.Views.Login
{
    /// <summary>
    /// First step of a forgotten password: sends a verification code to the account's e-mail, at
    /// most once a minute. MainViewController.OnForgetPasswordSuccess then opens
    /// PasswordVerifyWindow.
    /// </summary>
    public partial class PasswordEmailWindow : MetroWindow
    {
        /// <summary>
        /// In seconds. Changing it changes both this check and the countdown in
        /// PasswordVerifyWindow.
        /// </summary>
        internal const int EmailVerifyIntervalSeconds = 60;

        public string TitleLabel => evvetiaTranslate.GetString("S2_Title_ForgetPassword");
        public string EmailLabel => evvetiaTranslate.GetString("S2_Label_PleaseInputEmail");
        public string SendLabel => evvetiaTranslate.GetString("S2_Label_SendEmail");

        public PasswordEmailWindow()
        {
            InitializeComponent();
            this.DataContext = this;
        }

        public void UpdateBindings()
        {
            this.GetBindingExpression(Window.TitleProperty)?.UpdateTarget();
            Label_Email.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
            Button_Send.GetBindingExpression(ContentControl.ContentProperty)?.UpdateTarget();
        }

        public void EnableButtons()
        {
            Button_Send.IsEnabled = true;
        }

        private void Button_Send_OnClick(object sender, RoutedEventArgs e)
        {
            if (Text_Email.Text.Length == 0)
            {
                AccountFieldCheck.ShowTip("S2_Label_EmailNotNull");
                return;
            }
            // Example: a send made 45 s ago gives 45 < 60, so the tip shows. At 60 s or more, the
            // send goes ahead.
            if (DateTime.Now - MainViewController.Instance.GetLastEmailVerifyTime() < TimeSpan.FromSeconds(EmailVerifyIntervalSeconds))
            {
                AccountFieldCheck.ShowTip("S2_Label_EmailVerifyTooFrequently");
                return;
            }

            // Only EnableButtons turns the button back on, so a second request cannot start while
            // one is pending.
            Button_Send.IsEnabled = false;
            UserAccountController.Instance.PasswordEmailVerify(Text_Email.Text);
        }

        private void PasswordEmailWindow_OnClosing(object sender, CancelEventArgs e)
        {
            // Cancelling keeps the window object and passes the close to the controller.
            e.Cancel = true;
            MainViewController.Instance.OnClosePasswordEmailWindow();
        }
    }
}
