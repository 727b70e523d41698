/*
 * Holds compile-time switches and fixed identifiers that the rest of the client reads to choose
 * features, servers and ad slots. The values are constants or getter results with no setters, so
 * changing behaviour means changing this file and rebuilding.
 */
namespace cc.brirazo.evvetia.Util
{
    public class ConstConfig
    {
        public const string promoPlatformCode = "brirazo.cc";
        /// <summary>
        /// The getter returns false on every call, so code that reads UseWfp never takes the WFP
        /// path.
        /// </summary>
        public static bool UseWfp
        {
            get
            {
                return false;
            }
        }
        // use production server
        public const bool bUseTestServer = false;

        public const bool bUseDebugWindow = false;
        public const bool UseStartupStepDialogs = false;

        public const bool bDonotUseStartAnimation = false;

        /// <summary>
        /// This fixed value is used wherever a UUID is not taken from the machine, so every such
        /// client reports the same one.
        /// </summary>
        public const string FakeUUid = "aabbccvv0036";

        public const bool bUsePeekDetection = false;



        public const bool bShowVipChargePage = true;

        public const string defaultConnectToken = "wintoken";

        public const bool bSmartRouting = false;
        public const bool bEnableAbroadServers = false;
        public const bool bUseNewVipWindow = true;
        public const bool UseBarcodeLogin = true;

        /// <summary>
        /// Ad position ids are kept as strings, so they can go straight into request parameters
        /// without conversion.
        /// </summary>
        public const string HomeAdPositionId = "1900";
        public const string NoLoginAdPositionId = "1700";
        public const string NoVipAdPositionId = "900";
        public const string UserPagePositionId = "2000";
        public const string ServerPopPositionId = "2100";
        public const string NewUserCouponPositionId = "2200";
        public const string NewObtainCouponPositionId = "2300";

        public const string WfpServiceName = "brirazokf";


        private const bool bUseWfp = true;
        public const bool UseUdpOverTcp = false ;
        public const bool ForHeyouTempTest = false;
        public const bool EnableAutoDisconnect = false ;

        public const bool TryStartServiceAfterFailure = false;

        public const bool UseSmartPickingServer = true;
        public const bool UseSockscapOnWfp = true ;

        public const bool DontSaveOnRestart = true;

        /// <summary>
        /// User levels rise with privilege, from 0 for none to 3 for SVIP, so callers can compare
        /// them with &lt; and &gt;=.
        /// </summary>
        public const int USER_LEVEL_NONE = 0 ;
        public const int USER_LEVEL_FREE = 1;
        public const int USER_LEVEL_VIP = 2;
        public const int USER_LEVEL_SVIP = 3;

        public const bool EnableVisitor = true;
    }

}
