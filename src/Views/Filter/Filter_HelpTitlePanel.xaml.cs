/*
 * Title bar of the filter help view. It shows a localized heading and a close button whose icon
 * and cursor change while the mouse is over it. Clicking close calls
 * MainViewController.Instance.OnCloseFilterHelpWindow, so this panel does not remove itself.
 * UpdateBindings refreshes only the heading.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Reflection;

namespace cc.brirazo.evvetia.Views.Filter
{
    /// <summary>
    /// Interaction logic for Filter_HelpTitlePanel.xaml
    /// </summary>
    public partial class Filter_HelpTitlePanel : UserControl
    {
        public string HowToAddFilterLabel
        {
            get { return Localization.evvetiaTranslate.GetString("S_Label_HowToAddFilter"); }
        }
        public Filter_HelpTitlePanel()
        {
            InitializeComponent();
            this.DataContext = this;
        }
        private void title_close_button_MouseEnter(object sender, MouseEventArgs e)
        {
            // Mouse.OverrideCursor applies to the whole application. The hand cursor stays until
            // MouseLeave sets it back.
            title_close_button_image.Source = new BitmapImage(new Uri("pack://application:,,,/" + Assembly.GetExecutingAssembly().GetName().Name + ";component/Resources/Home_Menu_Close_Across.png", UriKind.Absolute));
            Mouse.OverrideCursor = System.Windows.Input.Cursors.Hand;
        }

        private void title_close_button_MouseLeave(object sender, MouseEventArgs e)
        {
            // The icon is swapped back by loading a new BitmapImage from the same assembly's
            // Resources folder, mirroring the MouseEnter swap.
            title_close_button_image.Source = new BitmapImage(new Uri("pack://application:,,,/" + Assembly.GetExecutingAssembly().GetName().Name + ";component/Resources/Home_Menu_Close.png", UriKind.Absolute));
            Mouse.OverrideCursor = System.Windows.Input.Cursors.Arrow;
        }

        private void button_title_close_Click(object sender, RoutedEventArgs e)
        {
            // Closing is handed to the controller singleton, which owns the help window.
            MainViewController.Instance.OnCloseFilterHelpWindow();
        }

        public void UpdateBindings()
        {
            // Only the heading has a binding to refresh; the close icon is set directly in the
            // mouse handlers.
            Label_HowToAddFilter.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
        }
    }
}
