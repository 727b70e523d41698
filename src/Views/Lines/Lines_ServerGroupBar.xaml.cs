using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using cc.brirazo.evvetia.Models;

namespace cc.brirazo.evvetia.Views.Lines
{
    /// <summary>
    /// Header of a server group on the lines page. The rows of the group sit under it in the same
    /// list; a click opens or closes the group, which shows or hides those rows.
    /// </summary>
    public partial class Lines_ServerGroupBar : UserControl, EvvetiaUpdatable
    {
        private IneServerGroup _group;
        private List<Lines_OneOption> _childBars = new List<Lines_OneOption>();

        public IneServerGroup GroupData
        {
            get { return _group; }
        }

        public Lines_ServerGroupBar(IneServerGroup group)
        {
            _group = group;
            InitializeComponent();
            DataContext = _group;
        }

        public void AddChildBar(Lines_OneOption row)
        {
            _childBars.Add(row);
            row.Visibility = _group.evvetiaGroupExpanded ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// The rows follow the expanded flag of the group. The separator shows only while the group
        /// is closed, so opening it changes the bar's size.
        /// </summary>
        public void UpdateBindings()
        {
            Image_Expand.GetBindingExpression(Image.SourceProperty)?.UpdateTarget();
            Image_GroupIcon.GetBindingExpression(Image.SourceProperty)?.UpdateTarget();
            Image_GroupCheck.GetBindingExpression(Image.SourceProperty)?.UpdateTarget();
            Label_GroupName.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
            Label_GroupDesc.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
            Grid_Seperater.GetBindingExpression(VisibilityProperty)?.UpdateTarget();

            foreach (var row in _childBars)
            {
                row.Visibility = _group.evvetiaGroupExpanded ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Handling the press keeps it from reaching the window, which would start a drag.
        /// </summary>
        private void DockPanel_MouseDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        private void DockPanel_MouseUp(object sender, MouseButtonEventArgs e)
        {
            _group.evvetiaGroupExpanded = !_group.evvetiaGroupExpanded;
            UpdateBindings();
        }

        private void DockPanel_MouseLeave(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Arrow;
            Grid_Background.Background = Brushes.Transparent;
        }

        private void DockPanel_MouseEnter(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Hand;
            Grid_Background.Background = (Brush)Application.Current.FindResource("evvetiaMouseHoverBrush");
        }
    }
}
