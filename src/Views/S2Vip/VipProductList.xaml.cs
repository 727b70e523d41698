/*
 * Shows product items in a horizontal strip where three fit in view, and scrolls the strip by
 * animating its panel's left margin. UpdateItems matches the panel's children to a goods list. The
 * slide handlers move the strip by up to three item widths and record in _foldedProductCount how
 * many items are scrolled off the left, and both button visibility properties are computed from
 * that count. These properties raise no change notice, so UpdateBindings is what refreshes the
 * buttons after each slide.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using cc.brirazo.evvetia.Controller.evvetia.login;

namespace cc.brirazo.evvetia.Views.S2Vip
{
    /// <summary>
    /// VipProductList.xaml 的交互逻辑
    /// </summary>
    public partial class VipProductList : UserControl
    {
        private const double ListLeftMargin = 24;
        /// <summary>
        /// Number of items visible at once, and also the largest step a single click slides.
        /// </summary>
        private const int ITEM_COUNT_IN_THE_VIEW = 3;
        /// <summary>
        /// Items scrolled out of view on the left; each one puts the strip's left margin one item
        /// width further below ListLeftMargin.
        /// </summary>
        private int _foldedProductCount = 0;

        public Thickness ListOriginalMargin
        {
            get
            {
                return new Thickness(ListLeftMargin, 0, 0, 0);
            }
        }

        public Visibility SlideLeftButtonVisibility
        {
            get
            {
                if (_foldedProductCount > 0 && this.Stack_VipProducts.Children.Count > 0)
                {
                    return Visibility.Visible;
                }
                return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Visible only while items remain past the right edge; with 7 items and 4 folded, 4 + 3 is
        /// not below 7, so it collapses.
        /// </summary>
        public Visibility SlideRightButtonVisibility
        {
            get
            {
                if (this.Stack_VipProducts.Children.Count > 0)
                {
                    if (_foldedProductCount + ITEM_COUNT_IN_THE_VIEW < this.Stack_VipProducts.Children.Count)
                    {
                        return Visibility.Visible;
                    }
                    return Visibility.Collapsed;
                }

                return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Cleared while a slide animation runs so clicks during it are ignored; set again when the
        /// animation completes.
        /// </summary>
        private bool ButtonEnabled { get; set; } = true;

        public VipProductList()
        {
            InitializeComponent();
            // The control is its own binding source for the visibility and margin properties.
            this.DataContext = this;
        }

        /// <summary>
        /// Forces the buttons to re-read the visibility properties, which change without any
        /// notification.
        /// </summary>
        public void UpdateBindings()
        {
            this.Button_SlideLeft.GetBindingExpression(VisibilityProperty)?.UpdateTarget();
            this.Button_SlideRight.GetBindingExpression(VisibilityProperty)?.UpdateTarget();
        }

        /// <summary>
        /// Keeps a child whose category, goods and goods type ids match the entry at the same
        /// index, replaces a mismatched one in place, appends extra entries, then trims surplus
        /// children from the end.
        /// </summary>
        public void UpdateItems(List<EvvetiaGoodsGoodsListResponseTable.Good> dataList)
        {
            var newCount = dataList.Count;
            var oldCount = this.Stack_VipProducts.Children.Count;

            for (var j = 0; j < newCount; ++j)
            {
                var model = dataList[j];
                if (j < oldCount)
                {
                    var productItem = this.Stack_VipProducts.Children[j] as VipProductItem;
                    if (productItem.Model.categoryId != model.categoryId ||
                        productItem.Model.goodsId != model.goodsId ||
                        productItem.Model.goodsTypeId != model.goodsTypeId)
                    {
                        // Removing first keeps index j as the replacement's slot; when j was the
                        // last child the new item is appended instead.
                        this.Stack_VipProducts.Children.RemoveAt(j);
                        if (this.Stack_VipProducts.Children.Count > j)
                        {
                            this.Stack_VipProducts.Children.Insert(j, new VipProductItem(model));
                        }
                        else
                        {
                            this.Stack_VipProducts.Children.Add(new VipProductItem(model));
                        }
                    }
                }
                else
                {
                    this.Stack_VipProducts.Children.Add(new VipProductItem(model));
                }
            }

            if (newCount < oldCount)
            {
                // oldCount still marks the old end here, so everything past the new list's length
                // is dropped.
                this.Stack_VipProducts.Children.RemoveRange(newCount, oldCount - newCount);
            }
        }

        private void Button_SlideLeft_OnMouseEnter(object sender, MouseEventArgs e)
        {
            // The override applies application-wide; the leave handler clears it.
            Mouse.OverrideCursor = Cursors.Hand;
        }

        private void Button_SlideLeft_OnMouseLeave(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = null;
        }

        private void Button_SlideLeft_OnClick(object sender, RoutedEventArgs e)
        {
             if (this.Stack_VipProducts.Children.Count > 0 && ButtonEnabled)
             {
                var firstItem = this.Stack_VipProducts.Children[0] as VipProductItem;
                // Every item is treated as being as wide as the first one, margins included.
                var itemWidth = firstItem.Margin.Left + firstItem.Margin.Right + firstItem.Width;
                var slideCount = _foldedProductCount;
                // Slides back at most three items and never more than are folded; with 5 folded, 3
                // slide and 2 stay folded.
                if (slideCount > ITEM_COUNT_IN_THE_VIEW)
                {
                    slideCount = ITEM_COUNT_IN_THE_VIEW;
                }

                // After an earlier slide this reads the value that animation holds at its end.
                var startMargin = this.Stack_VipProducts.Margin.Left;
                var endingMargin = ListLeftMargin;
                if (slideCount > 0)
                {
                    // With 120-pixel items and 5 folded, the margin moves from 24 - 600 = -576 to
                    // -216, which is 24 - 2 * 120; with none folded the target is the resting 24.
                    endingMargin = this.Stack_VipProducts.Margin.Left + (slideCount * itemWidth);
                }
                _foldedProductCount -= slideCount;

                var first = new Thickness(startMargin, 0, 0, 0);
                var last = new Thickness(endingMargin, 0, 0, 0);

                // 160 ms per item moved, so a three-item slide takes 480 ms.
                ThicknessAnimation anim = new ThicknessAnimation(first, last, new Duration(System.TimeSpan.FromMilliseconds(160 * slideCount)));
                anim.Completed += (o, args) =>
                {
                    EnableButtons();
                    this.UpdateBindings();
                };
                // Disabled before the animation starts so a second click cannot begin an
                // overlapping one.
                DisableButtons();
                this.Stack_VipProducts.BeginAnimation(MarginProperty, anim);
             }
        }

        private void Button_SlideRight_OnClick(object sender, RoutedEventArgs e)
        {
            if (this.Stack_VipProducts.Children.Count > 0 && ButtonEnabled)
            {
                var firstItem = this.Stack_VipProducts.Children[0] as VipProductItem;
                var itemWidth = firstItem.Margin.Left + firstItem.Margin.Right + firstItem.Width;
                var slideCount = ITEM_COUNT_IN_THE_VIEW;
                // Caps the step so the last item stops at the right edge: with 7 items, folded 0
                // slides 3, then folded 3 slides only 7 - 3 - 3 = 1.
                if (slideCount + _foldedProductCount > this.Stack_VipProducts.Children.Count - ITEM_COUNT_IN_THE_VIEW)
                {
                    slideCount = this.Stack_VipProducts.Children.Count - ITEM_COUNT_IN_THE_VIEW - _foldedProductCount;
                }

                var startMargin = this.Stack_VipProducts.Margin.Left;
                // Sliding right shows later items, so the margin becomes more negative.
                var endingMargin = this.Stack_VipProducts.Margin.Left - slideCount * itemWidth;
                _foldedProductCount += slideCount;

                var first = new Thickness(startMargin, 0, 0, 0);
                var last = new Thickness(endingMargin, 0, 0, 0);

                ThicknessAnimation anim = new ThicknessAnimation(first, last, new Duration(System.TimeSpan.FromMilliseconds(160 * slideCount)));
                anim.Completed += (o, args) =>
                {
                    EnableButtons();
                    this.UpdateBindings();
                };
                DisableButtons();
                this.Stack_VipProducts.BeginAnimation(MarginProperty, anim);
            }
        }

        private void EnableButtons()
        {
            this.ButtonEnabled = true;
        }

        private void DisableButtons()
        {
            this.ButtonEnabled = false;
        }
    }
}
