/*
 * Code-behind for the main title bar. The XAML binds to this control's own properties, which read
 * MyMainViewModel, MyMessageModel and MainViewController each time they are read. UpdateBindings
 * pushes the current title, unread mark, button visibility and button opacities into the view.
 * Every button hands its action to MainViewController.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using cc.brirazo.evvetia.Localization;
using cc.brirazo.evvetia.Models;

namespace cc.brirazo.evvetia.Views
{
    /// <summary>
    /// Title bar of the main window: the title, the message centre button with its unread mark,
    /// the customer service button, the title menu, minimize and close.
    /// </summary>
    public partial class Main_TitlePanel : UserControl
    {
        /// <summary>
        /// The title comes from the view model, not from the translations, so it changes when the
        /// view model's text changes and UpdateBindings runs.
        /// </summary>
        public string TitleLabel => MyMainViewModel.Instance.MainTitleLabel;
        public string MessageLabel => evvetiaTranslate.GetString("S2_Label_Message");

        /// <summary>
        /// The mark shows while any system or private message is unread.
        /// </summary>
        public Visibility UnreadVisibility =>
            MyMessageModel.Instance.SystemMessages.Exists(m => m.read == 0) || MyMessageModel.Instance.PrivateMessages.Exists(m => m.read == 0)
                ? Visibility.Visible
                : Visibility.Collapsed;

        /// <summary>
        /// The service chat is opened for the logged-in user, so the button shows only then.
        /// </summary>
        public Visibility CustomServiceButtonVisibility => IneVpnLoginTable.isLogin(MyMainViewModel.Instance.VpnLoginTable) ? Visibility.Visible : Visibility.Collapsed;

        /// <summary>
        /// A button is fully opaque while its window is open and dimmed to 0.6 when it is closed.
        /// The value changes on screen only when UpdateBindings runs.
        /// </summary>
        public double MessageButtonOpacity => MainViewController.Instance.MessageWindowShown ? 1.0 : 0.6;
        public double CustomServiceButtonOpacity => MainViewController.Instance.ServiceWindowShown ? 1.0 : 0.6;

        public Main_TitlePanel()
        {
            InitializeComponent();
            DataContext = this;
        }

        /// <summary>
        /// Call this after messages are read, after a login change, or after the message or service
        /// window is shown or hidden. None of the getters sends a change notice.
        /// </summary>
        public void UpdateBindings()
        {
            Label_Title.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
            Label_Message.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
            Ellipse_Unread.GetBindingExpression(VisibilityProperty)?.UpdateTarget();
            Button_Message.GetBindingExpression(OpacityProperty)?.UpdateTarget();
            Button_CustomService.GetBindingExpression(VisibilityProperty)?.UpdateTarget();
            Button_CustomService.GetBindingExpression(OpacityProperty)?.UpdateTarget();
        }

        /// <summary>
        /// The override is application-wide, so the leave handler resets it.
        /// </summary>
        private void Button_OnMouseEnter(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Hand;
        }

        private void Button_OnMouseLeave(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Arrow;
        }

        private void Button_Message_OnClick(object sender, RoutedEventArgs e)
        {
            // One button both opens and closes the message window, so call UpdateBindings
            // afterwards to get its opacity right.
            MainViewController.Instance.ShowOrHideNotificationWindow();
        }

        private void Button_CustomService_OnClick(object sender, RoutedEventArgs e)
        {
            MainViewController.Instance.ShowOrHideCustomServiceWindow();
        }

        private void Button_Menu_OnClick(object sender, RoutedEventArgs e)
        {
            MainViewController.Instance.ShowTitleContextMenu();
        }

        private void Button_Minimize_OnClick(object sender, RoutedEventArgs e)
        {
            MainViewController.Instance.MinimizeMainWindow();
        }

        private void Button_Close_OnClick(object sender, RoutedEventArgs e)
        {
            MainViewController.Instance.CloseMainWindow();
        }
    }
}
