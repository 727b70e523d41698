/*
 * Draws one selectable VIP plan tile for the entry at its index in the shared view model's
 * TypeList, showing its name, original price, unit and an optional activity image. Selection is
 * tested through TypeList.IndexOf(SelectedType), so the highlight getters give the selected look
 * only to the tile whose index matches. Clicking writes SelectedType and calls UpdateVipWindow.
 * The getters raise no change notifications, so the visuals change only when UpdateBindings
 * rereads every binding and recomputes the drop shadow.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using cc.brirazo.evvetia.Models;
using cc.brirazo.evvetia.Localization;

namespace cc.brirazo.evvetia.Views.NewVipCharge
{
    /// <summary>
    /// Interaction logic for NewVipCharge_OneVipType.xaml
    /// </summary>
    public partial class NewVipCharge_OneVipType : UserControl
    {
        /// <summary>
        /// Index into TypeList, fixed at construction. The getters that read the entry check it
        /// against Count first.
        /// </summary>
        private int _typeIndex;

        /// <summary>
        /// If SelectedType is null or not in TypeList, IndexOf gives -1, so every tile keeps the
        /// white background.
        /// </summary>
        public Brush VipTypeBackground
        {
            get
            {
                // Only the tile whose type is the selected one takes the selected look.
                if (MyNewVipViewModel.Instance.TypeList.IndexOf(MyNewVipViewModel.Instance.SelectedType) == _typeIndex)
                {
                    return new SolidColorBrush(Color.FromRgb(255, 247, 239));
                }
                else
                {
                    return new SolidColorBrush(Color.FromRgb(255, 255, 255));
                }
            }
        }

        /// <summary>
        /// Uses the same index test as the background, so the orange border always pairs with the
        /// tinted fill.
        /// </summary>
        public Brush VipTypeBorder
        {
            get
            {
                if (MyNewVipViewModel.Instance.TypeList.IndexOf(MyNewVipViewModel.Instance.SelectedType) == _typeIndex)
                {
                    return new SolidColorBrush(Color.FromRgb(255, 173, 17));
                }
                else
                {
                    return new SolidColorBrush(Color.FromRgb(222, 222, 222));
                }
            }
        }
        /// <summary>
        /// Border width goes from 1 to 2 when this tile's type is selected, matching the orange border
        /// brush.
        /// </summary>
        public double VipTypeBorderWidth
        {
            get
            {
                if (MyNewVipViewModel.Instance.TypeList.IndexOf(MyNewVipViewModel.Instance.SelectedType) == _typeIndex)
                {
                    return 2;
                }
                else
                {
                    return 1;
                }
            }
        }

        /// <summary>
        /// An index past the end gives an empty name rather than an exception.
        /// </summary>
        public string TypeNameText
        {
            get
            {
                var typeList = MyNewVipViewModel.Instance.TypeList;
                if (_typeIndex < typeList.Count)
                {
                    return typeList[_typeIndex].name;
                }
                else
                {
                    return "";
                }
            }
        }

        public string UnitText
        {
            get { return evvetiaTranslate.GetString("S_Label_FinalPriceUnit"); }
        }

        /// <summary>
        /// Shows the entry's originalPrice. Indices past the end fall back to "0.0".
        /// </summary>
        public string PriceText
        {
            get
            {
                var typeList = MyNewVipViewModel.Instance.TypeList;
                if (_typeIndex < typeList.Count)
                {
                    return typeList[_typeIndex].originalPrice;
                }
                else
                {
                    return "0.0";
                }
            }
        }

        /// <summary>
        /// Visible only when the entry exists and has a title image. This matches VipActivityImage,
        /// which returns that same image or null.
        /// </summary>
        public Visibility VipActivityVisibility
        {
            get
            {
                var typeList = MyNewVipViewModel.Instance.TypeList;
                if (_typeIndex < typeList.Count)
                {
                    if (typeList[_typeIndex].evvetia_TitleImage != null)
                    {
                        return Visibility.Visible;
                    }
                    else
                    {
                        return Visibility.Hidden;
                    }
                }
                else
                {
                    return Visibility.Hidden;
                }
            }
        }
        public BitmapImage VipActivityImage
        {
            get
            {
                var typeList = MyNewVipViewModel.Instance.TypeList;
                if (_typeIndex < typeList.Count)
                {
                    return typeList[_typeIndex].evvetia_TitleImage;
                }
                else
                {
                    return null;
                }
            }
        }

        public NewVipCharge_OneVipType(int typeIndex)
        {
            _typeIndex = typeIndex;

            InitializeComponent();

            DataContext = this;
        }

        /// <summary>
        /// Refreshes all eight bindings on the border frame, the texts and the activity image, and
        /// `?.` skips properties with no binding.
        /// </summary>
        public void UpdateBindings()
        {
            Frame_VipType.GetBindingExpression(Border.BackgroundProperty)?.UpdateTarget();
            Frame_VipType.GetBindingExpression(Border.BorderBrushProperty)?.UpdateTarget();
            Frame_VipType.GetBindingExpression(Border.BorderThicknessProperty)?.UpdateTarget();
            Text_TypeName.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
            Label_TypeUnit.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
            Label_TypePrice.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
            Image_VipActivity.GetBindingExpression(Image.SourceProperty)?.UpdateTarget();
            Image_VipActivity.GetBindingExpression(VisibilityProperty)?.UpdateTarget();

            // The shadow is set in code rather than bound. While no type is selected, every tile
            // gets the same orange glow, and once any type is chosen all tiles drop it.
            if (MyNewVipViewModel.Instance.SelectedType == null)
            {
                DropShadowEffect dropShadowEffect = new DropShadowEffect();
                dropShadowEffect.Color = Color.FromRgb(255, 173, 17);
                dropShadowEffect.Direction = 280;
                dropShadowEffect.ShadowDepth = 2;
                dropShadowEffect.BlurRadius = 5;
                dropShadowEffect.Opacity = 0.5;
                Frame_VipType.Effect = dropShadowEffect;
            }
            else
            {
                Frame_VipType.Effect = null;
            }
        }

        /// <summary>
        /// Sets the application-wide cursor override. MouseLeave must reset it to the arrow, or the
        /// hand cursor would stay over the whole app.
        /// </summary>
        private void title_close_button_MouseEnter(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Hand;
        }

        private void title_close_button_MouseLeave(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Arrow;
        }

        /// <summary>
        /// Takes the entry at this tile's index, so _typeIndex must lie within TypeList here.
        /// UpdateVipWindow then drives the refresh.
        /// </summary>
        private void Button_VipType_OnClick(object sender, RoutedEventArgs e)
        {
            MyNewVipViewModel.Instance.SelectedType = MyNewVipViewModel.Instance.TypeList[_typeIndex];
            MainViewController.Instance.UpdateVipWindow();
        }
    }
}
