using System.Windows;
using System.Windows.Controls;
using cc.brirazo.evvetia.Localization;

namespace cc.brirazo.evvetia.Views.Notification
{
    /// <summary>
    /// Customer service page: the service QQ and the users' QQ group.
    /// </summary>
    public partial class CustomServiceWindow : UserControl
    {
        public string CustomServiceLabel
        {
            get
            {
                return evvetiaTranslate.GetString("S_Label_SmartMode_Help_Tip_9")
                    .Replace("$(QQ)", MainViewController.Instance.GetCustomServiceQQ())
                    .Replace("$(QQGROUP)", MainViewController.Instance.GetCustomServiceQQGroup());
            }
        }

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
