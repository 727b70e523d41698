/*
 * Keeps one Configuration object for the whole client and is the only path through which its
 * values change. Each setter runs its change through Change, which edits the object under a lock
 * on it and then saves the whole configuration. Readers return fields straight from the same
 * object; only the message readers also lock it. The system proxy follows two inputs, the saved
 * enabled flag and the unsaved _tunnelStarted flag, and is rewritten through SystemProxy whenever
 * either changes. The constructor must run before Instance is used, since it is what sets
 * Instance.
 */
using System;
using System.Collections.Generic;
using cc.brirazo.evvetia.Controller.evvetia.login;
using cc.brirazo.evvetia.Model;
using cc.brirazo.evvetia.Models;

namespace cc.brirazo.evvetia.Controller
{
    /// <summary>
    /// Owns the settings: loads them when created, writes them back on Save() and whenever one of
    /// the setters below changes one, and keeps the system proxy in step with the tunnel.
    /// </summary>
    public class ShadowsocksController
    {
        /// <summary>
        /// Set only by the constructor, so it is null until a controller is built and then points
        /// to the latest one.
        /// </summary>
        public static ShadowsocksController Instance { get; private set; }

        /// <summary>
        /// The same object is handed out by GetCurrentConfiguration and used as the lock for every
        /// change, so holders of it see later changes in place.
        /// </summary>
        private Configuration _config;
        /// <summary>
        /// Not part of the saved configuration; it starts false and only ToggleStartTunnel and Stop
        /// change it.
        /// </summary>
        private bool _tunnelStarted;

        /// <summary>
        /// Nothing in this client measures traffic, so this is never raised.
        /// </summary>
        public event EventHandler TrafficChanged;

        public ShadowsocksController()
        {
            _config = Configuration.Load();
            Instance = this;
        }

        public Configuration GetCurrentConfiguration()
        {
            return _config;
        }

        public void Save()
        {
            Configuration.Save(_config);
        }

        /// <summary>
        /// The change is applied under the lock, and the save follows outside it; every call writes
        /// the whole configuration, even when the value did not change.
        /// </summary>
        private void Change(Action<Configuration> change)
        {
            lock (_config)
            {
                change(_config);
            }
            Save();
        }

        #region proxy and tunnel
        /// <summary>
        /// The system proxy is on only while the tunnel runs, the proxy is enabled and the caller
        /// does not force it off.
        /// </summary>
        private void UpdateSystemProxy(bool forceDisable)
        {
            // Example: enabled true, tunnel started, forceDisable false gives Update a false and
            // the proxy goes on; the same call before the tunnel starts passes true and the proxy
            // goes off.
            SystemProxy.Update(_config, forceDisable || !_tunnelStarted);
        }

        public void ToggleEnable(bool enabled, bool forceDisable)
        {
            // The flag is saved first, so the proxy update below reads the new value.
            Change(c => c.enabled = enabled);
            UpdateSystemProxy(forceDisable);
        }

        public void ToggleStartTunnel(bool start, bool forceDisable)
        {
            // Only the in-memory flag changes here; nothing is written to the configuration.
            _tunnelStarted = start;
            UpdateSystemProxy(forceDisable);
        }

        public void ToggleGlobal(bool global)
        {
            Change(c => c.global = global);
        }

        public void SetVpnMode(int mode)
        {
            Change(c => c.evvetia_vpnMode = mode);
        }

        public void Stop()
        {
            _tunnelStarted = false;
            // Passing true turns the proxy off whatever enabled holds, while the saved enabled
            // flag itself stays as it was.
            SystemProxy.Update(_config, true);
        }

        /// <summary>
        /// The v2ray core makes every smart-mode route choice itself, so the controller keeps no
        /// smart proxies of its own and there is nothing to clear here.
        /// </summary>
        public void ClearSmartProxies()
        {
        }
        #endregion

        #region account
        public void SetLoginTable(IneVpnLoginTable table)
        {
            Change(c => c.evvetia_loginTable = table);
        }

        /// <summary>
        /// The only caller is the manual login, so the id and password are also its manual ones.
        /// </summary>
        public void SetSecurities(string userid, string password, bool rememberPassword)
        {
            Change(c =>
            {
                // The chained assignment stores the same id in both the current and the manual
                // field; the password line below does the same.
                c.evvetia_userid = c.evvetia_manualUserId = userid;
                c.evvetia_password = c.evvetia_manualPassword = password;
                c.evvetia_rememberPassword = rememberPassword;
            });
        }

