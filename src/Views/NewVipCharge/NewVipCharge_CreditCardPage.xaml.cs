/*
 * Code-behind for the credit card payment page. It exposes the card number, CVV, expiry year and
 * month, and localized labels as properties, and the control is its own DataContext. The
 * properties raise no change events, so the page shows new values only when a caller invokes
 * UpdateBindings. That method pulls each bound value again from the shared MyNewVipViewModel
 * singleton and the translation table. On the buy click, the page pushes the typed card number and
 * CVV into its properties and checks them together with the combo selections in a fixed order; the
 * first failure writes a feedback message to the view model, and if every check passes an
 * in-process message is shown and a payment call starts.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using cc.brirazo.evvetia.Localization;
using cc.brirazo.evvetia.Models;

namespace cc.brirazo.evvetia.Views.NewVipCharge
{
    /// <summary>
    ///     NewVipCharge_CreditCardPage.xaml 的交互逻辑
    /// </summary>
    public partial class NewVipCharge_CreditCardPage : UserControl
    {
        // Properties
        public Visibility MyVisibility
        {
            // Visible only while pay tab index 1 is selected; any other index, including the 0
            // that the main window's Init sets, gives Hidden, which keeps the page's layout space
            // without drawing it.
            get
            {
                if (MyNewVipViewModel.Instance.SelectedPayTab == 1)
                    return Visibility.Visible;

                return Visibility.Hidden;
            }
        }

        // Properties
        public string CardNumberText { get; set; }

        public string CardNumberTipText => evvetiaTranslate.GetString("S_Label_CreditCardNumberTip");

        // Properties
        public string CardCVVText { get; set; }

        public string CardCVVTipText => evvetiaTranslate.GetString("S_Label_CreditCardCVV");

        // Properties
        public string ComboYearText
        {
            get
            {
                // With nothing selected, the localized year unit word is returned so the combo
                // reads as a placeholder; once an item is chosen, its ToString is returned
                // instead.
                if (Combo_Years.SelectedItem == null)
                    return evvetiaTranslate.GetString("S_Label_UnitYear");

                return Combo_Years.SelectedItem.ToString();
            }
        }

        // Properties
        public List<string> YearComboSource
        {
            get
            {
                // A fresh list is built on every read: the clock year and the 19 after it, so a
                // clock year Y yields Y, Y+1 … Y+19 (20 items).
                var result = new List<string>();
                var nowYear = DateTime.Now.Year;
                for (var i = 0; i < 20; i++)
                    result.Add((nowYear + i).ToString());

                return result;
            }
        }        
        
        // Properties
        public string ComboMonthText
        {
            get
            {
                if (Combo_Months.SelectedItem == null)
                    return evvetiaTranslate.GetString("S_Label_UnitMonth");

                return Combo_Months.SelectedItem.ToString();
            }
        }

        // Properties
        public List<string> MonthComboSource
        {
            // A new list on every read, holding month numbers without leading zeros; the chosen
            // text reaches PayByCreditCard as is, for example "3" rather than "03".
            get { return new List<string> {"1", "2", "3", "4", "5", "6", "7", "8", "9", "10", "11", "12"}; }
        }

        // Properties
        public string CardExpirationTipText => evvetiaTranslate.GetString("S_Label_CreditCardExpiration");

        // Properties
        public string ConfirmBuyButtonText
        {
            get
            {
                // The same CreditCardPayOrderDone flag decides in the click handler whether
                // PayPendingOrder or PayByCreditCard runs, so the label and the action always
                // agree.
                if (MyNewVipViewModel.Instance.CreditCardPayOrderDone)
                    return evvetiaTranslate.GetString("S_Label_ConfirmBuyText");
                else
                    return evvetiaTranslate.GetString("S_Label_CommitBuyText");
            }
        }

        // Properties
        public Visibility FeedbackGridVisibility
        {
            get
            {
                // The grid stays Hidden until a validation failure or the in-process step in the
                // click handler sets the flag to true.
                if (!MyNewVipViewModel.Instance.CreditCardPayFeedbackVisible)
                    return Visibility.Hidden;

                return Visibility.Visible;
            }
        }

        // Properties
        public string PayFeedbackText => MyNewVipViewModel.Instance.CreditCardPayFeedbackText;

        #region 构造函数

        //构造函数
        public NewVipCharge_CreditCardPage()
        {
            InitializeComponent();

            // The input method editor is switched off for the two digit-only boxes, so keystrokes
            // arrive as plain characters rather than composed text.
            InputMethod.SetIsInputMethodEnabled(Text_CardCVV, false);
            InputMethod.SetIsInputMethodEnabled(Text_CardNumber, false);

            InputMethod.SetPreferredImeState(Text_CardCVV, InputMethodState.Off);
            InputMethod.SetPreferredImeState(Text_CardNumber, InputMethodState.Off);

            // Binding to itself makes the XAML paths resolve to the properties above.
            DataContext = this;
        }

        #endregion

        #region 绑定

        // Methods
        public void UpdateBindings()
        {
            // Call this after any view model change, since nothing else refreshes these targets;
            // each line re-reads one target, and the null-conditional skips an element whose
            // property carries no binding.
            GetBindingExpression(VisibilityProperty)?.UpdateTarget();
            Text_CardNumber.GetBindingExpression(TextBox.TextProperty)?.UpdateTarget();
            Label_CardNumberTip.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
            Combo_Years.GetBindingExpression(ComboBox.TextProperty)?.UpdateTarget();
            Combo_Years.GetBindingExpression(ItemsControl.ItemsSourceProperty)?.UpdateTarget();
            Combo_Months.GetBindingExpression(ComboBox.TextProperty)?.UpdateTarget();
            Combo_Months.GetBindingExpression(ItemsControl.ItemsSourceProperty)?.UpdateTarget();
            Label_CardExpirationTip.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
            Text_CardCVV.GetBindingExpression(TextBox.TextProperty)?.UpdateTarget();
            Label_CardCVVTip.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
            // The price panel refreshes its own bindings through its own method rather than a
            // single expression.
            Panel_Price.UpdateBindings();
            Button_ConfirmBuy.GetBindingExpression(ContentProperty)?.UpdateTarget();
            Grid_Feedback.GetBindingExpression(VisibilityProperty)?.UpdateTarget();
            Label_PayFeedback.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
            Grid_Success.GetBindingExpression(VisibilityProperty)?.UpdateTarget();
        }

        public void UpdateYearCombo()
        {
            // Builds the same 20-year range as YearComboSource, but as styled ComboBoxItem objects
            // with a dark background and white text at alpha 150 of 255.
            Combo_Years.Items.Clear();

            var nowYear = DateTime.Now.Year;

            for (var i = 0; i < 20; i++)
            {
                var item = new ComboBoxItem();
                item.Background = new SolidColorBrush(Color.FromRgb(55, 63, 95));
                item.Foreground = new SolidColorBrush(Color.FromArgb(150, 255, 255, 255));
                item.Content = (nowYear + i).ToString();
                Combo_Years.Items.Add(item);
            }
        }

        #endregion
        
        private void Text_CardNumber_OnPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // The pattern matches any run of non-digits, so typed text containing anything outside
            // 0–9 is marked handled and never reaches the box: "7" passes, while "a" or a space is
            // blocked.
            var reg = new Regex("[^0-9]+");
            e.Handled = reg.IsMatch(e.Text);
        }

        private void Text_CardNumber_OnMouseLeave(object sender, MouseEventArgs e)
        {
            // The cursor override is global, so entering the box sets the text cursor and leaving
            // it must set the arrow back.
            Mouse.OverrideCursor = Cursors.Arrow;
        }

        private void Text_CardNumber_OnMouseEnter(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.IBeam;
        }

        private void Button_ConfirmBuy_OnMouseEnter(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Hand;
        }

        private void Button_ConfirmBuy_OnMouseLeave(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Arrow;
        }

        private void Button_ConfirmBuy_OnClick(object sender, RoutedEventArgs e)
        {
            // Pushes the box's current text into CardNumberText first, so the check below sees
            // what is typed now rather than what the binding last pushed.
            Text_CardNumber.GetBindingExpression(TextBox.TextProperty)?.UpdateSource();
            // Spaces are stripped before counting, so "1234 5678 9012 3456" passes with 16 digits;
            // null, 15 digits or 19 digits all fail.
            if (CardNumberText == null || CardNumberText.Replace(" ", "").Length != 16)
            {
                // Each failing check sets the message, makes the feedback visible, refreshes the
                // window, and returns before the later checks run, so only the first problem is
                // reported.
                MyNewVipViewModel.Instance.CreditCardPayFeedbackText =
                    evvetiaTranslate.GetString("S_Label_CardNumberIsNotCorrect");
                MyNewVipViewModel.Instance.CreditCardPayFeedbackVisible = true;

                MainViewController.Instance.UpdateNewVipChargeWindow(false);
                return;
            }

            var cardNumber = CardNumberText.Replace(" ", "");

            // Month is checked before year; after ResetDataPanel both indexes are -1, so both
            // checks fail until the user picks again.
            if (Combo_Months.SelectedIndex < 0)
            {
                MyNewVipViewModel.Instance.CreditCardPayFeedbackText =
                    evvetiaTranslate.GetString("S_Label_SelectExpirationMonth");
                MyNewVipViewModel.Instance.CreditCardPayFeedbackVisible = true;

                MainViewController.Instance.UpdateNewVipChargeWindow(false);
                return;
            }

            if (Combo_Years.SelectedIndex < 0)
            {
                MyNewVipViewModel.Instance.CreditCardPayFeedbackText =
                    evvetiaTranslate.GetString("S_Label_SelectExpirationYear");
                MyNewVipViewModel.Instance.CreditCardPayFeedbackVisible = true;

                MainViewController.Instance.UpdateNewVipChargeWindow(false);
                return;
            }

            // The CVV is pushed to its property only here, after the number and expiry checks have
            // passed.
            Text_CardCVV.GetBindingExpression(TextBox.TextProperty)?.UpdateSource();

            // Only the length is checked: exactly three characters, so "12" or "1234" is rejected.
            if (CardCVVText == null || CardCVVText.Length != 3)
            {
                MyNewVipViewModel.Instance.CreditCardPayFeedbackText =
                    evvetiaTranslate.GetString("S_Label_CardCVVIsNotCorrect");
                MyNewVipViewModel.Instance.CreditCardPayFeedbackVisible = true;

                MainViewController.Instance.UpdateNewVipChargeWindow(false);
                return;
            }

            // The in-process message is set and pushed to the window before either payment call
            // starts.
            MyNewVipViewModel.Instance.CreditCardPayFeedbackVisible = true;
            MyNewVipViewModel.Instance.CreditCardPayFeedbackText = evvetiaTranslate.GetString("S_Label_PayInProcess");
            MainViewController.Instance.UpdateNewVipChargeWindow(false);

            // For an order already placed, none of the entered card data is passed on; otherwise
            // the stripped number, the year and month combo texts, and the CVV go to
            // PayByCreditCard.
            if (MyNewVipViewModel.Instance.CreditCardPayOrderDone)
                MyNewVipViewModel.Instance.PayPendingOrder();
            else
                MyNewVipViewModel.Instance.PayByCreditCard(cardNumber, Combo_Years.Text, Combo_Months.Text,
                    CardCVVText);
        }

        private void Text_CardNumber_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            Text_CardNumber.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
        }
    }
}
