/*
 * Code-behind for the apps page, which is its own DataContext so XAML can bind to
 * EmptyImageVisibility and AppsPageVisibility. Both read the Tag string, the second comparing it
 * with the shared MyMainViewModel's AppsPageIndex, and since neither raises change notifications
 * UpateBindings must be called to refresh targets.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace cc.brirazo.evvetia.Views.App
{
    /// <summary>
    /// App_Options.xaml 的交互逻辑
    /// </summary>
    public partial class App_Options : UserControl
    {
        public App_Options()
        {
            InitializeComponent();
            this.DataContext = this;
        }

        public Visibility EmptyImageVisibility
        {
            get
            {
                // A non-string Tag makes this cast throw; a null Tag gives Collapsed.
                string v = (string)this.Tag;
                if (v == "0")
                {
                    return Visibility.Visible;
                }
                return Visibility.Collapsed;
            }
        }

        public Visibility AppsPageVisibility
        {
            get
            {
                // Convert.ToInt32 turns a null Tag into 0 and throws on text that is not a number.
                int t = Convert.ToInt32(this.Tag as string);
                if (t == MyMainViewModel.Instance.AppsPageIndex)
                {
                    return Visibility.Visible;
                }
                // Hidden rather than Collapsed keeps the page's layout space while it is not
                // shown.
                return Visibility.Hidden;
            }
        }
        public static int AppSorting(object x, object y)
        {
            return 0;
        }

        public void UpateBindings()
        {
            BindingExpression visibleBindingExpression = this.GetBindingExpression(UserControl.VisibilityProperty);
            visibleBindingExpression?.UpdateTarget();
            BindingExpression emptyVisibleBindingExpression = AppsEmptyTip.GetBindingExpression(UserControl.VisibilityProperty);
            emptyVisibleBindingExpression?.UpdateTarget();
            BindingExpression emptyLabelBindingExpression = Label_EmptyTip.GetBindingExpression(TextBlock.TextProperty);
            emptyLabelBindingExpression?.UpdateTarget();
        }

        public void ScrollToIndex(int index)
        {
            if (index < AppsWrapPanel.Children.Count)
            {
                App_OneOption subView = AppsWrapPanel.Children[index] as App_OneOption;
                // Integer division places two items per row: index 5 with Height 80 gives row 2
                // and offset 160, and indices at or past the child count do nothing.
                double offset = (index / 2) * subView.Height;
                AppsScrollView.ScrollToVerticalOffset(offset);
            }
        }
    }
}
