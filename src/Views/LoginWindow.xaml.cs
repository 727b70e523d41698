using MahApps.Metro.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;

namespace cc.brirazo.evvetia.Views
{
    /// <summary>
    /// LoginWindow.xaml 的交互逻辑
    /// </summary>
    public partial class LoginWindow : MetroWindow
    {
        public LoginWindow()
        {
            InitializeComponent();
            // The window shares the main view model instance.
            this.DataContext = MyMainViewModel.Instance;
        }

        /// <summary>
        /// The controller is told whenever this window closes, however it was closed.
        /// </summary>
        private void loginWindow_Closed(object sender, EventArgs e)
        {
            MainViewController.Instance.OnLoginWindowClosed();
        }

        private void loginWindow_Loaded(object sender, RoutedEventArgs e)
        {
        }
    }
}
