/*
 * Builds the web-service URLs for the line list and ads from MainViewController's domain, and
 * passes encoding and decoding on to EvvetiaKeyDecode.
 */
using cc.brirazo.evvetia.Views;

namespace cc.brirazo.evvetia.Util
{
    /// <summary>
    ///     Summary description for TotalEvvetiaLineServerConfig
    /// </summary>
    internal class TotalEvvetiaLineServerConfig
    {
        private const bool _bUseTestServer = false;

        public static string decode(string authKey)
        {
            return EvvetiaKeyDecode.decode(authKey);
        }

        public static string encode(string content)
        {
            return EvvetiaKeyDecode.encode(content);
        }

        public static string getServerAddress(bool useIpRetry, string ipTarget)
        {
            string ret = MainViewController.Instance.GetWsDomain();

            if (useIpRetry)
            {
                if (ret.StartsWith("https"))
                {
                    ret = "https://" + ipTarget;
                }
                else
                {
                    ret = "http://" + ipTarget;
                }
            }

            return ret + "/v4/evvetia/getLines.do";
        }

        public static string getAdvertiseAddress()
        {
            return MainViewController.Instance.GetWsDomain() + "/v4/ad/adDetail.do";
        }

        /// <summary>
        /// Unlike the other addresses, this one is fixed and does not follow the service domain.
        /// </summary>
        public static string getVipChargeAddress()
        {
            return "http://www.vendor-pay.example/ad/scanCodePayment.html";
        }
    }
}
