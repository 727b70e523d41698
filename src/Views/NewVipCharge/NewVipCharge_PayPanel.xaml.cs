/*
 * Hosts the barcode, credit-card and more-pay pages plus a tab bar, and is shown only once a VIP
 * type is selected. It resets the shared payment flags, passes binding refreshes on to each child
 * and hands the final price to the barcode page.
 */
using System.Windows;
using System.Windows.Controls;
using cc.brirazo.evvetia.Models;

namespace cc.brirazo.evvetia.Views.NewVipCharge
{
    /// <summary>
    /// Interaction logic for NewVipCharge_PayPanel.xaml
    /// </summary>
    public partial class NewVipCharge_PayPanel : UserControl
    {
        public Visibility MyVisibility
        {
            get
            {
                if (MyNewVipViewModel.Instance.SelectedType == null)
                {
                    return Visibility.Hidden;
                }
                else
                {
                    return Visibility.Visible;
                }
            }
        }

        public NewVipCharge_PayPanel()
        {
            InitializeComponent();

            DataContext = this;
        }

        /// <summary>
        /// Only writes view-model flags. The pages show the change after their bindings are
        /// refreshed.
        /// </summary>
        public void ResetPanels()
        {
            MyNewVipViewModel.Instance.BarcodePayFeedbackVisible = true;
            MyNewVipViewModel.Instance.BarcodePayFeedbackText = "";

            MyNewVipViewModel.Instance.CreditCardPayFeedbackVisible = false;

            MyNewVipViewModel.Instance.ShowBarcodePaySuccessMask = false;
            MyNewVipViewModel.Instance.ShowCreditCardPaySuccessMask = false;
        }

        public void UpateBindings()
        {
            GetBindingExpression(VisibilityProperty)?.UpdateTarget();
            Stack_TabBar.UpdateBindings();
            Page_Barcode.UpdateBindings();
            Page_CreditCard.UpdateBindings();
            Page_MorePay.UpdateBinding();
        }

        public void SetFinalPriceLabels(string finalPrice, string unitText)
        {
            Page_Barcode.SetFinalPriceLabels(finalPrice, unitText);
        }

        /// <summary>
        /// Fires on both show and hide, but acts only on show. It then calls the barcode page's
        /// WeChat-pay click handler with null sender and args, so that handler runs again each time
        /// the panel appears.
        /// </summary>
        private void UIElement_OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (Grid_PayPanel.IsVisible)
            {
                Page_Barcode.Button_WechatPay_OnClick(null, null);
            }
        }
    }
}
