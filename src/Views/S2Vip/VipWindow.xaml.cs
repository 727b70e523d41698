/*
 * Container that is its own data context and forwards refreshes: UpdateBindings reaches both the
 * product panel and the pay page, while the product updates reach only the panel.
 */
using System.Windows.Controls;

namespace cc.brirazo.evvetia.Views.S2Vip
{
    /// <summary>
    /// VipWindow.xaml 的交互逻辑
    /// </summary>
    public partial class VipWindow : UserControl
    {
        public VipWindow()
        {
            InitializeComponent();
            this.DataContext = this;
        }

        public void UpdateBindings()
        {
            VipProductPanel.UpdateBindings();
            Page_VipPay.UpdateBindings();
        }

        public void UpdateProductVip()
        {
            VipProductPanel.UpdateProductVip();
        }

        public void UpdateProductSVip()
        {
            VipProductPanel.UpdateProductSVip();
        }
    }
}
