/*
 * A WPF user control that shows a loading animation while lines are being fetched. It binds to
 * itself, so its properties feed its own XAML bindings. LinesConnectingVisibility asks
 * MainViewController whether lines are still loading. ShowAnimation and HideAnimation run on the
 * UI dispatcher to start or stop the animation and switch the control's visibility. UpdateBindings
 * pulls fresh values after state changes elsewhere.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using cc.brirazo.evvetia.Localization;

namespace cc.brirazo.evvetia.Views {
    /// <summary>
    /// Interaction logic for Lines_Connecting.xaml
    /// </summary>
    public partial class Lines_Connecting : UserControl {
        public string GettingLinesLabel {
            get { return evvetiaTranslate.GetString("S_Label_GettingLines"); }
        }

        /// <summary>
        /// This is read only when a binding refreshes. It returns Hidden, which keeps the control's
        /// layout space, while HideAnimation uses Collapsed, which gives the space up.
        /// </summary>
        public Visibility LinesConnectingVisibility {
            get {
                if (MainViewController.Instance != null && MainViewController.Instance.IsGettingLines()) {
                    return Visibility.Visible;
                }
                return Visibility.Hidden;
            }
        }

        public Lines_Connecting() {
            InitializeComponent();
            this.DataContext = this;
            // The animation's colour and stroke width are fixed here once, before any Show or Hide
            // call starts it.
            Loading_Lines.SetColor(Color.FromRgb(0, 190, 153));
            Loading_Lines.SetThickness(5d);
        }

        public void ShowAnimation() {
            // Invoke blocks until the body has run on the UI thread, so worker threads can call
            // this and the animation has started by the time it returns.
            Application.Current.Dispatcher?.Invoke(() => {
                if (Application.Current == null) {
                    return;
                }
                if (Application.Current.Dispatcher == null) {
                    return;
                }
                Loading_Lines.StartAnimation();
                this.Visibility = Visibility.Visible;
            });
        }

        public void HideAnimation() {
            Application.Current.Dispatcher?.Invoke(() => {
                if (Application.Current == null) {
                    return;
                }
                if (Application.Current.Dispatcher == null) {
                    return;
                }
                Loading_Lines.StopAnimation();
                this.Visibility = Visibility.Collapsed;
            });
        }

        public void UpdateBindings() {
            // This re-reads only a binding set on this control's own Visibility; if none is set,
            // the call does nothing.
            this.GetBindingExpression(VisibilityProperty)?.UpdateTarget();
        }
    }
}
