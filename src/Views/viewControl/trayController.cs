/*
 * Owns the application's notification-area icon. The constructor creates a TaskbarIcon, paints it
 * for the current screen DPI and wires the balloon and click events; the owner supplies the
 * context menu later through SetMenu. Clicks and balloon events are passed to the
 * MainViewController singleton rather than handled here. Tooltip text is built from localized
 * strings and the main view model's connection status, and every path that sets it cuts it to 63
 * characters. UpdateTrayIcon reads the controller's current configuration, so the controller must
 * be assigned before it runs, as the constructor does.
 */
using System;
using System.Drawing.Imaging;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Runtime.InteropServices;
using cc.brirazo.evvetia.Controller;
using cc.brirazo.evvetia.Util;
using cc.brirazo.evvetia.Properties;
using cc.brirazo.evvetia.Model;
using cc.brirazo.evvetia.Models;
using WpfAnimatedGif;
using Bitmap = System.Drawing.Bitmap;

namespace cc.brirazo.evvetia.Views.viewControl
{
    class trayController
    {
        public trayController(ShadowsocksController controller)
        {
            _controller = controller;
            _notifyIcon = new Hardcodet.Wpf.TaskbarNotification.TaskbarIcon();
            UpdateTrayIcon();
            // The icon starts without a menu; SetMenu attaches one afterwards.
            _notifyIcon.ContextMenu = null;
            _notifyIcon.TrayBalloonTipClicked += new RoutedEventHandler(notifyIcon1_BalloonTipClicked);
            // Left and double clicks go through small ICommand adapters, and both end at the same
            // MainViewController.OnTrayDoubleClick call.
            _notifyIcon.LeftClickCommand = new LeftClickCommand(this);
            _notifyIcon.DoubleClickCommand = new DoubleClickCommand(this);
            _notifyIcon.TrayBalloonTipClosed += _notifyIcon_BalloonTipClosed;
            controller.TrafficChanged += controller_TrafficChanged;
        }
        public void SetMenu(ContextMenu m)
        {
            _notifyIcon.ContextMenu = m;
        }
        public void Hide()
        {
            _notifyIcon.Visibility = Visibility.Hidden;
        }
        public void UpdateTrayIcon()
        {
            // Reads the horizontal DPI of the whole screen from a Graphics built on a null window
            // handle, then disposes that Graphics at once.
            var graphics = System.Drawing.Graphics.FromHwnd(IntPtr.Zero);
            var dpi = (int)graphics.DpiX;
            graphics.Dispose();
            icon_baseBitmap = null;
            Configuration config = _controller.GetCurrentConfiguration();
            bool enabled = true;
            bool global = config.global;
            if (enabled) {
                // Buckets by DPI: 96 (100% scaling) picks ss16, 97 to 120 such as 120 (125%) picks
                // ss20, and anything higher such as 144 picks ss24.
                if (dpi < 97) {
                    icon_baseBitmap = Resources.ss16;
                } else if (dpi < 121) {
                    icon_baseBitmap = Resources.ss20;
                } else {
                    icon_baseBitmap = Resources.ss24;
                }
            } else {
                if (dpi < 97) {
                    icon_baseBitmap = Resources.ss16_gray;
                } else if (dpi < 121) {
                    icon_baseBitmap = Resources.ss20_gray;
                } else {
                    icon_baseBitmap = Resources.ss24_gray;
                }
            }
            // getTrayIconByState returns its input unchanged, so the chosen resource bitmap is
            // what gets shown.
            icon_baseBitmap = getTrayIconByState(icon_baseBitmap, enabled, global);
            // GetHicon allocates a native icon handle that Icon.FromHandle wraps without taking
            // ownership, which is why the handle is passed to DestroyIcon after the icon is
            // assigned to the tray.
            icon_base = System.Drawing.Icon.FromHandle(icon_baseBitmap.GetHicon());
            targetIcon = icon_base;
            _notifyIcon.Icon = targetIcon;
            DestroyIcon(targetIcon.Handle);
        }
        public void UseIdleTooltip(){
            SetIconTipText(Localization.evvetiaTranslate.GetString("S_Tooltip_NotConnected"));
        }
        /// <summary>
        /// Keeps at most 63 characters: a 100-character string shows its first 63, while shorter
        /// text, including an empty string, passes through whole.
        /// </summary>
        public void SetIconTipText(string text)
        {
            _notifyIcon.ToolTipText = text.Substring(0, Math.Min(63, text.Length));
        }
        /// <summary>
        /// Builds a three-line tooltip of title, connection state and the server's line tip name; a
        /// null server, or a status outside the five listed cases, falls back to the idle text.
        /// </summary>
        public void SetIconTipText(IneServer server)
        {
            if (server == null){
                UseIdleTooltip();
                return;
            }
            string text = "";
            switch (MyMainViewModel.Instance.CurrentStatus){
                case ClientStatus.ELogSucceeded:
                case ClientStatus.EConnected:
                case ClientStatus.EConnecting:
                case ClientStatus.EDisconnecting:
                // Only EConnected and EConnecting get their own state label; ELogSucceeded,
                // EDisconnecting and EDisconnected all show the not-connected label.
                case ClientStatus.EDisconnected:
                    // VPN_State
                    text = Localization.evvetiaTranslate.GetString("S_Label_Title")+"\n" +
                        (MyMainViewModel.Instance.CurrentStatus == ClientStatus.EConnected? Localization.evvetiaTranslate.GetString("S_Tooltip_Connected"):
                        MyMainViewModel.Instance.CurrentStatus == ClientStatus.EConnecting? Localization.evvetiaTranslate.GetString("S_Tooltip_Connecting"):
                        Localization.evvetiaTranslate.GetString("S_Tooltip_NotConnected"))+"\n"+server.GetLineTipName();
                    // Same 63-character cap as SetIconTipText(string), applied directly here.
                    _notifyIcon.ToolTipText = text.Substring(0, Math.Min(63, text.Length));
                    return;
                default:
                    UseIdleTooltip();
                    return;
            }
            
        }
        /// <summary>
        /// Shows an info balloon with the localized welcome strings; clicking or closing it reaches
        /// the MainViewController handlers wired in the constructor.
        /// </summary>
        public void ShowFirstTrayIconTooltip()
        {
            _notifyIcon.ShowBalloonTip(Localization.evvetiaTranslate.GetString("S_Tooltip_WarmTip"), Localization.evvetiaTranslate.GetString("S_Tooltip_VpnIsHere"), Hardcodet.Wpf.TaskbarNotification.BalloonIcon.Info);
        }
        public void ShowBalloonTip(string title, string message)
        {
            _notifyIcon.ShowBalloonTip(title, message, Hardcodet.Wpf.TaskbarNotification.BalloonIcon.Info);
        }

