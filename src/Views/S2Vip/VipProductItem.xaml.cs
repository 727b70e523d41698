/*
 * A WPF card control that shows one VIP product from the goods list and binds its XAML to itself.
 * The constructor stores the model, makes the control its own DataContext and starts loading the
 * first tag's image. Read-only properties turn the model into label text: the monthly price split
 * into whole and decimal parts, the total price, the title and the description. UpdateBindings
 * pulls those values into the named elements again on demand, while the tag image arrives later
 * through a callback that raises PropertyChanged. Clicking purchase records the model as the
 * selected type, then opens either the login flow or the pay panel.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using cc.brirazo.evvetia.Annotations;
using cc.brirazo.evvetia.Controller.evvetia.login;
using cc.brirazo.evvetia.Util;

namespace cc.brirazo.evvetia.Views.S2Vip
{
    /// <summary>
    /// VipProductItem.xaml 的交互逻辑
    /// </summary>
    public partial class VipProductItem : UserControl, INotifyPropertyChanged
    {
        #region PublicProperty

        private readonly EvvetiaGoodsGoodsListResponseTable.Good _model;
        public EvvetiaGoodsGoodsListResponseTable.Good Model => _model;

        public Visibility PricePerMonthStackVisibility
        {
            get
            {
                // A month count below 1e-10 counts as zero for this double comparison. Hidden
                // keeps the stack's layout space, so cards with and without a monthly price keep
                // the same shape.
                if (_model.GetMonthCount() < 1e-10)
                {
                    return Visibility.Hidden;
                }
                else
                {
                    return Visibility.Visible;
                }
            }
        }

        public string TitleLabelText
        {
            get { return _model.name; }
        }

        public string CurrencyLabelText
        {
            get { return cc.brirazo.evvetia.Localization.evvetiaTranslate.GetString("S2_Label_RmbPriceUnit"); }
        }

        public string PriceWholePartLabelText
        {
            // The int cast truncates, so 12.5 shows "12" here and ".50" comes from
            // PriceDecimalPartLabelText.
            get { return ((int)_model.GetOneMonthCost()).ToString() ?? ""; }
        }

        public string PriceDecimalPartLabelText
        {
            get
            {
                var cost = _model.GetOneMonthCost();
                // The ".00" format always gives two decimals and no leading zero, e.g. 12.5 gives
                // "12.50", and the part from the point on is ".50". The invariant culture keeps
                // the point in any culture.
                var costPart = String.Format(CultureInfo.InvariantCulture, "{0:.00}", cost);
                var pointIndex = costPart.IndexOf('.');
                string decimalPart = costPart.Substring(pointIndex);   //小数部分
                // A whole amount drops ".00", so 30.0 reads "30" followed by the per-month suffix.
                if (decimalPart.Equals(".00") == true)
                {
                    decimalPart = "";
                }
                return decimalPart + cc.brirazo.evvetia.Localization.evvetiaTranslate.GetString("S2_Label_PerMonth");
            }
        }

        /// <summary>
        /// 总价格
        /// </summary>
        public string TotalPriceLabelText
        {
            // The trims act on the whole joined string. If originalPrice renders as "99.00", the
            // zeros go first, giving "99.", and then the point goes, giving "99".
            get { return (cc.brirazo.evvetia.Localization.evvetiaTranslate.GetString("S2_Label_TotalPrice") + _model.originalPrice).TrimEnd(new char[] { '0' }).TrimEnd(new char[] { '.' }); }
        }

        public string DescLabelText
        {
            get { return _model.desc; }
        }

        /// <summary>
        /// GetTitleImage writes this field directly and raises PropertyChanged itself, because the
        /// setter raises no notification.
        /// </summary>
        private BitmapImage _productTagImage;
        public BitmapImage ProductTagImage
        {
            get { return _productTagImage; }
            set { _productTagImage = value; }
        }

        #endregion

        public VipProductItem(EvvetiaGoodsGoodsListResponseTable.Good model)
        {
            this.InitializeComponent();
            _model = model;
            // With the control as its own DataContext, XAML bindings resolve to the properties
            // above. That needs _model to be assigned first.
            this.DataContext = this;
            GetTitleImage();
        }

        /// <summary>
        ///获取图标【目前只有一个】
        /// </summary>
        private void GetTitleImage()
        {
            if (_model.tags == null)
            {
                return;
            }
            if (_model.tags.Count == 0)
            {
                return;
            }
            string path = null;
            // Only the first tag is used, and titleImageUrl wins over headImageUrl. If neither is
            // set, nothing loads and ProductTagImage stays null.
            if (_model.tags[0].titleImageUrl != null)
            {
                path = _model.tags[0].titleImageUrl;
            }
            else if (_model.tags[0].headImageUrl != null)
            {
                path = _model.tags[0].headImageUrl;
            }
            if (path != null)
            {
                Utils.LoadWebContent(path, null, (bytes, o) =>
                {
                    // If the bytes are null or no bitmap can be made from them, the current image
                    // stays as it is.
                    if (bytes != null)
                    {
                        var bitmapImage = Utils.CreateBitmapImage(bytes);
                        if (bitmapImage != null)
                        {
                            this._productTagImage = bitmapImage;
                            OnPropertyChanged(nameof(ProductTagImage));
                        }
                    }
                });
            }
        }

        /// <summary>
        /// 更新数据绑定
        /// </summary>
        public void UpdateBindings()
        {
            // Apart from ProductTagImage, the properties raise no change notification. A caller
            // must invoke this after the model's text or the language changes to re-read each
            // value. The ?. skips any element that has no binding.
            Stack_PricePerMonth.GetBindingExpression(UserControl.VisibilityProperty)?.UpdateTarget();
            Label_Title.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
            Label_Currency.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
            Label_PriceWholePart.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
            Label_PriceDecimalPart.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
            Label_TotalPrice.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
            Label_Desc.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
        }

        #region Event

        private void Button_Purchase_OnMouseEnter(object sender, MouseEventArgs e)
        {
            // 设置鼠标光标状态，为该按钮设置手型
            Mouse.OverrideCursor = Cursors.Hand;
            Border_Frame.Visibility = Visibility.Visible;
        }

        private void Button_Purchase_OnMouseLeave(object sender, MouseEventArgs e)
        {
            // 清除全局光标，各控件恢复自己的光标
            Mouse.OverrideCursor = null;
            Border_Frame.Visibility = Visibility.Hidden;
        }

        private void Button_Purchase_OnClick(object sender, RoutedEventArgs e)
        {
            // The selection is stored before branching so that both the login route and the pay
            // panel can read it.
            cc.brirazo.evvetia.Models.MyNewVipViewModel.Instance.SelectedType = _model;  //将每个item对应的类型保存在viewModel里面来
            // A user who is not logged in or is a visitor goes through the login command with the
            // pay route string. Anyone else goes straight to the pay panel.
            if (cc.brirazo.evvetia.Models.IneVpnLoginTable.isLogin(MyMainViewModel.Instance.VpnLoginTable) == false || cc.brirazo.evvetia.Models.IneVpnLoginTable.CheckVisitor(MyMainViewModel.Instance.VpnLoginTable) == true)
            {
                //为了统一UI效果，将支付选择界面当做一个ControllerPanel来处理
                MainViewController.Instance.OnEvvetiaLoginCommand(true, "brirazo://payVipType", false); //尝试进入vip支付界面
            }
            else
            {
                //为了统一UI效果，将支付选择界面当做一个ControllerPanel来处理
                MainViewController.Instance.ShowVipPayPanel();
            }
        }


        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // With no subscribers nothing happens. CallerMemberName fills in the name only when
            // this is called from a property, so GetTitleImage passes nameof explicitly.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
