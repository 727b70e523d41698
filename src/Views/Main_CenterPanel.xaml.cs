/*
 * Code-behind for a panel that starts the tunnel when a round button is clicked and keeps an
 * animated GIF showing the frame the shared view model picks. Click and pointer events are
 * hit-tested against the circle drawn by Border_CircleTest. Once the GIF loads, its animation
 * controller is hooked so each frame change is reported to the view model, which can redirect
 * playback to another frame.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WpfAnimatedGif;

namespace cc.brirazo.evvetia.Views
{
    public partial class Main_CenterPanel : UserControl, INotifyPropertyChanged
    {
        private ImageAnimationController _controller;


        #region --- implement INotifyPropertyChanged ---

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }


        #endregion

        public Main_CenterPanel()
        {
            InitializeComponent();
            DataContext = MyMainViewModel.Instance;
        }

        /// <summary>
        /// A point counts as inside when its squared distance from the centre is at most half-width
        /// times half-height; for a 100x100 border, (50,10) gives 1600 &lt;= 2500 (true) and
        /// (90,90) gives 3200 (false). If Width or Height is unset (NaN), every comparison fails
        /// and the result is false.
        /// </summary>
        private bool IsInRoundBorder(Point pos, Border circle)
        {
            if ((pos.X >= 0) && (pos.X <= circle.Width) && (pos.Y >= 0) && (pos.Y <= circle.Height))
            {
                var radiusX = circle.Width / 2;
                var radiusY = circle.Height / 2;
                double dDeltaX = pos.X - radiusX;

                double dDeltaY = pos.Y - radiusY;
                if (dDeltaX * dDeltaX + dDeltaY * dDeltaY <= radiusX * radiusY)
                    return true;
            }
            return false;
        }
        
        private void button_start_Click(object sender, RoutedEventArgs e)
        {
            // Reading the pointer here means clicks on the button's square corners outside the
            // circle do nothing.
            Point pos = Mouse.GetPosition(Border_CircleTest);
            if (IsInRoundBorder(pos, Border_CircleTest))
            {
                MainViewController.Instance.OnEnableTunnelCommand(false, false);
            }
        }

        private void button_start_MouseEnter(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Hand;
        }

        private void button_start_MouseLeave(object sender, MouseEventArgs e)
        {
            // OverrideCursor applies to the whole application, so it has to be cleared when the
            // pointer leaves.
            Mouse.OverrideCursor = null;
        }

        private void Button_start_OnMouseMove(object sender, MouseEventArgs e)
        {
            // The hand cursor shows only over the round part, so it is re-checked on every move.
            Point pos = e.GetPosition(Border_CircleTest);
            if (IsInRoundBorder(pos, Border_CircleTest))
            {
                Mouse.OverrideCursor = Cursors.Hand;
            }
            else
            {
                Mouse.OverrideCursor = null;
            }
        }


        public void UpdateBindings()
        {
            // Re-reads the label text from its binding source; the null-conditional skips the call
            // when no binding is set.
            label_disconnect.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
        }

        private void Main_CenterPanel_OnLoaded(object sender, RoutedEventArgs e)
        {
        }

        private void Image_StatusAnimation_OnAnimationCompleted(object sender, RoutedEventArgs e)
        {
            MyMainViewModel.Instance.OnStatusAnimationCompleted();
            // After a cycle ends, the view model picks the frame to resume from before playback
            // restarts.
            _controller.GotoFrame(MyMainViewModel.Instance.StatusAnimationCurrentFrame);
            _controller.Play();
        }

        void ControllerCurrentFrameChanged(object sender, EventArgs e)
        {
            // The controller may not be cached yet, so it is fetched on first use.
            if (_controller == null)
            {
                _controller = ImageBehavior.GetAnimationController(Image_StatusAnimation);
            }
            if (_controller.CurrentFrame >= 0)
            {
                MyMainViewModel.Instance.OnStatusAnimatinFrameChanged(_controller.CurrentFrame);
                // When the view model chose a different frame than the one just shown, playback
                // jumps there.
                if (_controller.CurrentFrame != MyMainViewModel.Instance.StatusAnimationCurrentFrame)
                {
                    _controller.GotoFrame(MyMainViewModel.Instance.StatusAnimationCurrentFrame);
                }
            }
        }

        private void Image_StatusAnimation_OnAnimationLoaded(object sender, RoutedEventArgs e)
        {
            _controller = ImageBehavior.GetAnimationController(Image_StatusAnimation);
            if (_controller != null)
            {
                // Hooked before the idle animation starts so its first frame changes are reported.
                _controller.CurrentFrameChanged += ControllerCurrentFrameChanged;
            }
            
            MyMainViewModel.Instance.StartIdleAnimation();
        }
    }
}
