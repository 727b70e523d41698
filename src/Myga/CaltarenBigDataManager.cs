/*
 * Gathers device and network details into one lazily created instance, then builds analytics event
 * dictionaries and passes each one to TDSClient with track, followed at once by Flush. Init has to
 * run before any event is sent, because the events read the IP it stores. Event picks distinct_id
 * from the logged-in user id or the MAC, then attaches per-event properties chosen by event name.
 * A separate path, SendRequest, posts JSON with asynchronous callbacks. Every outcome of that path
 * goes through OnEventResult, which resends a failed payload after a 10 second wait, at most three
 * more times.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using cc.brirazo.evvetia.Models;
using cc.brirazo.evvetia.Controller;
using cc.brirazo.evvetia.Util;
using cc.brirazo.evvetia.Myga.events;
using System.Net;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using cc.brirazo.evvetia.Views;

namespace cc.brirazo.evvetia.Myga
{
    /// <summary>
    /// Holds the device snapshot that Init fills, and turns calls into tracked events. Apart from
    /// the singleton field, the instance keeps no state across calls.
    /// </summary>
    class CaltarenBigDataManager
    { 
        //单件模式
        static CaltarenBigDataManager _instance;
        /// <summary>
        /// The first read creates the instance, and every later read returns that same object. The
        /// device fields stay empty until someone calls Init on it.
        /// </summary>
        public static CaltarenBigDataManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new CaltarenBigDataManager(); 
                }
                return _instance;
            }
        }
        // 添加一个事件
        public event Action OnStreamReaded;  // c# 里面直接用系统提供的Action，这个是内定的delegate，它需要一个 no-arguments & no return value 的回调函数

        /// <summary>
        /// Init fills these values. Only IP, IsFirstTime, Manufacturer and Model are read back by
        /// the event builders.
        /// </summary>
        private string AppVersion { get; set; }
        private string Country { get; set; }
        private string City { get; set; }
        private string Province { get; set; }
        private string Lib { get; set; }
        private string LibVersion { get; set; }
        private string Manufacturer { get; set; }
        private string Model { get; set; }
        private string Os { get; set; }
        private string OsVersion { get; set; }
        private int ScreenHeight { get; set; }
        private int ScreenWidth { get; set; }
        private bool Wifi {get; set;}
        private string Browser { get; set; }
        private string BrowserVersion { get; set; }
        private string Carrier { get; set; }
        private string NetworkType { get; set; }
        /// <summary>
        /// This is the only public flag here. It is set from outside and reported as is_first_time
        /// in $AppStart properties.
        /// </summary>
        public bool IsFirstTime { get; set; }
        private bool IsFirstDay { get; set; }
        private string IP { get; set; }
        private string UserName { get; set; }
        private string SignupTime { get; set; }

        /// <summary>
        /// Takes a one-time snapshot of the environment. Values such as IP and NetworkType are not
        /// refreshed until Init is called again.
        /// </summary>
        public void Init()
        {
            AppVersion = UpdateChecker.Version;
            Country = "";
            City = "";
            Province = "";

            Lib = "Windows";
            LibVersion = "1.0";
            Utils.ShowDebugDialog("startup step 8.1");
            Manufacturer = "";
            Model = "";
            Utils.ShowDebugDialog("startup step 8.2");

            Os = "Windows";
            OsVersion = System.Environment.OSVersion.VersionString;
            // SystemParameters reports device-independent units as doubles, and Convert.ToInt32
            // rounds them. For example, 1536.0 becomes 1536.
            ScreenWidth = Convert.ToInt32(System.Windows.SystemParameters.PrimaryScreenWidth);
            ScreenHeight = Convert.ToInt32(System.Windows.SystemParameters.PrimaryScreenHeight);
            Utils.ShowDebugDialog("startup step 8.3");

            Wifi = false;
            // Wifi becomes true if any interface that is up is Wireless80211. NetworkType ends up
            // as the type of the last up, non-loopback interface in enumeration order. With
            // Ethernet then Wireless80211 both up, it becomes "Wireless80211". If no interface
            // qualifies, NetworkType keeps its earlier value.
            NetworkInterface[] cards = NetworkInterface.GetAllNetworkInterfaces();
            foreach (NetworkInterface card in cards)
            {
                if (card.OperationalStatus == OperationalStatus.Up)
                {
                    if (card.NetworkInterfaceType == NetworkInterfaceType.Wireless80211)
                        Wifi = true;
                    if (card.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                        NetworkType = card.NetworkInterfaceType.ToString();
                }
            }
            Utils.ShowDebugDialog("startup step 8.4");

            Browser = "";
            BrowserVersion = "";
            Carrier = "";
            // The address is computed once here and reused by every event, so a later network
            // change is not reflected.
            IP = GetLocalIpAddress();
        }

        /// <summary>
        /// Sends one probe record under the SDK event name "Probe", with the three HTTP strings
        /// nested as properties. Flush is called right after track, so the record is not left
        /// waiting for a batch.
        /// </summary>
        public void ProbeEvent(string httpTarget, string httpStatus, string httpResponse)
        {
            Dictionary<string, object> dictEvent = new Dictionary<string, object>();
            // The timestamp uses local time as a 17-digit string, from year down to milliseconds,
            // with no separators.
            dictEvent.Add("time", DateTime.Now.ToString("yyyyMMddHHmmssfff"));
            dictEvent.Add("type", "PCPROBE");
            dictEvent.Add("os", "PC");
            // Probe and promo records always use the MAC as the identity, even when a user is
            // logged in.
            dictEvent.Add("distinct_id", GaManager.Instance.UsingMac);
            dictEvent.Add("project", "EVVETIA");
            dictEvent.Add("ip", IP);
            Dictionary<string, string> dict = new Dictionary<string, string>();
            dict.Add("httptarget", httpTarget);
            dict.Add("httpstatus", httpStatus);
            dict.Add("httpresponse", httpResponse);
            dictEvent.Add("properties", dict);
            BrirazoTutorDataSdk.TDSClient.Instance.track("Probe", "track", dictEvent, MainViewController.Instance.IsFirstTime());
            BrirazoTutorDataSdk.TDSClient.Instance.Flush();
        }

        /// <summary>
        /// Builds a profile_set record carrying the app version and a fixed promo platform code. It
        /// is tracked under the same "Probe" event name as ProbeEvent.
        /// </summary>
        public void PromoEvent()
        {
            Dictionary<string, object> dictEvent = new Dictionary<string, object>();
            dictEvent.Add("time", DateTime.Now.ToString("yyyyMMddHHmmssfff"));
            dictEvent.Add("type", "profile_set");
            dictEvent.Add("os", "PC");
            dictEvent.Add("distinct_id", GaManager.Instance.UsingMac);
            dictEvent.Add("project", "EVVETIA");
            dictEvent.Add("ip", IP);
            Dictionary<string, string> dict = new Dictionary<string, string>();
            dict.Add("app_version", UpdateChecker.Version);
            dict.Add("promo_platform_code", "vendor.example");
            dictEvent.Add("properties", dict);
            BrirazoTutorDataSdk.TDSClient.Instance.track("Probe", "track", dictEvent, MainViewController.Instance.IsFirstTime());
            BrirazoTutorDataSdk.TDSClient.Instance.Flush();
        }

        /// <summary>
        /// eventAction serves as both the SDK event name and the EventAction field. param is read
        /// only by the property builder, and its meaning depends on the event.
        /// </summary>
        public void Event(string eventAction, string param = null)
        {
            Dictionary<string, object> dictEvent = new Dictionary<string, object>();
            dictEvent.Add("$os", "PC");
            dictEvent.Add("time", DateTime.Now.ToString("yyyyMMddHHmmssfff"));
            dictEvent.Add("type", "track");
            dictEvent.Add("EventAction", eventAction);
            dictEvent.Add("project", "EVVETIA");
            dictEvent.Add("iso_code", "");
            // is_vip is 1 only when the login table reports a login and its isVip flag is set.
            // Otherwise it is 0.
            dictEvent.Add("is_vip", (IneVpnLoginTable.isLogin(MyMainViewModel.Instance.VpnLoginTable) && MyMainViewModel.Instance.VpnLoginTable.isVip) ? 1 : 0);

            // id holds the user id when logged in and an empty string otherwise. The empty case
            // falls back to the MAC as distinct_id, so logged-out events are keyed by machine.
            String id = IneVpnLoginTable.isLogin(MyMainViewModel.Instance.VpnLoginTable) ? MyMainViewModel.Instance.VpnLoginTable?.userId.ToString() : "";
            if (string.IsNullOrEmpty(id))
            {
                dictEvent.Add("distinct_id", GaManager.Instance.UsingMac);
            }
            else
            { 
                dictEvent.Add("distinct_id", id);  //  统一 ID
            } 
            // Only the four event names handled in the dictionary overload receive a "properties"
            // entry. Any other name is tracked without one.
            InitEventProperties(dictEvent, eventAction, param);
            BrirazoTutorDataSdk.TDSClient.Instance.track(eventAction, "track", dictEvent, MainViewController.Instance.IsFirstTime());
            BrirazoTutorDataSdk.TDSClient.Instance.Flush();
        }

        #region private



        /// <summary>
        /// retryCount is the number of resends already made for this payload. The first call passes
        /// 0, and OnEventResult raises it before each resend.
        /// </summary>
        private void SendRequest(string json, int retryCount)
        { 
            HttpWebRequest request = WebRequest.Create("https://events.analytics.example/v4/analysis/event.do") as HttpWebRequest; 
            request.Proxy = new WebProxy(); //修复Fiddler代理后请求失败问题

            request.Method = "POST";

            request.ContentType = "application/json;charset=UTF-8";
            byte[] utf8Data = System.Text.Encoding.UTF8.GetBytes(json);
            // ContentLength must be the UTF-8 byte count, not the string length. A single Chinese
            // character in the JSON adds three bytes.
            request.ContentLength = utf8Data.Length;

            try
            {
                // The callbacks run on thread-pool threads. This outer catch only sees failures
                // thrown while starting the request, and each callback has its own catch that
                // leads to the same retry.
                request.BeginGetRequestStream((ar) =>
                {
                    try
                    {
                        using Stream stream = request.EndGetRequestStream(ar);
                        stream.Write(utf8Data, 0, utf8Data.Length);
                        stream.Flush();
                        stream.Close();
                        // Subscribers are told as soon as the body is written, before any response
                        // is known.
                        OnStreamReaded?.Invoke();
                    }
                    catch (Exception)
                    {
                        // A failure while writing the body is retried like one from the response
                        // stage.
                        OnEventResult(json, retryCount);
                        // The return keeps a failed write from also starting the response stage,
                        // which would schedule a second retry.
                        return;
                    }
                    try
                    {
                        // The request is passed as async state so the inner callback can reach it
                        // through AsyncState.
                        request.BeginGetResponse((responseResult) =>
                        {
                            try
                            {
                                HttpWebRequest req = responseResult.AsyncState as HttpWebRequest;
                                using HttpWebResponse response = req.EndGetResponse(responseResult) as HttpWebResponse;
                                // HttpWebRequest throws for error statuses, so those land in the
                                // catch below. This branch only handles non-error statuses other
                                // than 200.
                                if (response.StatusCode == HttpStatusCode.OK)
                                {
                                    using StreamReader streamReader = new StreamReader(response.GetResponseStream(), Encoding.UTF8, false);
                                    string responseData = streamReader.ReadToEnd();
                                    streamReader.Close();
                                    response.Close();
                                    // The decoded result is discarded. An exception while decoding
                                    // or unzipping still reaches the catch, so the send is
                                    // retried.
                                    Utils.UnGzip(AuthKeyDecode.decodeToBuffer(responseData));
                                    // A null payload marks success, so OnEventResult does nothing.
                                    OnEventResult(null, retryCount);
                                }
                                else
                                {
                                    response.Close();
                                    OnEventResult(json, retryCount);
                                }
                            }
                            catch (Exception)
                            {
                                OnEventResult(json, retryCount);
                            }
                        }, request);
                    }
                    catch (Exception)
                    {
                        OnEventResult(json, retryCount);
                    }
                }, request);
            }
            catch (Exception)
            {
                OnEventResult(json, retryCount);
            }
        }

        /// <summary>
        /// A typed version of the dictionary overload below, with the same name switch. It sets
        /// eventJson.properties to an event-specific object, and leaves it unchanged for any other
        /// name.
        /// </summary>
        private void InitEventProperties(EventJson eventJson, string name, string param)
        {

            switch (name)
            {
                case "$AppStart":
                    Event_AppStart properties = new Event_AppStart();
                    properties.is_first_time = IsFirstTime;
                    properties.manufacturer = Manufacturer;
                    properties.model = Model;
                    properties.ip = IP;
                    properties.promo_platform_code = "";
                    eventJson.properties = properties;
                    break;
                case "StartConnectVPN":
                case "DriverLoadFailed":
                    Event_StartConnectVPN startConnect = new Event_StartConnectVPN();
                    startConnect.smart_mode = MyMainViewModel.Instance.EnableSmartMode ? 1 : 0;
                    startConnect.OperatorName = "";
                    startConnect.mcc = "";
                    startConnect.mnc = "";
                    // With no running server, the null-conditional calls leave line and line_name
                    // null instead of throwing.
                    startConnect.line = MyMainViewModel.Instance.RunningServer?.Address;
                    startConnect.port = (MyMainViewModel.Instance.RunningServer?.Port).ToString();
                    startConnect.line_name = MyMainViewModel.Instance.RunningServer?.GetLineDisplayName_Zh();
                    // A null param means the connection attempt succeeded: status 1 with an empty
                    // message. Any other value becomes the failure message with status 0.
                    if (param == null)
                    {
                        startConnect.status = 1;
                        startConnect.msg = "";
                    }
                    else
                    {
                        startConnect.status = 0;
                        startConnect.msg = param;
                    }
                    eventJson.properties = startConnect;
                    break;
                case "CheckNetwork":
                    Event_CheckNetwork checkNetwork = new Event_CheckNetwork();
                    checkNetwork.smart_mode = MyMainViewModel.Instance.EnableSmartMode ? 1 : 0;
                    // ping_result depends only on whether param is non-null, not on its content.
                    checkNetwork.ping_result = (param != null);
                    checkNetwork.telephony = "";
                    checkNetwork.line = MyMainViewModel.Instance.RunningServer?.Address;
                    checkNetwork.port = (MyMainViewModel.Instance.RunningServer?.Port).ToString();
                    checkNetwork.line_name = MyMainViewModel.Instance.RunningServer?.GetLineDisplayName_Zh();
                    eventJson.properties = checkNetwork;
                    break;
                case "EndConnectVPN":
                    Event_EndConnectVPN endConnect = new Event_EndConnectVPN();
                    endConnect.smart_mode = MyMainViewModel.Instance.EnableSmartMode ? 1 : 0;
                    // Closing always reports status 1. A null param gives an empty code and the
                    // fixed default message.
                    endConnect.code = (param == null? "" : param);
                    endConnect.OperatorName = "";
                    endConnect.mcc = "";
                    endConnect.mnc = "";
                    endConnect.line = MyMainViewModel.Instance.RunningServer?.Address;
                    endConnect.port = (MyMainViewModel.Instance.RunningServer?.Port).ToString();
                    endConnect.line_name = MyMainViewModel.Instance.RunningServer?.GetLineDisplayName_Zh();
                    endConnect.status = 1;
                    endConnect.msg = (param == null ? "主动断开" : param);
                    eventJson.properties = endConnect;
                    break;
            }
        }

        /// <summary>
        /// Builds the string-only property map that Event uses. The values mirror the typed
        /// overload, but numbers and flags are converted to text.
        /// </summary>
        private void InitEventProperties(Dictionary<string, object> dictEvent, string name, string param)
        {
            Dictionary<string, string> properties = new Dictionary<string, string>();
            // Each case adds "properties" exactly once. A second Add on dictEvent would throw on
            // the duplicate key.
            switch (name)
            {
                case "$AppStart":
                    // bool.ToString yields "True" or "False", not 1 or 0 like smart_mode.
                    properties.Add("is_first_time", IsFirstTime.ToString());
                    properties.Add("manufacturer", Manufacturer);
                    properties.Add("model", Model);
                    properties.Add("ip", IP);
                    properties.Add("promo_platform_code", "");
                    dictEvent.Add("properties", properties);
                    break;
                case "StartConnectVPN":
                case "DriverLoadFailed":
                    // Smart mode is sent as the text "1" or "0".
                    properties.Add("smart_mode", (MyMainViewModel.Instance.EnableSmartMode? 1 : 0).ToString());
                    properties.Add("OperatorName", "");
                    properties.Add("mcc", "");
                    properties.Add("mnc", "");
                    // The dictionary accepts null values, so a missing running server stores null
                    // line and line_name entries.
                    properties.Add("line", MyMainViewModel.Instance.RunningServer?.Address);
                    properties.Add("port", (MyMainViewModel.Instance.RunningServer?.Port).ToString());
                    properties.Add("line_name", MyMainViewModel.Instance.RunningServer?.GetLineDisplayName_Zh());
                    // Follows the same rule as the typed overload: null means status "1", and
                    // anything else means status "0" with param as msg.
                    if (param == null)
                    {
                        properties.Add("status", "1");
                        properties.Add("msg", "");
                    }
                    else
                    {
                        properties.Add("status", "0");
                        properties.Add("msg", param);
                    }

                    dictEvent.Add("properties", properties);
                    break;
                case "CheckNetwork":
                    properties.Add("smart_mode", (MyMainViewModel.Instance.EnableSmartMode ? 1 : 0).ToString());
                    // ping_result is "True" whenever any param is passed.
                    properties.Add("ping_result", (param != null).ToString());
                    properties.Add("telephony", "");
                    properties.Add("line", MyMainViewModel.Instance.RunningServer?.Address);
                    properties.Add("port", (MyMainViewModel.Instance.RunningServer?.Port).ToString());
                    properties.Add("line_name", MyMainViewModel.Instance.RunningServer?.GetLineDisplayName_Zh());

                    dictEvent.Add("properties", properties);
                    break;
                case "EndConnectVPN":
                    properties.Add("smart_mode", (MyMainViewModel.Instance.EnableSmartMode ? 1 : 0).ToString());
                    properties.Add("code", (param == null ? "" : param));
                    properties.Add("OperatorName", "");
                    properties.Add("mcc", "");
                    properties.Add("mnc", "");
                    properties.Add("line", MyMainViewModel.Instance.RunningServer?.Address);
                    properties.Add("port", (MyMainViewModel.Instance.RunningServer?.Port).ToString());
                    properties.Add("line_name", MyMainViewModel.Instance.RunningServer?.GetLineDisplayName_Zh());
                    properties.Add("status", "1");
                    // A null param yields the fixed default message, and status is "1" in both
                    // cases.
                    properties.Add("msg", (param == null ? "主动断开" : param));
                    dictEvent.Add("properties", properties);
                    break;
            }
        }
 
        /// <summary>
        /// async void lets the callbacks hand off a retry without blocking on it. Exceptions from a
        /// resend are caught inside SendRequest, which routes them back here. Trace: failures at
        /// counts 0, 1 and 2 each wait and resend, and a failure at 3 stops. That gives four
        /// attempts in all and about 30 seconds of waiting.
        /// </summary>
        private async void OnEventResult(string json, int retryCount)
        {
            if (json != null && retryCount < 3)  
            { 
                retryCount++; 
                // The delay awaits without holding the callback thread.
                await Task.Delay(10000);
                SendRequest(json, retryCount);
            } 
        }

        /// <summary>
        /// Picks one IPv4 address from up interfaces that have a gateway. A DNS-eligible,
        /// DHCP-assigned address is returned as soon as one is found. Otherwise the method falls
        /// back to the best candidate it has seen.
        /// </summary>
        public string GetLocalIpAddress()
        {
            UnicastIPAddressInformation mostSuitableIp = null;
            NetworkInterface[] networkInterfaces = NetworkInterface.GetAllNetworkInterfaces();
            foreach (NetworkInterface network in networkInterfaces)
            {
                if (network.OperationalStatus != OperationalStatus.Up)
                    continue;

                IPInterfaceProperties properties = network.GetIPProperties();
                // Interfaces without a gateway address are skipped entirely.
                if (properties.GatewayAddresses.Count == 0)
                    continue;

                foreach (UnicastIPAddressInformation address in properties.UnicastAddresses)
                {
                    if (address.Address.AddressFamily != System.Net.Sockets.AddressFamily.InterNetwork)
                        continue;
                    if (System.Net.IPAddress.IsLoopback(address.Address))
                        continue;
                    // A non-DNS-eligible address is kept only when nothing has been chosen yet, so
                    // it is the weakest fallback.
                    if (!address.IsDnsEligible)
                    {
                        if (mostSuitableIp == null)
                            mostSuitableIp = address;
                        continue;
                    }
                    if (address.PrefixOrigin != PrefixOrigin.Dhcp)
                    {
                        if (mostSuitableIp == null || !mostSuitableIp.IsDnsEligible)
                            mostSuitableIp = address;
                        continue;
                    }
                    return address.Address.ToString();
                }
            }
            // An empty string means no interface qualified, and Init then stores that empty value
            // as IP.
            return mostSuitableIp != null ? mostSuitableIp.Address.ToString() : "";
        }


        #endregion
    }
}
