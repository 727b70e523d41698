using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using cc.brirazo.evvetia.Localization;
using cc.brirazo.evvetia.Views.common;
using MahApps.Metro.Controls;

namespace cc.brirazo.evvetia.Views
{
    /// <summary>
    /// The program's own modal message box. Its buttons can carry other texts, can be drawn as
    /// plain text labels, and it can add the customer service contacts under the message.
    /// </summary>
    public partial class evvetiaMessageBox : MetroWindow
    {
        private MessageBoxButton _button;
        private MessageBoxResult _result;

        private evvetiaMessageBox()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs on the UI thread whatever thread calls it. Closing the box without a button gives
        /// OK for an OK box and No for a yes/no box.
        /// </summary>
        public static MessageBoxResult Show(string messageBoxText, string caption = "", MessageBoxButton button = MessageBoxButton.OK,
            bool showCustomerEvvetiaMessageBox = false, string yesButtonContent = null, string noButtonContent = null,
            bool yesButtonLabelStyle = false, bool noButtonLabelStyle = false, bool topMost = false)
        {
            MessageBoxResult result = MessageBoxResult.None;
            Application.Current.Dispatcher.Invoke(new Action(delegate
            {
                evvetiaMessageBox box = new evvetiaMessageBox();
                box.Setup(messageBoxText, caption, button, showCustomerEvvetiaMessageBox, yesButtonContent, noButtonContent,
                    yesButtonLabelStyle, noButtonLabelStyle, topMost);
                box.ShowDialog();
                result = box._result;
            }));
            return result;
        }

        private void Setup(string messageBoxText, string caption, MessageBoxButton button, bool showCustomerEvvetiaMessageBox,
            string yesButtonContent, string noButtonContent, bool yesButtonLabelStyle, bool noButtonLabelStyle, bool topMost)
        {
            _button = button;
            Title = caption;
            Topmost = topMost;
            Label_Message.Text = messageBoxText;

            if (showCustomerEvvetiaMessageBox)
            {
                Label_CustomerService.Text = CommonStrings.GetSmartModeHelpTip(9);
                Label_CustomerService.Visibility = Visibility.Visible;
            }

            bool okBox = button == MessageBoxButton.OK;
            Label_Yes.Text = yesButtonContent ?? evvetiaTranslate.GetString(okBox ? "S_Button_OK" : "S_Button_Yes");
            Label_No.Text = noButtonContent ?? evvetiaTranslate.GetString("S_Button_No");
            Button_No.Visibility = okBox ? Visibility.Collapsed : Visibility.Visible;
            if (yesButtonLabelStyle)
            {
                SetLabelStyle(Button_Yes);
            }
            if (noButtonLabelStyle)
            {
                SetLabelStyle(Button_No);
            }

            _result = okBox ? MessageBoxResult.OK : MessageBoxResult.No;
        }

        /// <summary>
        /// A label-style button shows only its text, without background or border.
        /// </summary>
        private static void SetLabelStyle(Button b)
        {
            b.Background = Brushes.Transparent;
            b.BorderBrush = Brushes.Transparent;
        }

        private void Button_Yes_OnClick(object sender, RoutedEventArgs e)
        {
            _result = _button == MessageBoxButton.OK ? MessageBoxResult.OK : MessageBoxResult.Yes;
            Close();
        }

        private void Button_No_OnClick(object sender, RoutedEventArgs e)
        {
            _result = MessageBoxResult.No;
            Close();
        }
    }
}