        private Bitmap getTrayIconByState(Bitmap originIcon, bool enabled, bool global)
        {
            return originIcon;
        }

        /// <summary>
        /// Returns a new 64-bit ARGB bitmap the size of original, with original drawn at the origin
        /// and each overlay stretched to that size and drawn over it in array order, so later
        /// overlays cover earlier ones; with no overlays the result is a copy of original.
        /// </summary>
        private Bitmap AddBitmapOverlay(Bitmap original, params Bitmap[] overlays)
        {
            var bitmap = new Bitmap(original.Width, original.Height, PixelFormat.Format64bppArgb);

            var graphics = System.Drawing.Graphics.FromImage(bitmap);

            graphics.DrawImage(original, new System.Drawing.Point(0, 0));

            foreach (Bitmap overlay in overlays)
                graphics.DrawImage(new Bitmap(overlay, original.Size), new System.Drawing.Point(0, 0));

            graphics.Save();

            return bitmap;
        }

        private cc.brirazo.evvetia.Controller.ShadowsocksController _controller;
        private Hardcodet.Wpf.TaskbarNotification.TaskbarIcon _notifyIcon;

        /// <summary>
        /// Holds the bitmap chosen by the latest UpdateTrayIcon call; it is reset to null at the
        /// start of each call.
        /// </summary>
        Bitmap icon_baseBitmap;
        System.Drawing.Icon icon_base, icon_in, icon_out, icon_both, targetIcon;

        /// <summary>
        /// Win32 call that frees an icon handle such as the one GetHicon returns.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        static extern bool DestroyIcon(IntPtr handle);

        #region taray_functions
        /// <summary>
        /// Balloon clicks and closes are relayed to the MainViewController singleton.
        /// </summary>
        private void notifyIcon1_BalloonTipClicked(object sender, EventArgs e)
        {
            MainViewController.Instance.OnIconBallonTipClicked();
        }
        private void _notifyIcon_BalloonTipClosed(object sender, EventArgs e)
        {
            MainViewController.Instance.OnIconBalloonTipClosed();
        }
        private void controller_TrafficChanged(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// Left-click path; it calls the same controller method as a double click, so both gestures
        /// act the same.
        /// </summary>
        private void notifyIcon1_Click(object sender, MouseEventArgs e)
        {
            MainViewController.Instance.OnTrayDoubleClick();
            return;
        }
        private void notifyIcon1_DoubleClick(object sender, MouseEventArgs e)
        {
            MainViewController.Instance.OnTrayDoubleClick();
        }
        /// <summary>
        /// Adapts the TaskbarIcon's left-click command to notifyIcon1_Click; CanExecute always
        /// returns true, and null sender and arguments are passed because the handler reads
        /// neither.
        /// </summary>
        private class LeftClickCommand : ICommand
        {
            trayController _parent;
            public LeftClickCommand(trayController c)
            {
                _parent = c;
            }
            #region ICommand 成员
            public bool CanExecute(object parameter) { return true; }
            public event EventHandler CanExecuteChanged;
            protected virtual void OnCanExecuteChanged()
            {
                CanExecuteChanged?.Invoke(this, EventArgs.Empty);
            }
            public void Execute(object parameter)
            {
                _parent.notifyIcon1_Click(null, null);
            }
            #endregion
        }
        /// <summary>
        /// Same adapter for the double-click command, forwarding to notifyIcon1_DoubleClick.
        /// </summary>
        private class DoubleClickCommand : ICommand
        {
            trayController _parent;
            public DoubleClickCommand(trayController c)
            {
                _parent = c;
            }
            #region ICommand 成员
            public bool CanExecute(object parameter) { return true; }
            public event EventHandler CanExecuteChanged;
            public void Execute(object parameter)
            {
                _parent.notifyIcon1_DoubleClick(null, null);
            }
            #endregion
        }
        #endregion
    }
}
