/*
 * New-version prompt. Its texts are translations, and its release note is taken from
 * MainViewController each time the binding reads it. UpdateBindings refreshes these texts and the
 * window title. The window is never destroyed: every action hides it, "update now" then asks the
 * controller for the downloaded update, and "ignore" first tells the controller.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using cc.brirazo.evvetia.Localization;
using MahApps.Metro.Controls;

namespace cc.brirazo.evvetia.Views.Update
{
    /// <summary>
    /// New-version prompt: shows the release note and lets the user install the downloaded
    /// version, be reminded later, or skip this version.
    /// </summary>
    public partial class UpdateNotificationWindow : MetroWindow
    {
        public string UpdateNotificationText => evvetiaTranslate.GetString("S_Label_UpdateNotification");
        public string NewVersionText => evvetiaTranslate.GetString("S_Format_NewVersionFound");
        /// <summary>
        /// The release note is read again on each UpdateBindings, so refresh after a newer version
        /// is found.
        /// </summary>
        public string ReleaseNoteText => MainViewController.Instance.GetNewVersionReleaseNote();
        public string IgnoreThisVersionText => evvetiaTranslate.GetString("S_Button_IgnoreThisVersion");
        public string RemindMeLaterText => evvetiaTranslate.GetString("S_Button_RemindMeLater");
        public string UpdateNowText => evvetiaTranslate.GetString("S_Button_UpdateNow");

        public UpdateNotificationWindow()
        {
            InitializeComponent();
            DataContext = this;
        }

        public void UpdateBindings()
        {
            GetBindingExpression(TitleProperty)?.UpdateTarget();
            Label_NewVersion.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
            Label_ReleaseNote.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
            Label_Ignore.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
            Label_Later.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
            Label_UpdateNow.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
        }

        private void Button_UpdateNow_OnClick(object sender, RoutedEventArgs e)
        {
            // The prompt is hidden before the controller is asked to show the downloaded update.
            Hide();
            MainViewController.Instance.ShowDownloadedUpdate(true);
        }

        private void Button_Later_OnClick(object sender, RoutedEventArgs e)
        {
            // "Later" only hides the window and records nothing, so the prompt can be shown again.
            Hide();
        }

        private void Button_Ignore_OnClick(object sender, RoutedEventArgs e)
        {
            // The ignore is passed to the controller before the prompt hides.
            MainViewController.Instance.IgnoreCurrentUpdate();
            Hide();
        }

        private void Button_OnMouseEnter(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Hand;
        }

        private void Button_OnMouseLeave(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Arrow;
        }

        /// <summary>
        /// The window's own close acts like "later": it hides and records nothing.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            e.Cancel = true;
            Hide();
        }
    }
}
