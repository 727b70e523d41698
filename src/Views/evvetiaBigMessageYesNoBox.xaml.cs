using System.Windows;
using cc.brirazo.evvetia.Localization;
using MahApps.Metro.Controls;

namespace cc.brirazo.evvetia.Views
{
    /// <summary>
    /// A large, non-modal message box for long texts such as a tunnel start error. The text can
    /// be selected and copied.
    /// </summary>
    public partial class evvetiaBigMessageYesNoBox : MetroWindow
    {
        public string Message
        {
            get { return TextBox_Message.Text; }
            set { TextBox_Message.Text = value; }
        }

        public string OKLabel => evvetiaTranslate.GetString("S_Button_OK");

        public evvetiaBigMessageYesNoBox()
        {
            InitializeComponent();
            this.DataContext = this;
        }

        private void Button_OK_OnClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
