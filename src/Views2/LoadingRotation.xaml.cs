using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace cc.brirazo.evvetia.Views2
{
    /// <summary>
    /// A spinning ring shown while something loads.
    /// </summary>
    public partial class LoadingRotation : UserControl
    {
        public LoadingRotation()
        {
            InitializeComponent();
        }

        public void SetColor(Color c)
        {
            Ellipse_Ring.Stroke = new SolidColorBrush(c);
        }

        public void SetThickness(double t)
        {
            Ellipse_Ring.StrokeThickness = t;
        }

        public void StartAnimation()
        {
            DoubleAnimation rotation = new DoubleAnimation(0, 360, new Duration(TimeSpan.FromSeconds(1)))
            {
                RepeatBehavior = RepeatBehavior.Forever
            };
            Rotate_Ring.BeginAnimation(RotateTransform.AngleProperty, rotation);
        }

        /// <summary>
        /// A null animation removes the running one and leaves the ring at rest.
        /// </summary>
        public void StopAnimation()
        {
            Rotate_Ring.BeginAnimation(RotateTransform.AngleProperty, null);
        }
    }
}
