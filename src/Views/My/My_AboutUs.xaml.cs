/*
 * Code-behind for the about page. Its texts are translations read through bindings to itself. The
 * class has no UpdateBindings, so a text is read when its binding resolves.
 */
using System.Windows;
using System.Windows.Controls;
using cc.brirazo.evvetia.Controller;
using cc.brirazo.evvetia.Localization;

namespace cc.brirazo.evvetia.Views.My
{
    /// <summary>
    /// The "about" page of the My tab (CharacterWindow.Page_AboutUs): client name, version and
    /// copyright. Back collapses it through MainViewController.OnCloseAboutUsPage.
    /// </summary>
    public partial class My_AboutUs : UserControl
    {
        public string MyAboutLabel => evvetiaTranslate.GetString("S2_Label_MyAbout");
        public string TitleLabel => evvetiaTranslate.GetString("S_Label_BrirazoClient");
        /// <summary>
        /// The version line is the translated label, then " v", then UpdateChecker.Version.
        /// </summary>
        public string VersionLabel => evvetiaTranslate.GetString("S_Label_VersionNumber") + " v" + UpdateChecker.Version;
        public string CopyrightLabel => evvetiaTranslate.GetString("S_Label_Copyright");

        public My_AboutUs()
        {
            InitializeComponent();
            this.DataContext = this;
        }

        private void Button_Back_OnClick(object sender, RoutedEventArgs e)
        {
            // The controller collapses the page.
            MainViewController.Instance.OnCloseAboutUsPage();
        }
    }
}
