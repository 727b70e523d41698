/*
 * Hosts two rule pages, fixed and user, and switches between them with two buttons, drawing a
 * gradient line under the active one. The window is its own DataContext and raises change
 * notifications, so the XAML binds straight to the index, the brush and the localized labels here.
 * A button click sets PageSwitchIndex, which also refreshes the brush, and shows or hides the
 * fixed page. UpdateFilterRules and UpdateBindings pass the call on to the pages.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using cc.brirazo.evvetia.Localization;
using MahApps.Metro.Controls;

namespace cc.brirazo.evvetia.Views.Filter
{
    /// <summary>
    ///     Filter_RulesWindow.xaml 的交互逻辑
    /// </summary>
    public partial class Filter_RulesWindow : MetroWindow, INotifyPropertyChanged
    {
        private int _pageSwitchIndex;
        private Brush _pageSwitchBrush = Brushes.Transparent; //绘制按钮切换按钮线条的画刷

        public Filter_RulesWindow()
        {
            InitializeComponent();

            // Makes the bindings in the XAML resolve against this window's own properties.
            DataContext = this;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        ///     选项卡切换的标志
        /// </summary>
        public int PageSwitchIndex
        {
            get { return _pageSwitchIndex; }
            set
            {
                _pageSwitchIndex = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("PageSwitchIndex"));
                // PageSwitchBrush has no setter and is worked out from the index, so its change is
                // raised here too; without it the line would keep its old brush.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("PageSwitchBrush"));
            }
        }

        public Brush PageSwitchBrush
        {
            get
            {
                // For example, index 1 returns the right gradient resource, and any value other
                // than 0 or 1 gives a transparent brush.
                switch (PageSwitchIndex)
                {
                    case 0:
                        return
                            Application.Current.FindResource("evvetiaFilterSwitchLeftGradientBrush") as Brush;
                    case 1:
                        return Application.Current.FindResource("evvetiaFilterSwitchRightGradientBrush") as Brush;
                    default:
                        return Brushes.Transparent;
                }
            }
        }


        /// <summary>
        /// The labels are looked up in the translation table each time a binding reads them.
        /// </summary>
        public string FixedRulesLabel => evvetiaTranslate.GetString("S_Button_FixedRules");
        public string UserRulesLabel => evvetiaTranslate.GetString("S_Button_UserRules");


        public void UpdateFilterRules()
        {
            UserRulesPage.UpdateFilterRules();
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // SystemKey holds the key pressed together with Alt, so Alt+Space is marked handled
            // and never reaches the base handler.
            if (e.SystemKey == Key.Space)
            {
                e.Handled = true;
                return;
            }

            base.OnKeyDown(e);
        }

        /// <summary>
        ///     切换至固定规则列表
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FixedRulesButton_Click(object sender, RoutedEventArgs e)
        {
            PageSwitchIndex = 0;
            FixedRulesPage.Visibility = Visibility.Visible;
        }

        /// <summary>
        ///     切换至自定义规则列表
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserRulesButton_Click(object sender, RoutedEventArgs e)
        {
            PageSwitchIndex = 1;
            // Hidden keeps the fixed page's layout space, unlike Collapsed.
            FixedRulesPage.Visibility = Visibility.Hidden;
        }

        public void UpdateBindings()
        {
            FixedRulesPage.UpdateBindings();
            UserRulesPage.UpdateBindings();
        }

        private void SwitchButtonsLabel_MouseEnter(object sender, MouseEventArgs e)
        {
            // OverrideCursor applies to the whole application, so MouseLeave sets it back to
            // Arrow.
            Mouse.OverrideCursor = Cursors.Hand;
        }

        private void SwitchButtonsLabel_MouseLeave(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Arrow;
        }
    }
}
