using System;
using System.Net.NetworkInformation;
using cc.brirazo.evvetia.Controller;
using cc.brirazo.evvetia.Model;

namespace cc.brirazo.evvetia.Myga
{
    /// <summary>
    /// Identity of this machine for logins and events: the MAC of the first working network
    /// adapter and a UUID kept in the settings. The action tracking service is not part of this
    /// program, so actions are sent nowhere.
    /// </summary>
    public class GaManager
    {
        private static GaManager _instance;
        public static GaManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new GaManager();
                }
                return _instance;
            }
        }

        public string UsingMac { get; private set; }
        public string UsingUUID { get; private set; }

        private GaManager()
        {
            UsingMac = ReadMac();
        }

        /// <summary>
        /// Takes the UUID saved in the settings; on the first run a new one is made and saved.
        /// </summary>
        public void Init(string userGuid)
        {
            if (string.IsNullOrEmpty(userGuid))
            {
                userGuid = Guid.NewGuid().ToString();
                Configuration config = ShadowsocksController.Instance.GetCurrentConfiguration();
                lock (config)
                {
                    config.evvetia_userGuid = userGuid;
                }
                ShadowsocksController.Instance.Save();
            }
            UsingUUID = userGuid;
        }

        public void Action(string action)
        {
        }

        /// <summary>
        /// Same adapter choice as VisitorManager: up, not virtual or pseudo, with an address. The
        /// MAC is given as 12 hex digits, or "" when there is no such adapter.
        /// </summary>
        private static string ReadMac()
        {
            try
            {
                foreach (NetworkInterface adapter in NetworkInterface.GetAllNetworkInterfaces())
                {
                    string mac = adapter.GetPhysicalAddress().ToString();
                    if (adapter.OperationalStatus == OperationalStatus.Up
                        && !adapter.Description.Contains("Virtual")
                        && !adapter.Description.Contains("Pseudo")
                        && mac != "")
                    {
                        return mac;
                    }
                }
            }
            catch (Exception)
            {
            }
            return "";
        }
    }
}
