/*
 * Holds every client setting as public fields and moves them to and from one JSON file with
 * Newtonsoft.Json. Callers get an instance from Load, change its fields and pass it to Save, which
 * rewrites the whole file. Load turns a read or parse failure into defaults instead of throwing.
 * Save drops I/O and access errors, so callers are not told when a write fails.
 */
using System;
using System.Collections.Generic;
using System.IO;
using cc.brirazo.evvetia.Controller.evvetia.login;
using cc.brirazo.evvetia.Models;
using cc.brirazo.evvetia.Util;
using Newtonsoft.Json;

namespace cc.brirazo.evvetia.Model
{
    /// <summary>
    /// The client's settings, kept as JSON in gui-config.json in Utils.GetConfPath(). A missing or
    /// unreadable file gives the defaults; a missing one is a first start.
    /// </summary>
    public class Configuration
    {
        private const string CONFIG_FILE = "gui-config.json";

        public List<Server> configs;
        public List<ServerGroup> configGroups;
        public int index;
        public bool global;
        public bool enabled;
        /// <summary>
        /// Field initializers also apply on load: Newtonsoft.Json builds the object through the
        /// default constructor and sets only the members present in the JSON, so a file without
        /// localPort still gives 11080.
        /// </summary>
        public int localPort = 11080;

        /// <summary>
        /// Hosts of the API, the web site and the downloads; empty means the defaults that
        /// MainViewController gives.
        /// </summary>
        public string ws_domain;
        public string www_domain;
        public string update_domain;

        public string service_qq;
        public string service_qq_group;
        public string autoConnectionLinesFree;
        public string autoConnectionLinesVip;
        public string autoConnectionLinesGroup;

        public bool RunAppTipShown;

        public bool evvetia_isFirstTime;
        public bool evvetia_alreadyStarted;
        public DateTime evvetia_lastStartupTime;
        public string evvetia_userGuid;
        public string evvetia_tdsContent;
        public string evvetia_lang;
        public string evvetia_httpDnsResult;

        public IneVpnLoginTable evvetia_loginTable;
        public string evvetia_userid;
        public string evvetia_password;
        public bool evvetia_rememberPassword;
        public string evvetia_manualUserId;
        public string evvetia_manualPassword;
        public DateTime evvetia_lastEmailVerifyTime;

        public int evvetia_vpnMode;
        public int evvetia_fakeVpnMode;

        public bool evvetia_serverInited;
        public bool evvetia_useAutoServer;
        public bool evvetia_useFreeServer;
        public IneLineTarget.TargetTypeEnum evvetia_lineTargetType;
        public string evvetia_lineTargetId;
        public string evvetia_lastConnectedServer;
        public int evvetia_lastConnectedPort;
        public DateTime evvetia_lastGetLineTime;
        public int evvetia_line_page_index;
        public Dictionary<string, string> evvetia_v2SmartModeRules;
        public Dictionary<string, string> evvetia_v2DefaultModeRules;
        public DateTime evvetia_lastCheckRuleTime;

        public List<FilterRule> evvetia_filterRules;

        public long evvetia_messageUserId;
        public List<EvvetiaMessageQueryResponseTable.Message> evvetia_systemMessages;
        public List<EvvetiaMessageQueryResponseTable.Message> evvetia_privateMessages;
        public List<long> evvetia_readSystemMessageIds;

        public List<IneCoupon> evvetia_cacheCoupons;
        public int evvetia_couponPageIndex;

        public string evvetia_freeOrderId;
        public string evvetia_vipOrderId;
        public DateTime evvetia_lastPayUpdateTime;
        public double evvetia_stripeExtra;
        public double evvetia_stripeRatio;
        public string evvetia_stripeExtraNote;
        public string evvetia_stripePublishKey;

        public DateTime evvetia_lastConnectionDate;
        public int evvetia_todayConnectionCount;

        public DateTime evvetia_lastGetServerImageTime;
        /// <summary>
        /// Byte arrays are written to JSON as base64 strings, so stored image data takes about a
        /// third more room in the settings file than its raw size.
        /// </summary>
        public byte[] evvetia_lastServerImageData;
        public DateTime evvetia_lastGetBarcodeScanImageTime;
        public byte[] evvetia_lastBarcodeScanImageData;

        public List<string> evvetia_ingnoredUpdates;

        private static string GetConfigFile()
        {
            return Path.Combine(Utils.GetConfPath(), CONFIG_FILE);
        }

        public static Configuration Load()
        {
            string file = GetConfigFile();
            // A missing file, including one in a missing folder, counts as the first start; this
            // is the only path here that sets evvetia_isFirstTime.
            if (!File.Exists(file))
            {
                return new Configuration() { evvetia_isFirstTime = true };
            }
            try
            {
                // A file holding only the JSON literal null deserializes to null, hence the
                // fallback.
                return JsonConvert.DeserializeObject<Configuration>(File.ReadAllText(file)) ?? new Configuration();
            }
            catch (Exception)
            {
                // Unlike the missing-file case, a damaged file gives defaults without the
                // first-start flag.
                return new Configuration();
            }
        }

        public static void Save(Configuration config)
        {
            // DirectoryNotFoundException is an IOException, so a missing folder is dropped like
            // any other I/O error; other failures, such as serializer errors, still reach the
            // caller.
            try
            {
                // Serialization runs inside the lock on the instance, so code that locks the same
                // object cannot change it while it is written out.
                lock (config)
                {
                    // Members marked JsonIgnore, such as the visitor password of the login table,
                    // are left out; that value is derived again after loading.
                    File.WriteAllText(GetConfigFile(), JsonConvert.SerializeObject(config, Formatting.Indented));
                }
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
        }
    }
}
