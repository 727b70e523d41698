/*
 * Holds one line's address, credentials, rules and last ping as public fields, which
 * Newtonsoft.Json writes into the configs list of gui-config.json.
 */
using System;
using cc.brirazo.evvetia.Controller.evvetia;

namespace cc.brirazo.evvetia.Model
{
    /// <summary>
    /// One line as the settings file keeps it.
    /// </summary>
    public class Server
    {
        public string server;
        public int server_port;
        public string method;
        public string password;
        public string remarks;
        public bool auth;
        public string server_type;
        public string update_time;
        public long auto;
        public bool on_top;

        public string rule_smart_mode;
        public string rule_default;
        public string rule_smart_last_query_time_str;
        public string rule_default_last_query_time_str;

        public long ping_delay;
        public DateTime ping_time;

        /// <summary>
        /// Stored as a nested JSON object, so the node read back is a new object rather than the
        /// one held at save time.
        /// </summary>
        public EvvetiaLinesConfigTable.LineNode evvetia_node;
    }
}
