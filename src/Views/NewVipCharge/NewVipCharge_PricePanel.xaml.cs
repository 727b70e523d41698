/*
 * Shows the price breakdown for one payment method, chosen by the control's Tag. A Tag equal to
 * "stripe", ignoring case, takes the credit-card path, whose prices come from MyNewVipViewModel as
 * ready-made strings. Any other Tag is passed as a key to the view model's final-price lookups.
 * Whether the final price is visible follows the order-done flag of the matching path. The getters
 * raise no notification and are read again only when UpdateBindings forces the targets to refresh.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using cc.brirazo.evvetia.Localization;
using cc.brirazo.evvetia.Models;

namespace cc.brirazo.evvetia.Views.NewVipCharge
{
    /// <summary>
    /// Interaction logic for NewVipCharge_PricePanel.xaml
    /// </summary>
    public partial class NewVipCharge_PricePanel : UserControl
    {
        public Dock StackFinalPriceDock => Dock.Right;

        /// <summary>
        /// Tag must be set before these getters are read, because ToString is called on it.
        /// </summary>
        public string FinalPriceExtraText
        {
            get
            {
                if (IsCreditCard)
                    return MyNewVipViewModel.Instance.CreditCardPayLocalBrokagePrice;
                return MyNewVipViewModel.Instance.GetFinalPriceExtraText(Tag.ToString());
            }
        }

        public string FinalPriceText
        {
            get
            {
                if (IsCreditCard)
                    return MyNewVipViewModel.Instance.CreditCardPayLocalSalePrice;
                return MyNewVipViewModel.Instance.GetFinalPrice(Tag.ToString());
            }
        }

        public string FinalPriceUnitText => evvetiaTranslate.GetString("S2_Label_RmbPriceUnit");

        public string FinalPriceTipText => evvetiaTranslate.GetString("S_Label_FinalPriceTip");

        /// <summary>
        /// Visible when the view model flags a discount, or when the panel is on the credit-card
        /// path, since ShowExtraPrice equals IsCreditCard.
        /// </summary>
        public Visibility StackPriceVisibility
        {
            get
            {
                if (MyNewVipViewModel.Instance.ShowDiscountPrice || ShowExtraPrice)
                    return Visibility.Visible;
                else
                    return Visibility.Collapsed;
            }

        }

        public string DiscountPriceText => evvetiaTranslate.GetString("S_Label_FinalPriceUnit") + MyNewVipViewModel.Instance.DiscountPrice;

        public string DiscountPriceTip => evvetiaTranslate.GetString("S_Label_DiscountPriceTip");

        public string OriginalPriceText => evvetiaTranslate.GetString("S_Label_FinalPriceUnit") + MyNewVipViewModel.Instance.OriginalPrice;

        public string OriginalPriceTip => evvetiaTranslate.GetString("S_Label_OriginalPriceTip");

        public string FeePriceTip => evvetiaTranslate.GetString("S2_Label_ExtraFee");

        /// <summary>
        /// Culture-aware, case-insensitive comparison, so "Stripe" and "STRIPE" both select the
        /// credit-card path.
        /// </summary>
        public bool IsCreditCard => Tag.ToString().Equals("stripe", StringComparison.CurrentCultureIgnoreCase);

        public bool ShowExtraPrice => IsCreditCard;

        /// <summary>
        /// Needs both the credit-card path and a finished credit-card order, so a non-credit-card
        /// panel never shows the extra-price text.
        /// </summary>
        public Visibility ExtraPriceVisibility
        {
            get
            {
                if (ShowExtraPrice && MyNewVipViewModel.Instance.CreditCardPayOrderDone)
                    return Visibility.Visible;
                return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Each path checks only its own order flag. A finished barcode order does not reveal a
        /// credit-card panel's final price, and the reverse holds as well.
        /// </summary>
        public Visibility FinalPriceStackVisibility
        {
            get
            {
                if (IsCreditCard)
                {
                    if (MyNewVipViewModel.Instance.CreditCardPayOrderDone)
                        return Visibility.Visible;
                    return Visibility.Collapsed;
                }

                if (MyNewVipViewModel.Instance.BarcodePayOrderDone)
                    return Visibility.Visible;
                return Visibility.Collapsed;
            }
        }


        public NewVipCharge_PricePanel()
        {
            InitializeComponent();
            DataContext = this;
        }

        /// <summary>
        /// Re-reads the dock, text and visibility bindings of the price elements. The
        /// null-conditional skips any element without a binding on that property.
        /// </summary>
        public void UpdateBindings()
        {
            Stack_FinalPrice.GetBindingExpression(DockPanel.DockProperty)?.UpdateTarget();

            Label_FinalPrice.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
            Label_FinalPriceUnit.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
            Label_FinalPriceTip.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
            Label_FinalPriceExtraText.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();

            Stack_Prices.GetBindingExpression(VisibilityProperty)?.UpdateTarget();

            Label_OriginalPriceTip.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
            Label_OriginalPrice.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();

            Label_DiscountPriceTip.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
            Label_DiscountPrice.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();

            Label_FeePriceTip.GetBindingExpression(VisibilityProperty)?.UpdateTarget();
            Label_FinalPriceExtraText.GetBindingExpression(VisibilityProperty)?.UpdateTarget();

            Stack_Prices.GetBindingExpression(VisibilityProperty)?.UpdateTarget();

            Stack_PriceTags.GetBindingExpression(VisibilityProperty)?.UpdateTarget();
            Stack_FinalPrice.GetBindingExpression(VisibilityProperty)?.UpdateTarget();
        }

        /// <summary>
        /// Writes both labels directly, without going through FinalPriceText or FinalPriceUnitText.
        /// </summary>
        public void SetFinalPriceLabels(string finalPrice, string unitText)
        {
            Label_FinalPriceUnit.Text = unitText;
            Label_FinalPrice.Text = finalPrice;
        }
    }
}
