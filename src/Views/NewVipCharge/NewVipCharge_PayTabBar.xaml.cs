/*
 * Renders a three-tab payment selector whose look comes entirely from
 * MyNewVipViewModel.Instance.SelectedPayTab, with 0 for barcode, 1 for credit card and 2 for more
 * payment options. Each tab has an image getter, a background getter and a text-opacity getter,
 * and each returns the active variant only when the index matches that tab's own number. So for
 * indexes 0 to 2 exactly one tab is highlighted, and for any other value none is. The getters
 * raise no change notification, so after the index changes, UpdateBindings must run for the bound
 * targets to read them again. Button clicks go through OnTabSelected, which puts tabs 1 and 2
 * behind a login check.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using cc.brirazo.evvetia.Localization;
using cc.brirazo.evvetia.Models;
using cc.brirazo.evvetia.Util;

namespace cc.brirazo.evvetia.Views.NewVipCharge
{
    /// <summary>
    /// Interaction logic for NewVipCharge_PayTabBar.xaml
    /// </summary>
    public partial class NewVipCharge_PayTabBar : UserControl
    {
        /// <summary>
        /// Index 0 gives the full-colour image and any other index gives the gray one; every read
        /// creates a new BitmapImage.
        /// </summary>
        public BitmapImage BarcodeImage
        {
            get
            {
                if (MyNewVipViewModel.Instance.SelectedPayTab == 0)
                    return Utils.CreateBitmapImageFromResource("VipBarcode.png");
                else
                    return Utils.CreateBitmapImageFromResource("VipBarcodeGray.png");
            }
        }

        /// <summary>
        /// The selected tab gets the lighter brush (0x2a, 0x2f, 0x44) and the others get the darker
        /// one (0x18, 0x1d, 0x34). The credit-card and more-payment getters repeat the same pair,
        /// so a palette change must be made in all three.
        /// </summary>
        public Brush BarcodeButtonBackground
        {
            get
            {
                if (MyNewVipViewModel.Instance.SelectedPayTab == 0)
                    return new SolidColorBrush(
                                                Color.FromRgb(0x2a, 0x2f, 0x44)
                                              );
                else
                    return new SolidColorBrush(
                                                Color.FromRgb(0x18, 0x1d, 0x34)
                            );
            }
        }

        /// <summary>
        /// 0.95 marks the active label and 0.6 dims the inactive ones; tabs 1 and 2 use the same
        /// pair.
        /// </summary>
        public double BarcodeButtonTextOpacity
        {
            get
            {
                if (MyNewVipViewModel.Instance.SelectedPayTab == 0)
                    return 0.95;
                else
                    return 0.6;
            }
        }

        /// <summary>
        /// This getter and the next two follow the barcode pattern, keyed on index 1.
        /// </summary>
        public BitmapImage CreditCardImage
        {
            get
            {
                if (MyNewVipViewModel.Instance.SelectedPayTab == 1)
                    return Utils.CreateBitmapImageFromResource("VipCreditCard.png");
                else
                    return Utils.CreateBitmapImageFromResource("VipCreditCardGray.png");
            }
        }

        public Brush CreditCardButtonBackground
        {
            get
            {
                if (MyNewVipViewModel.Instance.SelectedPayTab == 1)
                    return new SolidColorBrush(
                                                Color.FromRgb(0x2a, 0x2f, 0x44)
                                              );
                else
                    return new SolidColorBrush(
                                                Color.FromRgb(0x18, 0x1d, 0x34)
                                              );
            }
        }

        public double CreditCardButtonTextOpacity
        {
            get
            {
                if (MyNewVipViewModel.Instance.SelectedPayTab == 1)
                    return 0.95;
                else
                    return 0.6;
            }
        }

        /// <summary>
        /// Keyed on index 2. Together with the getters above, an index outside 0 to 2 leaves all
        /// three tabs looking inactive.
        /// </summary>
        public BitmapImage MorePayImage
        {
            get
            {
                if (MyNewVipViewModel.Instance.SelectedPayTab == 2)
                    return Utils.CreateBitmapImageFromResource("VipMorePay.png");
                else
                    return Utils.CreateBitmapImageFromResource("VipMorePayGray.png");
            }
        }

        public Brush MorePayButtonBackground
        {
            get
            {
                if (MyNewVipViewModel.Instance.SelectedPayTab == 2)
                    return new SolidColorBrush(
                                                Color.FromRgb(0x2a, 0x2f, 0x44)
                                              );
                else
                    return new SolidColorBrush(
                                                Color.FromRgb(0x18, 0x1d, 0x34)
                                              );
            }
        }

        public double MorePayButtonTextOpacity
        {
            get
            {
                if (MyNewVipViewModel.Instance.SelectedPayTab == 2)
                    return 0.95;
                else
                    return 0.6;
            }
        }

        /// <summary>
        /// Labels are looked up in the localization table on every read, so UpdateBindings also
        /// picks up a language change.
        /// </summary>
        public string BarcodeText => evvetiaTranslate.GetString("S_Label_VipBarcodePay");

        public string CreditCardText => evvetiaTranslate.GetString("S_Label_VipCreditCardPay");

        public string MorePayText => evvetiaTranslate.GetString("S_Label_VipMorePay");

        public NewVipCharge_PayTabBar()
        {
            InitializeComponent();
            // Binding to the control itself makes the XAML paths resolve against the getters in
            // this class.
            DataContext = this;
        }

        /// <summary>
        /// Forces each button background, label text, label opacity and image source to read its
        /// getter again. The null-conditional skips any element whose property has no binding.
        /// Without this call the tab bar keeps its old highlight after SelectedPayTab changes.
        /// </summary>
        public void UpdateBindings()
        {
            Button_Barcode.GetBindingExpression(BackgroundProperty)?.UpdateTarget();
            Button_CreditCard.GetBindingExpression(BackgroundProperty)?.UpdateTarget();
            Button_More.GetBindingExpression(BackgroundProperty)?.UpdateTarget();

            Label_Barcode.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
            Label_CreditCard.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
            Label_More.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();

            Label_Barcode.GetBindingExpression(OpacityProperty)?.UpdateTarget();
            Label_CreditCard.GetBindingExpression(OpacityProperty)?.UpdateTarget();
            Label_More.GetBindingExpression(OpacityProperty)?.UpdateTarget();

            Image_Barcode.GetBindingExpression(Image.SourceProperty)?.UpdateTarget();
            Image_CreditCard.GetBindingExpression(Image.SourceProperty)?.UpdateTarget();
            Image_MorePay.GetBindingExpression(Image.SourceProperty)?.UpdateTarget();
        }

        /// <summary>
        /// Sets the application-wide cursor override to a hand. The leave handler must set it back
        /// to Arrow, or the override stays in effect everywhere.
        /// </summary>
        private void title_close_button_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Hand;
        }

        private void title_close_button_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Arrow;
        }

        /// <summary>
        /// Tabs 1 and 2 need a logged-in session. With none, the login command is issued and the
        /// method returns with SelectedPayTab unchanged. Tab 0 skips this check.
        /// </summary>
        private void OnTabSelected(int index)
        {
            if (index != 0)
            {
                if (!IneVpnLoginTable.isLogin(MyMainViewModel.Instance.VpnLoginTable))
                {
                    MainViewController.Instance.OnEvvetiaLoginCommand(false, null, false);
                    return;
                }
            }

            // This comparison must run before the assignment below. It resets the pay panel only
            // on a real switch, so clicking the tab that is already active keeps its state.
            if (index != MyNewVipViewModel.Instance.SelectedPayTab)
            {
                MainViewController.Instance.ResetNewVipPayPanel();
            }

            // The index is stored before the window update, so anything that update reads from
            // SelectedPayTab already sees the new tab.
            MyNewVipViewModel.Instance.SelectedPayTab = index;
            MainViewController.Instance.UpdateNewVipChargeWindow(false);
        }

        /// <summary>
        /// Each button passes a fixed index: 0 here, 1 for credit card and 2 for more.
        /// </summary>
        private void Button_Barcode_OnClick(object sender, RoutedEventArgs e)
        {
            OnTabSelected(0);
        }

        private void Button_CreditCard_OnClick(object sender, RoutedEventArgs e)
        {
            OnTabSelected(1);
        }

        private void Button_More_OnClick(object sender, RoutedEventArgs e)
        {
            OnTabSelected(2);
        }
    }
}
