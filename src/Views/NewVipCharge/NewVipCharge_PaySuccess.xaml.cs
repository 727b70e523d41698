/*
 * Lays separate success masks for credit-card and barcode payments over the view, each driven by a
 * flag on the shared view model. The masks reread their flags whenever the control's visibility
 * changes, and a click on a mask clears its flag and hides it at once. The translated texts are
 * refreshed separately through UpdateBindings.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using cc.brirazo.evvetia.Localization;
using cc.brirazo.evvetia.Models;

namespace cc.brirazo.evvetia.Views.NewVipCharge
{
    /// <summary>
    /// Interaction logic for NewVipCharge_PaySuccess.xaml
    /// </summary>
    public partial class NewVipCharge_PaySuccess : UserControl
    {
        /// <summary>
        /// Hidden rather than Collapsed, so a dismissed mask still holds its layout space.
        /// </summary>
        public Visibility CreditCardPaySuccessVisibility
        {
            get
            {
                if (MyNewVipViewModel.Instance.ShowCreditCardPaySuccessMask)
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Hidden;
                }
            }
        }

        public Visibility BarcodePaySuccessVisibility
        {
            get
            {
                if (MyNewVipViewModel.Instance.ShowBarcodePaySuccessMask)
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Hidden;
                }
            }
        }

        public string PaySuccessText
        {
            get { return evvetiaTranslate.GetString("S_Label_PaySuccess"); }
        }

        public string PayAndEnjoyText
        {
            get { return evvetiaTranslate.GetString("S_Label_PayAndEnjoy"); }
        }

        public NewVipCharge_PaySuccess()
        {
            InitializeComponent();

            DataContext = this;
            // Both show and hide trigger a reread, so the masks reflect flags that were set while
            // the control was hidden.
            IsVisibleChanged += delegate
            {
                Grid_CreditCardPaySuccess.GetBindingExpression(VisibilityProperty)?.UpdateTarget();
                Grid_BarcodePaySuccess.GetBindingExpression(VisibilityProperty)?.UpdateTarget();
            };
        }

        /// <summary>
        /// Both texts are fetched from evvetiaTranslate only when the binding updates, so call this
        /// after the language changes.
        /// </summary>
        public void UpdateBindings()
        {
            Label_PayAndEnjoy.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
            Label_PaySuccess.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
        }

        /// <summary>
        /// The flag must be cleared before the reread, because the getter reads it. In the reverse
        /// order the mask would stay visible. The control's own Visibility binding is reread too,
        /// if it has one.
        /// </summary>
        private void CreditCardPaySuccess_OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            MyNewVipViewModel.Instance.ShowCreditCardPaySuccessMask = false;

            GetBindingExpression(VisibilityProperty)?.UpdateTarget();
            Grid_CreditCardPaySuccess.GetBindingExpression(VisibilityProperty)?.UpdateTarget();
        }

        /// <summary>
        /// Works the same way as the credit-card handler, for the barcode mask.
        /// </summary>
        private void BarcodePaySuccess_OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            MyNewVipViewModel.Instance.ShowBarcodePaySuccessMask = false;

            GetBindingExpression(VisibilityProperty)?.UpdateTarget();
            Grid_BarcodePaySuccess.GetBindingExpression(VisibilityProperty)?.UpdateTarget();
        }
    }
}