        public void ToggleRememberPassword(bool rememberPassword)
        {
            Change(c =>
            {
                c.evvetia_rememberPassword = rememberPassword;
                if (!rememberPassword)
                {
                    // Turning remembering off wipes both stored passwords before the save; turning
                    // it on keeps whatever is already stored.
                    c.evvetia_password = c.evvetia_manualPassword = "";
                }
            });
        }

        public void SaveUsingLanguage(string lang)
        {
            Change(c => c.evvetia_lang = lang);
        }

        public DateTime GetLastEmailVerifyTime()
        {
            return _config.evvetia_lastEmailVerifyTime;
        }

        public void SaveEmailVerifyTime(DateTime time)
        {
            Change(c => c.evvetia_lastEmailVerifyTime = time);
        }

        public void SaveTDSContent(string content)
        {
            Change(c => c.evvetia_tdsContent = content);
        }
        #endregion

        #region lines
        /// <summary>
        /// The server list and the local port change in one locked step and are saved once;
        /// localPort is the port SystemProxy puts after 127.0.0.1.
        /// </summary>
        public void SetServers(List<Server> servers, int localPort)
        {
            Change(c =>
            {
                c.configs = servers;
                c.localPort = localPort;
            });
        }

        public void SetServerGroups(List<ServerGroup> groups)
        {
            Change(c => c.configGroups = groups);
        }

        public void SetModeRules(Dictionary<string, string> smartModeRules, Dictionary<string, string> defaultModeRules)
        {
            Change(c =>
            {
                // Copies are stored, so later changes to the caller's dictionaries do not reach
                // the saved configuration; the same holds for the filter rules and message lists
                // below.
                c.evvetia_v2SmartModeRules = new Dictionary<string, string>(smartModeRules);
                c.evvetia_v2DefaultModeRules = new Dictionary<string, string>(defaultModeRules);
            });
        }

        public void SelectServerIndex(int index)
        {
            // The index is stored as given; it is not checked against the length of configs.
            Change(c => c.index = index);
        }

        public void SetServerInited(bool inited)
        {
            Change(c => c.evvetia_serverInited = inited);
        }

        public bool GetAutoLine()
        {
            return _config.evvetia_useAutoServer;
        }

        public void SetAutoLine(bool useAuto)
        {
            Change(c => c.evvetia_useAutoServer = useAuto);
        }

        public void SetLineTarget(IneLineTarget.TargetTypeEnum targetType, string targetId)
        {
            Change(c =>
            {
                c.evvetia_lineTargetType = targetType;
                c.evvetia_lineTargetId = targetId;
            });
        }

        public void SetLastConnectedLine(string address, int port)
        {
            Change(c =>
            {
                c.evvetia_lastConnectedServer = address;
                c.evvetia_lastConnectedPort = port;
            });
        }

        /// <summary>
        /// 1 when the line is the one connected last, otherwise 0.
        /// </summary>
        public long IsLastConnectedLine(string address, int port)
        {
            // The match is exact and case-sensitive on the address. Example: with "a",443 saved, a
            // call with "a",443 returns 1 and one with "a",80 returns 0.
            return (address == _config.evvetia_lastConnectedServer && port == _config.evvetia_lastConnectedPort) ? 1 : 0;
        }

        public void SetGetLineTime()
        {
            // The stamp is local time from DateTime.Now, not UTC.
            Change(c => c.evvetia_lastGetLineTime = DateTime.Now);
        }

        public int GetLinePageIndex()
        {
            return _config.evvetia_line_page_index;
        }

        public void SaveLinePageIndex(int index)
        {
            Change(c => c.evvetia_line_page_index = index);
        }

        public void SaveFilterRules(List<FilterRule> filterRules)
        {
            Change(c => c.evvetia_filterRules = new List<FilterRule>(filterRules));
        }

        /// <summary>
        /// Only ever sets the flag to true; nothing here clears it.
        /// </summary>
        public void SaveRunAppWindowShown()
        {
            Change(c => c.RunAppTipShown = true);
        }
        #endregion

        #region connections
        public DateTime GetLastConnectionDate()
        {
            return _config.evvetia_lastConnectionDate;
        }

