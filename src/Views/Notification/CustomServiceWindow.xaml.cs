using System.Windows;
using System.Windows.Controls;
using cc.brirazo.evvetia.Views.common;

namespace cc.brirazo.evvetia.Views.Notification
{
    /// <summary>
    /// Customer service page: the service QQ and the users' QQ group.
    /// </summary>
    public partial class CustomServiceWindow : UserControl
    {
        public string CustomServiceLabel => CommonStrings.GetSmartModeHelpTip(9);

        public CustomServiceWindow()
        {
            InitializeComponent();
            this.DataContext = this;
        }

        private void Button_Close_OnClick(object sender, RoutedEventArgs e)
        {
            MainViewController.Instance.HideCustomServiceWindow();
        }
    }
}
