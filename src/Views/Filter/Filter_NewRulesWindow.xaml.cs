/*
 * Drives the proxy-mode page: which sub-page shows is derived on every read from the VPN mode held
 * by MainViewController, whether the WFP driver is used, and the connection status. None of these
 * properties raise change notifications, so UpdateBindings pulls every binding and asks each child
 * page to refresh, and it has to be called after the mode, status or language changes. The
 * handlers switch between the enabled and disabled app lists through the shared AppsPageIndex,
 * open the rules window modally and hand navigation back to MainViewController. A reusable timer
 * hides the launching-app overlay shortly after the last launch.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using cc.brirazo.evvetia.Localization;
using cc.brirazo.evvetia.Util;

namespace cc.brirazo.evvetia.Views.Filter
{
    /// <summary>
    /// The proxy-mode page of the main window: the mode choice, then the page of the chosen mode
    /// (smart mode with its rules, global mode tip, the app lists or the manual run-app list), the
    /// wait-for-connection cover, the first-run tip of the run-app list and the launching-app state.
    /// </summary>
    public partial class Filter_NewRulesWindow : UserControl
    {
        /// <summary>
        /// Created on first use and then reused, so at most one pending hide exists.
        /// </summary>
        private DispatcherTimer _launchingTimer;

        public string RulesLabel => evvetiaTranslate.GetString("S_Button_UserRules");
        public string EnabledAppsLabel => evvetiaTranslate.GetString("S_Label_EnabledApps");
        public string DisabledAppsLabel => evvetiaTranslate.GetString("S_Label_DisabledApps");
        public string HowToAddAppLabel => evvetiaTranslate.GetString("S_Label_HowToAddApp");
        public string WaitConnectionLabel => evvetiaTranslate.GetString("S_Label_WaitingForTunnel");
        public string LaunchingAppLabel => evvetiaTranslate.GetString("S_Label_LaunchingApp");
        public string OkLabel => evvetiaTranslate.GetString("S_Button_OK");

        public string RunFromTheListLabel
        {
            // The WFP-specific wording is chosen on every read, so it follows ConstConfig.UseWfp
            // at refresh time.
            get { return evvetiaTranslate.GetString(ConstConfig.UseWfp ? "S_Label_WfpRunFromTheList" : "S_Label_RunFromTheList"); }
        }

        public string QuitRunningAppsLabel
        {
            get { return evvetiaTranslate.GetString(ConstConfig.UseWfp ? "S_Label_WfpQuitRunningApps" : "S_Label_QuitRunningApps"); }
        }

        private int CurrentVpnMode => MainViewController.Instance.GetVpnMode();

        /// <summary>
        /// The per-app lists need the WFP driver; without it the run-app list serves both app modes.
        /// </summary>
        private bool AppListsMode => CurrentVpnMode == VpnMode.RunApp && ConstConfig.UseWfp;

        /// <summary>
        /// Sockscap always uses the run-app page; RunApp uses it only without WFP. With
        /// AppListsMode, exactly one of the two holds in RunApp mode, and neither holds in the
        /// browser modes.
        /// </summary>
        private bool RunAppMode => CurrentVpnMode == VpnMode.Sockscap || (CurrentVpnMode == VpnMode.RunApp && !ConstConfig.UseWfp);

        /// <summary>
        /// Only the smart browser mode hides the back button.
        /// </summary>
        public Visibility BackButtonVisibility => CurrentVpnMode == VpnMode.BrowserSmart ? Visibility.Collapsed : Visibility.Visible;
        public Visibility SmartModePageVisibility => CurrentVpnMode == VpnMode.BrowserSmart ? Visibility.Visible : Visibility.Collapsed;
        public Visibility GlobalModePageVisibility => CurrentVpnMode == VpnMode.BrowserGlobal ? Visibility.Visible : Visibility.Collapsed;
        public Visibility AppListsPageVisibility => AppListsMode ? Visibility.Visible : Visibility.Collapsed;
        public Visibility RunAppPageVisibility => RunAppMode ? Visibility.Visible : Visibility.Collapsed;

        /// <summary>
        /// Apps can only be proxied through a connected tunnel, so the app pages are covered until
        /// the connection is up.
        /// </summary>
        public Visibility WaitConnectionVisibility
        {
            get
            {
                // Example: RunApp mode while the status is anything but EConnected shows the
                // cover; the smart and global browser modes never do, whatever the status.
                if ((AppListsMode || RunAppMode) && MyMainViewModel.Instance.CurrentStatus != ClientStatus.EConnected)
                {
                    return Visibility.Visible;
                }
                return Visibility.Collapsed;
            }
        }

        public Filter_NewRulesWindow()
        {
            InitializeComponent();
            DataContext = this;
        }

        public void UpdateBindings()
        {
            // Each binding is pulled explicitly because its source is a plain computed getter.
            Button_Back.GetBindingExpression(VisibilityProperty)?.UpdateTarget();
            Page_SmartMode.GetBindingExpression(VisibilityProperty)?.UpdateTarget();
            GlobalModePage.GetBindingExpression(VisibilityProperty)?.UpdateTarget();
            Page_AppLists.GetBindingExpression(VisibilityProperty)?.UpdateTarget();
            RunAppPage.GetBindingExpression(VisibilityProperty)?.UpdateTarget();
            Page_WaitConnection.GetBindingExpression(VisibilityProperty)?.UpdateTarget();
            Label_Rules.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
            Label_EnabledApps.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
            Label_DisabledApps.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
            Label_HowToAddApp.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
            Label_WaitConnection.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
            Label_LaunchingApp.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
            Label_RunFromTheList.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
            Label_QuitRunningApps.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
            Label_RunAppTipOk.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
            // Child pages keep their own hand-refreshed bindings, so they are told to refresh too.
            Panel_ModeSelection.UpdateBindings();
            SmartModePage.UpdateBindings();
            GlobalModePage.UpdateBindings();
            EnabledAppsPage.UpateBindings();
            DisabledAppsPage.UpateBindings();
            RunAppPage.UpdateBindings();
        }

        /// <summary>
        /// Shows the tip on starting apps from the run-app list. Closing it marks it as shown.
        /// </summary>
        public void ShowRunAppWindow()
        {
            // These two labels depend on ConstConfig.UseWfp, so they are refreshed before the tip
            // is shown.
            Label_RunFromTheList.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
            Label_QuitRunningApps.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
            Grid_RunAppTip.Visibility = Visibility.Visible;
        }

        public void ShowWaitLaunchingAppWindow()
        {
            Grid_LaunchingApp.Visibility = Visibility.Visible;
            if (_launchingTimer == null)
            {
                // The overlay is hidden three seconds after the most recent call.
                _launchingTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(3) };
                _launchingTimer.Tick += delegate
                {
                    // Stopping inside Tick makes it fire once per start instead of every three
                    // seconds.
                    _launchingTimer.Stop();
                    Grid_LaunchingApp.Visibility = Visibility.Collapsed;
                };
            }
            // Stop then Start restarts the countdown: calls at 0 s and 2 s hide the overlay at 5
            // s, not at 3 s.
            _launchingTimer.Stop();
            _launchingTimer.Start();
        }

        private void Button_RunAppTipOk_OnClick(object sender, RoutedEventArgs e)
        {
            // The button is hidden while it is under the pointer, so the global cursor override is
            // reset here instead of waiting for MouseLeave.
            Mouse.OverrideCursor = Cursors.Arrow;
            Grid_RunAppTip.Visibility = Visibility.Collapsed;
            MainViewController.Instance.SetRunAppWindowShown();
        }

        private void Button_Back_OnClick(object sender, RoutedEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Arrow;
            MainViewController.Instance.LeaveFilterPage();
        }

        private void Button_Rules_OnClick(object sender, RoutedEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Arrow;
            // A new rules window is built for each click and filled before it is shown modally, so
            // it starts from the current rules.
            Filter_RulesWindow rulesWindow = new Filter_RulesWindow();
            rulesWindow.UpdateBindings();
            rulesWindow.UpdateFilterRules();
            MainViewController.Instance.ShowModalWindow(rulesWindow);
        }

        private void Button_EnabledApps_OnClick(object sender, RoutedEventArgs e)
        {
            // AppsPageIndex is shared state that both app pages read (0 enabled, 1 disabled), so
            // both are refreshed after it changes.
            MyMainViewModel.Instance.AppsPageIndex = 0;
            EnabledAppsPage.UpateBindings();
            DisabledAppsPage.UpateBindings();
        }

        private void Button_DisabledApps_OnClick(object sender, RoutedEventArgs e)
        {
            MyMainViewModel.Instance.AppsPageIndex = 1;
            EnabledAppsPage.UpateBindings();
            DisabledAppsPage.UpateBindings();
        }

        private void Label_HowToAddApp_OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            MainViewController.Instance.ShowHowToAddAppWindow();
        }

        private void Button_OnMouseEnter(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Hand;
        }

        private void Button_OnMouseLeave(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Arrow;
        }
    }
}
