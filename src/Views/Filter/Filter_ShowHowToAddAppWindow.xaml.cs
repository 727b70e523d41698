/*
 * Overlay that explains how to add an app to the run-app list and hides itself when its close
 * button is clicked. Its labels are plain computed properties, so they are pulled each time the
 * control becomes visible, which picks up a language change made while it was hidden.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using cc.brirazo.evvetia.Localization;

namespace cc.brirazo.evvetia.Views.Filter
{
    /// <summary>
    /// Overlay over the main window telling how to add an app to the run-app list.
    /// </summary>
    public partial class Filter_ShowHowToAddAppWindow : UserControl
    {
        public string HowToAddAppLabel => evvetiaTranslate.GetString("S_Label_HowToAddApp");
        public string AppsHowToLabel => evvetiaTranslate.GetString("S_Label_AppsHowTo");
        public string HowToDragAppLabel => evvetiaTranslate.GetString("S_Label_HowToDragApp");
        public string OkLabel => evvetiaTranslate.GetString("S_Button_OK");

        public Filter_ShowHowToAddAppWindow()
        {
            InitializeComponent();
            DataContext = this;
        }

        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only the change to visible refreshes; becoming hidden needs nothing.
            if (IsVisible)
            {
                Label_HowToAddApp.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
                Label_AppsHowTo.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
                Label_HowToDragApp.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
            }
        }

        private void Button_Close_Click(object sender, RoutedEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Arrow;
            // Collapses rather than removing itself, so the same instance can be shown again by
            // setting its visibility.
            Visibility = Visibility.Collapsed;
        }

        private void Button_Close_MouseEnter(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Hand;
        }

        private void Button_Close_MouseLeave(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Arrow;
        }
    }
}
