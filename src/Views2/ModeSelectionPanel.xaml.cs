/*
 * Presents the four VPN mode choices, shows a check image beside whichever one matches the mode
 * reported by MainViewController, and sends a click on a choice back to
 * MainViewController.SetVpnMode. The control is its own DataContext, so the XAML binds straight to
 * the properties below. Those properties read live state each time a binding evaluates them and
 * nothing raises change notifications, so the on-screen text and checks change only when a caller
 * runs UpdateBindings. Hover handlers swap the application cursor and, for two of the rows, tint
 * the row background.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using cc.brirazo.evvetia.Localization;
using cc.brirazo.evvetia.Views;
using cc.brirazo.evvetia.Views.common;


namespace cc.brirazo.evvetia.Views2
{
    /// <summary>
    /// Interaction logic for ModeSelectionPanel.xaml
    /// </summary>
    public partial class ModeSelectionPanel : UserControl
    {
        /// <summary>
        /// Each text property looks up a localized string at the moment the binding reads it, so a
        /// language change shows up after UpdateBindings.
        /// </summary>
        public string CurrentModeTipLabelText => evvetiaTranslate.GetString("S2_Label_CurrentMode");
        public string CurrentModeLabelText => CommonStrings.GetVpnModeLabel();
        public string BrowserSmartItemText => evvetiaTranslate.GetString("S_Label_WfpBrowserSmartMode");
        public string AppModeItemText => evvetiaTranslate.GetString("S_Label_WfpRunAppMode");
        public string ManualModeItemText => evvetiaTranslate.GetString("S_Label_WfpSockscapMode");
        public string GlobalModeItemText => evvetiaTranslate.GetString("S_Label_WfpBrowserGlobalMode");

        /// <summary>
        /// Each of the four check visibilities is Visible only for its own mode. For example, with
        /// the mode BrowserSmart this one returns Visible and the other three return Collapsed; if
        /// the mode is none of the four, all four are Collapsed.
        /// </summary>
        public Visibility SmartModeCheckVisibility
        {
            get
            {
                if (MainViewController.Instance.GetVpnMode() != VpnMode.BrowserSmart)
                {
                    return Visibility.Collapsed;
                }
                return Visibility.Visible;
            }
        }

        public Visibility AppModeCheckVisibility
        {
            get
            {
                if (MainViewController.Instance.GetVpnMode() != VpnMode.RunApp)
                {
                    return Visibility.Collapsed;
                }
                return Visibility.Visible;
            }
        }

        public Visibility ManualModeCheckVisibility
        {
            get
            {
                if (MainViewController.Instance.GetVpnMode() != VpnMode.Sockscap)
                {
                    return Visibility.Collapsed;
                }
                return Visibility.Visible;
            }
        }

        public Visibility GlobalModeCheckVisibility
        {
            get
            {
                if (MainViewController.Instance.GetVpnMode() != VpnMode.BrowserGlobal)
                {
                    return Visibility.Collapsed;
                }
                return Visibility.Visible;
            }
        }

        public ModeSelectionPanel()
        {
            InitializeComponent();
            // Pointing the DataContext at the control itself is what lets the bindings in XAML
            // resolve these properties by name.
            this.DataContext = this;
        }

        /// <summary>
        /// Re-reads every text and check binding from its source property. GetBindingExpression
        /// gives null for a property that has no binding, and the null-conditional skips it rather
        /// than throwing.
        /// </summary>
        public void UpdateBindings()
        {
            Label_CurrentModeTip.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
            Label_CurrentMode.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
            Label_SmartMode.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
            Image_SmartModeCheck.GetBindingExpression(VisibilityProperty)?.UpdateTarget();
            Label_AppMode.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
            Image_AppModeCheck.GetBindingExpression(VisibilityProperty)?.UpdateTarget();
            Label_ManualMode.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
            Image_ManualModeCheck.GetBindingExpression(VisibilityProperty)?.UpdateTarget();
            Label_GlobalMode.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
            Image_GlobalModeCheck.GetBindingExpression(VisibilityProperty)?.UpdateTarget();
        }

        private void Button_SmartMode_OnMouseEnter(object sender, MouseEventArgs e)
        {
            // A new mid-grey brush (128, 128, 128) is made on each entry; leaving sets the
            // background back to null so the row is transparent again.
            Border_SmartMode.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(128, 128, 128));
            // Mouse.OverrideCursor applies to the whole application, not just this button, so each
            // enter must be matched by the leave handler that sets it back to the arrow.
            Mouse.OverrideCursor = System.Windows.Input.Cursors.Hand;
        }

        private void Button_SmartMode_OnMouseLeave(object sender, MouseEventArgs e)
        {
            Border_SmartMode.Background = null;
            Mouse.OverrideCursor = System.Windows.Input.Cursors.Arrow;
        }

        private void Button_SmartMode_OnClick(object sender, RoutedEventArgs e)
        {
            // This handler does not refresh the check marks itself; they follow the new mode once
            // UpdateBindings is run.
            MainViewController.Instance.SetVpnMode(VpnMode.BrowserSmart);
        }

        private void Button_AppMode_OnMouseEnter(object sender, MouseEventArgs e)
        {
            // The app and manual rows only change the cursor on hover, with no background tint.
            Mouse.OverrideCursor = System.Windows.Input.Cursors.Hand;
        }

        private void Button_AppMode_OnMouseLeave(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = System.Windows.Input.Cursors.Arrow;
        }

        private void Button_AppMode_OnClick(object sender, RoutedEventArgs e)
        {
            MainViewController.Instance.SetVpnMode(VpnMode.RunApp);
        }

        private void Button_ManualMode_OnMouseEnter(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = System.Windows.Input.Cursors.Hand;
        }

        private void Button_ManualMode_OnMouseLeave(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = System.Windows.Input.Cursors.Arrow;
        }

        private void Button_ManualMode_OnClick(object sender, RoutedEventArgs e)
        {
            MainViewController.Instance.SetVpnMode(VpnMode.Sockscap);
        }

        private void Button_GlobalMode_OnMouseEnter(object sender, MouseEventArgs e)
        {
            Border_GlobalMode.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(128, 128, 128));
            Mouse.OverrideCursor = System.Windows.Input.Cursors.Hand;
        }

        private void Button_GlobalMode_OnMouseLeave(object sender, MouseEventArgs e)
        {
            Border_GlobalMode.Background = null;
            Mouse.OverrideCursor = System.Windows.Input.Cursors.Arrow;
        }

        private void Button_GlobalMode_OnClick(object sender, RoutedEventArgs e)
        {
            MainViewController.Instance.SetVpnMode(VpnMode.BrowserGlobal);
        }
    }
}
