/*
 * Holds one proxy line as a bindable list item: connection settings, grouping, sort keys and
 * measured latency, with the display name, description, icons and delay text computed from those
 * values and from the main view model singleton. Setters of values that other properties are
 * derived from also raise change notifications for those derived names, so the bound UI re-reads
 * them. Latency is measured by ICMP ping or by a TCP connect; both paths stamp
 * _delayDetectionStartMs, and the OnDetect helpers end in _internalOnDetect, which feeds a
 * DelayManager and writes Delay and DelayName. Rule text is fetched over HTTP, cached in the main
 * view model, and applied at once when this line is in use. CompareTo gives the list order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using cc.brirazo.evvetia.Controller.evvetia;
using cc.brirazo.evvetia.Localization;
using cc.brirazo.evvetia.Util;
using cc.brirazo.evvetia.Views;

namespace cc.brirazo.evvetia.Models
{
    /// <summary>
    /// Display, icon, delay status and in-use members are virtual, so derived line types can
    /// override how an entry looks without changing sorting or probing.
    /// </summary>
    public class IneServer : INotifyPropertyChanged, IComparable
    {
        private string _displayName = "";  // 显示名称
        private string _displayDesc = "";  // 显示的线路描述
        private long _groupParentId;

        /// <summary>
        /// A GroupParentId equal to this value selects the SVIP icon in EvvetiaIconImage; any other
        /// value on a line that is neither auto nor free gets the VIP icon.
        /// </summary>
        public const int INESERVER_SVIP = 3;

        private const double GET_RULE_GAP_HOURS = 72d;

        private BitmapImage _evvetiaIconImage;

        public long GroupID { get; set; }  // 组的ID，多个线路属于一个组
        public long GroupPrivilege { get; set; }  // 组的权限

        /// <summary>
        /// The icon is derived from this value, so setting it raises EvvetiaIconImage.
        /// </summary>
        public long GroupParentId
        { 
            set
            {
                _groupParentId = value;
                OnPropertyChanged("EvvetiaIconImage");
            }
            get
            {
                return _groupParentId;
            }
        }

        public virtual string DisplayName
        {
            set
            {
                _displayName = value;
            }
            get
            {
                // Precedence is the auto line, then the free-trial group, then localized names
                // from ServerNode when it has at least one, and the stored value otherwise; what
                // the setter stored is shown only in the last two fallbacks.
                if (this.Auto)
                {
                    return evvetiaTranslate.GetString("S_Label_AutoSelectFastestLine");
                }

                if (this.FreeGroup)
                {
                    return evvetiaTranslate.GetString("S_Label_FreeTrialLine");
                }
                
                if (ServerNode == null)
                {
                    return _displayName;
                }

                if (ServerNode.lineName != null && ServerNode.lineName.Count > 0)
                {
                    return GetLineDisplayName();
                }

                return _displayName;
            }
        }

        public virtual string DisplayDesc
        {
            set
            {
                _displayDesc = value;
            }
            get
            {
                if (this.Auto)
                {
                    // The auto line's description names the server that auto mode picked, but only
                    // while the selected target is the auto server and the client is connected;
                    // otherwise it is blank, which also collapses it through DescVisibility.
                    if (MyMainViewModel.Instance.AutoSelectedServer != null && MyMainViewModel.Instance.SelectedLineTarget.IsSameServer(MyMainViewModel.Instance.AutoServer) && MyMainViewModel.Instance.CurrentStatus == ClientStatus.EConnected)
                    {
                        return MyMainViewModel.Instance.AutoSelectedServer?.GetLineDisplayName();
                    }

                    return "";
                }

                if (ServerNode == null)
                {
                    return _displayDesc;
                }

                // A non-null desc wins even when it is empty, so the stored _displayDesc is then
                // not used.
                if (ServerNode.desc != null)
                {
                    return ServerNode.desc;
                }

                return _displayDesc;
            }
        }

        public virtual Visibility DescVisibility => string.IsNullOrEmpty(DisplayDesc) ? Visibility.Collapsed : Visibility.Visible;

        /// <summary>
        /// With no description the name docks left on a single row; with one, the name docks on top
        /// and the description sits below it.
        /// </summary>
        public Dock DisplayNameDock => string.IsNullOrEmpty(DisplayDesc) ? Dock.Left : Dock.Top;

        public int ControlIndex { get; set; }   // UI元素的index

        public string Address { get; set; }  // 服务器地址
        public int Port { get; set; }   // 服务器端口
        public string Method { get; set; }   // 加密方法
        public string Password { get; set; }   // 服务器密码
        public string Remark { get; set; }   // 备注
        public bool Auth { get; set; }   

        public string ServerType { get; set; }   // 服务器类型

        public string RuleUrl { get; set; }

        public string DefaultRuleUrl { get; set; }

        public long AllowAuto { get; set; }    // 是否允许自动线路

        public string UpdateTime { get; set; }  // 服务器记录的规则更新时间（主规则列表用）
        public string LastUpdateTime { get; set; }  // 客户端记录的规则更新时间（主规则列表用） 公共参数记录
        public string EvvetiaRuleSmartQueryTimeStr { get; set; }
        public string EvvetiaRuleDefaultQueryTimeStr { get; set; }

        public virtual BitmapImage EvvetiaIconImage
        {
            get
            {
                // The icon is rebuilt on every read from the Auto, FreeGroup and GroupParentId
                // values, so raising a change for EvvetiaIconImage is enough to refresh it.
                if (Auto)
                {
                    return Utils.CreateBitmapImageFromResource("s2lineauto.png");
                }
                else if (FreeGroup)
                {
                    return Utils.CreateBitmapImageFromResource("line_icon_free.png");
                }
                else if (this.GroupParentId == IneServer.INESERVER_SVIP)
                {
                    return Utils.CreateBitmapImageFromResource("s2linesvip.png");
                }
                else
                {
                    return Utils.CreateBitmapImageFromResource("s2linevip.png");
                }
            }
            set
            {
                _evvetiaIconImage = value;
                OnPropertyChanged("EvvetiaIconImage");
            }
        }

        public virtual BitmapImage IsInUseImage
        {
            get
            {
                if (IsInUse)
                {
                    // The checked icon needs three things: this line is flagged in use, the
                    // selected target is a single server rather than another target type, and that
                    // target's server is this very object.
                    if (MyMainViewModel.Instance.SelectedLineTarget.TargetType == IneLineTarget.TargetTypeEnum.Server &&
                        MyMainViewModel.Instance.SelectedLineTarget.UsingServer == this)
                    {
                        return Utils.CreateBitmapImageFromResource("s2checked.png");
                    }
                    return Utils.CreateBitmapImageFromResource("CurrentLine_Icon_Uncheck.png");
                }
                return Utils.CreateBitmapImageFromResource("CurrentLine_Icon_Uncheck.png");
            }
        }

        public bool OnTop { get; set; }   // 是否置顶（收藏线路）
        
        public int DefaultIndex { get; set; } // 线路默认排序

        public bool Auto { get; set; }   // 是否是自动线路
        public bool FreeGroup { get; set; } // 是否是自由组

        public long Delay { get; set; }
        /// <summary>
        /// Starts at Int32.MaxValue and keeps it until a probe records a measured or failure value.
        /// </summary>
        public long PingDelay { get; set; } = Int32.MaxValue;
        public DateTime PingTime { get; set; }
        public bool IsFirst { get; set; }

        public Visibility SeperatorVisibility
        {
            get
            {
                if (IsFirst)
                {
                    // Hidden rather than Collapsed, so the first row keeps the separator's layout
                    // space.
                    return Visibility.Hidden;
                }

                return Visibility.Visible;
            }
        }

        private string _delayName;
        public string DelayName
        {
            get
            {
                return _delayName;
            }
            set
            {
                _delayName = value;
                // DelayDisplayName is derived from DelayName, so its change is raised here as
                // well.
                OnPropertyChanged("DelayName");
                OnPropertyChanged("DelayDisplayName");
            }
        }

        private DelayManager.DelayStatus _delayStatus;
        public virtual DelayManager.DelayStatus DelayStatus
        {
            get
            {
                return _delayStatus;
            }
            set
            {
                _delayStatus = value;
                OnPropertyChanged("DelayStatus");
                // WaitingIconVisibility is derived from the status, so it is notified alongside
                // it.
                OnPropertyChanged("WaitingIconVisibility");
            }
        }

        /// <summary>
        /// A null or empty DelayName is shown as the localized timeout label.
        /// </summary>
        public string DelayDisplayName => string.IsNullOrEmpty(DelayName) ? evvetiaTranslate.GetString("S_Label_Timeout") : DelayName;

        public Visibility WaitingIconVisibility
        {
            get
            {
                if (this.DelayStatus == DelayManager.DelayStatus.eDelayWaiting)
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Collapsed;
                }
            }
        }

        private string _vip;
        public string Vip
        {
            get
            {
                return _vip;
            }
            set
            {
                _vip = value;
                OnPropertyChanged("Vip");
            }
        }

        public EvvetiaLinesConfigTable.LineNode ServerNode { set; get; }
        public List<IneServer> InternalSubLines { get; set; } = new List<IneServer>();

        private bool _isInuse;

        public virtual bool IsInUse
        {
            get
            {
                return _isInuse;
            }
            set
            {
                _isInuse = value;
                // Only IsInUseImage is notified, since it is computed from this flag; IsInUse
                // itself raises no change.
                OnPropertyChanged("IsInUseImage");
            }
        }
        public int Speed { get; internal set; }

        public event PropertyChangedEventHandler PropertyChanged;
        
        /// <summary>
        /// Reports this line through callback only once it proves reachable: after waiting
        /// ServerNode.delay milliseconds it pings Address, and if the reply is not a success it
        /// falls back to DetectDelayForFirst_Tcp, which calls back only on a connect. Address must
        /// be an IP literal, since a host name makes Parse throw and the catch then ends the probe
        /// with no callback. Being async void, it returns to the caller before any result.
        /// </summary>
        public async void DetectDelayForFirst(Action<IneServer> callback)
        {
            if (Address == null)
            {
                return;
            }

            try
            {
                var ipAddress = System.Net.IPAddress.Parse(Address);
                using var ping = new Ping();
                // Staggers the probe by the node's configured delay; with ServerNode null this
                // throws and the probe ends silently.
                await Task.Delay(TimeSpan.FromMilliseconds(ServerNode.delay));
                var pingReply = await ping.SendPingAsync(ipAddress);
                if (pingReply.Status == IPStatus.Success)
                {
                    callback.Invoke(this);
                    return;
                }

                // Reached only when the ping completes without success; an exception from the ping
                // skips this TCP fallback.
                DetectDelayForFirst_Tcp((s) =>
                {
                    callback.Invoke(s);
                });

            }
            catch (Exception e)
            {
            }

        }
        
        /// <summary>
        /// A failed probe still produces a result: a fixed 500 is passed as the delay, so Delay and
        /// DelayName are set just as for a measured time.
        /// </summary>
        private void OnDetectFailed(IneServer server, DelayManager dm)
        {
            if (server == null)
            {
                return;
            }

            var duration = 500;


            _internalOnDetect(server, dm, duration);
        }

        private void OnDetectSucceed(IneServer server, DelayManager dm)
        {
            // Ticks are 100 ns units, so dividing by 10000 gives milliseconds; minus the start
            // stamp taken by the probe this is the round trip, e.g. start 1000 and end 1042 give
            // 42.
            var endTime = DateTime.Now.Ticks / 10000;
            var duration = endTime - server._delayDetectionStartMs;
                
            _internalOnDetect(server, dm, duration);
        }

        private void _internalOnDetect(IneServer server, DelayManager dm, Int64 delay)
        {
            // The DelayManager turns the delay into a status; the remaining fields go to the
            // server passed in, which is this instance on every call shown.
            var status = dm.OnFeedback(delay);
            DelayStatus = status;

            server.PingDelay = delay;
            server.PingTime = DateTime.Now;
            // For abroad nodes the node's configured delay is added: a node delay of 80 and a
            // measured 40 give Delay 120 and DelayName "120ms". Other nodes show the measurement
            // alone, and PingDelay keeps the raw value in both cases.
            if (server.ServerNode.abroad == 1)
            {
                server.Delay = server.ServerNode.delay + delay;
            }
            else
            {
                server.Delay = delay;
            }

            server.DelayName = server.Delay + "ms";
        }

        private long _delayDetectionStartMs;
        
        /// <summary>
        /// Measures the ICMP round trip to Address and reports it through the DelayManager, showing
        /// the waiting icon while the ping runs. A null or non-IP address, a reply other than
        /// success, or any exception all end in OnDetectFailed, so a dead line still gets a delay
        /// and status.
        /// </summary>
        public async void DetectDelay(DelayManager dm)
        {
            if (Address == null)
            {
                OnDetectFailed(this, dm);
                return;
            }

            _delayDetectionStartMs = DateTime.Now.Ticks / 10000;
            try
            {
                DelayStatus = DelayManager.DelayStatus.eDelayWaiting;

                var ipAddress = System.Net.IPAddress.Parse(Address);
                using var ping = new Ping();
                var pingReply = await ping.SendPingAsync(ipAddress);
                if (pingReply.Status == IPStatus.Success)
                {
                    OnDetectSucceed(this, dm);
                    return;
                }

                OnDetectFailed(this, dm);

            }
            catch (Exception e)
            {
                OnDetectFailed(this, dm);
            }
        }

        /// <summary>
        /// Receives the rule body, or null when the fetch failed or the status was not 200.
        /// </summary>
        public delegate void OnRuleCallback(string content);

        /// <summary>
        /// Returns without calling callback when url is empty; otherwise callback runs once, on a
        /// thread-pool thread, with the body on HTTP 200 or null on any other status or error.
        /// </summary>
        public static void GetLineRule(string url, OnRuleCallback callback)
        {
            if (String.IsNullOrEmpty(url))
            {
                return;
            }

            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
            req.Proxy = new WebProxy();
            req.Method = "GET";

            try
            {
                // The request is passed as the async state so the completion can call
                // EndGetResponse on it; the reader and response are closed before callback runs.
                req.BeginGetResponse((ar) =>
                {
                    try
                    {
                        HttpWebResponse resp = (ar.AsyncState as HttpWebRequest).EndGetResponse(ar) as HttpWebResponse;
                        if (resp.StatusCode == HttpStatusCode.OK)
                        {
                            var stream = new StreamReader(resp.GetResponseStream(), Encoding.UTF8, false);
                            var result = stream.ReadToEnd();
                            stream.Close();
                            resp.Close();

                            callback(result);
                        }
                        else
                        {
                            resp.Close();
                            callback(null);
                        }
                    }
                    catch (Exception e)
                    {
                        callback(null);
                    }

                }, req);

            }
            catch (Exception e)
            {
                // An error while starting the request also reaches callback with null, but on the
                // calling thread.
                callback(null);
            }
        }

        /// <summary>
        /// Blocking counterpart of the callback overload: returns the UTF-8 body on HTTP 200, and
        /// null for an empty url, any other status or any exception.
        /// </summary>
        public static string GetLineRule(string url)
        {
            if (String.IsNullOrEmpty(url))
            {
                return null;
            }

            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
            req.Proxy = new WebProxy();
            req.Method = "GET";

            try
            {
                HttpWebResponse resp;
                resp = req.GetResponse() as HttpWebResponse;
                if (resp.StatusCode == HttpStatusCode.OK)
                {
                    var stream = new StreamReader(resp.GetResponseStream(), Encoding.UTF8, false);
                    var result = stream.ReadToEnd();
                    stream.Close();
                    resp.Close();
                    return result;
                }

                resp.Close();
                return null;
            }
            catch (Exception e)
            {
                return null;
            }
        }

        /// <summary>
        /// Combines address, port and group, so the same host and port in two groups give different
        /// ids; Address "a", Port 443 and GroupID 7 give "a:443:7".
        /// </summary>
        public string GetUniqueId()
        {
            return this.Address + ":" + this.Port + ":" + this.GroupID;
        }

        /// <summary>
        /// Starts the smart and default rule downloads side by side, with no order between their
        /// callbacks. Each non-empty result is cached in the main view model and stamps its own
        /// query time; only the smart rule copies serverUpdateTime into LastUpdateTime. Empty or
        /// failed downloads change nothing. Whether a rule is applied at once depends on
        /// EnableSmartMode when its callback runs, and only for a line in use.
        /// </summary>
        public void GetLineRules(string serverUpdateTime)
        {
            GetLineRule(RuleUrl, (String content) =>
            {
                if (!String.IsNullOrEmpty(content))
                {
                    MyMainViewModel.Instance.SetSmartRule(RuleUrl, content);
                    EvvetiaRuleSmartQueryTimeStr = DateTime.Now.ToString();
                    LastUpdateTime = serverUpdateTime;
                    if(IsInUse && MyMainViewModel.Instance.EnableSmartMode)
                    {
                        MainViewController.UseProxyRule(content);
                    }
                }
            });
            GetLineRule(DefaultRuleUrl, (String content) =>
            {
                if (!String.IsNullOrEmpty(content))
                {
                    MyMainViewModel.Instance.SetDefaultRule(DefaultRuleUrl, content);
                    EvvetiaRuleDefaultQueryTimeStr = DateTime.Now.ToString();
                    if (IsInUse && !MyMainViewModel.Instance.EnableSmartMode)
                    {
                        MainViewController.UseProxyRule(content);
                    }
                }
            });
        }

        TcpClient tcpClient;

        /// <summary>
        /// Reports this line through callback if a TCP connect to Address on port 61002 succeeds; a
        /// failure or exception just closes the client. The client is kept in the shared tcpClient
        /// field.
        /// </summary>
        public async void DetectDelayForFirst_Tcp(Action<IneServer> callback)
        {
            if (Address == null)
            {
                return;
            }

            tcpClient = new TcpClient();
            try
            {
                await tcpClient.ConnectAsync(Address, 61002);
                if (tcpClient.Connected)
                {
                    callback.Invoke(this);
                }

                tcpClient.Close();
            }
            catch (Exception e)
            {
                tcpClient.Close();
            }

        }

        /// <summary>
        /// Times a TCP connect to Address on port 61002 and reports it as DetectDelay does. A null
        /// Address or zero Port returns with no feedback at all, and DelayStatus is not set to
        /// waiting. BeginConnect returns at once; the outcome is handled in the callback on a
        /// thread-pool thread.
        /// </summary>
        public void DetectDelay_Tcp(DelayManager dm)
        {
            if (Address == null || Port == 0)
            {
                return;
            }

            var client = tcpClient = new TcpClient();
            _delayDetectionStartMs = DateTime.Now.Ticks / 10000;
            try
            {
                // This instance travels as the async state and is read back as s; with s null the
                // feedback is skipped but the client is still closed.
                client.BeginConnect(Address, 61002, new AsyncCallback((ar) =>
                {
                    var s = ar.AsyncState as IneServer;
                    try
                    {
                        // A null Client means the TcpClient was already closed, and then no
                        // feedback is given. Each probe looks at its own client only.
                        if (client.Client != null)
                        {
                            if (s != null)
                            {
                                if (client.Connected)
                                {
                                    OnDetectSucceed(s, dm);
                                }
                                else
                                {
                                    OnDetectFailed(s, dm);
                                }
                            }
                            client.Close();
                        }
                    }
                    catch (Exception e)
                    {
                        OnDetectFailed(s, dm);
                    }

                }), this);
            }
            catch (Exception e)
            {
                OnDetectFailed(this, dm);
            }
        }

        /// <summary>
        /// Like GetLineDisplayName, but also maps the free-trial group to its label. Names are
        /// flattened into alternating language and name entries with underscores turned into
        /// hyphens, so languages zh_CN and en give ["zh-CN", name1, "en", name2], which is passed
        /// to evvetiaTranslate.GetString. ServerNode and its lineName must be non-null.
        /// </summary>
        public string GetLineTipName()
        {
            if (this.Auto)
            {
                return evvetiaTranslate.GetString("S_Label_AutoSelectFastestLine");
            }

            if (this.FreeGroup)
            {
                return evvetiaTranslate.GetString("S_Label_FreeTrialLine");
            }

            var strContentList = new List<String>();
            foreach (var lineIter in this.ServerNode.lineName)
            {
                var tmpLanguage = lineIter.language.Replace('_', '-');
                strContentList.Add(tmpLanguage);
                strContentList.Add(lineIter.name);
            }

            return evvetiaTranslate.GetString(strContentList);
        }

        /// <summary>
        /// FreeGroup is not checked here; DisplayName handles it before calling this.
        /// </summary>
        public string GetLineDisplayName()
        {
            if (this.Auto)
            {
                return evvetiaTranslate.GetString("S_Label_AutoSelectFastestLine");
            }

            var strContentList = new List<String>();
            foreach (var lineIter in this.ServerNode.lineName)
            {
                var tmpLanguage = lineIter.language.Replace('_', '-');
                strContentList.Add(tmpLanguage);
                strContentList.Add(lineIter.name);
            }

            return evvetiaTranslate.GetString(strContentList);
        }

        /// <summary>
        /// Builds the same list but passes "zh-cn" to GetString; a null lineName gives an empty
        /// string.
        /// </summary>
        public string GetLineDisplayName_Zh()
        {
            if (this.Auto)
            {
                return evvetiaTranslate.GetString("S_Label_AutoSelectFastestLine");
            }

            var strContentList = new List<String>();
            if (this.ServerNode.lineName != null)
            {
                foreach (var lineIter in this.ServerNode.lineName)
                {
                    var tmpLanguage = lineIter.language.Replace('_', '-');
                    strContentList.Add(tmpLanguage);
                    strContentList.Add(lineIter.name);
                }

                return evvetiaTranslate.GetString(strContentList, "zh-cn");
            }
            else
            {
                return string.Empty;
            }
        }

        protected void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// Auto lines come first, then pinned (OnTop) lines, then ascending DefaultIndex, and 0
        /// when all three tie; a pinned line with index 5 sorts before an unpinned one with index
        /// 1. obj must be an IneServer.
        /// </summary>
        public int CompareTo(object obj)
        {
            IneServer other = obj as IneServer;
            
            if (this.Auto)
            {
                return other.Auto ? 0 : -1;
            }

            if (other.Auto)
            {
                return 1;
            }

            if (this.OnTop == true && other.OnTop == false)
            {
                return -1;
            }
            if (this.OnTop == false && other.OnTop == true)
            {
                return 1;
            }

            if (this.DefaultIndex < other.DefaultIndex)
            {
                return -1;
            }
            if (this.DefaultIndex > other.DefaultIndex)
            {
                return 1;
            }

            return 0;
        }

    }
}
