/*
 * Shows one user filter rule and removes it on request. Setting OwnRule refreshes the text binding
 * by hand, and the remove button deletes the rule through MainViewController, then rebuilds the
 * enclosing rules list.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using cc.brirazo.evvetia.Models;
using cc.brirazo.evvetia.Util;

namespace cc.brirazo.evvetia.Views.Filter
{
    /// <summary>
    /// One user rule in Filter_UserRulesWindow's list, with a button that removes it.
    /// </summary>
    public partial class Filter_OneFilterPanel : UserControl
    {
        private FilterRule _ownRule;

        public FilterRule OwnRule
        {
            get { return _ownRule; }
            set
            {
                _ownRule = value;
                // FilterText raises no change notification, so the label is pulled whenever a new
                // rule is assigned.
                Label_FilterText.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
            }
        }

        public string FilterText => OwnRule?.FilterText;

        public Filter_OneFilterPanel()
        {
            InitializeComponent();
            DataContext = this;
        }

        private void Button_Remove_Click(object sender, RoutedEventArgs e)
        {
            MainViewController.Instance.RemoveFilterRule(OwnRule);
            Mouse.OverrideCursor = Cursors.Arrow;
            // Walks up the visual tree to the nearest Filter_UserRulesWindow; if this panel is not
            // inside one, parent ends as null and no list is refreshed.
            DependencyObject parent = VisualTreeHelper.GetParent(this);
            while (parent != null && !(parent is Filter_UserRulesWindow))
            {
                parent = VisualTreeHelper.GetParent(parent);
            }
            (parent as Filter_UserRulesWindow)?.UpdateFilterRules();
        }

        private void Button_Remove_MouseEnter(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Hand;
            // Swaps in the hover image; MouseLeave restores the normal one.
            Image_Remove.Source = Utils.CreateBitmapImageFromResource("Home_Menu_Close_Across.png");
        }

        private void Button_Remove_MouseLeave(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Arrow;
            Image_Remove.Source = Utils.CreateBitmapImageFromResource("Home_Menu_Close.png");
        }
    }
}
