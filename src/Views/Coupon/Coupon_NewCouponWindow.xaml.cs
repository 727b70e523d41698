/*
 * Shows a panel announcing a bonus, with an icon chosen by bonus type, a card for each coupon
 * granted and an optional advertisement button. A caller sets AdEnabled and AdPosition, calls
 * SetBonus, then calls UpdateBindings, because the bound properties raise no change notifications
 * and SetBonus only stores its arguments. UpdateBindings refreshes every binding and rebuilds the
 * coupon cards from the stored list. The close and ad buttons each hide the panel before handing
 * off to the main view controller or the advertise manager.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using cc.brirazo.evvetia.Advertise;
using cc.brirazo.evvetia.Localization;
using cc.brirazo.evvetia.Models;
using cc.brirazo.evvetia.Util;

namespace cc.brirazo.evvetia.Views.Coupon
{
	/// <summary>
	/// Interaction logic for Coupon_NewCouponWindow.xaml
	/// </summary>
	public partial class Coupon_NewCouponWindow : UserControl
	{
        /// <summary>
        /// Values count up from zero; ConvertBonus also supplies the icon for any value outside the
        /// named ones.
        /// </summary>
        public enum BonusType
        {
            ConvertBonus = 0,
            NewCouponBonus,
            NewUserBonus
        }

	    private BonusType _bonusType;
	    private List<IneCoupon> _coupons;

        public bool AdEnabled { get; set; }
        public string AdPosition { get; set; }

        /// <summary>
        /// With an ad the board is 50 units taller, 322 instead of 272, leaving room for the ad
        /// button.
        /// </summary>
        public double BoardBorderHeight => AdEnabled ? 322: 272;
        public Visibility AdButtonVisibility => !AdEnabled ? Visibility.Collapsed : Visibility.Visible;
        public BitmapImage IconImage
        {
            get
            {
                switch (_bonusType)
                {
                    case BonusType.NewCouponBonus:
                        return Utils.CreateBitmapImageFromResource("s2bonusnewcoupon.png");
                    case BonusType.NewUserBonus:
                        return Utils.CreateBitmapImageFromResource("s2bonusnewuser.png");
                    case BonusType.ConvertBonus:
                    default:
                        return Utils.CreateBitmapImageFromResource("s2bonusconvert.png");
                }
            }
        }

        /// <summary>
        /// Count &gt; 1 matches the Count &gt;= 2 test in UpdateBindings, so the bottom mask is
        /// shown exactly when the padding row is added; a null or single-coupon list keeps it
        /// collapsed.
        /// </summary>
        public Visibility BottomMaskGridVisibility
        {
            get
            {
                if (_coupons != null && _coupons.Count > 1)
                {
                    return Visibility.Visible;
                }

                return Visibility.Collapsed;
            }
        }

        public string CheckInMyCouponsLabelText => evvetiaTranslate.GetString("S2_Label_CheckInMyCoupons");

        public Coupon_NewCouponWindow()
        {
            InitializeComponent();

            // Binding to itself means every value comes from this control's own properties, which
            // are re-read only when UpdateBindings forces each target to update.
            this.DataContext = this;
        }

        public void UpdateBindings()
        {
            this.Image_Icon.GetBindingExpression(Image.SourceProperty)?.UpdateTarget();
            this.Border_Board.GetBindingExpression(FrameworkElement.HeightProperty)?.UpdateTarget();
            this.Button_Ad.GetBindingExpression(VisibilityProperty)?.UpdateTarget();
            this.Grid_BottomMask.GetBindingExpression(VisibilityProperty)?.UpdateTarget();
            this.Label_CheckInMyCoupons.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();

            // Clearing first lets UpdateBindings run repeatedly without stacking duplicate cards.
            Stack_Coupons.Children.Clear();

            if (_coupons != null)
            {
                // Add new coupon items...
                foreach (var coupon in _coupons)
                {
                    Coupon_NewCouponItem item = new Coupon_NewCouponItem(coupon);

                    Stack_Coupons.Children.Add(item);
                }

                // Two or more coupons get a 40-high empty row after the last card; with three
                // coupons the stack holds four children.
                if (_coupons.Count >= 2)
                {
                    Grid emptyGrid = new Grid();
                    emptyGrid.Height = 40;

                    Stack_Coupons.Children.Add(emptyGrid);
                }
            }
        }

        /// <summary>
        /// The list is kept by reference; null is allowed and leaves the panel with no cards and
        /// the mask collapsed.
        /// </summary>
        public void SetBonus(BonusType theType, List<IneCoupon> coupons)
        {
            _bonusType = theType;
            _coupons = coupons;
        }

        private void Button_Close_OnMouseEnter(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Hand;
        }

        private void Button_Close_OnMouseLeave(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = null;
        }

        private void Button_Close_OnClick(object sender, RoutedEventArgs e)
        {
            // The panel is hidden before the controller is told it closed.
            this.Visibility = Visibility.Collapsed;
            
            MainViewController.Instance.OnCloseNewCouponWindow();
        }

        private void Button_Ad_OnMouseEnter(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Hand;
        }

        private void Button_Ad_OnMouseLeave(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = null;
        }

        private void Button_Ad_OnClick(object sender, RoutedEventArgs e)
        {
            // A click does nothing when ads are disabled, even though the button is collapsed in
            // that state anyway.
            if (this.AdEnabled)
            {
                this.Visibility = Visibility.Collapsed;

                AdvertiseManager.Instance.OnAdvertiseClick(AdPosition);
            }
        }

        private void Stack_Coupons_OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            var w = Stack_Coupons.ActualWidth;
            // A zero width, as reported before layout has measured the stack, is skipped so the
            // mask keeps its previous width.
            if (w > 0)
            {
                this.Border_BottomMask.Width = w;
            }
        }

        private void Scroll_Coupons_OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
        }
    }
}
