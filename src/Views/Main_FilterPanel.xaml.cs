/*
 * Code-behind for the home-page panel that opens the filter page. The panel binds to itself and
 * shows a mode tip, an on/off label taken from the view model's EnableSmartMode, and a mode label
 * from CommonStrings. Hovering shows a background grid and a hand cursor, and clicking asks
 * MainViewController to enter the filter page.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using cc.brirazo.evvetia.Localization;
using cc.brirazo.evvetia.Views.common;

namespace cc.brirazo.evvetia.Views
{
    /// <summary>
    /// Main_FilterPanel.xaml 的交互逻辑
    /// </summary>
    public partial class Main_FilterPanel : UserControl
    {
        public Main_FilterPanel()
        {
            InitializeComponent();
            // Setting the panel as its own DataContext lets the XAML bind to the getters below by
            // name.
            DataContext = this;
        }

        public string SmartModeLabel
        {
            get { return evvetiaTranslate.GetString("S2_Label_VpnModeTip"); }
        }

        public string ModeSwitchLabel
        {
            // The label follows EnableSmartMode at the moment the getter is read. The resource
            // keys are used exactly as spelled.
            get { return MyMainViewModel.Instance.EnableSmartMode ? evvetiaTranslate.GetString("S_Label_TunredOn") : evvetiaTranslate.GetString("S_Label_TunredOff"); }
        }

        public string ProxyModeLabel
        {
            get { return CommonStrings.GetVpnModeLabel(); }
        }

        /// <summary>
        /// Refreshes the tip and proxy-mode text bindings by making each re-read its getter. The
        /// "?." skips an element with no such binding.
        /// </summary>
        public void UpdateBindings()
        {
            Label_SmartModeTip.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
            Label_ProxyMode.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
        }

        private void Button_Panel_OnMouseEnter(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Hand;
            // Hidden, rather than Collapsed, on mouse leave keeps the grid's layout space, so the
            // panel does not shift while hovering.
            Grid_ButtonBackground.Visibility = Visibility.Visible;
        }

        private void Button_Panel_OnMouseLeave(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Arrow;
            Grid_ButtonBackground.Visibility = Visibility.Hidden;
        }

        private void Button_Panel_OnClick(object sender, RoutedEventArgs e)
        {
            MainViewController.Instance.EnterFilterPage();
        }
    }
}
