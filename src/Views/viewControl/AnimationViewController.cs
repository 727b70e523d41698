using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace cc.brirazo.evvetia.Views.viewControl
{
    /// <summary>
    /// Slides the lines page and the filter page over the home page of the main window. When a
    /// slide ends, the controller is told the new container status, which unlocks its commands.
    /// </summary>
    class AnimationViewController
    {
        private static readonly Duration SlideDuration = new Duration(TimeSpan.FromMilliseconds(300));

        private MainViewController _controller;

        public AnimationViewController(MainViewController controller)
        {
            _controller = controller;
        }

        public void EnterLinesPage(MainWindow w, int newStatus, Action completion)
        {
            SlideIn(w, w.Page_Lines, newStatus, completion);
        }

        public void LeaveLinesPage(MainWindow w, int newStatus)
        {
            SlideOut(w, w.Page_Lines, newStatus);
        }

        public void EnterFilterPage(MainWindow w, int newStatus)
        {
            SlideIn(w, w.Page_Filter, newStatus, null);
        }

        public void LeaveFilterPage(MainWindow w, int newStatus)
        {
            SlideOut(w, w.Page_Filter, newStatus);
        }

        /// <summary>
        /// The page comes in from the right edge of the centre canvas and ends at its left edge.
        /// </summary>
        private void SlideIn(MainWindow w, FrameworkElement page, int newStatus, Action completion)
        {
            double width = w.MainCenterCanvas.ActualWidth;
            page.Width = width;
            page.Visibility = Visibility.Visible;
            DoubleAnimation slide = new DoubleAnimation(width, 0, SlideDuration)
            {
                EasingFunction = new QuadraticEase() { EasingMode = EasingMode.EaseOut }
            };
            slide.Completed += (object sender, EventArgs e) =>
            {
                _controller.mainAnimationDone(newStatus);
                completion?.Invoke();
            };
            page.BeginAnimation(Canvas.LeftProperty, slide);
        }

        /// <summary>
        /// The page leaves to the right and is collapsed once out of sight.
        /// </summary>
        private void SlideOut(MainWindow w, FrameworkElement page, int newStatus)
        {
            double width = w.MainCenterCanvas.ActualWidth;
            DoubleAnimation slide = new DoubleAnimation(0, width, SlideDuration)
            {
                EasingFunction = new QuadraticEase() { EasingMode = EasingMode.EaseIn }
            };
            slide.Completed += (object sender, EventArgs e) =>
            {
                page.Visibility = Visibility.Collapsed;
                _controller.mainAnimationDone(newStatus);
            };
            page.BeginAnimation(Canvas.LeftProperty, slide);
        }
    }
}
