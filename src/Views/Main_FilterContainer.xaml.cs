/*
 * Code-behind for the smart-mode filter page. The control is its own DataContext, so its XAML
 * binds to the read-only properties below, which return localized strings or pull images, brushes
 * and the on/off state from the MyMainViewModel singleton. These getters raise no change
 * notifications, so a caller refreshes the screen by calling UpdateBindings, which makes each
 * binding re-read its getter. The back arrow and its label act as one back button: pressing
 * captures the mouse, releasing leaves the filter page, and hovering swaps the cursor and the
 * arrow image.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using cc.brirazo.evvetia.Localization;

namespace cc.brirazo.evvetia.Views
{
    /// <summary>
    /// Main_FilterContainer.xaml 的交互逻辑
    /// </summary>
    public partial class Main_FilterContainer : UserControl
    {

        public Main_FilterContainer()
        {
            InitializeComponent();
            // Binding paths in the XAML therefore resolve against this control's own properties
            // rather than an external view model.
            DataContext = this;
        }

        public string SmartModeLabel
        {
            get { return evvetiaTranslate.GetString("S_Label_SmartMode"); }
        }

        public BitmapImage SmartModeMapImage
        {
            get { return MyMainViewModel.Instance.SmartModeMapImage; }
        }

        public Brush SmartModeButtonBrush
        {
            get { return MyMainViewModel.Instance.SmartModeButtonBrush; }
        }

        public string SmartModeButtonText
        {
            get
            {
                // The button names the action rather than the state: with smart mode on, it reads
                // as the turn-off label, and with smart mode off, as the turn-on label.
                return MyMainViewModel.Instance.EnableSmartMode
                    ? evvetiaTranslate.GetString("S_Button_TurnOff")
                    : evvetiaTranslate.GetString("S_Button_TurnOn");
            }
        }

        public string SmartModeTip1
        {
            get { return evvetiaTranslate.GetString("S_Label_SmartMode_Tip1"); }
        }

        public string SmartModeTip2
        {
            get { return evvetiaTranslate.GetString("S_Label_SmartMode_Tip2"); }
        }

        #region 返回按钮

        /// <summary>
        /// Marking the press as handled stops it from bubbling to parent elements. The capture
        /// taken here is released on mouse up or on leaving the element.
        /// </summary>
        private void TipBackClick(MouseButtonEventArgs e)
        {
            CaptureMouse();
            e.Handled = true;
        }

        private void TipBackReleased()
        {
            ReleaseMouseCapture();
        }


        private void Image_MouseDown(object sender, MouseButtonEventArgs e)
        {
            TipBackClick(e);
        }

        private void Image_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // The page is left first, and the mouse capture is released afterwards.
            MainViewController.Instance.LeaveFilterPage();
            TipBackReleased();
        }

        private void BackArrow_MouseEnter(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Hand;

            // The pack URI is built from the executing assembly's name, so the hover image is
            // loaded from this assembly's own resources.
            BackArrow.Source = new BitmapImage(new Uri("pack://application:,,,/" + Assembly.GetExecutingAssembly().GetName().Name + ";component/Resources/CurrentLine_Btn_Return_Hover.png", UriKind.Absolute));
        }

        /// <summary>
        /// Leaving the element also releases the capture, so pressing and then dragging off the
        /// arrow leaves no capture held.
        /// </summary>
        private void Image_MouseLeave(object sender, MouseEventArgs e)
        {
            TipBackReleased();
            Mouse.OverrideCursor = Cursors.Arrow;

            BackArrow.Source = new BitmapImage(new Uri("pack://application:,,,/" + Assembly.GetExecutingAssembly().GetName().Name + ";component/Resources/CurrentLine_Btn_Return.png", UriKind.Absolute));
        }

        /// <summary>
        /// The label's handlers mirror the image's handlers, so either element works as the back
        /// button.
        /// </summary>
        private void Label_MouseDown(object sender, MouseButtonEventArgs e)
        {
            TipBackClick(e);
        }

        private void Label_MouseUp(object sender, MouseButtonEventArgs e)
        {
            MainViewController.Instance.LeaveFilterPage();
            TipBackReleased();
        }

        private void Label_MouseLeave(object sender, MouseEventArgs e)
        {
            TipBackReleased();
            Mouse.OverrideCursor = Cursors.Arrow;

            BackArrow.Source = new BitmapImage(new Uri("pack://application:,,,/" + Assembly.GetExecutingAssembly().GetName().Name + ";component/Resources/CurrentLine_Btn_Return.png", UriKind.Absolute));
        }

        /// <summary>
        /// Hovering the label swaps the arrow image too, so the arrow and its label highlight as
        /// one.
        /// </summary>
        private void LinesBackLabel_MouseEnter(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Hand;

            BackArrow.Source = new BitmapImage(new Uri("pack://application:,,,/" + Assembly.GetExecutingAssembly().GetName().Name + ";component/Resources/CurrentLine_Btn_Return_Hover.png", UriKind.Absolute));
        }

        #endregion

        private void SmartModeButton_Click(object sender, RoutedEventArgs e)
        {
            MainViewController.Instance.OnEnableSmartModeCommand();
        }

        /// <summary>
        /// Each UpdateTarget makes the binding re-read its source getter. The "?." skips any
        /// element that has no binding on that property.
        /// </summary>
        public void UpdateBindings()
        {
            Image_SmartModeMap.GetBindingExpression(Image.SourceProperty)?.UpdateTarget();
            SmartModeButton.GetBindingExpression(Button.BackgroundProperty)?.UpdateTarget();
            // BorderBrushProperty resolves through this UserControl's Control base, which is the
            // same dependency property the button uses.
            SmartModeButton.GetBindingExpression(BorderBrushProperty)?.UpdateTarget();
            Label_SmartMode.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
            LinesBackLabel.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
            Label_SmartModeTip1.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
            Label_SmartModeTip2.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
        }

        /// <summary>
        /// Mouse.OverrideCursor applies to the whole application, so each enter handler is paired
        /// with a leave handler that restores the arrow cursor.
        /// </summary>
        private void SmartModeButton_MouseEnter(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Hand;
        }

        private void SmartModeButton_MouseLeave(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Arrow;
        }
    }
}
