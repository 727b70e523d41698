// Stand-in for WpfAnimatedGif: only the members evvetia calls. It plays no GIF; the controller
// keeps the frame it is sent to, so the program's own frame bookkeeping runs as written.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://wpfanimatedgif.codeplex.com", "WpfAnimatedGif")]

namespace WpfAnimatedGif
{
    public static class ImageBehavior
    {
        public static readonly RoutedEvent AnimationLoadedEvent = EventManager.RegisterRoutedEvent(
            "AnimationLoaded", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ImageBehavior));

        private static readonly DependencyProperty AnimationControllerProperty =
            DependencyProperty.RegisterAttached("AnimationController", typeof(ImageAnimationController), typeof(ImageBehavior), new PropertyMetadata(null));

        public static void AddAnimationLoadedHandler(DependencyObject d, RoutedEventHandler handler)
        {
            var element = d as UIElement;
            if (element != null)
            {
                element.AddHandler(AnimationLoadedEvent, handler);
            }
        }

        public static void RemoveAnimationLoadedHandler(DependencyObject d, RoutedEventHandler handler)
        {
            var element = d as UIElement;
            if (element != null)
            {
                element.RemoveHandler(AnimationLoadedEvent, handler);
            }
        }

        public static ImageAnimationController GetAnimationController(Image imageControl)
        {
            var controller = (ImageAnimationController)imageControl.GetValue(AnimationControllerProperty);
            if (controller == null)
            {
                controller = new ImageAnimationController();
                imageControl.SetValue(AnimationControllerProperty, controller);
            }
            return controller;
        }
    }

    public class ImageAnimationController
    {
        public int CurrentFrame { get; private set; }

        public event EventHandler CurrentFrameChanged;

        public void GotoFrame(int index)
        {
            if (index != CurrentFrame)
            {
                CurrentFrame = index;
                CurrentFrameChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public void Play()
        {
        }
    }
}
