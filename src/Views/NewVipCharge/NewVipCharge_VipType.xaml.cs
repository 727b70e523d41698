/*
 * Builds one NewVipCharge_OneVipType row for each entry of MyNewVipViewModel.Instance.TypeList,
 * passing each row its index, and forwards UpdateBindings to every row.
 */
using System.Windows.Controls;
using cc.brirazo.evvetia.Models;

namespace cc.brirazo.evvetia.Views.NewVipCharge
{
    /// <summary>
    /// NewVipCharge_VipType.xaml 的交互逻辑
    /// </summary>
    public partial class NewVipCharge_VipType : UserControl
    {
        public NewVipCharge_VipType()
        {
            InitializeComponent();

            DataContext = this;
        }

        public void SyncFromData()
        {
            // Clearing first means a resync replaces the rows instead of appending duplicates.
            Stack_VipTypes.Children.Clear();

            var list = MyNewVipViewModel.Instance.TypeList;

            for (int i = 0; i < list.Count; ++i)
            {
                Stack_VipTypes.Children.Add(new NewVipCharge_OneVipType(i));
            }
        }

        public void UpdateBindings()
        {
            // Rows are built only when the stack is empty. If TypeList later changes length,
            // SyncFromData must be called directly. With an empty TypeList, every refresh retries
            // the build.
            if(Stack_VipTypes.Children.Count == 0)
            {
                SyncFromData();
            }

            foreach(var child in Stack_VipTypes.Children)
            {
                if(child is NewVipCharge_OneVipType oneVipType)
                {
                    oneVipType.UpdateBindings();
                }
            }
        }
    }
}
