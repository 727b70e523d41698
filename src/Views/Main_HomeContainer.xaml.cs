/*
 * Code-behind for the home page. The page is its own DataContext for the slogan, advertise and
 * version/IP properties. UpdateBindings fans a refresh out to the center, line and filter child
 * panels and then to the advert image, while UpdateDetectIpBindings and UpdateLineBindings refresh
 * a single part. A left click on the advert image is marked handled on press and reported to
 * AdvertiseManager with the home position id on release.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using cc.brirazo.evvetia.Advertise;
using cc.brirazo.evvetia.Localization;
using cc.brirazo.evvetia.Util;

namespace cc.brirazo.evvetia.Views
{
    partial class Main_HomeContainer
    {
        public string SloganLabel
        {
            get { return evvetiaTranslate.GetString("S_Label_Slogan"); }
        }

        public Main_HomeContainer()
        {
            InitializeComponent();

            DataContext = this;
        }

        /// <summary>
        /// The getter always returns Visible, so refreshing the advert's visibility binding
        /// re-reads this same constant.
        /// </summary>
        public Visibility AdvertiseVisibility
        {
            get
            {
                return Visibility.Visible;
            }
        }

        public Visibility SloganImageVisibility
        {
            get { return Visibility.Visible; }
        }

        public string VersionAndIpLabelText
        {
            get { return MyMainViewModel.Instance.VersionAndIpLabelText; }
        }

        public void UpdateBindings()
        {
            CenterPanel.UpdateBindings();
            LinePanel.UpdateBindings();
            FilterPanel.UpdateBindings();
            // The disconnect label is refreshed through the same method that
            // UpdateDetectIpBindings exposes on its own.
            UpdateDetectIpBindings();
            Image_Advertise.GetBindingExpression(VisibilityProperty)?.UpdateTarget();
        }

        public void UpdateDetectIpBindings()
        {
            // Reaches directly into the center panel's named label_disconnect element instead of
            // calling an update method on that panel.
            CenterPanel.label_disconnect.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
        }

        public void UpdateLineBindings()
        {
            LinePanel.UpdateBindings();
        }

        private void Image_Advertise_OnMouseEnter(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Hand;
        }

        private void Image_Advertise_OnMouseLeave(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Arrow;
        }

        private void Image_Advertise_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Marking the left press as handled keeps it from bubbling past the advert image.
            if (e.ChangedButton == MouseButton.Left)
            {
                e.Handled = true;
            }
        }

        private void Image_Advertise_OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The advert click is reported on release of the left button, not on the press.
            if (e.ChangedButton == MouseButton.Left)
            {
                AdvertiseManager.Instance.OnAdvertiseClick(ConstConfig.HomeAdPositionId);
            }
        }

        public void TryShowAdvertise()
        {
            Image_Advertise.GetBindingExpression(VisibilityProperty)?.UpdateTarget();
        }
    }
}
