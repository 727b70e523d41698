// Stand-in for WpfAnimatedGif: only the members evvetia calls. It decodes the frames of the GIF
// given as AnimatedSource and shows them one after another, looping, with each frame's delay;
// the controller reports every frame change and can be sent to a frame.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

[assembly: XmlnsDefinition("http://wpfanimatedgif.codeplex.com", "WpfAnimatedGif")]

namespace WpfAnimatedGif
{
    public static class ImageBehavior
    {
        public static readonly RoutedEvent AnimationLoadedEvent = EventManager.RegisterRoutedEvent(
            "AnimationLoaded", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ImageBehavior));

        public static readonly DependencyProperty AnimatedSourceProperty =
            DependencyProperty.RegisterAttached("AnimatedSource", typeof(ImageSource), typeof(ImageBehavior), new PropertyMetadata(null, OnAnimatedSourceChanged));

        private static readonly DependencyProperty AnimationControllerProperty =
            DependencyProperty.RegisterAttached("AnimationController", typeof(ImageAnimationController), typeof(ImageBehavior), new PropertyMetadata(null));

        public static ImageSource GetAnimatedSource(Image obj)
        {
            return (ImageSource)obj.GetValue(AnimatedSourceProperty);
        }

        public static void SetAnimatedSource(Image obj, ImageSource value)
        {
            obj.SetValue(AnimatedSourceProperty, value);
        }

        public static void AddAnimationLoadedHandler(DependencyObject d, RoutedEventHandler handler)
        {
            (d as UIElement)?.AddHandler(AnimationLoadedEvent, handler);
        }

        public static ImageAnimationController GetAnimationController(Image imageControl)
        {
            var controller = (ImageAnimationController)imageControl.GetValue(AnimationControllerProperty);
            if (controller == null)
            {
                controller = new ImageAnimationController(imageControl);
                imageControl.SetValue(AnimationControllerProperty, controller);
            }
            return controller;
        }

        private static void OnAnimatedSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var image = d as Image;
            var bitmap = e.NewValue as BitmapImage;
            // Only a non-null BitmapImage is taken, and Load decodes it through its UriSource. In
            // this stub, a stream-based BitmapImage or any other ImageSource type is not shown,
            // while WpfAnimatedGif also animates those.
            if (image == null || bitmap == null)
            {
                return;
            }
            GetAnimationController(image).Load(bitmap);
            image.RaiseEvent(new RoutedEventArgs(AnimationLoadedEvent, image));
        }
    }

    public class ImageAnimationController
    {
        private readonly Image _image;
        private readonly DispatcherTimer _timer = new DispatcherTimer();
        private readonly List<BitmapSource> _frames = new List<BitmapSource>();
        private readonly List<TimeSpan> _delays = new List<TimeSpan>();

        internal ImageAnimationController(Image image)
        {
            _image = image;
            _timer.Tick += (sender, e) => GotoFrame((CurrentFrame + 1) % _frames.Count);
        }

        public int CurrentFrame { get; private set; }

        public event EventHandler CurrentFrameChanged;

        internal void Load(BitmapImage bitmap)
        {
            _timer.Stop();
            _frames.Clear();
            _delays.Clear();
            var decoder = BitmapDecoder.Create(bitmap.UriSource, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
            foreach (BitmapFrame frame in decoder.Frames)
            {
                _frames.Add(frame);
                var metadata = frame.Metadata as BitmapMetadata;
                object delay = metadata != null && metadata.ContainsQuery("/grctlext/Delay") ? metadata.GetQuery("/grctlext/Delay") : null;
                _delays.Add(TimeSpan.FromMilliseconds(Math.Max(20, Convert.ToInt32(delay ?? 10) * 10)));
            }
            CurrentFrame = 0;
            _image.Source = _frames.Count > 0 ? _frames[0] : bitmap;
            Play();
        }

        public void GotoFrame(int index)
        {
            if (index < 0 || index >= _frames.Count)
            {
                return;
            }
            _image.Source = _frames[index];
            _timer.Interval = _delays[index];
            if (index != CurrentFrame)
            {
                CurrentFrame = index;
                CurrentFrameChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public void Play()
        {
            if (_frames.Count > 1)
            {
                _timer.Interval = _delays[CurrentFrame];
                _timer.Start();
            }
        }
    }
}
