// Stand-in for Hardcodet.NotifyIcon.Wpf: only the members evvetia calls. It puts no icon in the
// tray; the icon, tooltip and commands are kept, balloon tips are shown nowhere.
using System.Windows;
using System.Windows.Input;

namespace Hardcodet.Wpf.TaskbarNotification
{
    public enum BalloonIcon
    {
        None,
        Info,
        Warning,
        Error
    }

    /// <summary>A tray icon: a FrameworkElement so that ContextMenu and Visibility come from the base.</summary>
    public class TaskbarIcon : FrameworkElement
    {
        public static readonly RoutedEvent TrayBalloonTipClickedEvent = EventManager.RegisterRoutedEvent(
            "TrayBalloonTipClicked", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(TaskbarIcon));

        public static readonly RoutedEvent TrayBalloonTipClosedEvent = EventManager.RegisterRoutedEvent(
            "TrayBalloonTipClosed", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(TaskbarIcon));

        public System.Drawing.Icon Icon { get; set; }

        public string ToolTipText { get; set; }

        public ICommand LeftClickCommand { get; set; }

        public ICommand DoubleClickCommand { get; set; }

        public event RoutedEventHandler TrayBalloonTipClicked
        {
            add { AddHandler(TrayBalloonTipClickedEvent, value); }
            remove { RemoveHandler(TrayBalloonTipClickedEvent, value); }
        }

        public event RoutedEventHandler TrayBalloonTipClosed
        {
            add { AddHandler(TrayBalloonTipClosedEvent, value); }
            remove { RemoveHandler(TrayBalloonTipClosedEvent, value); }
        }

        public void ShowBalloonTip(string title, string message, BalloonIcon symbol)
        {
        }
    }
}
