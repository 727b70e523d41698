/*
 * Shows translated about texts bound to the window itself, with the version taken from
 * UpdateChecker.Version. UpdateBindings re-reads each text after a language change. Both the close
 * button and the window's close request go to OnCloseAboutWindow. The web-site label acts as a
 * link: a hand cursor on hover, the arrow on leave, and its own text opened as an address on
 * left-button release.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using cc.brirazo.evvetia.Controller;
using cc.brirazo.evvetia.Localization;
using cc.brirazo.evvetia.Util;
using MahApps.Metro.Controls;

namespace cc.brirazo.evvetia.Views.Main
{
    /// <summary>
    /// The "about us" dialog: version, official site and copyright. It is hidden, not closed, so
    /// the controller can show it again.
    /// </summary>
    public partial class Main_AboutUs : MetroWindow
    {
        public string AboutUsLabel => evvetiaTranslate.GetString("S_Label_AboutUs");
        public string TitleLabel => evvetiaTranslate.GetString("S_Label_BrirazoClient");
        /// <summary>
        /// Built as the translated prefix, a space, "v" and UpdateChecker.Version.
        /// </summary>
        public string VersionLabel => evvetiaTranslate.GetString("S_Label_VersionNumber") + " v" + UpdateChecker.Version;
        public string OfficialSiteLabel => evvetiaTranslate.GetString("S_Label_OfficialSite");
        public string WebSiteLabel => evvetiaTranslate.GetString("S_Label_WebSite");
        public string CopyrightLabel => evvetiaTranslate.GetString("S_Label_Copyright");
        public string CloseLabel => evvetiaTranslate.GetString("S_Button_Close");

        public Main_AboutUs()
        {
            InitializeComponent();
            this.DataContext = this;
        }

        public void UpdateBindings()
        {
            this.GetBindingExpression(Window.TitleProperty)?.UpdateTarget();
            Label_Title.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
            Label_Version.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
            Label_OfficialSite.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
            Label_WebSite.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
            Label_Copyright.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
            Label_Close.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
        }

        private void Main_AboutUs_OnClosing(object sender, CancelEventArgs e)
        {
            // Cancelling keeps the window object; OnCloseAboutWindow handles it the same way as
            // the close button.
            e.Cancel = true;
            MainViewController.Instance.OnCloseAboutWindow();
        }

        private void Button_Close_OnClick(object sender, RoutedEventArgs e)
        {
            MainViewController.Instance.OnCloseAboutWindow();
        }

        private void Label_WebSite_OnMouseEnter(object sender, MouseEventArgs e)
        {
            // Mouse.OverrideCursor affects the whole application, so the leave handler must set it
            // back to the arrow.
            Mouse.OverrideCursor = Cursors.Hand;
        }

        private void Label_WebSite_OnMouseLeave(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Arrow;
        }

        private void Label_WebSite_OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The translated web-site text is itself used as the address, so each language's entry
            // must hold a URI that Utils.OpenUri can open.
            Utils.OpenUri(WebSiteLabel);
        }
    }
}