        public void SetLastConnectionDate(DateTime date)
        {
            Change(c => c.evvetia_lastConnectionDate = date);
        }

        public int GetTodayConnectionCount()
        {
            return _config.evvetia_todayConnectionCount;
        }

        public void SetTodayConnectionCount(int count)
        {
            // The count is stored as given; nothing here resets it when the date changes.
            Change(c => c.evvetia_todayConnectionCount = count);
        }
        #endregion

        #region messages
        /// <summary>
        /// False when no messages have been kept yet.
        /// </summary>
        public bool GetMessageData(ref long userId, ref List<EvvetiaMessageQueryResponseTable.Message> systemMessages, ref List<EvvetiaMessageQueryResponseTable.Message> privateMessages)
        {
            lock (_config)
            {
                // When only one list is null, true is still returned and that list comes back as
                // null.
                if (_config.evvetia_systemMessages == null && _config.evvetia_privateMessages == null)
                {
                    return false;
                }
                userId = _config.evvetia_messageUserId;
                // These are the stored lists themselves, not copies.
                systemMessages = _config.evvetia_systemMessages;
                privateMessages = _config.evvetia_privateMessages;
                return true;
            }
        }

        public void SetMessageData(long userId, List<EvvetiaMessageQueryResponseTable.Message> systemMessages, List<EvvetiaMessageQueryResponseTable.Message> privateMessages)
        {
            Change(c =>
            {
                c.evvetia_messageUserId = userId;
                c.evvetia_systemMessages = new List<EvvetiaMessageQueryResponseTable.Message>(systemMessages);
                c.evvetia_privateMessages = new List<EvvetiaMessageQueryResponseTable.Message>(privateMessages);
            });
        }

        public List<long> GetReadSystemMessageId()
        {
            lock (_config)
            {
                // A copy is returned, so the caller may change it freely; a missing list gives an
                // empty one.
                return new List<long>(_config.evvetia_readSystemMessageIds ?? new List<long>());
            }
        }

        public void SaveReadSystemMessageId(long id)
        {
            Change(c =>
            {
                if (c.evvetia_readSystemMessageIds == null)
                {
                    c.evvetia_readSystemMessageIds = new List<long>();
                }
                // Ids are kept without duplicates; saving the same id twice leaves one entry.
                if (!c.evvetia_readSystemMessageIds.Contains(id))
                {
                    c.evvetia_readSystemMessageIds.Add(id);
                }
            });
        }
        #endregion

        #region coupons and orders
        public List<IneCoupon> GetCacheCoupons()
        {
            // Returns the stored list itself; SaveCacheCoupons replaces that list rather than
            // copying into it.
            return _config.evvetia_cacheCoupons;
        }

        public void SaveCacheCoupons(List<IneCoupon> coupons)
        {
            Change(c => c.evvetia_cacheCoupons = coupons);
        }

        public void SetCouponPageIndex(int index)
        {
            Change(c => c.evvetia_couponPageIndex = index);
        }

        public string GetFreeOrderId()
        {
            return _config.evvetia_freeOrderId;
        }

        public void SetFreeOrderId(string orderId)
        {
            Change(c => c.evvetia_freeOrderId = orderId);
        }

        public string GetVipOrderId()
        {
            return _config.evvetia_vipOrderId;
        }

        public void SetVipOrderId(string orderId)
        {
            Change(c => c.evvetia_vipOrderId = orderId);
        }
        #endregion

        #region cached images and updates
        public void SaveGetServerImageTime(byte[] data)
        {
            Change(c =>
            {
                // The image bytes and the time they were fetched are always saved together.
                c.evvetia_lastServerImageData = data;
                c.evvetia_lastGetServerImageTime = DateTime.Now;
            });
        }

        public void SaveGetBarcodeScanImageTime(byte[] data)
        {
            Change(c =>
            {
                c.evvetia_lastBarcodeScanImageData = data;
                c.evvetia_lastGetBarcodeScanImageTime = DateTime.Now;
            });
        }

        public void SaveIgnoredUpdates(List<string> ignoredUpdates)
        {
            // UpdateChecker.IsIgnored looks up installer urls in this list, so its entries are
            // urls.
            Change(c => c.evvetia_ingnoredUpdates = ignoredUpdates);
        }
        #endregion
    }
}
