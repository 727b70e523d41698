/*
 * Starts Win32 window flashing for a WPF window through FlashWindowEx, running the call on the
 * application's dispatcher thread so it can be requested from any thread.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace cc.brirazo.evvetia.Views
{
    /// <summary>
    /// Flashes the caption and taskbar button of a window of the application until it comes to
    /// the foreground.
    /// </summary>
    public class FlashWindowHelper
    {
        [StructLayout(LayoutKind.Sequential)]
        private struct FLASHWINFO
        {
            public uint cbSize;
            public IntPtr hwnd;
            public uint dwFlags;
            public uint uCount;
            public uint dwTimeout;
        }

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool FlashWindowEx(ref FLASHWINFO pwfi);

        /// <summary>
        /// Win32 flag values: FLASHW_ALL covers caption and taskbar button, and FLASHW_TIMERNOFG
        /// ties the end of the flashing to foreground activation.
        /// </summary>
        private const uint FLASHW_ALL = 3;
        private const uint FLASHW_TIMERNOFG = 12;

        private Application _application;

        public FlashWindowHelper(Application app)
        {
            _application = app;
        }

        public void FlashWindow(Window w)
        {
            // Invoke is synchronous, so the flash has been started when this method returns.
            _application.Dispatcher.Invoke(new Action(delegate
            {
                IntPtr hwnd = new WindowInteropHelper(w).Handle;
                // dwTimeout 0 uses the cursor blink rate; with FLASHW_TIMERNOFG the maximal uCount
                // lets only activation end the flashing.
                FLASHWINFO info = new FLASHWINFO
                {
                    hwnd = hwnd,
                    dwFlags = FLASHW_ALL | FLASHW_TIMERNOFG,
                    uCount = uint.MaxValue,
                    dwTimeout = 0
                };
                // FlashWindowEx requires cbSize to hold the marshalled size of the struct.
                info.cbSize = (uint)Marshal.SizeOf(info);
                FlashWindowEx(ref info);
            }));
        }
    }
}
