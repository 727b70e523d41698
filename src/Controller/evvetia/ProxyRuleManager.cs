/*
 * Decides whether a connection to an IP address should go through the proxy, judged by the domain
 * name last recorded for that address. One shared instance keeps an address-to-domain map that
 * AddIpServerMapping fills, so an address counts as unknown until it has been mapped. IsUsingProxy
 * goes through GetIpRule, which answers proxy in global mode and otherwise asks either the rule
 * file (when UsingRuleFile is set and SetRuleFile has supplied content) or the fixed domain table.
 * The map and the rule file each sit behind their own lock.
 */
using System.Collections.Generic;
using System.Net;

namespace cc.brirazo.evvetia.Controller.evvetia {
    internal class ProxyRuleManager {
        private static ProxyRuleManager _instance;
        public const int RULE_UNKNOWN = 0;
        public const int RULE_PROXY = 1;
        public const int RULE_DIRECT = 2;
        public const int RULE_REJECT = 3;

        /// <summary>
        /// Creates the instance on first read and returns that same object on every later read.
        /// </summary>
        public static ProxyRuleManager Instance {
            get {
                if (_instance == null) {
                    _instance = new ProxyRuleManager();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Maps an address to its lower-cased domain; a later mapping for the same address replaces
        /// the earlier one.
        /// </summary>
        private Dictionary<IPAddress, string> _dictIpServerMapping = new Dictionary<IPAddress, string>();

        /// <summary>
        /// GetFixedIpRule returns this when no domain is mapped or the domain is not in the table,
        /// so such hosts connect directly.
        /// </summary>
        private int default_rule = RULE_DIRECT;


        /// <summary>
        /// Keys are two-label domains, matched against the last two labels of the mapped host only.
        /// </summary>
        private Dictionary<string, int> _dictFixedServerRules = new Dictionary<string, int>() {
            { "youku.com", ProxyRuleManager.RULE_PROXY },
            { "iqiyi.com", ProxyRuleManager.RULE_PROXY },
            { "qq.com", ProxyRuleManager.RULE_PROXY },
            { "le.com", ProxyRuleManager.RULE_PROXY },
            { "sohu.com", ProxyRuleManager.RULE_PROXY },
            { "mgtv.com", ProxyRuleManager.RULE_PROXY },
            { "pptv.com", ProxyRuleManager.RULE_PROXY },
            { "bilibili.com", ProxyRuleManager.RULE_PROXY },
            { "56.com", ProxyRuleManager.RULE_PROXY },
            { "tudou.com", ProxyRuleManager.RULE_PROXY },
            { "163.com", ProxyRuleManager.RULE_PROXY },
            { "kuwo.com", ProxyRuleManager.RULE_PROXY },
            { "kugou.com", ProxyRuleManager.RULE_PROXY },
            { "douban.com", ProxyRuleManager.RULE_PROXY },
            { "xiami.com", ProxyRuleManager.RULE_PROXY },
            { "baidu.com", ProxyRuleManager.RULE_PROXY },
            { "duomi.com", ProxyRuleManager.RULE_PROXY },
            { "yinyuetai.com", ProxyRuleManager.RULE_PROXY },
        };

        private object _lockRuleFile = new object();
        private RuleFileManager _ruleFileManager = new RuleFileManager();
        public bool UsingRuleFile { get; set; }

        private ProxyRuleManager() {
        }

        /// <summary>
        /// 添加IP地址和服务器域名的映射关系
        /// </summary>
        /// <param name="ip"></param>
        /// <param name="server"></param>
        public void AddIpServerMapping(IPAddress ip, string server) {
            // Locks the dictionary object itself, the same lock GetMappedServer takes, so reads
            // never overlap a write.
            lock(_dictIpServerMapping) {
                if(_dictIpServerMapping.ContainsKey(ip)) {
                    // A null server throws on ToLower here, before anything is stored.
                    _dictIpServerMapping[ip] = server.ToLower();
                }
                else {
                    _dictIpServerMapping.Add(ip, server.ToLower());
                }
            }
        }


        private int GetIpRule(IPAddress ip, Model.Configuration config) {
            // Global mode sends every address through the proxy without consulting the map or any
            // rules.
            if(config.global) {
                return ProxyRuleManager.RULE_PROXY;
            }

            if(UsingRuleFile) {
                return GetFileIpRule(ip, config);
            }
            else {
                return GetFixedIpRule(ip, config);
            }
        }

        private int GetFileIpRule(IPAddress ip, Model.Configuration config) {
            // Host is null for an address that was never mapped, and it is passed on to Match
            // unchanged.
            string host = GetMappedServer(ip);

            int rule = ProxyRuleManager.RULE_UNKNOWN;
            // SetRuleFile takes the same lock, so Match never runs while SetContent is replacing
            // the rules.
            lock(_lockRuleFile) {
                rule = _ruleFileManager.Match(ip, host);
            }

            return rule;
        }

        public void SetRuleFile(string content) {
            lock(_lockRuleFile) {
                _ruleFileManager.SetContent(content);
            }
        }

        /// <summary>
        /// The domain recorded for the address, or null. Read under the lock AddIpServerMapping
        /// writes under.
        /// </summary>
        private string GetMappedServer(IPAddress ip) {
            lock(_dictIpServerMapping) {
                _dictIpServerMapping.TryGetValue(ip, out string server);
                return server;
            }
        }

        private int GetFixedIpRule(IPAddress ip, Model.Configuration config) {
            string host = GetMappedServer(ip);
            if(host != null) {
                host = host.ToLower();
                string[] arrHostSections = host.Split('.');
                int sectionCount = arrHostSections.Length;

                // A single-label host such as "localhost" has one section and falls through to the
                // default rule.
                if(sectionCount >= 2) {
                    // For "a.b.example.com" the four sections give "example" and "com", so the
                    // lookup key is "example.com".
                    string mainDomain = arrHostSections[sectionCount - 2] + "." + arrHostSections[sectionCount - 1];
                    if(_dictFixedServerRules.ContainsKey(mainDomain)) {
                        return _dictFixedServerRules[mainDomain];
                    }
                }
            }

            return default_rule;
        }

        /// <summary>
        /// 检查域名是否需要代理
        /// </summary>
        /// <param name="ip"></param>
        /// <param name="config"></param>
        /// <returns></returns>
        public bool IsUsingProxy(IPAddress ip, Model.Configuration config) {
            int rule = GetIpRule(ip, config);
            // Direct, reject and unknown all yield false; only the proxy rule yields true.
            return rule == RULE_PROXY;
        }
    }
}
