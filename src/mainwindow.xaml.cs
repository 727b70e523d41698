/*
 * The application's main window. Its data context is the shared MyMainViewModel, and it forwards
 * load, move, minimize, restore and close events to MainViewController. Closing is always
 * cancelled, so the window object survives, and any running V2Ray server is stopped. Pressing the
 * left mouse button anywhere that reaches the window's MouseDown drags the window. UpdateBindings
 * refreshes the window's own bindings and then asks each child page and panel to refresh theirs,
 * while UpdateLineBindings refreshes only line-related views. The System key is swallowed at the
 * window level.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using cc.brirazo.evvetia.Views;
using MahApps.Metro.Controls;

namespace cc.brirazo.evvetia {
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : MetroWindow {
        public MainWindow() {
            InitializeComponent();
            this.DataContext = MyMainViewModel.Instance;
        }

        private void MetroWindow_Closed(object sender, EventArgs e) {
            MainViewController.Instance.OnMainWindowClosed();
        }

        /// <summary>
        /// The controller shows the main window and the filter window first. Arrange is then
        /// invalidated and UpdateLayout forces layout immediately instead of waiting for the next
        /// layout pass.
        /// </summary>
        private void mainWindow_Loaded(object sender, RoutedEventArgs e) {
            MainViewController.Instance.ShowAppMainWindow();
            MainViewController.Instance.ShowNewFilterWindow();
            this.InvalidateArrange();
            this.UpdateLayout();
        }

        private void mainWindow_MouseDown(object sender, MouseButtonEventArgs e) {
            // Both checks require the left button to be the one that changed and still be down.
            // DragMove throws an InvalidOperationException unless the left button is pressed.
            if (e.ChangedButton == MouseButton.Left && e.LeftButton == MouseButtonState.Pressed) {
                this.DragMove();
            }
        }

        private void mainWindow_LocationChanged(object sender, EventArgs e) {
            MainViewController.Instance.OnMainWindowMoved();
        }

        /// <summary>
        /// Cancel keeps the window from closing, so what happens to it is left to CloseMainWindow.
        /// The server is stopped on every close attempt even though the window stays open.
        /// </summary>
        private void mainWindow_Closing(object sender, CancelEventArgs e) {
            MainViewController.Instance.CloseMainWindow();
            e.Cancel = true;
            if (MyMainViewModel.Instance.RunningV2RayServer != null) {
                MyMainViewModel.Instance.RunningV2RayServer.Stop();
            }
        }

        private void mainWindow_StateChanged(object sender, EventArgs e) {
            // Only Minimized and Normal are forwarded, so maximizing the window makes no
            // controller call.
            if (this.WindowState == WindowState.Minimized) {
                MainViewController.Instance.OnMainWindowMinimized();
            } else if (this.WindowState == WindowState.Normal) {
                MainViewController.Instance.OnMainWindowNormalized();
            }
        }

        public void UpdateBindings() {
            // The title and three canvases bound on this window are refreshed first, then each
            // child refreshes its own bindings.
            this.GetBindingExpression(Window.TitleProperty)?.UpdateTarget();
            MainCenterCanvas.GetBindingExpression(UIElement.VisibilityProperty)?.UpdateTarget();
            VipCanvas.GetBindingExpression(UIElement.VisibilityProperty)?.UpdateTarget();
            MyCanvas.GetBindingExpression(UIElement.VisibilityProperty)?.UpdateTarget();
            SideBar_Left.UpdateBindings();
            Panel_Title.UpdateBindings();
            Page_Home.UpdateBindings();
            Page_Lines.UpdateBindings();
            Page_Filter.UpdateBindings();
            Page_Vip.UpdateBindings();
            Page_Character.UpdateBindings();
            VipGuideWindow.UpdateBindings();
        }

        /// <summary>
        /// This is a narrower refresh after line data changes: only the home page's line bindings
        /// and the lines page.
        /// </summary>
        public void UpdateLineBindings() {
            Page_Home.UpdateLineBindings();
            Page_Lines.UpdateBindings();
        }

        public void ShowVipGuideWindow() {
            VipGuideWindow.Visibility = Visibility.Visible;
        }

        public void HideVipGruidWindow() {
            VipGuideWindow.Visibility = Visibility.Collapsed;
        }

        private void MainWindow_OnKeyDown(object sender, KeyEventArgs e) {
            // WPF reports Key.System when Alt is held or F10 is pressed, so marking it handled
            // stops those keystrokes from routing further.
            if (e.Key == Key.System) {
                e.Handled = true;
            }
        }
    }
}
