using System;
using System.Text;
using cc.brirazo.evvetia.Controller.evvetia;
using cc.brirazo.evvetia.Encryption;
using cc.brirazo.evvetia.Localization;
using Newtonsoft.Json;

namespace cc.brirazo.evvetia.Models
{
    /// <summary>
    /// The login table: the account state kept in the settings (evvetia_loginTable) and written to
    /// JSON by its public field names. A new table carries the visitor account of this machine.
    /// </summary>
    public class IneVpnLoginTable
    {
        /// <summary>
        /// The account login type the client itself sends; any other type came from a third party.
        /// </summary>
        private const int ACCOUNT_LOGIN_TYPE = 4;

        public long userId;
        public string evvetiaToken;
        public string token;
        public string openId;
        public int loginType;
        public bool evvetiaLogin;
        public string orderId;
        public string lastConnectionTime;
        public string lastCheckInTime;
        public string smsPhone;

        public bool isVip;
        public DateTime vipStartTime;
        public DateTime vipEndTime;
        public long evvetiaVipDuration;
        public bool isSVip;
        public DateTime svipStartTime;
        public DateTime svipEndTime;
        public bool isCustomer;
        public DateTime customerStartTime;
        public DateTime customerEndTime;
        public bool isVisitor;

        public string evvetiaVisitorAccount;
        public bool evvetiaVisitorBound;
        public bool evvetiaVisitorLogin;
        public bool evvetiaBeingVisitor;

        public IneVpnLoginTable()
        {
            evvetiaVisitorAccount = VisitorManager.GenerateAccount();
        }

        /// <summary>
        /// Derived from the visitor account, so a table rebuilt after a login, which keeps only the
        /// account, still logs the same visitor in.
        /// </summary>
        [JsonIgnore]
        public string evvetiaVisitorPassword
        {
            get
            {
                if (string.IsNullOrEmpty(evvetiaVisitorAccount))
                {
                    return "";
                }
                byte[] hash = MbedTLS.MD5(Encoding.UTF8.GetBytes(evvetiaVisitorAccount));
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < 8; i++)
                {
                    sb.Append(hash[i].ToString("x2"));
                }
                return sb.ToString();
            }
        }

        public static bool isLogin(IneVpnLoginTable t)
        {
            return t != null && t.evvetiaLogin;
        }

        public bool isLogin()
        {
            return isLogin(this);
        }

        /// <summary>
        /// True when the table belongs to this machine's visitor account.
        /// </summary>
        public static bool CheckVisitor(IneVpnLoginTable t)
        {
            if (t == null || string.IsNullOrEmpty(t.evvetiaVisitorAccount) || string.IsNullOrEmpty(t.openId))
            {
                return false;
            }
            return string.Equals(t.openId, t.evvetiaVisitorAccount, StringComparison.OrdinalIgnoreCase);
        }

        public bool CheckVisitor()
        {
            return CheckVisitor(this);
        }

        /// <summary>
        /// Once the visitor account is bound to an e-mail its name is free again, so the next
        /// visitor login registers a fresh visitor account.
        /// </summary>
        public void RegenerateVisitorAccount()
        {
            evvetiaVisitorAccount = VisitorManager.GenerateAccount();
            evvetiaVisitorBound = false;
        }

        public string GetUserIdTitle()
        {
            if (CheckVisitor())
            {
                return string.Format(evvetiaTranslate.GetString("S2_Label_VisitorID"), userId);
            }
            return openId;
        }

        public bool IsThirdParty()
        {
            return loginType != ACCOUNT_LOGIN_TYPE;
        }
    }
}
