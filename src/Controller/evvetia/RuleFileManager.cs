/*
 * Parses rule text and decides, for an IP and domain, whether traffic goes direct, through the
 * proxy or is rejected. SetContent reads only the [rule] section. It lowercases each line and
 * drops everything after '#', then turns each entry into an IProxyRule or, for a final entry, into
 * the default. Match tries the rules in file order, and the first one that returns an operation
 * decides the result; if none does, the default is used. Loading new content clears the old rules
 * and resets the default to proxy.
 */
using cc.brirazo.evvetia.Controller.evvetia.rules;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;

namespace cc.brirazo.evvetia.Controller.evvetia
{
    class RuleFileManager
    {

        /// <summary>
        /// Result when no rule matches. Reset to RULE_PROXY on each SetContent and replaced by any
        /// final entry, the last one winning.
        /// </summary>
        private int default_rule = ProxyRuleManager.RULE_PROXY;
        /// <summary>
        /// Rules in the order they appear in the file; that order sets match priority.
        /// </summary>
        private List<IProxyRule> _listRules = new List<IProxyRule>();



        /// <summary>
        /// The whole line is lowercased, so both the header and the patterns are case-insensitive;
        /// for example "DOMAIN-SUFFIX,Example.com,Proxy # note" becomes
        /// "domain-suffix,example.com,proxy". The header must read exactly "[rule]" with no
        /// surrounding spaces. Lines before it are skipped, and parsing stops at the next header.
        /// </summary>
        public void SetContent(String content)
        {

            using (StringReader reader = new StringReader(content))
            {

                default_rule = ProxyRuleManager.RULE_PROXY;
                _listRules.Clear();

                Boolean start = false;

                while (true)
                {
                    string line = reader.ReadLine();
                    if (line == null) break;

                    string lowerLine = line.ToLower();

                    if ("[rule]".Equals(lowerLine))
                    {
                        start = true;
                        continue;
                    }

                    // Other section headers before [rule] are skipped; any header after it ends
                    // parsing.
                    if (lowerLine.StartsWith("["))
                    {
                        if (start) break;
                        continue;
                    }

                    string ruleline = lowerLine.Split('#')[0].Trim();

                    if (start)
                    {
                        ParseRuleLine(ruleline);
                    }
                }
            }

        }


        /// <summary>
        /// The first rule returning a non-null operation wins. An unrecognized operation string
        /// yields RULE_UNKNOWN instead of moving on to later rules.
        /// </summary>
        public int Match(IPAddress ip, string domain)
        {

            foreach (IProxyRule rule in _listRules)
            {
                string op = rule.Match(ip, domain);
                if (op != null) return TranslateOperation(op);
            }

            return default_rule;
           
        }

        /// <summary>
        /// Maps "direct", "proxy" and "reject" to ProxyRuleManager codes; any other text, including
        /// an empty string, gives RULE_UNKNOWN.
        /// </summary>
        private int TranslateOperation(string strOperation)
        {

            int operation;

            switch (strOperation)
            {
                case "direct":
                    operation = ProxyRuleManager.RULE_DIRECT;
                    break;

                case "proxy":
                    operation = ProxyRuleManager.RULE_PROXY;
                    break;

                case "reject":
                    operation = ProxyRuleManager.RULE_REJECT;
                    break;

                default:
                    operation = ProxyRuleManager.RULE_UNKNOWN;
                    break;
            }

            return operation;

        }

        /// <summary>
        /// With two fields only "final" has any effect; for example "final,direct" sets the default
        /// to RULE_DIRECT wherever that line appears in the section. With three or more fields, the
        /// fields past the third are ignored. Blank lines split into one field and are dropped.
        /// </summary>
        private void ParseRuleLine(string line)
        {

            string[] split = line.Split(',');

            //if it is a final rule
            if (split.Length == 2)
            {
                string keyword = split[0].Trim();
                string opstr = split[1].Trim();

                if ("final".Equals(keyword))
                {
                    default_rule = TranslateOperation(opstr);
                }
            }
            else if (split.Length >= 3)
            {

                string keyword = split[0].Trim();
                string pattern = split[1].Trim();
                string opstr = split[2].Trim();

                IProxyRule rule;

                switch (keyword)
                {
                    case "domain-suffix":
                        rule = new ProxyRuleDomainSuffix();
                        break;

                    case "domain-keyword":
                        rule = new ProxyRuleDomainKeyword();
                        break;

                    case "domain":
                        rule = new ProxyRuleDomain();
                        break;

                    case "ip-cidr":
                        rule = new ProxyRuleCidr();
                        break;

                    // Unknown keywords produce no rule, and the line is dropped.
                    default:
                        //invalid rule or not compatible rule
                        rule = null;
                        break;
                }

                if (rule != null)
                {
                    rule.Load(pattern, opstr);
                    _listRules.Add(rule);
                }

            }

        }

    }



}
