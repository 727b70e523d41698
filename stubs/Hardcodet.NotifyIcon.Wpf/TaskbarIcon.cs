// Stand-in for Hardcodet.NotifyIcon.Wpf: only the members evvetia calls, built on the Windows Forms
// NotifyIcon. It shows the icon and tooltip in the tray, runs LeftClickCommand on a left click and
// DoubleClickCommand on a double click, opens the WPF ContextMenu at the mouse on a right click, shows
// balloon tips and raises TrayBalloonTipClicked / TrayBalloonTipClosed for them, and hides the icon
// when Visibility is not Visible.
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using Forms = System.Windows.Forms;

namespace Hardcodet.Wpf.TaskbarNotification
{
    public enum BalloonIcon
    {
        Info
    }

    /// <summary>A tray icon: a FrameworkElement so that ContextMenu and Visibility come from the base.</summary>
    public class TaskbarIcon : FrameworkElement
    {
        private readonly Forms.NotifyIcon _icon = new Forms.NotifyIcon();

        private System.Drawing.Icon _shownIcon;

        public TaskbarIcon()
        {
            _icon.MouseClick += (sender, e) => OnMouse(e, LeftClickCommand);
            _icon.MouseDoubleClick += (sender, e) => OnMouse(e, DoubleClickCommand);
            _icon.BalloonTipClicked += (sender, e) => RaiseEvent(new RoutedEventArgs(TrayBalloonTipClickedEvent, this));
            _icon.BalloonTipClosed += (sender, e) => RaiseEvent(new RoutedEventArgs(TrayBalloonTipClosedEvent, this));
            _icon.Visible = true;
        }

        public static readonly RoutedEvent TrayBalloonTipClickedEvent = EventManager.RegisterRoutedEvent(
            "TrayBalloonTipClicked", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(TaskbarIcon));

        public static readonly RoutedEvent TrayBalloonTipClosedEvent = EventManager.RegisterRoutedEvent(
            "TrayBalloonTipClosed", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(TaskbarIcon));

        /// <summary>The tray keeps a copy, so the caller may destroy its own handle after setting it.</summary>
        public System.Drawing.Icon Icon
        {
            get { return _shownIcon; }
            set
            {
                System.Drawing.Icon replaced = _shownIcon;
                _shownIcon = value == null ? null : (System.Drawing.Icon)value.Clone();
                _icon.Icon = _shownIcon;
                replaced?.Dispose();
            }
        }

        public string ToolTipText
        {
            get { return _icon.Text; }
            set { _icon.Text = value; }
        }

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
            _icon.ShowBalloonTip(10000, title, message, Forms.ToolTipIcon.Info);
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.Property == VisibilityProperty)
            {
                _icon.Visible = Visibility == Visibility.Visible;
            }
        }

        private void OnMouse(Forms.MouseEventArgs e, ICommand command)
        {
            if (e.Button == Forms.MouseButtons.Right)
            {
                if (e.Clicks == 1 && ContextMenu != null)
                {
                    ContextMenu.Placement = PlacementMode.MousePoint;
                    ContextMenu.IsOpen = true;
                    // The menu closes on a click elsewhere only when its window is in front.
                    HwndSource source = PresentationSource.FromVisual(ContextMenu) as HwndSource;
                    if (source != null)
                    {
                        SetForegroundWindow(source.Handle);
                    }
                }
            }
            else if (e.Button == Forms.MouseButtons.Left && command != null && command.CanExecute(null))
            {
                command.Execute(null);
            }
        }

        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);
    }
}
