/*
 * Collects the mailed code and a new password typed twice, checks them with AccountFieldCheck, and
 * sends them with TargetEmail through UserAccountController. A one-second DispatcherTimer counts
 * _resendSeconds down from PasswordEmailWindow's interval. Until the count reaches zero, the
 * resend button stays disabled and its label shows the seconds left. TargetEmail is used by the
 * sent-mail text, the resend request and the confirm request, so it has to be set before those
 * run.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using cc.brirazo.evvetia.Controller;
using cc.brirazo.evvetia.Localization;
using MahApps.Metro.Controls;

namespace cc.brirazo.evvetia.Views.Login
{
    /// <summary>
    /// Second step of a forgotten password: the code from the e-mail and the new password. The
    /// code can be sent again once the countdown has run out. The reply reaches
    /// MainViewController.OnPasswordVerifySuccess or OnPasswordVerifyFailure.
    /// </summary>
    public partial class PasswordVerifyWindow : MetroWindow
    {
        /// <summary>
        /// A DispatcherTimer raises Tick on the UI thread, so the handler can change the button
        /// directly.
        /// </summary>
        private DispatcherTimer _resendTimer;
        /// <summary>
        /// Seconds left before a resend. At 0 or below the label shows no count.
        /// </summary>
        private int _resendSeconds;

        /// <summary>
        /// The e-mail the code was sent to.
        /// </summary>
        public string TargetEmail { get; set; }

        public string TitleLabel => evvetiaTranslate.GetString("S2_Title_InputVerifyCode");
        /// <summary>
        /// string.Format puts TargetEmail into the translated success text, and the tip follows on
        /// a new line.
        /// </summary>
        public string EmailSentLabel => string.Format(evvetiaTranslate.GetString("S2_Label_EmailVerifySuccess"), TargetEmail)
            + "\n" + evvetiaTranslate.GetString("S2_Label_EmailVerifyTip");
        public string VerifyCodeLabel => evvetiaTranslate.GetString("S2_Label_VerifyCodeWatermark");
        public string NewPasswordLabel => evvetiaTranslate.GetString("S2_Label_NewPasswordWatermark");
        public string NewPasswordConfirmLabel => evvetiaTranslate.GetString("S2_Label_NewPasswordConfirmWatermark");
        public string ConfirmLabel => evvetiaTranslate.GetString("S2_Label_Confirm");

        public string ResendLabel
        {
            get
            {
                string label = evvetiaTranslate.GetString("S2_Button_ResendCounter");
                // Example: with 42 seconds left the label reads the translated text, then "(42",
                // the translated unit and ")". At 0 it is the text alone.
                if (_resendSeconds > 0)
                {
                    return label + "(" + _resendSeconds + evvetiaTranslate.GetString("S_Label_UnitSecond") + ")";
                }
                return label;
            }
        }

        public PasswordVerifyWindow()
        {
            InitializeComponent();
            this.DataContext = this;

            // Created but not started here; StartResendCounter starts it.
            _resendTimer = new DispatcherTimer();
            _resendTimer.Interval = TimeSpan.FromSeconds(1);
            _resendTimer.Tick += ResendTimer_Tick;
        }

        public void UpdateBindings()
        {
            this.GetBindingExpression(Window.TitleProperty)?.UpdateTarget();
            Label_EmailSent.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
            Label_VerifyCode.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
            Label_NewPassword.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
            Label_NewPasswordConfirm.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
            Button_Confirm.GetBindingExpression(ContentControl.ContentProperty)?.UpdateTarget();
            Button_Resend.GetBindingExpression(ContentControl.ContentProperty)?.UpdateTarget();
        }

        /// <summary>
        /// Starts the wait before the code may be sent again; it lasts as long as the sending
        /// limit of PasswordEmailWindow.
        /// </summary>
        public void StartResendCounter()
        {
            _resendSeconds = PasswordEmailWindow.EmailVerifyIntervalSeconds;
            Button_Resend.IsEnabled = false;
            _resendTimer.Start();
            // The full refresh shows the starting count at once instead of after the first tick.
            UpdateBindings();
        }

        public void ClearFields()
        {
            Text_VerifyCode.Text = "";
            Password_New.Password = "";
            Password_NewConfirm.Password = "";
        }

        public void EnableButtons()
        {
            Button_Confirm.IsEnabled = true;
        }

        private void ResendTimer_Tick(object sender, EventArgs e)
        {
            // Decrement first, then test. Started at 60, the 60th tick brings the count to 0,
            // which stops the timer and enables the button. The <= test also stops a count that is
            // already at or below zero.
            _resendSeconds--;
            if (_resendSeconds <= 0)
            {
                _resendTimer.Stop();
                Button_Resend.IsEnabled = true;
            }
            // Each tick refreshes only the resend label, since no other text changes with the
            // count.
            Button_Resend.GetBindingExpression(ContentControl.ContentProperty)?.UpdateTarget();
        }

        private void Button_Resend_OnClick(object sender, RoutedEventArgs e)
        {
            // The countdown starts before the request, so the button is already disabled while the
            // code is sent again.
            StartResendCounter();
            UserAccountController.Instance.PasswordEmailVerify(TargetEmail);
        }

        private void Button_Confirm_OnClick(object sender, RoutedEventArgs e)
        {
            // The tuple order sets which empty-field tip shows first; the mismatch tip only comes
            // once all three fields are filled.
            if (!AccountFieldCheck.Passes(Password_New.Password, Password_NewConfirm.Password,
                    (Text_VerifyCode.Text, "S2_Label_PleaseInputVerify"),
                    (Password_New.Password, "S2_Label_InputNewPassword"),
                    (Password_NewConfirm.Password, "S2_Label_InputNewPasswordTwice")))
            {
                return;
            }

            // Only EnableButtons turns the button back on, for instance after a failure reply.
            Button_Confirm.IsEnabled = false;
            UserAccountController.Instance.EmailVerifyCode(TargetEmail, Text_VerifyCode.Text, Password_New.Password);
        }

        private void PasswordVerifyWindow_OnClosing(object sender, CancelEventArgs e)
        {
            // Cancelling keeps the window object and passes the close to the controller.
            e.Cancel = true;
            MainViewController.Instance.OnClosePasswordVerifyWindow();
        }
    }
}
