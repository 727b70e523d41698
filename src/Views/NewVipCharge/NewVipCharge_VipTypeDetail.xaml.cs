/*
 * Shows the description of the currently selected VIP type, reading TypeList and SelectedType from
 * MyNewVipViewModel.Instance whenever a binding is refreshed. DataContext = this binds the XAML to
 * these properties, and UpdateBindings must be called after the selection changes for the panel to
 * follow it.
 */
using System.Windows;
using System.Windows.Controls;
using cc.brirazo.evvetia.Models;

namespace cc.brirazo.evvetia.Views.NewVipCharge
{
    /// <summary>
    /// NewVipCharge_VipTypeDetail.xaml 的交互逻辑
    /// </summary>
    public partial class NewVipCharge_VipTypeDetail : UserControl
    {
        public Visibility MyVisibility
        {
            get
            {
                // Example: with two types and a SelectedType.desc of "  ", the trimmed text is
                // empty, so the panel is Hidden, while a desc of "Faster lines" makes it Visible.
                // A null SelectedType or an empty list also hides it, using Hidden so its layout
                // space is kept.
                var hasDescription = false;

                if(MyNewVipViewModel.Instance.TypeList.Count > 0 &&
                    MyNewVipViewModel.Instance.SelectedType != null &&
                    !StringEx.IsNullOrEmpty(MyNewVipViewModel.Instance.SelectedType.desc?.Trim()))
                {
                    hasDescription = true;
                }
                else
                {
                    hasDescription = false;
                }

                if (MyNewVipViewModel.Instance.TypeList.Count > 0 && hasDescription)
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Hidden;
                }
            }
        }

        public string VipDetailText
        {
            get {
                if (MyNewVipViewModel.Instance.TypeList.Count > 0 &&
                    MyNewVipViewModel.Instance.SelectedType != null)
                {
                    // Returns desc untrimmed, so leading or trailing spaces appear in the label
                    // even though MyVisibility tests the trimmed text.
                    return MyNewVipViewModel.Instance.SelectedType.desc;
                } else
                {
                    return "";
                }
            }
        }

        public int GridPointerColumn
        {
            get
            {
                // Always column 0, so the pointer element stays in the first grid column whatever
                // type is selected.
                return 0;
            }
        }

        public NewVipCharge_VipTypeDetail()
        {
            InitializeComponent();

            DataContext = this;
        }

        public void UpdateBindings()
        {
            Grid_Holder.GetBindingExpression(Grid.VisibilityProperty)?.UpdateTarget();
            Label_VipDetail.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
            Grid_Pointer.GetBindingExpression(Grid.ColumnProperty)?.UpdateTarget();
        }
    }
}
