/*
 * Writes the Internet Settings values of the current user and then tells WinINet to reload them.
 * Any exception is swallowed, so callers get no sign that the proxy was not changed.
 */
using System;
using System.Runtime.InteropServices;
using cc.brirazo.evvetia.Model;
using Microsoft.Win32;

namespace cc.brirazo.evvetia.Controller
{
    /// <summary>
    /// Sets or clears the per-user Windows proxy: everything through 127.0.0.1:localPort while the
    /// proxy is enabled, nothing otherwise.
    /// </summary>
    public static class SystemProxy
    {
        private const string INTERNET_SETTINGS = @"Software\Microsoft\Windows\CurrentVersion\Internet Settings";
        private const int INTERNET_OPTION_SETTINGS_CHANGED = 39;
        private const int INTERNET_OPTION_REFRESH = 37;

        [DllImport("wininet.dll", SetLastError = true)]
        private static extern bool InternetSetOption(IntPtr hInternet, int dwOption, IntPtr lpBuffer, int dwBufferLength);

        public static void Update(Configuration config, bool forceDisable)
        {
            // Example: enabled true and forceDisable false turns the proxy on; enabled false or
            // forceDisable true turns it off.
            bool enabled = config.enabled && !forceDisable;
            try
            {
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(INTERNET_SETTINGS))
                {
                    if (enabled)
                    {
                        key.SetValue("ProxyServer", "127.0.0.1:" + config.localPort);
                        // The <local> entry makes host names without a dot bypass the proxy.
                        key.SetValue("ProxyOverride", "<local>");
                        key.SetValue("ProxyEnable", 1);
                    }
                    else
                    {
                        // Only ProxyEnable is cleared; the server and override values stay in the
                        // registry.
                        key.SetValue("ProxyEnable", 0);
                    }
                }
                // SETTINGS_CHANGED followed by REFRESH makes running WinINet users pick up the
                // registry change without a restart.
                InternetSetOption(IntPtr.Zero, INTERNET_OPTION_SETTINGS_CHANGED, IntPtr.Zero, 0);
                InternetSetOption(IntPtr.Zero, INTERNET_OPTION_REFRESH, IntPtr.Zero, 0);
            }
            catch (Exception)
            {
            }
        }
    }
}
