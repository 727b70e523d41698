/*
 * Holds the one shared state object behind the main window: connection status, line and group
 * lists, routing rule texts, account and VIP state, and the frame ranges of the start-button
 * animation, with change events for WPF bindings. LoadConfiguration fills it from the stored
 * Shadowsocks configuration, while UpdateServers and UpdateServerGroups rebuild the lists from a
 * downloaded line table and write them back through the Sync...ToShadowsocks methods.
 * SetCurrentStatus starts a chain of animation segments; the view reports frames to
 * OnStatusAnimatinFrameChanged, and segment completions finally assign CurrentStatus, whose setter
 * starts or stops the WFP driver. Many members call the MainViewController and
 * ShadowsocksController singletons, so this object is reached through Instance rather than passed
 * around.
 */
using cc.brirazo.evvetia.Annotations;
using cc.brirazo.evvetia.Controller;
using cc.brirazo.evvetia.Controller.evvetia;
using cc.brirazo.evvetia.Localization;
using cc.brirazo.evvetia.Model;
using cc.brirazo.evvetia.Models;
using cc.brirazo.evvetia.Myga;
using cc.brirazo.evvetia.Properties;
using cc.brirazo.evvetia.Util;
using cc.brirazo.evvetia.Views;
using cc.brirazo.evvetia.Views.viewControl;
using Microsoft.Win32;
using BrirazoTutorDataSdk;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace cc.brirazo.evvetia
{
    /// <summary>
    /// Only reachable through the static Instance property, because the constructor is private;
    /// every caller shares one object and its lists.
    /// </summary>
    public class MyMainViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Backing fields for the smart-mode button; they are written only through the matching
        /// property setters, which raise the change events the view listens to.
        /// </summary>
        private bool _enableSmartMode;
        private Brush _smartModeButtonBrush;
        private Brush _smartModeButtonHighlightBrush;
        private string _smartModeButtonText;
        private BitmapImage _smartModeMapImage;

        #region Window State Change Events

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Uses the caller's member name, but most setters below raise PropertyChanged with literal
        /// names instead, so renaming one of those properties also means editing its string or the
        /// binding stops updating.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        #region 显示模式

        /// <summary>
        /// 开启隧道模式
        /// </summary>
        public bool EnableTunnel { get; set; }

        public bool NewbieResponse { get; set; }
        /// <summary>
        /// Every assignment, even of the value already held, raises the change and then rewrites
        /// all four dependent button properties, each raising its own change. FindResource throws
        /// when a key is missing, so the four brush keys must exist in the application resources
        /// and Application.Current must be set before this runs.
        /// </summary>
        public bool EnableSmartMode
        {
            get { return this._enableSmartMode; }
            set
            {
                this._enableSmartMode = value;

                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("EnableSmartMode"));

                // On gives the green brushes, the turn-off text and the _on map; off gives the
                // gray brushes, the turn-on text and the _off map, so the button text names the
                // action a click would take next rather than the present state.
                if (this._enableSmartMode)
                {
                    this.SmartModeButtonBrush = Application.Current.FindResource("evvetiaGreenButtonBrush") as Brush;
                    this.SmartModeButtonHighlightBrush = Application.Current.FindResource("evvetiaDarkGreenButtonBrush") as Brush;
                    this.SmartModeButtonText = evvetiaTranslate.GetString("S_Button_TurnOff");
                    // The pack URI is built from the running assembly's name, so the PNG must be
                    // compiled as a resource of this assembly; a new BitmapImage is created on
                    // every toggle.
                    this.SmartModeMapImage = new BitmapImage(new Uri("pack://application:,,,/" + Assembly.GetExecutingAssembly().GetName().Name + ";component/Resources/SmartMode_pic_map_on.png"));
                }
                else
                {
                    this.SmartModeButtonBrush = Application.Current.FindResource("evvetiaGrayButtonBrush") as Brush;
                    this.SmartModeButtonHighlightBrush = Application.Current.FindResource("evvetiaDarkGrayButtonBrush") as Brush;
                    this.SmartModeButtonText = evvetiaTranslate.GetString("S_Button_TurnOn");
                    this.SmartModeMapImage = new BitmapImage(new Uri("pack://application:,,,/" + Assembly.GetExecutingAssembly().GetName().Name + ";component/Resources/SmartMode_pic_map_off.png"));
                }
            }
        }

        /// <summary>
        /// The code now permits smart modes
        /// </summary>
        public bool BrowserSmartAllowd { get { return true; } }

        public Brush SmartModeButtonBrush
        {
            get { return this._smartModeButtonBrush; }
            set
            {
                this._smartModeButtonBrush = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("SmartModeButtonBrush"));
            }
        }
        public Brush SmartModeButtonHighlightBrush
        {
            get { return this._smartModeButtonHighlightBrush; }
            set
            {
                this._smartModeButtonHighlightBrush = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("SmartModeButtonHighlightBrush"));
            }
        }
        public string SmartModeButtonText
        {
            get { return this._smartModeButtonText; }
            set
            {
                this._smartModeButtonText = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("SmartModeButtonText"));
            }
        }

        public BitmapImage SmartModeMapImage
        {
            get { return this._smartModeMapImage; }
            set
            {
                _smartModeMapImage = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("SmartModeMapImage"));
            }
        }

        /// <summary>
        /// Raises no change event; LoadConfiguration replaces a null stored list with an empty one,
        /// so after loading this is non-null unless a caller assigns null.
        /// </summary>
        public List<FilterRule> FilterRules
        {
            get { return this._filterRules; }
            set { this._filterRules = value; }
        }

        #endregion

        #region Page Visibility

        /// <summary>
        /// CurrentPageIndex is compared with these three values. It is a plain auto-property with
        /// no change event, so the three visibility properties below reach the view only when
        /// something makes the bindings read them again.
        /// </summary>
        public const int PAGE_INDEX_MAIN = 0;
        public const int PAGE_INDEX_VIP = 1;
        public const int PAGE_INDEX_MY = 2;
        public int CurrentPageIndex { get; set; }

        /// <summary>
        /// For index 0, 1 or 2 exactly one canvas is Visible; any other index hides all three.
        /// Hidden keeps the canvas's layout space, unlike Collapsed.
        /// </summary>
        public Visibility MainCanvasVisibility
        {
            get
            {
                if (this.CurrentPageIndex == PAGE_INDEX_MAIN)
                {
                    return Visibility.Visible;
                }
                return Visibility.Hidden;
            }
        }
        public Visibility VipCanvasVisibility
        {
            get
            {
                if (this.CurrentPageIndex == PAGE_INDEX_VIP)
                {
                    return Visibility.Visible;
                }
                return Visibility.Hidden;
            }
        }
        public Visibility MyCanvasVisibility
        {
            get
            {
                if (this.CurrentPageIndex == PAGE_INDEX_MY)
                {
                    return Visibility.Visible;
                }
                return Visibility.Hidden;
            }
        }
        #endregion
        #region Startup, Lines, Apps

        /// <summary>
        /// A line's Vip field holds its mode as text: "1" marks a VIP line and "0" a free one.
        /// LoadConfiguration gives "99" to the AutoServer entry and "98" to ChinaFreeServer, so
        /// those two built entries never match either real value, and UpdateServers treats "98"
        /// like a free line when deciding whether a carried-over selection may stay.
        /// </summary>
        public const string ServerVipString = "1";
        public const string ServerFreeString = "0";
        public const string AutoServerVipString = "99";
        public const string FreeServerVipString = "98";

        public bool EnableAutoStart { get; set; }
        public IneServerGroup SelectedServerGroup { get; set; }
        public IneServerGroup SelectedLineGroup { get; set; }
        /// <summary>
        /// Both lists are replaced by new list objects whenever they are rebuilt. Group sub-line
        /// lists hold references to the same IneServer objects found here, so servers must be
        /// rebuilt before groups or the groups keep pointing at the old entries.
        /// </summary>
        public List<IneServerGroup> ActiveServerGroups { get; set; }
        public List<IneServer> ActiveServers { get; set; }
        #endregion
        #region Controls Status
        /// <summary>
        /// Created as an empty list in InitCommands.
        /// </summary>
        public List<ICommand> ServerCommands { get; set; }

        /// <summary>
        /// Rule texts keyed by rule URL. The accessors lock on the dictionary object itself, and
        /// SyncRulesFromShadowsocks may swap in a new dictionary, after which locks are taken on
        /// the new instance.
        /// </summary>
        public Dictionary<string, string> SmartModeRules { get; set; } = new Dictionary<string, string>();
        public Dictionary<string, string> DefaultModeRules { get; set; } = new Dictionary<string, string>();
        private List<FilterRule> _filterRules = new List<FilterRule>();

        public bool DriverStarted { get; set; }

        /// <summary>
        /// Created once and never replaced, since the property has no setter; selection changes
        /// mutate OneServer, OneGroup and UsingServer on this object, so references to it held
        /// elsewhere stay current.
        /// </summary>
        private IneLineTarget _selectedLineTarget = new IneLineTarget();
        public IneLineTarget SelectedLineTarget
        {
            get { return this._selectedLineTarget; }
        }


        private V2RayLineTarget _selectedV2rayTarget = new V2RayLineTarget();

        public V2RayLineTarget SelectedV2RayTarget
        {
            get { return _selectedV2rayTarget; }
        }

        /// <summary>
        /// A line table held back while connected. Under WFP the CurrentStatus setter passes it to
        /// UIOnServerLinesSucceed once the status leaves EConnected, then sets it back to null.
        /// </summary>
        public EvvetiaLinesConfigTable PendingLines { get; set; }
        /// <summary>
        /// Set true by StartDisconnectedAnimation and false by StartConnectingAnimation;
        /// DisconnectLabel reads it to show the disconnecting text while the disconnect segment
        /// plays.
        /// </summary>
        public bool DetectionDisconnected { get; set; }
        public bool IpDetectionDone { get; set; }
        public string DetectedNation { get; set; }
        /// <summary>
        /// Holds "", "&lt;address&gt; / " or "- / ". It is placed in front of
        /// VersionAndIpLabelText, so the trailing separator belongs to the value itself.
        /// </summary>
        public string DetectIpResult { get; set; } = "";

        /// <summary>
        /// Returns the target's UsingServer, which can be the AutoServer or ChinaFreeServer entry
        /// built in LoadConfiguration rather than a member of ActiveServers.
        /// </summary>
        public IneServer RunningServer
        {
            get
            {
                if (this.SelectedLineTarget == null)
                {
                    return null;
                }

                return this.SelectedLineTarget.UsingServer;
            }
        }

        public bool SelectedV2rayServer { get; set; }
        /// <summary>
        /// CheckSelectedServerOrGroup, CheckAutoServer and CheckFreeServer replace the target's
        /// Server with a V2RayServer built from two nulls whenever they pick a regular line.
        /// </summary>
        public V2RayServer RunningV2RayServer
        {
            get
            {
                if (this.SelectedV2RayTarget == null)
                {
                    return null;
                }

                return this.SelectedV2RayTarget.Server;
            }
        }

        /// <summary>
        /// Clears the list in place rather than replacing it. Groups' evvetiaSubLines lists keep
        /// their own entries, and afterwards GetServerGroupFromControlIndex returns null for every
        /// index.
        /// </summary>
        public void ClearLineServers()
        {
            if (this.ActiveServers != null)
            {
                this.ActiveServers.Clear();
            }
        }

        /// <summary>
        /// Returns the group's own evvetiaSubLines list, not a copy. Returns null when no line has
        /// this ControlIndex or its group is absent. -1 marks "not found", so a GroupID of -1 also
        /// returns null. ActiveServers must be non-null.
        /// </summary>
        public List<IneServer> GetServerGroupFromControlIndex(int index)
        {
            //确定所在组的组ID
            var groupId = (long)-1;
            foreach (var s in this.ActiveServers)
            {
                if (s.ControlIndex == index)
                {
                    groupId = s.GroupID;
                    break;
                }
            }

            if (groupId == -1)
            {
                return null;
            }
            else
            {
                foreach (var g in this.ActiveServerGroups)
                {
                    if (g.groupId == groupId)
                    {
                        return g.evvetiaSubLines;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Orders by Delay ascending, so after sorting index 0 is the quickest line and the last
        /// index the slowest. List.Sort is not stable, so lines with equal Delay may swap places.
        /// </summary>
        private void SortServersByLoopTime(List<IneServer> servers)
        {
            servers.Sort(delegate (IneServer a, IneServer b)
            {
                if (a.Delay < b.Delay)
                {
                    return -1;
                }
                if (a.Delay > b.Delay)
                {
                    return 1;
                }

                return 0;
            });
        }

        /// <summary>
        /// Returns the ActiveServers entries whose AllowAuto is 2, in list order; the result is
        /// empty when none match, and it is a new list each call.
        /// </summary>
        public List<IneServer> GetFixedAutoServers()
        {
            List<IneServer> res = new List<IneServer>();

            foreach (var s in this.ActiveServers)
            {
                if (s.AllowAuto == 2)
                {
                    res.Add(s);
                }
            }

            return res;
        }
        /// <summary>
        /// Finds the line with the smallest PingDelay (descending order and then LastOrDefault
        /// yields the lowest value), then samples that line's group without replacement. The count
        /// is capped at the group's size, each draw removes the drawn entry, and entries with
        /// AllowAuto 0 use up a draw without being returned. Example: group of 4, count 3, one
        /// drawn entry has AllowAuto 0, so 2 servers come back. An empty ActiveServers list gives
        /// an empty result.
        /// </summary>
        public List<IneServer> GetRandomServersFromFastestGroup(int count, bool isVip)
        {
            List<IneServer> result = new List<IneServer>();

            IneServer fastest =
                this.ActiveServers.OrderByDescending(s => s.PingDelay)
                    .ToList()
                    .LastOrDefault();
            if (fastest != null)
            {
                foreach (var g in this.ActiveServerGroups)
                {
                    if (g.groupId == fastest.GroupID)
                    {
                        if (count >= g.evvetiaSubLines.Count)
                        {
                            count = g.evvetiaSubLines.Count;
                        }

                        Random rand = new Random();
                        List<IneServer> remaining = new List<IneServer>(g.evvetiaSubLines);

                        for (int i = 0; i < count; i++)
                        {
                            var range = remaining.Count;
                            var index = rand.Next(range);

                            if (remaining[index].AllowAuto != 0)
                            {
                                result.Add(remaining[index]);
                            }

                            // Removing the drawn entry makes each later draw choose among the
                            // remaining ones, so no server is returned twice.
                            remaining.RemoveAt(index);
                        }
                    }
                }
            }

            return result;
        }
        /// <summary>
        /// Keeps a running list of at most count lines with the lowest positive Delay among
        /// auto-allowed lines whose VIP flag matches isVip. Example with count 2 and delays 80, 30,
        /// 50: 80 fills [80], 30 fills and sorts to [30, 80], then 50 beats the last slot and the
        /// list becomes [30, 50].
        /// </summary>
        public List<IneServer> GetFastestServers(int count, bool isVip)
        {
            List<IneServer> result = new List<IneServer>();

            foreach (var s in this.ActiveServers)
            {
                // A line is VIP only when Vip is exactly "1"; AllowAuto 0 lines are never picked,
                // and a Delay of zero or less is skipped, so unmeasured lines never enter the
                // result.
                bool isVipServer = s.Vip == "1";
                if (s.AllowAuto == 0)
                {
                    continue;
                }
                if (s.Delay <= 0)
                {
                    continue;
                }

                if (isVipServer != isVip)
                {
                    continue;
                }

                // Until the list holds count entries every qualifying line is added; after that a
                // line only replaces the last slot, which the sort after each change keeps as the
                // slowest kept line.
                if (result.Count < count)
                {
                    result.Add(s);
                    SortServersByLoopTime(result);
                    continue;
                }

                if (s.Delay < result[count - 1].Delay)
                {
                    result[count - 1] = s;
                    SortServersByLoopTime(result);
                }
            }

            return result;
        }

        /// <summary>
        /// 就绪的服务器情况
        /// </summary>
        public bool ServerInited { get; set; }
        /// <summary>
        /// Looked up on every read and never announced, so a language switch reaches the view only
        /// when the binding reads it again.
        /// </summary>
        public string MainTitleLabel
        {
            get { return evvetiaTranslate.GetString("S_Label_Title"); }
        }

        #endregion

        #region Main View Cosmetic Status
        /// <summary>
        /// 开启按钮
        /// </summary>
        private ScaleTransform _scaleConnectedButton = new ScaleTransform();
        /// <summary>
        /// Transform object exposed for the connected start button; the setter raises no change
        /// event, so swapping the object does not update an existing binding.
        /// </summary>
        public ScaleTransform StartButtonConnectedScaleConnectedButtonTransform { get { return this._scaleConnectedButton; } set { this._scaleConnectedButton = value; } }
        private MyDoubleWrapper _doubleWrapper = new MyDoubleWrapper();
        private double _animationOpactiy = 1d;
        /// <summary>
        /// Raises its change on each set so an animation driving the opacity is seen by the view.
        /// </summary>
        public double AnimationOpacity { get { return this._animationOpactiy; } set { this._animationOpactiy = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("AnimationOpacity")); } }

        //发光的那个已经连接按钮是否该显示了
        public Visibility StartButtonConnectedVisibility
        {
            // Visible only while CurrentStatus is EConnected; the CurrentStatus setter raises the
            // change for this name on every assignment. The status reaches EConnected only when
            // the bridging segment starts, so the connected button follows the animation rather
            // than the first connected report.
            get
            {
                if (this.CurrentStatus == ClientStatus.EConnected)
                {
                    return Visibility.Visible;
                }
                return Visibility.Hidden;
            }
        }
        public string ConnectOKLabel
        {
            get
            {
                // No running line, or one with abroad equal to 1, gives the overseas text; any
                // other abroad value, including the 0 set on the built AutoServer and
                // ChinaFreeServer entries, gives the mainland text.
                if (RunningServer == null || RunningServer.ServerNode.abroad == 1L)
                    return evvetiaTranslate.GetString("S_Button_ConnectOK_Overseas");
                else
                    return evvetiaTranslate.GetString("S_Button_ConnectOK_Mainland");
            }
        }

        public string DisconnectLabel
        {
            get
            {
                // While the disconnect segment plays DetectionDisconnected is true and the
                // disconnecting text is shown; it is cleared only when a new connecting animation
                // starts.
                if (this.DetectionDisconnected)
                {
                    return evvetiaTranslate.GetString("S_Button_Disconnecting");
                }

                if (!this.IpDetectionDone)
                {
                    return evvetiaTranslate.GetString("S_Button_Disconnect");
                }

                if (string.IsNullOrEmpty(DetectedNation))
                {
                    return evvetiaTranslate.GetString("S_Button_Disconnect");
                }
                else
                {
                    if (DetectedNation.Equals("CN", StringComparison.CurrentCultureIgnoreCase))
                    {
                        return evvetiaTranslate.GetString("S_Button_Disconnect");
                    }
                    else
                    {
                        return evvetiaTranslate.GetString("S_Button_Disconnect");
                    }
                }
            }
        }

        /// <summary>
        /// Builds one status line from the detected address, the driver state, the program version,
        /// the Windows version and the OS bitness. Example with failed detection on 64-bit Windows
        /// 10: "- / " + driver text + "V" + version + " / 10 " + release id + "|64". It reads
        /// through Instance, which is this same object.
        /// </summary>
        public string VersionAndIpLabelText
        {
            get
            {
                string label = "";
                if (MyMainViewModel.Instance.DriverStarted)
                {
                    label = evvetiaTranslate.GetString("S_Label_DriverStatusStarted");
                }
                else
                {
                    label = evvetiaTranslate.GetString("S_Label_DriverStatusNotStarted");
                }

                string s = MyMainViewModel.Instance.DetectIpResult + label + "V" + UpdateChecker.Version;

                var osStr = Environment.OSVersion.VersionString;
                string ver = "";
                // Matches NT kernel version strings to Windows names: "NT 10" gives "10 ", "NT
                // 6.3" "8.1 ", "NT 6.2" "8 ", "NT 6.1" "7 ", anything else "? ". The trailing
                // space separates the name from the release id added below.
                if (osStr.Contains("NT 10"))
                {
                    ver = "10 ";
                }
                else if (osStr.Contains("NT 6.3"))
                {
                    ver = "8.1 ";
                }
                else if (osStr.Contains("NT 6.2"))
                {
                    ver = "8 ";
                }
                else if (osStr.Contains("NT 6.1"))
                {
                    ver = "7 ";
                }
                else
                {
                    ver = "? ";
                }

                string releaseId = "";
                try
                {
                    // Registry.GetValue returns null when the key is missing, and ToString on that
                    // null throws into the catch, giving "?"; a missing value under an existing
                    // key yields the "" default instead.
                    releaseId = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion", "ReleaseId", "").ToString();

                }
                catch (Exception)
                {
                    releaseId = "?";
                }

                ver += releaseId;

                s += " / " + ver;
                // Environment.Is64BitOperatingSystem reports the OS, not this process, so a 32-bit
                // build on 64-bit Windows still shows "|64".
                if (Environment.Is64BitOperatingSystem)
                {
                    s += "|64";
                }
                else
                {
                    s += "|32";
                }

                return s;
            }
        }

        #endregion

        #region Personal Info

        public bool ShowVipGuide
        {
            get; set;
        }

        public List<AccountAction> AccountActions { get; set; }
        public LoginAccount SelectedLoginAccount { get; set; }
        public LoginAccount CurrentAccount { get; set; }
        public IneServer readyServer { get; set; }
        /// <summary>
        /// The manual login pair comes from the stored configuration in LoadConfiguration;
        /// LoginUserid and ConnectionUserid are both set from the same stored user id.
        /// </summary>
        public string ManualLoginUserId { get; set; }
        public string ManualLoginPassword { get; set; }
        public string ManualRegisterUserId { get; set; }
        public string ManualRegisterPassword { get; set; }
        public string LoginUserid { get; set; }
        public string LoginPassword { get; set; }

        public bool ShouldRememberPassword { get; set; }
        public string ConnectionUserid { get; set; }
        public string ConnectionPasword { get; set; }
        /// <summary>
        /// Setting a non-null table formats its VIP end time as year, month, day, hour and minute
        /// into the localized pattern and raises the change for CurrentExpireDisplay. Setting null
        /// empties the text without raising any change, so the view keeps the old text until it
        /// reads again.
        /// </summary>
        internal IneVpnLoginTable VpnLoginTable
        {
            get
            {
                return this._vpnLoginTable;
            }
            set
            {
                this._vpnLoginTable = value;
                if (this._vpnLoginTable != null)
                {
                    CurrentExpireDisplay = string.Format(
                        evvetiaTranslate.GetString("S_Format_VipExpire"),
                        this._vpnLoginTable.vipEndTime.Year,
                        this._vpnLoginTable.vipEndTime.Month,
                        this._vpnLoginTable.vipEndTime.Day,
                        this._vpnLoginTable.vipEndTime.Hour,
                        this._vpnLoginTable.vipEndTime.Minute);

                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("CurrentExpireDisplay"));
                }
                else
                {
                    CurrentExpireDisplay = "";
                }
            }
        }

        /// <summary>
        /// True only when a table exists, it counts as logged in, isVip is set and vipEndTime is
        /// equal to or later than the current local time. Example: isVip true but vipEndTime one
        /// minute ago gives false.
        /// </summary>
        internal bool IsInVip
        {
            get
            {
                if (VpnLoginTable == null)
                {
                    return false;
                }

                if (!IneVpnLoginTable.isLogin(VpnLoginTable))
                {
                    return false;
                }

                int res = this.VpnLoginTable.vipEndTime.CompareTo(DateTime.Now);
                if (this.VpnLoginTable.isVip && res >= 0)
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Same checks as IsInVip but on isSVip and svipEndTime, independent of the plain VIP
        /// fields, so a user can be one without the other.
        /// </summary>
        internal bool IsInSVip
        {
            get
            {
                if (VpnLoginTable == null)
                {
                    return false;
                }

                if (!IneVpnLoginTable.isLogin(VpnLoginTable))
                {
                    return false;
                }

                int res = this.VpnLoginTable.svipEndTime.CompareTo(DateTime.Now);
                if (this.VpnLoginTable.isSVip && res >= 0)
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Written only by the VpnLoginTable setter.
        /// </summary>
        public string CurrentExpireDisplay { get; set; }
        private IneVpnLoginTable _vpnLoginTable;

        public ICommand Command_Logout { get; set; }
        public ICommand Command_ModifyPassword { get; set; }
        public ICommand Command_SelectServer { get; set; }
        #endregion

        #region Current Status and Status Animation By Client Status
        /// <summary>
        /// Absolute frame numbers in the start-button image sequence; the start and end of a
        /// segment are both inclusive.
        /// </summary>
        public int StatusAnimationStartFrame { get; set; }
        public int StatusAnimationEndFrame { get; set; }
        public int StatusAnimationCurrentFrame { get; set; }
        /// <summary>
        /// These fields describe the one segment now playing. StartOneStatusAnimation overwrites
        /// all of them, so starting a new segment drops the callbacks of the one it replaces.
        /// </summary>
        private Action AnimationCompleteCallback { get; set; }
        private Action<int> AnimationFrameCallback { get; set; }
        private bool AnimationAutoLoop { get; set; }
        private bool AnimationRequireFullLoop { get; set; }
        private ClientStatus AnimationClientStatus { get; set; }

        [DllImport("Kernel32.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Auto)]
        private static extern UInt16 GetSystemDefaultUILanguage();

        [DllImport("Kernel32.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Auto)]
        private static extern UInt16 GetUserDefaultUILanguage();

        /// <summary>
        /// The end frame is inclusive; StartOneStatusAnimation passes start + frameNum - 1.
        /// </summary>
        public void SetStatusAnimationStartAndEndFrame(int start, int end)
        {
            this.StatusAnimationStartFrame = start;
            this.StatusAnimationEndFrame = end;
        }

        /// <summary>
        /// The segment's status is applied before its callback runs, so the callback sees the new
        /// CurrentStatus; ENone means the segment leaves the status alone. The callback usually
        /// starts the next segment, which replaces the fields read here.
        /// </summary>
        public void OnStatusAnimationCompleted()
        {
            if (this.AnimationClientStatus != ClientStatus.ENone)
            {
                this.CurrentStatus = this.AnimationClientStatus;
            }
            AnimationCompleteCallback?.Invoke();
        }
        /// <summary>
        /// Called with each absolute frame the view reaches. The frame callback receives the frame
        /// relative to the segment start, before the end check, so the last frame is still
        /// reported. Example: bridging runs 70 to 99, so frame 85 is passed on as 15.
        /// </summary>
        public void OnStatusAnimatinFrameChanged(int frame)
        {
            AnimationFrameCallback?.Invoke(frame - this.StatusAnimationStartFrame);

            // At or past the end frame the current frame returns to the start; a looping segment
            // then plays again, and a non-looping one completes.
            if (frame >= this.StatusAnimationEndFrame)
            {
                this.StatusAnimationCurrentFrame = this.StatusAnimationStartFrame;

                // A pending stop is honoured only here, at the end of a full loop, so the
                // connecting loop always finishes its cycle before the next segment begins.
                if (this.AnimationRequireFullLoop && _penddingAnimationStop)
                {
                    OnStatusAnimationCompleted();
                    return;
                }


                if (this.AnimationAutoLoop)
                {
                    this.StatusAnimationCurrentFrame = this.StatusAnimationStartFrame;
                }
                else
                {
                    OnStatusAnimationCompleted();
                }

                return;
            }
            this.StatusAnimationCurrentFrame = frame;
        }

        /// <summary>
        /// Plays frame 0 alone and loops; with looping and no full-loop requirement it never
        /// completes, so it runs until another segment replaces it.
        /// </summary>
        public void StartIdleAnimation()
        {
            this.StartOneStatusAnimation(ClientStatus.ELogFailed, "e-idle", 1, true, false, null, null);
        }

        /// <summary>
        /// Plays idle frames 0 to 19 once, then loops connecting frames 20 to 69 until a pending
        /// stop reaches a loop end, then runs StartConnectedAnimation. Both segments pass ENone, so
        /// the status set by SetCurrentStatus stays unchanged while they play.
        /// </summary>
        private void StartConnectingAnimation(ClientStatus cs)
        {
            DetectionDisconnected = false;
            MainViewController.Instance?.UpdateDetectIpBindings();

            this.StartOneStatusAnimation(ClientStatus.ENone, "e-idle", 20, false, false,
                () =>
                {
                    StartOneStatusAnimation(ClientStatus.ENone, "e-connecting", 50, true, true,
                        () =>
                        {
                            StartConnectedAnimation(ClientStatus.EConnected);
                        }, 
                        null);
                    
                }, 
                null);
        }


        /// <summary>
        /// Only raises the flag. The connecting loop notices it at its next end frame and
        /// completes, and its completion callback starts the connected animation.
        /// </summary>
        private void PendingStartConnectedAnimation(ClientStatus cs)
        {
            _penddingAnimationStop = true;
        }

        /// <summary>
        /// Hides the disconnect button, plays bridging frames 70 to 99 once while fading the button
        /// in, then KeepConnectedAnimation takes over. CurrentStatus is set right after the segment
        /// starts, and under WFP that assignment is what starts the driver.
        /// </summary>
        private void StartConnectedAnimation(ClientStatus cs)
        {
            MainViewController.Instance.SetDisconnectButtonOpacity(0);
            this.StartOneStatusAnimation(ClientStatus.ENone, "e-bridging", 30, false, false, KeepConnectedAnimation,
                (int frame) =>
                {
                    var frameBegin = 0;
                    var frameEnd = 30;
                    var hold = 1;

                    // Linear fade across the segment: progress is the relative frame divided by
                    // 30, so relative frame 15 gives 0.5 and the last, 29, gives about 0.97.
                    // Relative frame 0 is skipped, so the first frame keeps the button at 0.
                    if (frame > frameBegin && frame <= frameEnd)
                    {
                        var progress = (frame - frameBegin) * (hold * 1.0d / (frameEnd - frameBegin));
                        MainViewController.Instance.SetDisconnectButtonOpacity(progress);
                    }

                });

            this.CurrentStatus = cs;
        }

        /// <summary>
        /// Settles the disconnect button at 0.95, loops connected frames 100 to 149 indefinitely,
        /// and starts address detection once the link is shown as up.
        /// </summary>
        private void KeepConnectedAnimation()
        {
            MainViewController.Instance.SetDisconnectButtonOpacity(0.95);
            StartOneStatusAnimation(ClientStatus.ENone, "e-connected", 50, true, false, null, null);
            StartDetectIp();
        }

        public BitmapImage StatusAnimationImage
        {
            get { return this._statusAnimationImage; }
            set
            {
                this._statusAnimationImage = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("StatusAnimationImage"));
            }
        }

        /// <summary>
        /// Plays disconnect frames 150 to 169 once. Because cs is passed as the segment's status,
        /// CurrentStatus takes that value only when the segment completes, after which the idle
        /// animation starts.
        /// </summary>
        private void StartDisconnectedAnimation(ClientStatus cs)
        {
            DetectionDisconnected = true;
            IpDetectionDone = false;

            this.StartOneStatusAnimation(cs, "e-disconnect", 20, false, false,
                () =>
                {
                    StartIdleAnimation();
                },
                (int frame) =>
                {
                    if (frame >= 1 && frame <= 7)
                    {
                        // Relative frames 1 to 7 step the opacity down by 1/7: frame 1 gives about
                        // 0.86 and frame 7 gives 0.
                        var total = 1.0d / 7;
                        var progress = (7 - frame) * total;

                        MainViewController.Instance.SetDisconnectButtonOpacity(progress);
                    }
                });
        }

        /// <summary>
        /// Maps each segment name to its first frame in the shared sequence; an unknown or null
        /// name falls through to 0, the idle start.
        /// </summary>
        private int GetStatusAnimationStartIndexByName(string prefix)
        {
            int start = 0;

            switch (prefix)
            {
                case "e-idle":
                    start = 0;
                    break;
                case "e-connecting":
                    start = 20;
                    break;
                case "e-bridging":
                    start = 70;
                    break;
                case "e-connected":
                    start = 100;
                    break;
                case "e-disconnect":
                    start = 150;
                    break;
            }

            return start;
        }

        /// <summary>
        /// Stores the callbacks and flags first, then points the current frame at the segment
        /// start. Example: "e-connecting" with 50 frames gives start 20 and end 69.
        /// </summary>
        private void StartOneStatusAnimation(ClientStatus cs, [CanBeNull]string prefix, int frameNum, bool autoLoop, bool requireFullLoop, [CanBeNull]Action callback, [CanBeNull]Action<int> frameCallback)
        {
            this.AnimationFrameCallback = frameCallback;
            this.AnimationCompleteCallback = callback;
            this.AnimationClientStatus = cs;
            this.AnimationAutoLoop = autoLoop;
            this.AnimationRequireFullLoop = requireFullLoop;

            int start = this.GetStatusAnimationStartIndexByName(prefix);
            this.StatusAnimationCurrentFrame = start;
            this.SetStatusAnimationStartAndEndFrame(start, start + frameNum - 1);

            // A segment that honours a pending stop keeps one requested before it, such as a
            // connection made during the idle frames that lead into the connecting loop; every
            // other segment starts with none.
            if (!requireFullLoop)
            {
                this._penddingAnimationStop = false;
            }
        }

        public bool ActuallyConnected { get; set; }
        /// <summary>
        /// Turns a status report into an animation. Entering EConnected only arms the pending stop
        /// and returns, leaving CurrentStatus to StartConnectedAnimation; leaving EConnected starts
        /// the disconnect segment and also returns, so the status is applied when that segment
        /// completes. EConnecting and every other report set CurrentStatus at once.
        /// </summary>
        public void SetCurrentStatus(ClientStatus cs)
        {
            if (cs == ClientStatus.EConnected && this.CurrentStatus != ClientStatus.EConnected)
            {
                this.PendingStartConnectedAnimation(cs);
                // The first-time tip takes precedence; when it shows, the VIP guide check is
                // skipped for this connection.
                if (this.ShowFirstTimeConnectionTip)
                {
                    this.ShowFirstTimeConnectionTip = false;
                    evvetiaMessageBox.Show(
                                    evvetiaTranslate.GetString("S2_Label_CONNECT_BEFORE_MUSIC_APP"), 
                                    "", MessageBoxButton.OK, false, null, null, false, false, false);
                }
                else if (!ActuallyConnected && IneVpnLoginTable.isLogin(this.VpnLoginTable) && !this.IsInVip)
                {
                    int tIndex = MainViewController.Instance.AddTodayConnectionCount();
                    // The guide shows on connection counts 1, 4, 7 and so on; counts 2, 3, 5 and 6
                    // show nothing.
                    if (tIndex % 3 == 1)
                    {
                        MainViewController.Instance.ShowVipGuideWindow();
                    }
                }

                ActuallyConnected = true;
                return;
            }
            else if (this.CurrentStatus == ClientStatus.EConnected && cs != ClientStatus.EConnected)
            {
                ActuallyConnected = false;

                this.StartDisconnectedAnimation(cs);
                this.ClearDetectIpResult();
                return;
            }
            else if (cs == ClientStatus.EConnecting)
            {
                ActuallyConnected = false;

                //连接中
                this.StartConnectingAnimation(cs);
                this.ClearDetectIpResult();
            }
            else
            {
                // A report other than EConnecting while already connected changes no animation,
                // but the status is still assigned below.
                if (this.CurrentStatus != ClientStatus.EConnected)
                {
                    ActuallyConnected = false;

                    this.StartIdleAnimation();
                }
            }

            this.CurrentStatus = cs;
        }


        /// <summary>
        /// Clears the nation, awaits the lookup and hands the address, or null when detection
        /// failed, to OnDetectIpResult. Being async void, the caller cannot await it and it returns
        /// at the first await.
        /// </summary>
        public async void StartDetectIp()
        {
            MyMainViewModel.Instance.DetectedNation = null;
            var myIp = await Ip138Walker.DetectIpAsync();
            OnDetectIpResult(myIp);
        }

        private void OnDetectIpResult(string myIp)
        {
            if (myIp != null)
            {
                // The trailing " / " joins the address to the driver text in
                // VersionAndIpLabelText; "- / " keeps that layout when no address was found.
                DetectIpResult = myIp + " / ";
            }
            else
            {
                DetectIpResult = "- / ";
            }

            MainViewController.Instance.UpdateDetectIpBindings();
        }

        /// <summary>
        /// Also marks the driver as not started, so the label shows the not-started text until
        /// something sets DriverStarted again.
        /// </summary>
        public void ClearDetectIpResult()
        {
            this.DetectIpResult = "";
            MyMainViewModel.Instance.DriverStarted = false;
            MainViewController.Instance.UpdateDetectIpBindings();
        }

        private static MyMainViewModel _instance;
        private ClientStatus _current_status;
        private BitmapImage _statusAnimationImage;
        private string _usingLanguage;
        /// <summary>
        /// Every set writes the value to the stored configuration. LoadConfiguration assigns the
        /// backing field directly, so loading does not write the detected default back.
        /// </summary>
        public string UsingLanguage
        {
            get { return this._usingLanguage; }
            set
            {
                this._usingLanguage = value;
                ShadowsocksController.Instance.SaveUsingLanguage(this._usingLanguage);
            }
        }
        
        /// <summary>
        /// Created on first access. The constructor reads MainViewController.Instance to build the
        /// commands, so the controller's state at that moment is what the commands receive.
        /// </summary>
        public static MyMainViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MyMainViewModel();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Starts with an empty server list and the cached start-button image; lines, rules and
        /// account data stay empty until LoadConfiguration runs.
        /// </summary>
        private MyMainViewModel()
        {
            this.InitServers();
            this.InitCommands();
            AnimationCache.LoadStartButtonAnimation();
            this.StatusAnimationImage = AnimationCache.StartButtonAnimation;
            this.CurrentAccount = new LoginAccount()
            {
                DisplayName = "user@mail.example",
                ExpireNotification = "有效期至: 2016-9-18 21:00",
            };
            this.LoginUserid = "";
        }

        /// <summary>
        /// The setter runs its side effects on every assignment, including the value already held:
        /// it raises the connected-button change and refreshes the line bindings and the tray icon
        /// and tooltip.
        /// </summary>
        public ClientStatus CurrentStatus
        {
            get { return this._current_status; }
            set
            {
                ClientStatus old = this._current_status;
                this._current_status = value;

                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("StartButtonConnectedVisibility"));

                MainViewController.Instance?.UpdateLineBindings();
                MainViewController.Instance?.UpdateTrayIconTooltip();
                MainViewController.Instance?.UpdateTrayIconImage();

                // Under WFP, entering EConnected starts the driver unless the VPN mode is
                // V2Ray_Vpn; leaving EConnected stops it and applies any line table held in
                // PendingLines. Other transitions leave the driver alone.
                if (ConstConfig.UseWfp)
                {
                    if (MainViewController.Instance != null)
                    {
                        if (value == ClientStatus.EConnected)
                        {
                            if (MainViewController.Instance.GetVpnMode() != VpnMode.V2Ray_Vpn)
                            {
                                TryToStartWfpDriver();
                            }
                        }
                        else
                        {
                            if (old == ClientStatus.EConnected)
                            {
                                DriverManager.DriverStop();

                                if (this.PendingLines != null)
                                {
                                    MainViewController.Instance.UIOnServerLinesSucceed(this.PendingLines);
                                    this.PendingLines = null;
                                }
                            }
                        }
                    }
                    else
                    {
                        // Without a controller the driver is stopped on every assignment, whatever
                        // the new status.
                        DriverManager.DriverStop();
                    }
                }
            }
        }

        public bool ShowFirstTimeConnectionTip { get; set; }

        /// <summary>
        /// Starts the driver for this process and the controller's proxy port. On failure it stops
        /// the tunnel, logs and tracks the failure with the version label, marks the connection
        /// failed, tells the user, and switches to V2Ray_Vpn mode so the next connection skips the
        /// driver.
        /// </summary>
        public void TryToStartWfpDriver()
        {
            if (DriverManager.DriverStart(System.Diagnostics.Process.GetCurrentProcess().Id, MainViewController.Instance.GetWfpProxyPort()) == false)
            {
                MainViewController.Instance.StopTunnel(true, false);

                CaltarenBigDataManager.Instance.Event("DriverLoadFailed", VersionAndIpLabelText);

                Dictionary<string, object> map = new Dictionary<string, object>();
                map.Add("VersionInfo", VersionAndIpLabelText);
                TDSClient.Instance.track("DriverLoadFailed", "track", map, MainViewController.Instance.IsFirstTime());
                
                // When this runs from the CurrentStatus setter the status is already EConnected,
                // so SetCurrentStatus takes its disconnect branch and plays the disconnect
                // segment, applying EConnectFailed when that segment ends.
                MyMainViewModel.Instance.SetCurrentStatus(ClientStatus.EConnectFailed);
                evvetiaMessageBox.Show(
                    evvetiaTranslate.GetString("S_Label_DriverNotStarted"),
                    evvetiaTranslate.GetString("S_Title_OperationFailure"), MessageBoxButton.OK, false, null, null, false, true, false);

                MainViewController.Instance.SetVpnMode(VpnMode.V2Ray_Vpn);
                MainViewController.Instance.ShowNewFilterWindow();
            }
        }

        public int LastExtraDetail { get; set; }
        public int LinePageIndex { get; set; }
        public int AppsPageIndex { get; set; }

        public IneServer AutoServer { get; set; }
        public IneServer ChinaFreeServer { get; set; }
        public IneServerGroup OverseasFreeGroup { get; set; }

        public IneServer AutoSelectedServer { get; set; }
        /// <summary>
        /// Builds the two fixed entries, AutoServer and ChinaFreeServer, before anything else,
        /// because CheckAutoServer, CheckFreeServer and UpdateServers select them by reference.
        /// Then it reads mode, language and credentials, rebuilds servers before groups and rules,
        /// restores the selection and finally loads saved images.
        /// </summary>
        public void LoadConfiguration()
        {
        
            AutoServer = new IneServer();            
            AutoServer.Address = "autoserver";
            AutoServer.Auto = true;
            AutoServer.Vip = AutoServerVipString;            
            AutoServer.DelayStatus = DelayManager.DelayStatus.eDelayUnknown;
            AutoServer.ServerNode = new EvvetiaLinesConfigTable.LineNode();
            AutoServer.ServerNode.abroad = 0;
            AutoServer.EvvetiaIconImage = Utils.CreateBitmapImageFromResource("s2lineauto.png");

            ChinaFreeServer = new IneServer();
            ChinaFreeServer.Address = "freeserver";
            ChinaFreeServer.FreeGroup = true;
            ChinaFreeServer.Vip = FreeServerVipString;
            ChinaFreeServer.DelayStatus = DelayManager.DelayStatus.eDelayUnknown;
            ChinaFreeServer.ServerNode = new EvvetiaLinesConfigTable.LineNode();
            ChinaFreeServer.ServerNode.abroad = 0;
            ChinaFreeServer.DisplayName = evvetiaTranslate.GetString("S_Label_FreeTrialLine");
            ChinaFreeServer.EvvetiaIconImage = Utils.CreateBitmapImageFromResource("line_icon_free.png");
            
            Configuration config = ShadowsocksController.Instance.GetCurrentConfiguration();
            // Smart mode is the opposite of the stored global flag; setting it here also builds
            // the button brushes and image, so application resources must already be loaded.
            this.EnableSmartMode = !config.@global;
            this.EnableAutoStart = AutoStartup.Check();

            //如果用户没有配置语言，那么推荐和操作系统一样的语言
            this._usingLanguage = config.evvetia_lang;
            if (string.IsNullOrEmpty(this._usingLanguage))
            {
                //获得当前区域语言，因为Window 简体中文操作系统不支持获得系统语言，只能获得当前操作系统的区域设置语言
                this._usingLanguage = CultureInfo.CurrentUICulture.Name;
                // The culture name is lowercased before matching. Example: "zh-HK" becomes
                // "zh-tw", "zh-SG" becomes "zh-cn", and "en-US" stays as "en-us".
                this._usingLanguage = this._usingLanguage.ToLower();
                switch (this._usingLanguage)
                {
                    case "zh-hk":
                    case "zh-mo":
                    case "zh-tw":
                    case "zh-cht":
                        this._usingLanguage = "zh-tw";
                        break;
                    case "zh-cn":
                    case "zh-chs":
                    case "zh-sg":
                        this._usingLanguage = "zh-cn";
                        break;
                    default:
                        break;
                }
            }

            this.ConnectionUserid = this.LoginUserid = config.evvetia_userid;
            this.ManualLoginUserId = config.evvetia_manualUserId;
            this.ManualLoginPassword = config.evvetia_manualPassword;
            // With a remembered password the status starts at EGetInfoFailed; without one it
            // starts at ENone and both passwords are empty.
            if (config.evvetia_rememberPassword)
            {
                //在登录前使用连接密码作为登录密码
                this.ConnectionPasword = this.LoginPassword = config.evvetia_password;

                ShouldRememberPassword = true;
                //设置状态，如果登录成功了清除这个状态
                CurrentStatus = ClientStatus.EGetInfoFailed;
            }
            else
            {
                this.ConnectionPasword = this.LoginPassword = "";

                ShouldRememberPassword = false;
                CurrentStatus = ClientStatus.ENone;
            }

            // Order matters: groups attach the ActiveServers entries just built, and
            // SyncServerFromShadowsocks fills rule entries that SyncRulesFromShadowsocks then
            // replaces with the stored maps when those maps are present.
            this.SyncServerFromShadowsocks(config);
            this.SyncServerGroupFromShadowsocks(config);
            this.SyncRulesFromShadowsocks(config);

            if (!config.evvetia_serverInited)
            {
                ServerInited = false;
            }
            else
            {
                if (config.index >= ActiveServers.Count)
                {
                    lock (config)
                    {
                        config.index = 0;
                    }
                }

                if (config.index < ActiveServers.Count)
                {
                    this.SelectedLineTarget.UsingServer = ActiveServers[config.index];
                    this.SelectedLineTarget.UsingServer.IsInUse = true;
                    this.SelectedLineTarget.OneServer = this.SelectedLineTarget.UsingServer;
                }

                ServerInited = true;
            }

            this.FilterRules = config.evvetia_filterRules ?? new List<FilterRule>();
            if (config.evvetia_loginTable != null)
            {
                this.VpnLoginTable = config.evvetia_loginTable;
            }

            this.LinePageIndex = config.evvetia_line_page_index;
            this.LinePageIndex = 0;

            // Auto runs before free, so when both stored flags apply and a free domestic line
            // exists, ChinaFreeServer ends up selected; the stored target then sets OneServer or
            // OneGroup without changing UsingServer.
            this.CheckAutoServer();
            this.CheckFreeServer();
            this.CheckSelectedServerOrGroup(config.evvetia_lineTargetType, config.evvetia_lineTargetId);


            this.CheckSavedImages();
        }

        /// <summary>
        /// Rebuilds the groups from the stored configuration, copying group privilege and parent id
        /// onto each matching line and recreating icons from the saved bytes. With no stored groups
        /// the list stays empty and child groups are not arranged.
        /// </summary>
        private void SyncServerGroupFromShadowsocks(Configuration config)
        {
            this.ActiveServerGroups = new List<IneServerGroup>();

            if (config.configGroups != null)
            {
                foreach (var sg in config.configGroups)
                {
                    IneServerGroup isg = new IneServerGroup
                    {
                        groupId = sg.groupId,
                        groupName = sg.groupName,
                        iconUrl = sg.iconUrl,
                        groupDesc = sg.groupDesc,
                        parentId = sg.parentId,
                        privilege = sg.privilege,
                        evvetiaRawIcon = sg.evvetiaRawIcon,
                        evvetiaGamePath = sg.evvetiaGamePath,
                        evvetiaSubLines = new List<IneServer>(),
                        evvetiaSubGroups = new List<IneServerGroup>(),
                    };

                    if (this.ActiveServers != null)
                    {
                        foreach (var s in this.ActiveServers)
                        {
                            if (s.GroupID == isg.groupId)
                            {
                                isg.evvetiaSubLines.Add(s);
                                s.GroupPrivilege = isg.privilege;
                                s.GroupParentId = isg.parentId;
                            }
                        }

                    }

                    if (isg.evvetiaRawIcon != null)
                    {
                        isg.evvetiaIconImage = Utils.CreateBitmapImage(isg.evvetiaRawIcon);
                    }
                    this.ActiveServerGroups.Add(isg);
                }

                this.ArrangeChildGroups();
            }
        }

        /// <summary>
        /// Each stored line must have a non-null evvetia_node. Rules are keyed by rule URL, so lines
        /// sharing a URL share one entry and the last one read wins.
        /// </summary>
        private void SyncServerFromShadowsocks(Configuration config)
        {
            this.ActiveServers = new List<IneServer>();
            if (config.configs != null)
            {
                foreach (var s in config.configs)
                {
                    IneServer ise = new IneServer()
                    {
                        Address = s.server,
                        Port = s.server_port,
                        Password = s.password,
                        Remark = s.remarks,
                        Auth = s.auth,
                        ServerType = s.server_type,
                        UpdateTime = s.update_time,
                        AllowAuto = s.auto,
                        EvvetiaRuleSmartQueryTimeStr = s.rule_smart_last_query_time_str,
                        EvvetiaRuleDefaultQueryTimeStr = s.rule_default_last_query_time_str,
                        Vip = s.evvetia_node.mode.ToString() ?? "",
                        OnTop = s.on_top,
                        GroupID = s.evvetia_node.groupId,
                        PingTime = s.ping_time,
                        PingDelay = s.ping_delay,
                        ServerNode = s.evvetia_node,
                        DefaultRuleUrl = s.evvetia_node.defaultRuleUrl,
                        RuleUrl = s.evvetia_node.ruleUrl,
                    };

                    // Rule texts go into the shared maps under the line's rule URL, so lines
                    // sharing a URL overwrite each other's entry in reading order; an empty URL is
                    // ignored by SetSmartRule and SetDefaultRule.
                    if (!string.IsNullOrEmpty(s.rule_smart_mode))
                    {
                        this.SetSmartRule(ise.ServerNode.ruleUrl, s.rule_smart_mode);
                    }

                    if (!string.IsNullOrEmpty(s.rule_default))
                    {
                        this.SetDefaultRule(ise.ServerNode.defaultRuleUrl, s.rule_default);
                    }

                    if (ise.Vip == "1")
                    {
                        ise.EvvetiaIconImage = Utils.CreateBitmapImageFromResource("s2linevip.png");
                    }

                    this.ActiveServers.Add(ise);
                }
            }

            // Each ControlIndex becomes the index IndexOf reports for that entry, which
            // GetServerGroupFromControlIndex later matches.
            foreach (var s in this.ActiveServers)
            {
                s.ControlIndex = this.ActiveServers.IndexOf(s);
            }
        }

        /// <summary>
        /// Each map is replaced only when its stored counterpart is non-null; otherwise the entries
        /// already present stay as they are.
        /// </summary>
        public void SyncRulesFromShadowsocks(Configuration config)
        {
            if (config.evvetia_v2SmartModeRules != null)
            {
                this.SmartModeRules = new Dictionary<string, string>();
                foreach (var k in config.evvetia_v2SmartModeRules)
                {
                    this.SmartModeRules.Add(k.Key, k.Value);
                }
            }

            if (config.evvetia_v2DefaultModeRules != null)
            {
                this.DefaultModeRules = new Dictionary<string, string>();
                foreach (var k in config.evvetia_v2DefaultModeRules)
                {
                    this.DefaultModeRules.Add(k.Key, k.Value);
                }
            }
        }

        /// <summary>
        /// Passes the live dictionaries to the controller to store.
        /// </summary>
        public void SyncRulesToShadowsocks()
        {
            ShadowsocksController.Instance.SetModeRules(this.SmartModeRules, this.DefaultModeRules);
        }

        /// <summary>
        /// Writes the active lines back to the stored configuration. Vip, GroupID and the rule URLs
        /// are not written as separate fields; they travel inside evvetia_node, from which
        /// SyncServerFromShadowsocks rebuilds them. Any exception while building or saving is
        /// discarded and the method returns normally.
        /// </summary>
        public void SyncServerToShadowsocks()
        {
            try
            {
                List<Server> servers = new List<Server>();
                foreach (var ise in this.ActiveServers)
                {
                    Server s = new Server()
                    {
                        server = ise.Address,
                        server_port = ise.Port,
                        method = ise.Method,
                        password = ise.Password,
                        remarks = ise.Remark,
                        auth = ise.Auth,
                        server_type = ise.ServerType,
                        update_time = ise.UpdateTime,
                        auto = ise.AllowAuto,
                        rule_smart_last_query_time_str = ise.EvvetiaRuleSmartQueryTimeStr,
                        rule_default_last_query_time_str = ise.EvvetiaRuleDefaultQueryTimeStr,
                        on_top = ise.OnTop,
                        evvetia_node = ise.ServerNode,
                        ping_delay = ise.PingDelay,
                        ping_time = ise.PingTime,
                    };
                    servers.Add(s);
                }

                ShadowsocksController.Instance.SetServers(servers, 11080);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// A null group list still saves, as an empty list, so the stored groups always match
        /// ActiveServerGroups; sub-lines and sub-groups are not stored and are rebuilt on load.
        /// </summary>
        public void SyncServerGroupToShadowsocks()
        {
            List<ServerGroup> groupsToSet = new List<ServerGroup>();
            if (this.ActiveServerGroups != null)
            {
                foreach (var sg in this.ActiveServerGroups)
                {
                    ServerGroup wrapper = new ServerGroup();
                    wrapper.groupId = sg.groupId;
                    wrapper.groupName = sg.groupName;
                    wrapper.groupDesc = sg.groupDesc;
                    wrapper.iconUrl = sg.iconUrl;
                    wrapper.privilege = sg.privilege;
                    wrapper.parentId = sg.parentId;
                    wrapper.evvetiaRawIcon = sg.evvetiaRawIcon;
                    wrapper.evvetiaGamePath = sg.evvetiaGamePath;

                    groupsToSet.Add(wrapper);
                }
            }

            ShadowsocksController.Instance.SetServerGroups(groupsToSet);
        }
        #endregion

        #region Update From Server
        private void InitServers()
        {
            this.ActiveServers = new List<IneServer>();
        }

        /// <summary>
        /// Clears IsInUse only on ActiveServers entries; the AutoServer and ChinaFreeServer entries
        /// keep their flags.
        /// </summary>
        public void ClearServerUsage()
        {
            if (this.ActiveServers != null)
            {
                foreach (var s in this.ActiveServers)
                {
                    if (s.IsInUse)
                    {
                        s.IsInUse = false;
                    }
                }
            }
        }
        /// <summary>
        /// Compares the stored id with each line's or group's id as computed by the target and
        /// takes the first match. A match sets OneServer or OneGroup and resets the V2Ray server;
        /// no match leaves the current selection untouched.
        /// </summary>
        private void CheckSelectedServerOrGroup(IneLineTarget.TargetTypeEnum targetType, string targetId)
        {
            if (targetType == IneLineTarget.TargetTypeEnum.Server)
            {
                foreach (var s in this.ActiveServers)
                {
                    if (MyMainViewModel.Instance.SelectedLineTarget.GetServerId(s) == targetId)
                    {
                        MyMainViewModel.Instance.SelectedLineTarget.OneServer = s;
                        this.SelectedV2RayTarget.Server = new V2RayServer(null, null);
                        break;
                    }
                }
            }

            if (targetType == IneLineTarget.TargetTypeEnum.Group)
            {
                foreach (var gs in this.ActiveServerGroups)
                {
                    if (MyMainViewModel.Instance.SelectedLineTarget.GetGroupId(gs) == targetId)
                    {
                        MyMainViewModel.Instance.SelectedLineTarget.OneGroup = gs;
                        this.SelectedV2RayTarget.Server = new V2RayServer(null, null);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Selects AutoServer only when the stored flag is on and at least one active line has
        /// abroad equal to 0.
        /// </summary>
        private void CheckAutoServer()
        {
            bool findChinaServer = false;
            if (MyMainViewModel.Instance.ActiveServers.Count > 0)
            {
                foreach (var s in MyMainViewModel.Instance.ActiveServers)
                {
                    if (s.ServerNode.abroad == 0)
                    {
                        findChinaServer = true;
                        break;
                    }
                }
            }

            bool useAuto = ShadowsocksController.Instance.GetCurrentConfiguration().evvetia_useAutoServer;

            if (useAuto && findChinaServer)
            {
                AutoServer.IsInUse = true;
                MyMainViewModel.Instance.SelectedLineTarget.OneServer = AutoServer;
                MyMainViewModel.Instance.SelectedLineTarget.UsingServer = AutoServer;
                this.SelectedV2RayTarget.Server = new V2RayServer(null, null);
            }
        }

        /// <summary>
        /// Like CheckAutoServer, but the qualifying line must also be free, with Vip "0"; because
        /// it runs after CheckAutoServer, it overrides the auto pick whenever both apply.
        /// </summary>
        private void CheckFreeServer()
        {
            bool findChinaServer = false;
            if (MyMainViewModel.Instance.ActiveServers.Count > 0)
            {
                foreach (var s in MyMainViewModel.Instance.ActiveServers)
                {
                    if (s.ServerNode.abroad == 0 && s.Vip == "0")
                    {
                        findChinaServer = true;
                        break;
                    }
                }
            }

            bool useFree = ShadowsocksController.Instance.GetCurrentConfiguration().evvetia_useFreeServer;
            if (useFree && findChinaServer)
            {
                ChinaFreeServer.IsInUse = true;
                MyMainViewModel.Instance.SelectedLineTarget.OneServer = ChinaFreeServer;
                MyMainViewModel.Instance.SelectedLineTarget.UsingServer = ChinaFreeServer;
                this.SelectedV2RayTarget.Server = new V2RayServer(null, null);
            }
        }

        /// <summary>
        /// Copies runtime state such as use flag, delay, pin and rule query times from the old
        /// entry with the same unique id into the fresh one, and returns whether any old entry
        /// matched. If several match, the last one's values remain.
        /// </summary>
        private bool SyncOldServerInformation(IneServer s, List<IneServer> oldList)
        {
            bool bItemInUse = false;

            if (oldList != null)
            {
                foreach (var old in oldList)
                {
                    if (s.GetUniqueId().Equals(old.GetUniqueId()))
                    {
                        s.IsInUse = old.IsInUse;
                        s.Delay = old.Delay;
                        s.DelayName = old.DelayName;
                        s.OnTop = old.OnTop;
                        s.EvvetiaRuleSmartQueryTimeStr = old.EvvetiaRuleSmartQueryTimeStr;
                        s.EvvetiaRuleDefaultQueryTimeStr = old.EvvetiaRuleDefaultQueryTimeStr;
                        s.LastUpdateTime = old.LastUpdateTime;
                        bItemInUse = true;
                    }
                }
            }

            return bItemInUse;
        }

        /// <summary>
        /// An empty or null id is ignored; an existing key has its text replaced, otherwise the
        /// entry is added.
        /// </summary>
        public void SetSmartRule(string id, string content)
        {
            if (string.IsNullOrEmpty(id))
            {
                return;
            }

            lock (this.SmartModeRules)
            {
                if (this.SmartModeRules.ContainsKey(id))
                {
                    this.SmartModeRules[id] = content;
                }
                else
                {
                    this.SmartModeRules.Add(id, content);
                }
            }
        }

        /// <summary>
        /// A missing or null id falls back to the built-in smart rule resource decoded as UTF-8, so
        /// callers always get text; use HasSmartRule to tell a stored rule from the fallback.
        /// </summary>
        public string GetSmartRule(string id)
        {
            lock (this.SmartModeRules)
            {
                if (id != null && this.SmartModeRules.ContainsKey(id))
                {
                    return this.SmartModeRules[id];
                }
                else
                {
                    return Encoding.UTF8.GetString(Resources.smart);
                }
            }
        }

        public bool HasSmartRule(string id)
        {
            lock (this.SmartModeRules)
            {
                return id != null && this.SmartModeRules.ContainsKey(id);
            }
        }

        public void DeleteSmartRule(string id)
        {
            lock (this.SmartModeRules)
            {
                this.SmartModeRules.Remove(id);
            }
        }

        /// <summary>
        /// Walks keys from the last position down, so removing a key never shifts the positions
        /// still to visit. Example: keys a, b, c with shouldHave holding only b leaves just b.
        /// </summary>
        public void ClearSmartRuleNotIn(List<string> shouldHave)
        {
            lock (this.SmartModeRules)
            {
                for (var i = this.SmartModeRules.Keys.Count - 1; i >= 0; i--)
                {
                    var k = this.SmartModeRules.Keys.ElementAt(i);
                    if (shouldHave.Contains(k))
                    {
                        continue;
                    }

                    this.SmartModeRules.Remove(k);
                }

            }
        }

        /// <summary>
        /// Same upsert rule as SetSmartRule, applied to the default-mode map.
        /// </summary>
        public void SetDefaultRule(string id, string content)
        {
            if (string.IsNullOrEmpty(id))
            {
                return;
            }

            lock (this.DefaultModeRules)
            {
                if (this.DefaultModeRules.ContainsKey(id))
                {
                    this.DefaultModeRules[id] = content;
                }
                else
                {
                    this.DefaultModeRules.Add(id, content);
                }
            }
        }

        /// <summary>
        /// Falls back to the built-in default rule resource decoded as UTF-8 when the id is null or
        /// unknown.
        /// </summary>
        public string GetDefaultRule(string id)
        {
            lock (this.DefaultModeRules)
            {
                if (id != null && this.DefaultModeRules.ContainsKey(id))
                {
                    return this.DefaultModeRules[id];
                }
                else
                {
                    return Encoding.UTF8.GetString(Resources._default);
                }
            }
        }

        public bool HasDefaultRule(string id)
        {
            lock (this.DefaultModeRules)
            {
                return id != null && this.DefaultModeRules.ContainsKey(id);
            }
        }

        public void DeleteDefaultRule(string id)
        {
            lock (this.DefaultModeRules)
            {
                this.DefaultModeRules.Remove(id);
            }
        }

        /// <summary>
        /// Same backward walk as ClearSmartRuleNotIn, over the default-mode map.
        /// </summary>
        public void ClearDefaultRuleNotIn(List<string> shouldHave)
        {
            lock (this.DefaultModeRules)
            {
                for (var i = this.DefaultModeRules.Keys.Count - 1; i >= 0; i--)
                {
                    var k = this.DefaultModeRules.Keys.ElementAt(i);
                    if (shouldHave.Contains(k))
                    {
                        continue;
                    }

                    this.DefaultModeRules.Remove(k);
                }
            }
        }

        /// <summary>
        /// Servers are replaced first so the new groups attach the new IneServer objects rather
        /// than the previous list's.
        /// </summary>
        public void UpdateServersAndGroups(EvvetiaLinesConfigTable ilct)
        {
            this.UpdateServers(ilct);
            this.UpdateServerGroups(ilct);
        }

        /// <summary>
        /// Leaves the old groups untouched when the table carries no group list. Otherwise each new
        /// group collects its lines, takes over a game path from an old group with the same name,
        /// starts an icon download, and may move the selection; child links are arranged and the
        /// groups are saved at the end.
        /// </summary>
        private void UpdateServerGroups(EvvetiaLinesConfigTable ilct)
        {
            var oldGroups = this.ActiveServerGroups;
            if (ilct.fields == null || ilct.fields.groups == null)
            {
                return;
            }

            this.ActiveServerGroups = new List<IneServerGroup>();
            foreach (var ig in ilct.fields.groups)
            {
                IneServerGroup isg = new IneServerGroup();
                isg.groupId = ig.groupId;
                isg.groupName = ig.groupName;
                isg.groupDesc = ig.groupDesc;
                isg.iconUrl = ig.iconUrl;
                isg.privilege = ig.privilege;
                isg.parentId = ig.parentId;
                isg.evvetiaSubLines = new List<IneServer>();
                isg.evvetiaSubGroups = new List<IneServerGroup>();

                if (this.ActiveServers != null)
                {
                    foreach (var s in this.ActiveServers)
                    {
                        if (s.GroupID == isg.groupId)
                        {
                            s.GroupParentId = isg.parentId;
                            s.GroupPrivilege = isg.privilege;
                            isg.evvetiaSubLines.Add(s);
                        }
                    }
                }

                if (oldGroups != null)
                {
                    foreach (var s in oldGroups)
                    {
                        // Game paths are carried over by group name, not by id, so a renamed group
                        // loses its path.
                        if (s.groupName.Equals(isg.groupName))
                        {
                            isg.evvetiaGamePath = s.evvetiaGamePath;
                        }
                    }
                }

                // Icon bytes are not carried over from the old groups, so the save at the end of
                // this method stores groups without icons; each finished download fills its
                // group's icon and saves the groups again.
                if (!string.IsNullOrEmpty(isg.iconUrl))
                {
                    Utils.LoadWebContent(isg.iconUrl, isg,
                        (byte[] data, object obj) =>
                        {
                            if (data != null)
                            {
                                (obj as IneServerGroup).evvetiaRawIcon = data;
                                (obj as IneServerGroup).evvetiaIconImage = Utils.CreateBitmapImage(data);
                                // The save is sent to the UI thread through the dispatcher, and
                                // skipped when the application or its dispatcher is gone by the
                                // time the download finishes.
                                Application.Current.Dispatcher?.Invoke(new Action(delegate ()
                                {
                                    if (Application.Current == null)
                                    {
                                        return;
                                    }
                                    if (Application.Current.Dispatcher == null)
                                    {
                                        return;
                                    }
                                    SyncServerGroupToShadowsocks();
                                }));
                            }
                        });
                }

                this.ActiveServerGroups.Add(isg);

                //如果连接的线路刚好在组中，并且组没有设置自动线路，那么去掉选中状态
                ChangeGroupTargetOnNeed(isg);
            }

            this.ArrangeChildGroups();

            SyncServerGroupToShadowsocks();
        }

        /// <summary>
        /// Acts only when the selected target is this group and the group holds no automatic line.
        /// A user passing VipTest moves to the automatic tunnel; otherwise the first free sub-line
        /// of ChinaFreeServer is used, or the target is cleared when there is none.
        /// </summary>
        private void ChangeGroupTargetOnNeed(IneServerGroup isg)
        {
            if (MyMainViewModel.Instance.SelectedLineTarget.IsSameTarget(isg) && !isg.ContainsAutoServer())
            {
                if (MainViewController.Instance.VipTest())
                {
                    MainViewController.Instance.PreEnableAutoTunnel();
                }
                else
                {
                    if (MyMainViewModel.Instance.ChinaFreeServer.InternalSubLines.Count > 0)
                        MainViewController.Instance.PreEnableFreeTunnel(MyMainViewModel.Instance.ChinaFreeServer.InternalSubLines[0]);
                    else
                        MyMainViewModel.Instance.SelectedLineTarget.ClearTarget();
                }
            }
        }

        /// <summary>
        /// Appends to evvetiaSubGroups, so running this twice over the same groups duplicates
        /// children; both callers build fresh groups first. Child groups also stay in
        /// ActiveServerGroups.
        /// </summary>
        private void ArrangeChildGroups()
        {
            foreach (var s in this.ActiveServerGroups)
            {
                foreach (var c in this.ActiveServerGroups)
                {
                    if (c.parentId == s.groupId)
                    {
                        s.evvetiaSubGroups.Add(c);
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds ActiveServers from the table's lines, carrying runtime state over from the
        /// previous list. If no carried-over in-use line may stay selected, VIP users move to the
        /// automatic line, others to the free line if any non-VIP line exists, else the target is
        /// cleared. The lists and rules are then saved and the auto and free checks run again,
        /// which can override that choice.
        /// </summary>
        public void UpdateServers(EvvetiaLinesConfigTable ilct)
        {
            // 程序升级后线路界面不显示问题
            bool bNoLineSelected = false;
            if (MyMainViewModel.Instance.SelectedLineTarget.TargetType == IneLineTarget.TargetTypeEnum.None)
            {
                bNoLineSelected = true;
            }

            var oldList = this.ActiveServers;
            this.ActiveServers = new List<IneServer>();

            var bOldSelectedFound = false;
            var bHasNonVipLine = false;
            foreach (var l in ilct.fields.lines)
            {
                IneServer ise = new IneServer();

                ise.ServerNode = l;
                ise.Address = l.host;
                ise.Port = (int)l.port;
                ise.Method = l.method;
                ise.Password = l.password;
                ise.Remark = "";
                ise.Auth = false;
                // Provider "WS" maps to server type "chinanet" and every other provider to
                // "caltaren-ss"; the comparison is exact and case-sensitive.
                if (l.provider.Equals("WS"))
                {
                    ise.ServerType = "chinanet";
                }
                else
                {
                    ise.ServerType = "caltaren-ss";
                }
                ise.UpdateTime = l.updateTime;
                ise.AllowAuto = l.auto;
                ise.RuleUrl = l.ruleUrl;
                ise.DefaultRuleUrl = l.defaultRuleUrl;
                ise.Delay = l.delay;
                // The display name is the delay with a unit, so a delay of 45 becomes "45ms".
                ise.DelayName = ise.Delay.ToString() + "ms";
                ise.Vip = l.mode.ToString() ?? "";
                ise.GroupID = l.groupId;

                if (ise.Vip == "1")
                {
                    ise.EvvetiaIconImage = Utils.CreateBitmapImageFromResource("s2linevip.png");
                }
                else
                {
                    ise.EvvetiaIconImage = null;
                    bHasNonVipLine = true;
                }

                // A carried-over line that was in use keeps the selection only when it is free
                // ("0"), is the free pseudo-line ("98"), or the user passes VipTest.
                if (this.SyncOldServerInformation(ise, oldList))
                {
                    if (ise.IsInUse)
                    {
                        if (ise.Vip == "0" || ise.Vip == FreeServerVipString || MainViewController.Instance.VipTest())
                        {
                            bOldSelectedFound = true;
                        }
                    }
                }

                // With no target at all, the first free line in the table selects ChinaFreeServer;
                // the flag is then cleared so this happens once.
                if (bNoLineSelected && ise.Vip == "0")
                {
                    this.ChinaFreeServer.IsInUse = true;
                    MyMainViewModel.Instance.SelectedLineTarget.UsingServer = this.SelectedLineTarget.OneServer = this.ChinaFreeServer;
                    bNoLineSelected = false;
                }

                this.ActiveServers.Add(ise);
            }

            foreach (var ise in this.ActiveServers)
            {
                ise.ControlIndex = this.ActiveServers.IndexOf(ise);
            }

            if (!bOldSelectedFound)
            {
                if (MainViewController.Instance.VipTest())
                {
                    this.ChinaFreeServer.IsInUse = false;
                    MainViewController.Instance.SetAutoLine(true);
                    MyMainViewModel.Instance.SelectedLineTarget.UsingServer = this.AutoServer;
                }
                else if (bHasNonVipLine)
                {
                    this.ChinaFreeServer.IsInUse = true;
                    MainViewController.Instance.SetAutoLine(false);
                    MyMainViewModel.Instance.SelectedLineTarget.UsingServer = this.ChinaFreeServer;
                }
                else
                {
                    MyMainViewModel.Instance.SelectedLineTarget.ClearTarget();
                }

                MainViewController.Instance.UpdateLineBindings();
            }

            this.SyncServerToShadowsocks();
            this.SyncRulesToShadowsocks();

            this.CheckAutoServer();
            this.CheckFreeServer();
        }
        #endregion

        /// <summary>
        /// Each command is bound to the controller instance present at construction; a controller
        /// created later is not picked up.
        /// </summary>
        private void InitCommands()
        {
            this.ServerCommands = new List<ICommand>();
            this.Command_Logout = new LogoutCommand(MainViewController.Instance);
            this.Command_ModifyPassword = new ModifyPasswordCommand(MainViewController.Instance);
            this.Command_SelectServer = new SelectLinkCommand(MainViewController.Instance);
        }

        /// <summary>
        /// Finds the active line with the same address, port and group as src, so a reference kept
        /// from before a list rebuild can be mapped to its current entry; null when the list is
        /// null or nothing matches.
        /// </summary>
        public IneServer GetDueServer(IneServer src)
        {
            if (ActiveServers == null)
            {
                return null;
            }

            foreach (var s in ActiveServers)
            {
                if (s.Address.Equals(src.Address) && s.Port == src.Port && s.GroupID == src.GroupID)
                {
                    return s;
                }
            }

            return null;
        }

        /// <summary>
        /// Set by PendingStartConnectedAnimation, read at each loop end of a full-loop segment, and
        /// cleared when any other segment starts.
        /// </summary>
        private bool _penddingAnimationStop;

        #region Special Image
        public BitmapImage AdvertiseImage { get; set; }
        public BitmapImage LinesAdvertiseImage { get; set; }
        public BitmapImage VipServerImage { get; set; }
        public BitmapImage BarcodeScanImage { get; set; }

        /// <summary>
        /// Rebuilds the two saved images from stored bytes; a decode failure is discarded and the
        /// image keeps its earlier value, which is null on first load.
        /// </summary>
        public void CheckSavedImages()
        {
            var configuration = ShadowsocksController.Instance.GetCurrentConfiguration();
            if (configuration.evvetia_lastServerImageData != null)
            {
                try
                {
                    VipServerImage = Utils.CreateBitmapImage(configuration.evvetia_lastServerImageData);
                }
                catch (Exception)
                {

                }
            }

            if (configuration.evvetia_lastBarcodeScanImageData != null)
            {
                try
                {
                    BarcodeScanImage = Utils.CreateBitmapImage(configuration.evvetia_lastBarcodeScanImageData);
                }
                catch (Exception)
                {
                }
            }
        }
        #endregion

        #region Coupons Information
        private List<IneCoupon> _allCoupons = new List<IneCoupon>();
        /// <summary>
        /// Exposes the live list rather than a copy, so callers adding or removing coupons change
        /// the shared list directly.
        /// </summary>
        public List<IneCoupon> AllCoupons
        {
            get { return this._allCoupons; }
        }
        public bool IsGettingCoupon { get; set; }
        #endregion

        public IneServerGroupAuto SelectedParentAutoServer { get; set; }

        /// <summary>
        /// Empties the list in place instead of replacing it, so anyone holding the AllCoupons
        /// reference sees it empty.
        /// </summary>
        public void ClearCoupons()
        {
            this._allCoupons.Clear();
        }
    }
}
