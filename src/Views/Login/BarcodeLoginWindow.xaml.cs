/*
 * Works out which parts of a QR-code login are shown, using flags and images that
 * MainViewController sets. The parts are the code, a refresh prompt, the scan result and a loading
 * spinner. Each Visibility property is computed from those flags, and ShowScanResult hides
 * everything except the result. UpdateBindings re-reads every binding and starts or stops the
 * spinner to match. The buttons and the close request only hand control back to the controller.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using cc.brirazo.evvetia.Localization;
using MahApps.Metro.Controls;

namespace cc.brirazo.evvetia.Views.Login
{
    /// <summary>
    /// Login by scanning a QR code with the phone app. MainViewController fetches the code, polls
    /// for the scan and sets the state below, then calls UpdateBindings. While no code, failure,
    /// expiry or result is there, the code is loading.
    /// </summary>
    public partial class BarcodeLoginWindow : MetroWindow
    {
        public BitmapImage DownloadedBarcodeImage { get; set; }
        public BitmapImage DownloadedScanImage { get; set; }
        /// <summary>
        /// Besides showing the refresh prompt, this flag chooses the prompt's text: the network tip
        /// when true, the expiry tip when false.
        /// </summary>
        public bool NetworkFailed { get; set; }
        public bool BarcodeExpired { get; set; }
        public bool ShowScanResult { get; set; }
        public bool ScanResult { get; set; }

        public string TitleLabel => evvetiaTranslate.GetString("S_Label_TitleBarcodeLogin");
        public string PhoneScanTipLabel => evvetiaTranslate.GetString("S_Label_PhoneScanTip");
        /// <summary>
        /// When both NetworkFailed and BarcodeExpired are set, the network text is shown.
        /// </summary>
        public string RefreshTipLabel => evvetiaTranslate.GetString(NetworkFailed ? "S_Label_CheckNetworkForBarcode" : "S_Label_BarcodeExpired");
        public string RefreshLabel => evvetiaTranslate.GetString("S_Label_ClickToRefresh");
        public string ScanResultLabel => evvetiaTranslate.GetString(ScanResult ? "S_Label_LoginOKText" : "S_Label_LoginFailedText");
        public string AccountLoginLabel => evvetiaTranslate.GetString("S_Label_ChangeToAccountLogin");

        /// <summary>
        /// Example: with a code downloaded and ShowScanResult true, this is Collapsed and only the
        /// result shows.
        /// </summary>
        public Visibility BarcodeImageVisibility =>
            DownloadedBarcodeImage != null && !ShowScanResult ? Visibility.Visible : Visibility.Collapsed;

        public Visibility RefreshVisibility =>
            (NetworkFailed || BarcodeExpired) && !ShowScanResult ? Visibility.Visible : Visibility.Collapsed;

        public Visibility ScanResultVisibility => ShowScanResult ? Visibility.Visible : Visibility.Collapsed;

        /// <summary>
        /// Visible only when there is no code image and none of the three flags is set, for example
        /// before the first download has finished.
        /// </summary>
        public Visibility LoadingVisibility =>
            DownloadedBarcodeImage == null && !NetworkFailed && !BarcodeExpired && !ShowScanResult
                ? Visibility.Visible
                : Visibility.Collapsed;

        public BarcodeLoginWindow()
        {
            InitializeComponent();
            // The scan image is read from the view model once, here. A later change reaches the
            // screen only if this property is set again before UpdateBindings.
            DownloadedScanImage = MyMainViewModel.Instance.BarcodeScanImage;
            this.DataContext = this;
        }

        public void UpdateBindings()
        {
            this.GetBindingExpression(Window.TitleProperty)?.UpdateTarget();
            Label_PhoneScanTip.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
            Image_Barcode.GetBindingExpression(Image.SourceProperty)?.UpdateTarget();
            Image_Barcode.GetBindingExpression(VisibilityProperty)?.UpdateTarget();
            Loading_Barcode.GetBindingExpression(VisibilityProperty)?.UpdateTarget();
            Panel_Refresh.GetBindingExpression(VisibilityProperty)?.UpdateTarget();
            Label_RefreshTip.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
            Button_Refresh.GetBindingExpression(ContentControl.ContentProperty)?.UpdateTarget();
            Label_ScanResult.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
            Label_ScanResult.GetBindingExpression(VisibilityProperty)?.UpdateTarget();
            Image_Scan.GetBindingExpression(Image.SourceProperty)?.UpdateTarget();
            Button_AccountLogin.GetBindingExpression(ContentControl.ContentProperty)?.UpdateTarget();

            // The spinner's animation is not bound, so it is started or stopped here from the
            // computed visibility after every update.
            if (LoadingVisibility == Visibility.Visible)
            {
                Loading_Barcode.StartAnimation();
            }
            else
            {
                Loading_Barcode.StopAnimation();
            }
        }

        private void Button_Refresh_OnClick(object sender, RoutedEventArgs e)
        {
            MainViewController.Instance.LoadLoginBarcode();
        }

        private void Button_AccountLogin_OnClick(object sender, RoutedEventArgs e)
        {
            MainViewController.Instance.ChangeToAccountLogin();
        }

        private void BarcodeLoginWindow_OnClosing(object sender, CancelEventArgs e)
        {
            // Cancelling the close keeps this window object and leaves what happens next to
            // CloseBarcodeLoginWindow.
            e.Cancel = true;
            MainViewController.Instance.CloseBarcodeLoginWindow();
        }
    }
}
