using System;
using System.ComponentModel;
using cc.brirazo.evvetia.Localization;
using MahApps.Metro.Controls;

namespace cc.brirazo.evvetia.Views.VipCharge
{
    /// <summary>
    /// The web recharge page: a browser on the VIP charge address that MainViewController builds
    /// for the logged-in user.
    /// </summary>
    public partial class VipCharge_MainWindow : MetroWindow
    {
        public string TitleLabel => evvetiaTranslate.GetString("S_Label_MyVIP");

        public VipCharge_MainWindow()
        {
            InitializeComponent();
            DataContext = this;
        }

        public void LoadUrl(string url)
        {
            WebBrowser_Charge.Navigate(new Uri(url));
        }

        public void UpdateBindings()
        {
            GetBindingExpression(TitleProperty)?.UpdateTarget();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            e.Cancel = true;
            MainViewController.Instance.OnCloseOldVipChargeWindow();
        }
    }
}
