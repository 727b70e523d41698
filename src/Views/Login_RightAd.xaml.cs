using System.Windows.Controls;
using System.Windows.Navigation;
using MahApps.Metro.Controls;

namespace cc.brirazo.evvetia.Views
{
    /// <summary>
    /// Login_RightAd.xaml 的交互逻辑
    /// </summary>
    public partial class Login_RightAd : UserControl
    {
        public Login_RightAd()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Walks up the tree until it reaches the login window, then re-runs that window's layout
        /// once the advert has finished loading.
        /// </summary>
        private void webBrowser_MainAd_LoadCompleted(object sender, NavigationEventArgs e)
        {
            var parent = TreeHelper.GetParentObject(this);

            while (!(parent is Login.EvvetiaLoginWindow))
            {
                parent = TreeHelper.GetParentObject(parent);
            }

            (parent as Login.EvvetiaLoginWindow).UpdateLayout();
        }

        private void webBrowser_MainAd_Navigating(object sender, NavigatingCancelEventArgs e)
        {
        }
    }
}
