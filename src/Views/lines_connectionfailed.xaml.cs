/*
 * A WPF user control that reports a failed connection and offers a retry button. The
 * NoNetworkOrNoServer flag picks the message text and which of two images is visible: true means a
 * network problem, false means the server is not ready. The flag raises no change notification, so
 * after setting it callers must run UpdateBindings to refresh the label and the images. On a retry
 * click, the control's Tag decides the call. A Tag of "line" retries fetching lines, and any other
 * Tag runs the VIP product check. The mouse handlers switch the application-wide cursor while the
 * pointer is over the button.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using cc.brirazo.evvetia.Localization;

namespace cc.brirazo.evvetia.Views {
    /// <summary>
    /// Interaction logic for Lines_ConnectionFailed.xaml
    /// </summary>
    public partial class Lines_ConnectionFailed : UserControl {
        /// <summary>
        /// This is a plain auto property, so bindings do not see a new value until UpdateBindings
        /// is called.
        /// </summary>
        public bool NoNetworkOrNoServer { get; set; }

        public string CheckNetworkAndRetryLabel {
            get {
                if (NoNetworkOrNoServer) {
                    return evvetiaTranslate.GetString("S_Label_CheckNetworkAndRetry");
                }
                return evvetiaTranslate.GetString("S2_Label_ServerIsComing");
            }
        }

        /// <summary>
        /// This and NoServerVisibility are always opposite: true gives Visible and Collapsed, and
        /// false gives Collapsed and Visible.
        /// </summary>
        public Visibility NoNetworkVisibility {
            get { return NoNetworkOrNoServer ? Visibility.Visible : Visibility.Collapsed; }
        }

        public Visibility NoServerVisibility {
            get { return NoNetworkOrNoServer ? Visibility.Collapsed : Visibility.Visible; }
        }

        public string RetryLabel {
            get { return evvetiaTranslate.GetString("S_Label_Retry"); }
        }

        public Lines_ConnectionFailed() {
            InitializeComponent();
            this.DataContext = this;
        }

        private void RetryButton_Click(object sender, RoutedEventArgs e) {
            // The comparison lowercases the Tag first, so "Line" also retries lines. Tag must be
            // set, because ToString is called on it directly.
            if (this.Tag.ToString().ToLower().Equals("line")) {
                MainViewController.Instance.RetryGetLines();
                return;
            }
            MainViewController.Instance.CheckVipProduct(true, true);
        }

        public void UpdateBindings() {
            Label_CheckNetworkAndRetry.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
            Label_Retry.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
            Image_NoNetwork.GetBindingExpression(VisibilityProperty)?.UpdateTarget();
            Image_NoServer.GetBindingExpression(VisibilityProperty)?.UpdateTarget();
        }

        private void RetryButton_MouseEnter(object sender, MouseEventArgs e) {
            // OverrideCursor applies to the whole application, not just the button, so MouseLeave
            // sets it back to the arrow.
            Mouse.OverrideCursor = Cursors.Hand;
        }

        private void RetryButton_MouseLeave(object sender, MouseEventArgs e) {
            Mouse.OverrideCursor = Cursors.Arrow;
        }
    }
}
