/*
 * Holds a user id, token, language, time and nonce as plain public fields.
 */
using System;

namespace cc.brirazo.evvetia.Controller.evvetia
{
    class AuthorityQueryTable
    {
        public long userId;
        public string token;

        public string lang;

        public String time;
        public String nonce;
    }
}
