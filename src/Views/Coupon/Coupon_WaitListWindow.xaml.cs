using System.Windows.Controls;
using cc.brirazo.evvetia.Localization;

namespace cc.brirazo.evvetia.Views.Coupon
{
    /// <summary>
    /// Cover shown over the coupon lists while Coupon_MainWindow waits for the server.
    /// </summary>
    public partial class Coupon_WaitListWindow : UserControl
    {
        public string WaitCouponListLabelText => evvetiaTranslate.GetString("S_Label_WaitCouponList");

        public Coupon_WaitListWindow()
        {
            InitializeComponent();
            DataContext = this;
        }

        public void UpdateBindings()
        {
            Label_WaitCouponList.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
        }
    }
}
