/*
 * Panel for run-app mode. It shows localized title and tip strings, using WFP variants when
 * ConstConfig.UseWfp is set, and an AppStackPanel of App_OneBanner controls inside AppsScrollView.
 * Dropping items on the container passes the event to App_DropHandler.OnDrop. When OnDrop reports
 * at least one item added, UpdateBindings refreshes the labels and the no-app tip, then
 * ScrollToIndex moves to the banner whose index OnDrop returned. The tip button opens the run-app
 * window through MainViewController.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

using cc.brirazo.evvetia.Views.App;
using cc.brirazo.evvetia.Util;

namespace cc.brirazo.evvetia.Views.Filter
{
    /// <summary>
    /// Interaction logic for Filter_ManualRunAppWindow.xaml
    /// </summary>
    public partial class Filter_ManualRunAppWindow : UserControl
    {
        #region Mutators
        public string DragAppInLabel
        {
            get { return Localization.evvetiaTranslate.GetString("S_Label_DragAppIn"); }
        }
        public string AppModeTitleText
        {
            get
            {
                if (Util.ConstConfig.UseWfp)
                    return Localization.evvetiaTranslate.GetString("S_Label_WfpSockscapMode");
                return Localization.evvetiaTranslate.GetString("S_Label_RunAppMode");
            }
        }
        public string AppModeTipLabel
        {
            get { return Localization.evvetiaTranslate.GetString("S_Label_WfpRunAppModeTip"); }
        }

        public Visibility NoAppTipVisibility
        {
            get
            {
                return Visibility.Visible;
            }
        }

        public string RunAppTipLabel_1
        {
            get
            {
                if (Util.ConstConfig.UseWfp)
                    return Localization.evvetiaTranslate.GetString("S_Label_WfpRunAppTip1");
                return Localization.evvetiaTranslate.GetString("S_Label_RunAppTip1");
            }
        }

        public string RunAppTipLabel_2
        {
            get
            {
                if (Util.ConstConfig.UseWfp)
                    return Localization.evvetiaTranslate.GetString("S_Label_RunAppTip2");
                return Localization.evvetiaTranslate.GetString("S_Label_RunAppTip2");
            }
        }
        public string RunAppTipLabel_3
        {
            get
            {
                return Localization.evvetiaTranslate.GetString("S_Label_SockscapNoQuit");
            }
        }
        #endregion

        /// <summary>
        /// Each read builds a new SolidColorBrush from the three RGB bytes.
        /// </summary>
        public Brush TipTextBrush
        {
            get
            {
                if (ConstConfig.UseWfp)
                    return new SolidColorBrush(System.Windows.Media.Color.FromRgb(0x42, 0xDE, 0xC8));
                return new SolidColorBrush(System.Windows.Media.Color.FromRgb(0x42, 0xDE, 0xC8));
            }
        }
        public Filter_ManualRunAppWindow()
        {
            InitializeComponent();

            // Because the control is its own DataContext, the XAML bindings resolve directly
            // against the properties above.
            this.DataContext = this;
        }

        /// <summary>
        /// Only the bindings named here are read again. DragAppInLabel and RunAppTipLabel_1 keep
        /// the text they had when first bound.
        /// </summary>
        public void UpdateBindings()
        {
            Label_RunAppTip_2.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
            Label_RunAppTip_3.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
            DockPanel_NoAppTip.GetBindingExpression(UIElement.VisibilityProperty)?.UpdateTarget();
            Label_AppModeTitle.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
            Label_AppModeTip.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
            UpdateApps();
        }

        private void UpdateApps()
        {
        }

        /// <summary>
        /// Scrolls AppsScrollView so the App_OneBanner at the given index sits at the top. The
        /// offset is the summed height of the children before it.
        /// </summary>
        public void ScrollToIndex(int index)
        {
            int bannerIndex = 0;
            double height = 0;
            // The walk sums the children's heights in stack order, so the offset equals the space
            // taken by everything above the target banner.
            foreach (object item in AppStackPanel.Children)
            {
                UserControl userControl = item as UserControl;
                App_OneBanner banner = item as App_OneBanner;
                // Only an App_OneBanner can stop the walk, and only banners are counted toward the
                // index. Any other UserControl child still adds its height to the offset.
                if ((banner != null) && bannerIndex == index)
                {
                    // ScrollToVerticalOffset takes a distance from the top of the content, so the
                    // target banner's top edge lands at the top of the view.
                    AppsScrollView.ScrollToVerticalOffset(height);
                    break;
                }
                if (banner != null)
                    bannerIndex++;
                // Top and bottom margins count because they take up space in the stack. Example:
                // for index 1, suppose the first banner has ActualHeight 40 and margins 5 and 5.
                // The loop adds 50 and then scrolls to 50. A negative index, or one past the last
                // banner, ends the loop without scrolling.
                height = height + userControl.ActualHeight + userControl.Margin.Top + userControl.Margin.Bottom;
            }

        }

        private void AppContainer_OnDrop(object sender, DragEventArgs e)
        {
            int id = -1;
            // id starts at -1 and receives OnDrop's out value, which is later used as the banner
            // index to scroll to. If the count is zero or less, the panel is left untouched.
            int droppedCount = App_DropHandler.OnDrop(sender, e, out id);
            if (droppedCount > 0)
            {
                UpdateBindings();
                // The scroll runs after the refresh and uses the index OnDrop reported.
                ScrollToIndex(id);
            }
        }

        private void AppContainer_OnDragEnter(object sender, DragEventArgs e)
        {
            // Drag-enter handling is left to App_DropHandler, the same helper that processes the
            // drop.
            App_DropHandler.OnDragEnter(sender, e);
        }

        private void AppContainer_OnDragLeave(object sender, DragEventArgs e)
        {
        }

        private void Button_RunAppTip_OnMouseEnter(object sender, MouseEventArgs e)
        {
            // OverrideCursor is application-wide, so the hand cursor stays until MouseLeave
            // restores Arrow.
            System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Hand;
        }

        private void Button_RunAppTip_OnMouseLeave(object sender, MouseEventArgs e)
        {
            System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Arrow;
        }

        private void Button_RunAppTip_OnClick(object sender, RoutedEventArgs e)
        {
            // The controller singleton opens the run-app window; this panel only forwards the
            // click.
            MainViewController.Instance.ShowRunAppWindow();
        }
    }
}
