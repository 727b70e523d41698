/*
 * Shows a VIP/SVIP tab bar above the line list. The tab highlight and grid visibility come from
 * MyLineModel.Instance.PageIndex, and the button and bar visibility come from server counts. The
 * properties raise no change notifications: a caller sets the counts with SetServerCounts and then
 * calls UpdateBindings to refresh each binding by hand. Clicking a tab sets PageIndex and asks
 * MainViewController to refresh the line bindings.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using cc.brirazo.evvetia.Localization;
using cc.brirazo.evvetia.Models;
using cc.brirazo.evvetia.Views;

namespace cc.brirazo.evvetia.Views2
{
    /// <summary>
    /// VipTypesBar.xaml 的交互逻辑
    /// </summary>
    public partial class VipTypesBar : UserControl
    {
        /// <summary>
        /// These are zero until SetServerCounts is called, so the bar and both buttons start out
        /// collapsed.
        /// </summary>
        private int _vipCount = 0;
        private int _svipCount = 0;

        /// <summary>
        /// The bar is shown only when both kinds of server exist; with only one kind there is
        /// nothing to switch between.
        /// </summary>
        public Visibility BarVisibility
        {
            get
            {
                if ( _vipCount > 0 && _svipCount > 0) {
                    return Visibility.Visible;
                }
                else {
                    return Visibility.Collapsed;
                }
            }
        }

        public string VipTypeLabelText
        {
            get
            {
                // The text is looked up again on each get, so a refresh picks up the current
                // language.
                return evvetiaTranslate.GetString("S2_Label_VipLineType");
            }
        }

        public string SVipTypeLabelText
        {
            get
            {
                return evvetiaTranslate.GetString("S2_Label_SVipLineType");
            }
        }

        private Brush _highlightBrush = new SolidColorBrush(Color.FromRgb(247,216,128) );
        private Brush _lowlightBrush = new SolidColorBrush(Color.FromRgb(103,108,129) );

        /// <summary>
        /// PageIndex 0 highlights the VIP label and 1 highlights the SVIP label; any other value
        /// leaves both dimmed.
        /// </summary>
        public Brush VipTypeLabelColor
        {
            get
            {
                return MyLineModel.Instance.PageIndex != 0 ? _lowlightBrush : _highlightBrush;
            }
        }

        public Brush SVipTypeLabelColor
        {
            get
            {
                return MyLineModel.Instance.PageIndex != 1 ? _lowlightBrush : _highlightBrush;
            }
        }

        /// <summary>
        /// Only one type grid is visible at a time, the one matching PageIndex; a value other than
        /// 0 or 1 hides both.
        /// </summary>
        public Visibility VipTypeGridVisibility
        {
            get
            {
                if ( MyLineModel.Instance.PageIndex == 0) {
                    return Visibility.Visible;
                }
                else {
                    return Visibility.Collapsed;
                }
            }
        }

        public Visibility SVipTypeGridVisibility
        {
            get
            {
                if (MyLineModel.Instance.PageIndex == 1) {
                    return Visibility.Visible;
                }
                else {
                    return Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Counts of zero or below hide the button grid.
        /// </summary>
        public Visibility VipButtonGridVisibility
        {
            get
            {
                if ( _vipCount <= 0)
                {
                    return Visibility.Collapsed;
                }
                else
                {
                    return Visibility.Visible;
                }
            }
        }

        public Visibility SVipButtonGridVisibility
        {
            get
            {
                if (_svipCount <= 0)
                {
                    return Visibility.Collapsed;
                }
                else
                {
                    return Visibility.Visible;
                }
            }
        }

        public VipTypesBar()
        {
            InitializeComponent();

            // The XAML bindings resolve against this control's own properties.
            DataContext = this;
        }

        /// <summary>
        /// Only stores the counts; bound elements keep their old state until UpdateBindings runs.
        /// </summary>
        public void SetServerCounts(int vipCount, int svipCount)
        {
            _vipCount = vipCount;
            _svipCount = svipCount;
        }

        /// <summary>
        /// Each binding is refreshed with UpdateTarget because the getters give no notifications.
        /// The ?. skips any element whose property has no binding.
        /// </summary>
        public void UpdateBindings()
        {
            GetBindingExpression(UIElement.VisibilityProperty)?.UpdateTarget();

            Label_VipType.GetBindingExpression(TextBlock.ForegroundProperty)?.UpdateTarget();
            Label_SVipType.GetBindingExpression(TextBlock.ForegroundProperty)?.UpdateTarget();

            Grid_VipType.GetBindingExpression(UIElement.VisibilityProperty)?.UpdateTarget();
            Grid_SVipType.GetBindingExpression(UIElement.VisibilityProperty)?.UpdateTarget();

            Grid_VipButton.GetBindingExpression(UIElement.VisibilityProperty)?.UpdateTarget();
            Grid_SVipButton.GetBindingExpression(UIElement.VisibilityProperty)?.UpdateTarget();

        }

        private void Button_VipType_OnMouseEnter(object sender, MouseEventArgs e)
        {
            // OverrideCursor applies to the whole application, so the leave handler must reset it
            // to null.
            Mouse.OverrideCursor = Cursors.Hand;
        }

        private void Button_VipType_OnMouseLeave(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = null;
        }

        private void Button_VipType_OnClick(object sender, RoutedEventArgs e)
        {
            // PageIndex lives in the shared MyLineModel, so the change takes effect in every view
            // that reads it once bindings are refreshed.
            MyLineModel.Instance.PageIndex = 0;

            MainViewController.Instance.UpdateLineBindings();
        }

        private void Button_SVipType_OnClick(object sender, RoutedEventArgs e)
        {
            MyLineModel.Instance.PageIndex = 1;

            MainViewController.Instance.UpdateLineBindings();
        }
    }
}
