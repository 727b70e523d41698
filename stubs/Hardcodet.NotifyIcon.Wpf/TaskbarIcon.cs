// Stand-in for Hardcodet.NotifyIcon.Wpf: only the members evvetia calls. It puts no icon in the
// tray; the icon, tooltip and commands are kept, balloon tips are shown nowhere.
using System.Windows;
using System.Windows.Input;

namespace Hardcodet.Wpf.TaskbarNotification
{
    public enum BalloonIcon
    {
        Info
    }

    /// <summary>A tray icon: a FrameworkElement so that ContextMenu and Visibility come from the base.</summary>
    public class TaskbarIcon : FrameworkElement
    {
        public System.Drawing.Icon Icon { get; set; }

        public string ToolTipText { get; set; }

        public ICommand LeftClickCommand { get; set; }

        public ICommand DoubleClickCommand { get; set; }

        /// <summary>No balloon is shown, so the balloon events never fire.</summary>
        public event RoutedEventHandler TrayBalloonTipClicked
        {
            add { }
            remove { }
        }

        public event RoutedEventHandler TrayBalloonTipClosed
        {
            add { }
            remove { }
        }

        public void ShowBalloonTip(string title, string message, BalloonIcon symbol)
        {
        }
    }
}
