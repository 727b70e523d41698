/*
 * Shows an ad image in a pop-up overlay until the user either clicks the ad or closes it, after
 * which it stays hidden for the life of this control.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using cc.brirazo.evvetia.Advertise;
using cc.brirazo.evvetia.Util;


namespace cc.brirazo.evvetia.Views2
{
    /// <summary>
    /// Interaction logic for ServerPopWindow.xaml
    /// </summary>
    public partial class ServerPopWindow : UserControl
    {
        /// <summary>
        /// Set to true by either button and never reset here, so once set it stops every later
        /// TryShowTheWindow call from showing the pop-up again.
        /// </summary>
        private bool _serverPopShown = false;
        
        public ServerPopWindow()
        {
            InitializeComponent();
        }
        
        private void Button_Ad_OnMouseEnter(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = System.Windows.Input.Cursors.Hand;
        }

        private void Button_Ad_OnMouseLeave(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = System.Windows.Input.Cursors.Arrow;
        }

        private void Button_Ad_OnClick(object sender, RoutedEventArgs e)
        {
            _serverPopShown = true;
            this.Visibility = Visibility.Collapsed;
            // The overlay is hidden before the click is reported to the ad manager with the server
            // pop position id.
            AdvertiseManager.Instance.OnAdvertiseClick(ConstConfig.ServerPopPositionId);
        }

        private void Button_Close_OnClick(object sender, RoutedEventArgs e)
        {
            this.Visibility = Visibility.Collapsed;
            _serverPopShown = true;
        }

        public void TryShowTheWindow(BitmapImage adImage)
        {
            // A null image hides the pop-up even when it has not been dismissed yet.
            if (adImage == null)
            {
                this.Visibility = Visibility.Collapsed;
                return;
            }
            
            if (Image_Ad != null && !_serverPopShown)
            {
                Image_Ad.Source = adImage;
                this.Visibility = Visibility.Visible;
            }
        }
    }
}
