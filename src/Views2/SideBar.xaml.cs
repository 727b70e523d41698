/*
 * Draws the left navigation bar with Start, Vip and Me entries plus a version label, highlighting
 * the entry whose page index matches MyMainViewModel.Instance.CurrentPageIndex. Its properties
 * compute images and opacities from that shared index every time a binding reads them, and the
 * control binds to itself, so the bar reflects a page change only after UpdateBindings is called.
 * Clicks route through MainViewController.SetWindowPageIndex, and hover handlers show a background
 * grid and swap the application cursor.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using cc.brirazo.evvetia.Controller;
using cc.brirazo.evvetia.Localization;
using cc.brirazo.evvetia.Util;
using cc.brirazo.evvetia.Views;


namespace cc.brirazo.evvetia.Views2
{
    /// <summary>
    /// Interaction logic for SideBar.xaml
    /// </summary>
    public partial class SideBar : UserControl
    {
        /// <summary>
        /// Labels are fetched from the translation table on each read, so a language switch appears
        /// on the next UpdateBindings.
        /// </summary>
        public string StartLabelText => evvetiaTranslate.GetString("S2_Label_Start");
        public string VipLabelText => evvetiaTranslate.GetString("S2_Label_Vip");
        public string MeLabelText => evvetiaTranslate.GetString("S2_Label_My");

        /// <summary>
        /// Each entry has a selected and an unselected image: when the current index equals
        /// PAGE_INDEX_MAIN this returns sidelines.png, and on any other page it returns
        /// sidelinesgray.png. A new BitmapImage is built on every read.
        /// </summary>
        public BitmapImage StartImageImage
        {
            get
            {
                if (MyMainViewModel.Instance.CurrentPageIndex == MyMainViewModel.PAGE_INDEX_MAIN)
                    return Utils.CreateBitmapImageFromResource("sidelines.png");
                else
                    return Utils.CreateBitmapImageFromResource("sidelinesgray.png");
            }
        }

        /// <summary>
        /// The selected entry draws its label at 0.95 opacity and the others at 0.6; the Vip and Me
        /// getters below use the same pair of values.
        /// </summary>
        public double StartLabelOpacity
        {
            get
            {
                if (MyMainViewModel.Instance.CurrentPageIndex == MyMainViewModel.PAGE_INDEX_MAIN)
                    return 0.95;
                else
                    return 0.6;
            }
        }
        
        public BitmapImage VipImageImage
        {
            get
            {
                if (MyMainViewModel.Instance.CurrentPageIndex == MyMainViewModel.PAGE_INDEX_VIP)
                    return Utils.CreateBitmapImageFromResource("sidevipnormal.png");
                else
                    return Utils.CreateBitmapImageFromResource("vipnormal.png");
            }
        }

        public double VipLabelOpacity
        {
            get
            {
                if (MyMainViewModel.Instance.CurrentPageIndex == MyMainViewModel.PAGE_INDEX_VIP)
                    return 0.95;
                else
                    return 0.6;
            }
        }

        public BitmapImage MeImageImage
        {
            get
            {
                if (MyMainViewModel.Instance.CurrentPageIndex == MyMainViewModel.PAGE_INDEX_MY)
                    return Utils.CreateBitmapImageFromResource("sidemy.png");
                else
                    return Utils.CreateBitmapImageFromResource("mynormal.png");
            }
        }

        public double MeLabelOpacity
        {
            get
            {
                if (MyMainViewModel.Instance.CurrentPageIndex == MyMainViewModel.PAGE_INDEX_MY)
                    return 0.95;
                else
                    return 0.6;
            }
        }

        /// <summary>
        /// Prefixes the version with a lowercase v, so a Version of 2.1.0 would be shown as v2.1.0.
        /// </summary>
        public string VersionLabelText => ("v" + UpdateChecker.Version);
        
        public SideBar()
        {
            InitializeComponent();
            this.DataContext = this;
        }

        /// <summary>
        /// Refreshes texts, images, opacities and the version label from their getters; a control
        /// whose property has no binding yields null and is skipped.
        /// </summary>
        public void UpdateBindings()
        {
            Label_Start.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
            Label_Vip.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
            Label_Me.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
            Image_Start.GetBindingExpression(Image.SourceProperty)?.UpdateTarget();
            Image_Vip.GetBindingExpression(Image.SourceProperty)?.UpdateTarget();
            Image_Me.GetBindingExpression(Image.SourceProperty)?.UpdateTarget();
            Label_Start.GetBindingExpression(OpacityProperty)?.UpdateTarget();
            Label_Vip.GetBindingExpression(OpacityProperty)?.UpdateTarget();
            Label_Me.GetBindingExpression(OpacityProperty)?.UpdateTarget();
            Label_Version.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
        }
        
        private void Button_Start_OnClick(object sender, RoutedEventArgs e)
        {
            MainViewController.Instance.SetWindowPageIndex(MyMainViewModel.PAGE_INDEX_MAIN);
        }

        private void Button_Vip_OnClick(object sender, RoutedEventArgs e)
        {
            // The flag is passed before the page switch is requested, so it is already in place
            // when the Vip page is selected.
            MainViewController.Instance.SetVipProductFromLine(false);
            MainViewController.Instance.SetWindowPageIndex(MyMainViewModel.PAGE_INDEX_VIP);
        }

        private void Button_Me_OnClick(object sender, RoutedEventArgs e)
        {
            MainViewController.Instance.SetWindowPageIndex(MyMainViewModel.PAGE_INDEX_MY);
        }

        /// <summary>
        /// Each hover pair shows the entry's background grid on enter and collapses it on leave.
        /// The cursor override is application-wide, so enter and leave must stay paired.
        /// </summary>
        private void Button_Start_OnMouseEnter(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = System.Windows.Input.Cursors.Hand;
            Grid_StartBackground.Visibility = Visibility.Visible;
        }

        private void Button_Start_OnMouseLeave(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = System.Windows.Input.Cursors.Arrow;
            Grid_StartBackground.Visibility = Visibility.Collapsed;
        }

        private void Button_Vip_OnMouseEnter(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = System.Windows.Input.Cursors.Hand;
            Grid_VipBackground.Visibility = Visibility.Visible;
        }

        private void Button_Vip_OnMouseLeave(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = System.Windows.Input.Cursors.Arrow;
            Grid_VipBackground.Visibility = Visibility.Collapsed;
        }

        private void Button_Me_OnMouseEnter(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = System.Windows.Input.Cursors.Hand;
            Grid_MeBackground.Visibility = Visibility.Visible;
        }

        private void Button_Me_OnMouseLeave(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = System.Windows.Input.Cursors.Arrow;
            Grid_MeBackground.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// The version label gets the hand cursor but no background grid.
        /// </summary>
        private void Button_Version_OnMouseEnter(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = System.Windows.Input.Cursors.Hand;
        }

        private void Button_Version_OnMouseLeave(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = System.Windows.Input.Cursors.Arrow;
        }

        private void Button_Version_OnClick(object sender, RoutedEventArgs e)
        {
            // Clicking the version text asks the controller to show the full version details.
            MainViewController.Instance.ShowFullVersionInfo();
        }
    }
}
