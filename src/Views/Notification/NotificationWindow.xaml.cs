/*
 * Code-behind for the message centre page. _pageIndex picks the tab, and CurrentMessages returns
 * that tab's list from MyMessageModel. MyMessageModel.ReadingMessage decides whether the page
 * shows the detail, the list or the empty tip. UpdateMessageList builds the rows in code, and
 * UpdateBindings refreshes the bound labels and copies the detail. Tab switches, back and row
 * clicks change this state and then call one or both of them.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using cc.brirazo.evvetia.Controller.evvetia.login;
using cc.brirazo.evvetia.Localization;
using cc.brirazo.evvetia.Models;
using cc.brirazo.evvetia.Util;

namespace cc.brirazo.evvetia.Views.Notification
{
    /// <summary>
    /// The message centre page: a tab for system messages and one for private messages, each a
    /// list of MyMessageModel's messages. A click on a message reads it and shows its detail.
    /// </summary>
    public partial class NotificationWindow : UserControl
    {
        /// <summary>
        /// These two tab codes are the only values ever assigned to _pageIndex.
        /// </summary>
        private const int PAGE_SYSTEM = 0;
        private const int PAGE_PRIVATE = 1;
        private int _pageIndex = PAGE_SYSTEM;

        public string SystemMessageLabel => evvetiaTranslate.GetString("S2_Label_SystemMessage");
        public string PrivateMessageLabel => evvetiaTranslate.GetString("S2_Label_PrivateMessage");
        public string NoMessageLabel => evvetiaTranslate.GetString("S2_Label_NoMessageTip");

        public FontWeight SystemMessageTabWeight => _pageIndex == PAGE_SYSTEM ? FontWeights.Bold : FontWeights.Normal;
        public FontWeight PrivateMessageTabWeight => _pageIndex == PAGE_PRIVATE ? FontWeights.Bold : FontWeights.Normal;

        /// <summary>
        /// Any index other than PAGE_SYSTEM gives the private list.
        /// </summary>
        private List<EvvetiaMessageQueryResponseTable.Message> CurrentMessages
        {
            get
            {
                if (_pageIndex == PAGE_SYSTEM)
                {
                    return MyMessageModel.Instance.SystemMessages;
                }
                return MyMessageModel.Instance.PrivateMessages;
            }
        }

        /// <summary>
        /// Exactly one of these three is Visible: the detail while a message is being read,
        /// otherwise the list if the tab has messages, otherwise the tip. For example, with nothing
        /// being read and 0 private messages on the private tab, only the tip shows.
        /// </summary>
        public Visibility DetailVisibility => MyMessageModel.Instance.ReadingMessage != null ? Visibility.Visible : Visibility.Collapsed;
        public Visibility ListVisibility => MyMessageModel.Instance.ReadingMessage == null && CurrentMessages.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
        public Visibility NoMessageVisibility => MyMessageModel.Instance.ReadingMessage == null && CurrentMessages.Count == 0 ? Visibility.Visible : Visibility.Collapsed;

        public NotificationWindow()
        {
            InitializeComponent();
            this.DataContext = this;
        }

        /// <summary>
        /// Opens on the system messages list, with no message in detail.
        /// </summary>
        public void InitPageIndex()
        {
            // This method does not call UpdateBindings, so the tab weights, the visibilities and
            // the detail are refreshed only when the caller does so.
            _pageIndex = PAGE_SYSTEM;
            MyMessageModel.Instance.ReadingMessage = null;
            UpdateMessageList();
        }

        /// <summary>
        /// Rebuilds the rows of the current tab. An unread message shows in bold.
        /// </summary>
        public void UpdateMessageList()
        {
            // Clearing first drops the old rows and their handlers, so a rebuild never adds
            // duplicate rows.
            Stack_Messages.Children.Clear();
            foreach (EvvetiaMessageQueryResponseTable.Message message in CurrentMessages)
            {
                // A transparent background, unlike a null one, lets the whole row take clicks, not
                // just the text.
                var row = new StackPanel() { Background = System.Windows.Media.Brushes.Transparent, Cursor = Cursors.Hand };
                row.Children.Add(new TextBlock()
                {
                    Text = message.title,
                    FontWeight = message.read == 0 ? FontWeights.Bold : FontWeights.Normal,
                    TextTrimming = TextTrimming.CharacterEllipsis
                });
                row.Children.Add(new TextBlock() { Text = message.createTime });
                row.MouseLeftButtonDown += (object sender, MouseButtonEventArgs e) =>
                {
                    // The press is handled so it does not reach the window, as elsewhere in the
                    // main window.
                    e.Handled = true;
                };
                row.MouseLeftButtonUp += (object sender, MouseButtonEventArgs e) =>
                {
                    // The lambda captures the message of this pass of the loop, so each row opens
                    // its own message. The list is rebuilt at once so that row drops its bold
                    // mark.
                    MainViewController.Instance.ReadMessage(message);
                    UpdateMessageList();
                };
                Stack_Messages.Children.Add(row);
            }
        }

        /// <summary>
        /// The visibilities read ReadingMessage and the current list, so call this after either of
        /// them changes.
        /// </summary>
        public void UpdateBindings()
        {
            Label_SystemMessage.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
            Label_SystemMessage.GetBindingExpression(TextBlock.FontWeightProperty)?.UpdateTarget();
            Label_PrivateMessage.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
            Label_PrivateMessage.GetBindingExpression(TextBlock.FontWeightProperty)?.UpdateTarget();
            Label_NoMessage.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
            Label_NoMessage.GetBindingExpression(VisibilityProperty)?.UpdateTarget();
            Scroll_Messages.GetBindingExpression(VisibilityProperty)?.UpdateTarget();
            Dock_Detail.GetBindingExpression(VisibilityProperty)?.UpdateTarget();

            // The message fields are plain fields, which bindings cannot read, so the detail is
            // copied by hand.
            EvvetiaMessageQueryResponseTable.Message reading = MyMessageModel.Instance.ReadingMessage;
            // With no message being read, the ?. operator sets every detail label to null, which
            // empties it.
            Label_DetailTitle.Text = reading?.title;
            Label_DetailTime.Text = reading?.createTime;
            Label_DetailContent.Text = reading?.content;
            Label_DetailUrl.Text = reading?.url;
        }

        /// <summary>
        /// Reading is reset and the rows are rebuilt before the bindings are refreshed. This way
        /// the list and tip visibilities count the new tab's messages, and a switch never opens on
        /// a detail.
        /// </summary>
        private void SwitchPage(int index)
        {
            _pageIndex = index;
            MyMessageModel.Instance.ReadingMessage = null;
            UpdateMessageList();
            UpdateBindings();
        }

        private void Button_SystemMessage_OnClick(object sender, RoutedEventArgs e)
        {
            SwitchPage(PAGE_SYSTEM);
        }

        private void Button_PrivateMessage_OnClick(object sender, RoutedEventArgs e)
        {
            SwitchPage(PAGE_PRIVATE);
        }

        private void Button_Back_OnClick(object sender, RoutedEventArgs e)
        {
            // The tab does not change, so the existing rows stay and only the bindings switch back
            // from the detail to the list or tip.
            MyMessageModel.Instance.ReadingMessage = null;
            UpdateBindings();
        }

        private void Button_Close_OnClick(object sender, RoutedEventArgs e)
        {
            MainViewController.Instance.HideNotificationWindow();
        }

        private void Label_DetailUrl_OnMouseEnter(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Hand;
        }

        private void Label_DetailUrl_OnMouseLeave(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Arrow;
        }

        private void Label_DetailUrl_OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // A null or empty address does nothing. Otherwise the text shown in the label is
            // opened as given.
            if (!string.IsNullOrEmpty(Label_DetailUrl.Text))
            {
                Utils.OpenUri(Label_DetailUrl.Text);
            }
        }
    }
}
