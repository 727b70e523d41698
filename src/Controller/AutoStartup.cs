using System;
using System.Diagnostics;
using Microsoft.Win32;

namespace cc.brirazo.evvetia.Controller
{
    /// <summary>
    /// The HKCU Run entry that starts the client at logon with -autorun.
    /// </summary>
    public static class AutoStartup
    {
        private const string RUN_KEY = @"Software\Microsoft\Windows\CurrentVersion\Run";
        private const string VALUE_NAME = "evvetia";

        private static string GetCommand()
        {
            return "\"" + Process.GetCurrentProcess().MainModule.FileName + "\" -autorun";
        }

        /// <summary>
        /// False when the registry could not be changed.
        /// </summary>
        public static bool Set(bool enabled)
        {
            try
            {
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(RUN_KEY))
                {
                    if (enabled)
                    {
                        key.SetValue(VALUE_NAME, GetCommand());
                    }
                    else
                    {
                        key.DeleteValue(VALUE_NAME, false);
                    }
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// True when the Run entry starts this executable.
        /// </summary>
        public static bool Check()
        {
            try
            {
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(RUN_KEY))
                {
                    return key != null && GetCommand().Equals(key.GetValue(VALUE_NAME) as string, StringComparison.OrdinalIgnoreCase);
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
