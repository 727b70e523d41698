/*
 * Coordinates the client's windows, tray menu and VPN connection lifecycle around one shared
 * ShadowsocksController. The constructor publishes the object through the static Instance, builds
 * every window and helper up front, and later commands only show, hide or rebind those same
 * objects. A connection starts with EnableTunnelCommand, then EnableTunnelInternal and
 * StartTunnel, which set EConnecting and arm a ten-second timer whose tick launches the V2Ray
 * core. StopTunnel undoes that. Line lists come back through OnGetLineResult. Most shared state
 * lives in MyMainViewModel.Instance and the controller's configuration, and callbacks from other
 * threads are marshalled through Application.Current.Dispatcher.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using cc.brirazo.evvetia.Automation;
using cc.brirazo.evvetia.Controller;
using cc.brirazo.evvetia.Controller.evvetia;
using cc.brirazo.evvetia.Controller.evvetia.login;
using cc.brirazo.evvetia.Localization;
using cc.brirazo.evvetia.Model;
using cc.brirazo.evvetia.Models;
using cc.brirazo.evvetia.Myga;
using cc.brirazo.evvetia.Util;
using cc.brirazo.evvetia.Views.Coupon;
using cc.brirazo.evvetia.Views.Debug;
using cc.brirazo.evvetia.Views.Filter;
using cc.brirazo.evvetia.Views.Login;
using cc.brirazo.evvetia.Views.Main;
using cc.brirazo.evvetia.Views.NewVipCharge;
using cc.brirazo.evvetia.Views.Update;
using cc.brirazo.evvetia.Views.VipCharge;
using cc.brirazo.evvetia.Views.viewControl;

using MahApps.Metro;
using MahApps.Metro.Controls;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

using ZXing;
using ZXing.Common;

namespace cc.brirazo.evvetia.Views
{
    /// <summary>
    /// Line queries are started with QueryLines(this, ...), so their results come back to
    /// OnGetLineResult on this object; OnGetRuleResult is the rule-result entry point of the second
    /// interface.
    /// </summary>
    public class MainViewController : LineResultReceiver, IRuleResultReceiver
    {
        /// <summary>
        /// Set by the constructor, so the most recently constructed controller is the one every
        /// static-style call such as Instance.StopTunnel reaches; code in this class also calls
        /// back into itself through it.
        /// </summary>
        public static MainViewController Instance { get; set; }
        /// <summary>
        /// V2Ray controller rooted at a "v2ray/" folder under the process's current directory,
        /// which depends on where the process was started from.
        /// </summary>
        private V2RayController newController;
        private ShadowsocksController _controller;
        private UpdateChecker updateChecker;
        /// <summary>
        /// Becomes true only in CheckAutoStart, when the app was launched with -autorun and the
        /// tunnel was started; CheckWindow then skips showing the main window so an automatic start
        /// stays in the tray.
        /// </summary>
        private bool AutoStartChannel { get; set; }
        /// <summary>
        /// True while OnSelectLinkCommand switches to a chosen line; UIOnServerLinesSucceed skips
        /// replacing the server list while it is set, so a line refresh that lands mid-switch does
        /// not swap the servers being selected.
        /// </summary>
        public bool IsSelectingLink { get; set; }

        // server speed detection
        private DispatcherTimer _peekTimer;
        /// <summary>
        /// One-shot timer created by StartConnectionTimer; its tick stops it before doing any work.
        /// StopTunnel stops and nulls it, so a disconnect within the ten-second window cancels the
        /// pending core start.
        /// </summary>
        private DispatcherTimer _connectionWatchTimer;
        /// <summary>
        /// Armed by StartJustStartTimer; its tick sets EConnected on every interval and does not
        /// stop the timer itself.
        /// </summary>
        private DispatcherTimer _justStartTimer;
        /// <summary>
        /// One WebClient per probe URL in StartPeekConnection; slot i is paired with checkUrls[i],
        /// so the array length and the URL list must have the same length.
        /// </summary>
        private System.Net.WebClient[] _detectClients = new System.Net.WebClient[3];

        private UserManagerController _userManagerController;
        private UserAccountController _userAccountController;
        private ExtraController _extraController;
        private AnimationViewController _animationController;

        private LinesManager _lineManager;
        private RulesManager _ruleManager;
        private MessageManager _messageManager;

        private MainWindow _mainWindow;
        private Filter_UserRulesHelp _filterHelpWindow;
        private Main_AboutUs _aboutUsWindow;
        private EvvetiaLoginWindow _loginWindow;
        private EvvetiaRegisterWindow _registerWindow;
        private ChangePasswordWindow _changePasswordWindow;
        private PasswordEmailWindow _passwordEmailWindow;
        private PasswordVerifyWindow _passwordVerifyWindow;
        private BarcodeLoginWindow _barcodeLoginWindow;
        private EvvetiaVipWindow _vipWindow;
        private NewVipCharge_MainWindow _newVipWindow;
        private VipCharge_MainWindow _vipChargeWindow;
        private CheckingUpdateWindow _checkingUpdateWindow;
        private UpdateNotificationWindow _updateNotificationWindow;
        private Coupon_GiveGiftWindow _giveCouponWindow;
        private Coupon_PromoteCodeWindow _promoteCodeWindow;
        private Debug_LogWindow _debugLogWindow;

        /// <summary>
        /// Guards the VIP expiry tick so the stop, message and charge window happen once even if
        /// further ticks arrive before the timer stops; reset to false whenever a new expiry timer
        /// is created.
        /// </summary>
        private bool hasClosed;
        /// <summary>
        /// Thirty-second timer created for members after the V2Ray core starts; it compares
        /// DateTime.Now with lastVIPTime and ends the connection once the membership snapshot has
        /// expired.
        /// </summary>
        private DispatcherTimer _vipCheckTimer;

        /// <summary>
        /// Page-container states: acceptCommand rejects UI commands while the value is
        /// MAIN_CONTAINER_CHANGING, and mainAnimationDone writes the page an animation ended on.
        /// </summary>
        private const int MAIN_CONTAINER_NONE = 0;
        private const int MAIN_CONTAINER_CHANGING = 1;
        private const int MAIN_CONTAINER_HOME = 2;
        private const int MAIN_CONTAINER_LINES = 3;
        private const int MAIN_CONTAINER_FILTER = 4;
        /// <summary>
        /// Starts at MAIN_CONTAINER_HOME in the constructor; the enter and leave page methods set
        /// CHANGING before they start an animation.
        /// </summary>
        private int _currentMainContainerStatus;

        private trayController _trayController;
        private trayMenu _trayMenu;

        /// <summary>
        /// Five-second poller that asks whether the login QR code has been scanned; it is stopped
        /// before each new code, on failure, on expiry and on success.
        /// </summary>
        private DispatcherTimer _loginBarcodeTimer;
        /// <summary>
        /// Expiry instant of the current login QR code, as reported by the barcode request; the
        /// poller switches to the expired view once the clock passes it.
        /// </summary>
        private DateTime _loginBarcodeExpireTime;
        /// <summary>
        /// Tag of the current login QR code; while it is null the poller skips the result query.
        /// </summary>
        private string _loginBarcodeTag;
        /// <summary>
        /// Decoded preset line configuration, kept after LoadPresetLines whether or not it was
        /// applied.
        /// </summary>
        private string _presetLines;
        /// <summary>
        /// Last window passed to ShowModalWindow; TryModalWindow treats it as blocking for as long
        /// as it stays visible.
        /// </summary>
        private Window _modalWindow;
        /// <summary>
        /// Cleared at the start of StartTunnel; when it is true at login success, the tunnel watch
        /// timer is re-armed if the new token is usable, otherwise the tunnel is stopped.
        /// </summary>
        private bool _refreshVipToken;
        /// <summary>
        /// Destination handed to UrlManager once after the next successful login, then cleared; set
        /// by LoginInternal.
        /// </summary>
        private string _loginJumpUrl;
        /// <summary>
        /// Chooses which persistence path SaveData takes.
        /// </summary>
        private bool _isSessionEnding;
        /// <summary>
        /// Thirty-minute timer that collapses the VIP pay page; ShowVipPayPanel replaces it on each
        /// show and OnCloseVipChargeWindow stops it.
        /// </summary>
        private DispatcherTimer _hidePayPageTimer;
        /// <summary>
        /// Display name of the server reported in the last StartConnectVPN event; the next event
        /// compares against it to fill is_change_line.
        /// </summary>
        private string _lastEventUsingServerName;
        /// <summary>
        /// Holds the browser control used for pay tracking so it stays referenced while its page
        /// loads; each trackPay or trackPay2 call replaces it with a new instance.
        /// </summary>
        private System.Windows.Forms.WebBrowser _payTrackWebBrowser;
        /// <summary>
        /// Snapshot of the account's VIP end time, taken in StartTunnel after the membership gate
        /// passes; StartV2RayCoreServer and the expiry timer compare the clock against this copy,
        /// not against later login data.
        /// </summary>
        private DateTime lastVIPTime;
        /// <summary>
        /// Starts at None and becomes Finished when the big-data manager raises OnStreamReaded.
        /// </summary>
        private UploadingEventState lastUploadingEvent;
        /// <summary>
        /// Set true by EnableTunnelInternal just before StartTunnel, cleared when no line is
        /// selected, and overwritten through the out parameter of StartV2RayCoreServer.
        /// </summary>
        private bool tunnelNeededRestarted;

        /// <summary>
        /// Builds all helpers and windows eagerly; later commands reuse these instances, so a
        /// window's state, such as filled fields, survives being hidden and shown again.
        /// </summary>
        public MainViewController(ShadowsocksController controller)
        {
            // Assigned before any helper is created, so code reached from the constructors below
            // that reads Instance finds this object instead of null.
            Instance = this;

            lastUploadingEvent = UploadingEventState.None;

            // The handler stays subscribed for the lifetime of the big-data manager; nothing here
            // unsubscribes it.
            CaltarenBigDataManager.Instance.OnStreamReaded += Event_Uploaded;

            _controller = controller;

            _userManagerController = new UserManagerController(_controller);
            _userAccountController = new UserAccountController();
            _extraController = new ExtraController(_controller);
            _animationController = new AnimationViewController(this);

            // The line manager's queries report back through OnGetLineResult because
            // GetLinesInternal and WebGetLines pass this object as the receiver.
            _lineManager = new LinesManager();
            _ruleManager = new RulesManager();
            _messageManager = new MessageManager();

            // Each window is created once here. Show paths first check IsVisible and bring an open
            // window into view, because ShowDialog cannot be called on a window that is already
            // visible.
            _mainWindow = new MainWindow();
            _loginWindow = new EvvetiaLoginWindow();
            _registerWindow = new EvvetiaRegisterWindow();
            _changePasswordWindow = new ChangePasswordWindow();
            _passwordEmailWindow = new PasswordEmailWindow();
            _passwordVerifyWindow = new PasswordVerifyWindow();
            _barcodeLoginWindow = new BarcodeLoginWindow();
            _vipWindow = new EvvetiaVipWindow();
            _newVipWindow = new NewVipCharge_MainWindow();
            _vipChargeWindow = new VipCharge_MainWindow();
            _filterHelpWindow = new Filter_UserRulesHelp();
            _aboutUsWindow = new Main_AboutUs();
            _checkingUpdateWindow = new CheckingUpdateWindow("S_Label_CheckingUpdate", true);
            _updateNotificationWindow = new UpdateNotificationWindow();
            _giveCouponWindow = new Coupon_GiveGiftWindow();
            _promoteCodeWindow = new Coupon_PromoteCodeWindow();
            _debugLogWindow = new Debug_LogWindow();

            // Starting at HOME, not CHANGING, lets acceptCommand pass from the first command.
            _currentMainContainerStatus = MAIN_CONTAINER_HOME;

            // The tray menu model is loaded before the context menu below takes it as DataContext,
            // so the menu's bindings resolve against a populated model.
            _trayMenu = new trayMenu(this);
            _trayMenu.LoadMenu();

            _trayController = new trayController(_controller);
            // The resource must exist; FindResource throws when the key is missing, and a resource
            // of another type would leave darkMenu null for the next line.
            System.Windows.Controls.ContextMenu darkMenu = Application.Current.FindResource("TrayIconContextMenu") as System.Windows.Controls.ContextMenu;
            darkMenu.DataContext = _trayMenu;
            // Each time the tray menu opens, the IsChecked bindings are pushed to the targets
            // again so the check marks show current state. Every item in the menu must be a
            // MenuItem, since a Separator would leave menuItem null.
            darkMenu.Opened += delegate (object sender, RoutedEventArgs args)
            {
                foreach (object item in darkMenu.Items)
                {
                    MenuItem menuItem = item as MenuItem;
                    BindingExpression expr = menuItem.GetBindingExpression(MenuItem.IsCheckedProperty);
                    if (expr != null)
                    {
                        expr.UpdateTarget();
                    }
                }
            };
            _trayController.SetMenu(darkMenu);

            // The path is built from Environment.CurrentDirectory, so it points wherever the
            // process was started from rather than necessarily the executable's folder.
            newController = new V2RayController(Path.Combine(Environment.CurrentDirectory, "v2ray/"));

            updateChecker = new UpdateChecker();
            // Subscribed before StartUpdateCheck so the first completion, which can arrive on
            // another thread, already reaches the handler that marshals it to the UI thread.
            updateChecker.CheckUpdateCompleted += updateChecker_CheckUpdateCompleted;

            StartUpdateCheck();
        }

        private void Event_Uploaded()
        {
            lastUploadingEvent = UploadingEventState.Finished;
        }

        /// <summary>
        /// Stops the pending start timer, clears EnableTunnel, disables the controller and stops
        /// the V2Ray core. With asLogin false the status is left alone so the caller can set its
        /// own. With immediate true the status fields are written directly instead of through
        /// SetCurrentStatus, so a check made right after this returns already sees EDisconnecting.
        /// </summary>
        internal void StopTunnel(bool asLogin, bool immediate = false)
        {
            // Cancels a core start still waiting in the ten-second watch timer, so a quick stop
            // cannot be followed by a start.
            if (_connectionWatchTimer != null)
            {
                _connectionWatchTimer.Stop();
                _connectionWatchTimer = null;
            }

            MyMainViewModel.Instance.EnableTunnel = false;

            // Both the proxy and the tunnel flags are cleared on the controller before the status
            // changes below.
            _controller.ToggleEnable(false, false);
            _controller.ToggleStartTunnel(false, false);

            // Status change must be done at the end because of possible I/O operations freeze the UI thread.
            // Must check asLogin for the qq number login panel's visibility.
            if (asLogin)
            {
                if (immediate)
                {
                    // ForceLogout and the line-switch paths rely on this direct write:
                    // CheckLoginBeforeLogin then sees a status other than connected or connecting
                    // and does not ask for confirmation again.
                    MyMainViewModel.Instance.ActuallyConnected = false;
                    MyMainViewModel.Instance.CurrentStatus = ClientStatus.EDisconnecting;
                }
                else
                {
                    MyMainViewModel.Instance.SetCurrentStatus(ClientStatus.EDisconnecting);
                }
            }

            // Runs after the status change so the UI reflects the stop before the core is asked to
            // stop.
            CloseV2RayServer();
        }

        /// <summary>
        /// Copies the source stream in 4096-byte chunks until Read returns 0. The returned stream's
        /// Position is left at its end, so a caller must seek to 0 before reading its bytes.
        /// </summary>
        private MemoryStream StreamToMemoryStream(Stream instream)
        {
            MemoryStream outstream = new MemoryStream();
            byte[] buffer = new byte[4096];
            int count = 0;
            while ((count = instream.Read(buffer, 0, 4096)) > 0)
            {
                outstream.Write(buffer, 0, count);
            }
            return outstream;
        }

        /// <summary>
        /// Resets the smart-route state, checks that a line is selected, applies free-line and
        /// auto-line selection, enforces the membership gate, then sets EConnecting and arms the
        /// watch timer. The V2Ray core itself starts ten seconds later in that timer's tick.
        /// </summary>
        private void StartTunnel()
        {
            _refreshVipToken = false;
            // Smart proxies and the route cache are cleared so the new connection does not reuse
            // entries built for the previous line.
            _controller.ClearSmartProxies();
            SmartRouteCache.Clear();

            // 01.30 提取出路线正确性的判断，不通过时会断网
            if (MyMainViewModel.Instance.SelectedLineTarget.UsingServer == null)
            {
                // Nothing is started and no status changes when no line is selected;
                // tunnelNeededRestarted is cleared to match.
                evvetiaMessageBox.Show("请选择一个线路!", "错误", MessageBoxButton.YesNo, false, null, null, false, true, false);
                tunnelNeededRestarted = false;
                return;
            }
            // For a free-group line, the first internal free subline is selected before
            // connecting. An empty subline list skips this and keeps the current server.
            if (MyMainViewModel.Instance.SelectedLineTarget.UsingServer.FreeGroup && MyMainViewModel.Instance.ChinaFreeServer.InternalSubLines.Count > 0)
            {
                PreEnableFreeTunnel(MyMainViewModel.Instance.ChinaFreeServer.InternalSubLines[0]);
            }
            // The auto-line choice runs on a background worker and is not awaited, so the gate
            // below and the later timer tick can see the server from before or after the worker's
            // choice, depending on timing.
            if (GetAutoLine())
            {
                //handle double click in tray
                BackgroundWorker autoChooseServerWorker = new BackgroundWorker();
                autoChooseServerWorker.DoWork += new DoWorkEventHandler(autoChooseServerWorker_DoWork);
                autoChooseServerWorker.RunWorkerAsync();
            }
            // A non-member may only use a free-group server, or the free target when its server's
            // Vip is "0". Any other case opens the login or charge window and returns before
            // EnableTunnel or the status changes.
            if (!(MyMainViewModel.Instance.IsInVip || MyMainViewModel.Instance.IsInSVip) && MyMainViewModel.Instance.SelectedLineTarget.UsingServer.FreeGroup == false
                && !(MyMainViewModel.Instance.SelectedLineTarget.IsSameTarget(MyMainViewModel.Instance.ChinaFreeServer) && MyMainViewModel.Instance.SelectedLineTarget.UsingServer.Vip == "0"))
            {
                ShowLoginOrVipWindow(0, true);
                return;
            }

            // The expiry is captured here, before the core starts, so later checks compare against
            // this snapshot even if the login data changes while connected.
            lastVIPTime = MyMainViewModel.Instance.VpnLoginTable.vipEndTime;//失效时间
            MyMainViewModel.Instance.EnableTunnel = true;
            MyMainViewModel.Instance.SetCurrentStatus(ClientStatus.EConnecting);
            // Sets the ten-second delayed start; the core is not started synchronously here.
            StartTunnelWatchTimer();
        }

        /// <summary>
        /// Runs on a BackgroundWorker thread. It reads three counts from the settings, collects
        /// fixed servers, random servers from the fastest group and the fastest servers, removes
        /// duplicates by address and port, orders them by Delay and assigns the lowest-delay one to
        /// the selected target.
        /// </summary>
        private void autoChooseServerWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            //step1. 查当前会员状态
            bool bInVip = MyMainViewModel.Instance.IsInVip;

            // These starting values are always replaced below: the group count from the group
            // setting (3 when empty), the other from the VIP or free setting (1 when empty).
            int fastestGroupRandomAmount = 5;
            int nearestGroupAmount = 5;

            //get auto connection line from setting page
            string autoConnectionLinesGroup = GetAutoConnectionLinesGroup();
            if (StringEx.IsNullOrEmpty(autoConnectionLinesGroup))
                fastestGroupRandomAmount = 3;
            else
                fastestGroupRandomAmount = System.Convert.ToInt32(autoConnectionLinesGroup);

            // Members and non-members read different settings for how many fastest servers to
            // consider, and the same flag is passed into both server queries.
            if (bInVip)
            {
                string autoConnectionLinesVip = GetAutoConnectionLinesVip();
                if (StringEx.IsNullOrEmpty(autoConnectionLinesVip))
                    nearestGroupAmount = 1;
                else
                    nearestGroupAmount = System.Convert.ToInt32(autoConnectionLinesVip);
            }
            else
            {
                string autoConnectionLinesFree = GetAutoConnectionLinesFree();
                if (StringEx.IsNullOrEmpty(autoConnectionLinesFree))
                    nearestGroupAmount = 1;
                else
                    nearestGroupAmount = System.Convert.ToInt32(autoConnectionLinesFree);
            }

            //step2. 查最快组的几条线
            //fill new server value
            List<IneServer> randomServers =
                MyMainViewModel.Instance.GetRandomServersFromFastestGroup(fastestGroupRandomAmount, bInVip);
            //step3. 查指定线路
            List<IneServer> fixedServers = MyMainViewModel.Instance.GetFixedAutoServers();
            //step4. 普通的几条速度最快的线
            List<IneServer> fastServers = MyMainViewModel.Instance.GetFastestServers(nearestGroupAmount, bInVip);

            // The order fixed, random, fastest decides which duplicate survives, and OrderBy is
            // stable, so among servers with equal Delay a fixed server stays ahead of a random
            // one, which stays ahead of a fastest one.
            List<IneServer> choosedServer = new List<IneServer>();
            choosedServer.AddRange(fixedServers);
            choosedServer.AddRange(randomServers);
            choosedServer.AddRange(fastServers);
            // Keeps an entry only when the first index with the same address and port is its own
            // index. For [A:443, B:80, A:443], the third entry finds index 0, not 2, and is
            // dropped; the cost grows with the square of the list length.
            choosedServer = choosedServer.Where((x, i) => choosedServer.FindIndex(
                                z => (z.Address == x.Address) && (z.Port == x.Port)) == i).ToList();
            choosedServer =
                choosedServer.OrderBy(s => s.Delay).ToList();

            // With no candidates the previously selected server is left in place; otherwise the
            // assignment happens on the worker thread.
            if (choosedServer.Count > 0)
            {
                MyMainViewModel.Instance.SelectedLineTarget.UsingServer = choosedServer.First();
            }
        }

        /// <summary>
        /// Downloads from port 61002 of the server's address with a four-second timeout and sets
        /// Speed to the byte count divided by 4, for example 4,000 bytes giving 1000. Any
        /// exception, including a timeout, leaves Speed unchanged.
        /// </summary>
        private void IneServerTestSpeed(ref IneServer server)
        {
            try
            {
                IneServer rserver = server;
                HttpWebRequest req = WebRequest.Create("http://" + rserver.Address + ":61002/500k") as HttpWebRequest;
                req.Method = "GET";
                req.ContentType = "text/html;charset=UTF-8";
                req.Timeout = 4000;

                HttpWebResponse response = req.GetResponse() as HttpWebResponse;
                Stream myResponseStream = response.GetResponseStream();

                MemoryStream retmStream = StreamToMemoryStream(myResponseStream);
                // The array is sized from the stream's Length, so retData.Length equals the
                // downloaded byte count whatever the Read call returns; the speed below uses only
                // that length.
                byte[] retData = new byte[retmStream.Length];
                retmStream.Read(retData, 0, (int)retmStream.Length);

                retmStream.Close();

                int speedresult = retData.Length / 4;
                rserver.Speed = speedresult;
            }
            catch (Exception err)
            {

            }
        }

        /// <summary>
        /// StartConnectionTimer does the work; this wrapper is the name used by StartTunnel and the
        /// login-success path.
        /// </summary>
        private void StartTunnelWatchTimer()
        {
            StartConnectionTimer();
        }

        /// <summary>
        /// Every six seconds the status is set to EConnected; the tick does not stop the timer.
        /// </summary>
        private void StartJustStartTimer()
        {
            _justStartTimer = new DispatcherTimer();
            _justStartTimer.Tick += new EventHandler(delegate (object sender, EventArgs args)
            {
                MyMainViewModel.Instance.SetCurrentStatus(ClientStatus.EConnected);
            });
            _justStartTimer.Interval = new TimeSpan(0, 0, 0, 6);
            _justStartTimer.Start();
        }

        /// <summary>
        /// Replaces any earlier watch timer, then fires once after ten seconds. The core starts
        /// only if a line is still selected, the status is still EConnecting and ActuallyConnected
        /// is false, so a stop or a line change during the wait cancels the start.
        /// </summary>
        private void StartConnectionTimer()
        {
            if (_connectionWatchTimer != null)
            {
                _connectionWatchTimer.Stop();
                _connectionWatchTimer = null;
            }

            DateTime startTime = DateTime.Now;

            _connectionWatchTimer = new DispatcherTimer();
            _connectionWatchTimer.Tick += new EventHandler(delegate (object sender, EventArgs args)
            {
                // Stopped first, so the tick runs at most once per arming.
                _connectionWatchTimer.Stop();
                if (MyMainViewModel.Instance.SelectedLineTarget.UsingServer != null)//可能在尝试连接过程中点击了左上角的选择新线路
                {
                    DateTime now = DateTime.Now;
                    TimeSpan elapsed = now.Subtract(startTime);
                    // A stop during the wait changes the status away from EConnecting, which makes
                    // this tick do nothing.
                    if (MyMainViewModel.Instance.CurrentStatus == ClientStatus.EConnecting)
                    {
                        if (MyMainViewModel.Instance.ActuallyConnected == false)
                        {
                            CaltarenBigDataManager.Instance.Event("StartConnectVPN", null);
                            // The out argument writes straight into the tunnelNeededRestarted
                            // field. EConnected is set only when the core reports a successful
                            // start; on failure StartV2RayCoreServer has already stopped the
                            // tunnel.
                            if (StartV2RayCoreServer(out tunnelNeededRestarted))
                            {
                                MyMainViewModel.Instance.SetCurrentStatus(ClientStatus.EConnected);
                            }
                        }
                    }

                }
            }
            );
            _connectionWatchTimer.Interval = new TimeSpan(0, 0, 0, 10);
            _connectionWatchTimer.IsEnabled = true;
            _connectionWatchTimer.Start();
        }

        /// <summary>
        /// Starts the core only when the VIP snapshot is still in the future or the user is neither
        /// VIP nor SVIP. For example, a member whose lastVIPTime is 10:00 gets false at 10:05
        /// without any UI, while a non-member always passes the time check. For members it also
        /// arms the expiry timer, and every path that starts the core registers a monitor callback.
        /// </summary>
        private bool StartV2RayCoreServer(out bool needRestart)
        {
            // Every path leaves needRestart false.
            needRestart = false;

            if (DateTime.Now < lastVIPTime || MyMainViewModel.Instance.IsInVip == false && MyMainViewModel.Instance.IsInSVip == false)
            {
                string errmsg;
                // Start reports failure through its return value and an error text; the tunnel is
                // stopped with a status change before the error box shows that text.
                if (!MyMainViewModel.Instance.RunningV2RayServer.Start(MyMainViewModel.Instance.SelectedLineTarget.UsingServer, out errmsg))
                {
                    StopTunnel(true, false);
                    new evvetiaBigMessageYesNoBox()
                    {
                        Message = errmsg,
                        Title = "错误",
                    }.Show();
                    return false;
                }

                // Only members get the thirty-second expiry check; non-members are not
                // time-limited here.
                if (MyMainViewModel.Instance.IsInVip || MyMainViewModel.Instance.IsInSVip)
                {
                    hasClosed = false;
                    _vipCheckTimer = new DispatcherTimer();
                    _vipCheckTimer.Interval = new TimeSpan(0, 0, 30);
                    _vipCheckTimer.Tick += new EventHandler(delegate (object o2, EventArgs e2)
                    {
                        // Uses the snapshot from StartTunnel. On expiry the timer stops, the
                        // tunnel is stopped, the extra controller shows message detail 3034 and
                        // the charge or login window opens, all once thanks to hasClosed.
                        if (DateTime.Now >= lastVIPTime)
                        {
                            if (hasClosed == false)
                            {
                                hasClosed = true;
                                _vipCheckTimer.Stop();
                                StopTunnel(true, false);
                                _extraController.ShowMessageDetail(3034);
                                ShowLoginOrVipWindow(0, true);
                            }
                        }
                    });
                    _vipCheckTimer.Start();
                }
                //初始化回调，线路监测失败
                MyMainViewModel.Instance.RunningV2RayServer.Monitor(
                     new Models.V2RayServer.ProxyStatus((status) =>
                     {
                         Application.Current.Dispatcher.Invoke(new Action(() =>
                         {
                             Instance.StopTunnel(true, false);
                             if (status == 3034 || status == 3031)
                             {
                                 _extraController.ShowMessageDetail(status);
                             }
                         }));
                     }));

                return true;
            }
            else
            {
                //出错
                return false;
            }
        }

        /// <summary>
        /// Stop is only called when the view model holds a running V2Ray server, so a stop before
        /// any start is harmless.
        /// </summary>
        private void CloseV2RayServer()
        {
            if (MyMainViewModel.Instance.RunningV2RayServer != null)
                MyMainViewModel.Instance.RunningV2RayServer.Stop();
        }

        /// <summary>
        /// Toggles between smart and global routing. Turning smart mode on is refused when the
        /// running server's rule URL has no downloaded smart rule: the mode is set to BrowserGlobal
        /// and a message explains why.
        /// </summary>
        public void OnEnableSmartModeCommand()
        {
            if (TryModalWindow())
            {
                return;
            }
            
            // The rule check only applies when smart mode is currently off, that is when it is
            // being switched on; switching it off never needs a rule.
            if (MyMainViewModel.Instance.SelectedLineTarget != null && !MyMainViewModel.Instance.EnableSmartMode && MyMainViewModel.Instance.RunningServer != null && string.IsNullOrEmpty(MyMainViewModel.Instance.GetSmartRule(MyMainViewModel.Instance.RunningServer.RuleUrl)))
            {
                SetVpnMode(VpnMode.BrowserGlobal);
                evvetiaMessageBox.Show(evvetiaTranslate.GetString("S_Label_NeedSmartModeRule"), evvetiaTranslate.GetString("S_Title_OperationFailure"), MessageBoxButton.OK);
                return;
            }

            // ToggleGlobal always receives the opposite of the new smart-mode flag: smart on means
            // global off.
            if (MyMainViewModel.Instance.EnableSmartMode)
            {
                MyMainViewModel.Instance.EnableSmartMode = false;
                _controller.ToggleGlobal(true);
            }
            else
            {
                MyMainViewModel.Instance.EnableSmartMode = true;
                _controller.ToggleGlobal(false);
            }
            GaManager.Instance.Action("OnEnableSmartModeCommand-" + MyMainViewModel.Instance.EnableSmartMode);
            _mainWindow.UpdateBindings();
        }

        /// <summary>
        /// Flips the start-with-system setting. The model is updated only when AutoStartup.Set
        /// reports success, so the checkbox never shows a state that was not applied.
        /// </summary>
        public void OnAutoStartCommand()
        {
            if (TryModalWindow())
            {
                return;
            }
            bool enableAutoStart = !MyMainViewModel.Instance.EnableAutoStart;

            GaManager.Instance.Action("OnAutoStartCommand-" + enableAutoStart);
            if (AutoStartup.Set(enableAutoStart))
            {
                MyMainViewModel.Instance.EnableAutoStart = enableAutoStart;
            }
            else
            {
                evvetiaMessageBox.Show(evvetiaTranslate.GetString("S_Label_AutoStartConfigFailure"), evvetiaTranslate.GetString("S_Title_OperationFailure"), MessageBoxButton.OK);
            }
        }
       
        /// <summary>
        /// Opens the FAQ page in the default handler, unless a modal window is open.
        /// </summary>
        public void OnFaqCommand()
        {
            if (TryModalWindow())
            {
                return;
            }
            Utils.OpenUri("http://www.vendor.example/official/toCommonProblem.do");
        }
        /// <summary>
        /// The about window is modal; an already visible one is only brought into view, since
        /// ShowDialog cannot be called on a visible window.
        /// </summary>
        public void OnAboutCommand()
        {
            if (TryModalWindow())
            {
                return;
            }

            GaManager.Instance.Action("OnAboutCommand");
            if (_aboutUsWindow.IsVisible)
            {
                _aboutUsWindow.BringIntoView();
            }
            else
            {
                ShowModalWindow(_aboutUsWindow);
            }
        }

        /// <summary>
        /// Hiding rather than closing keeps the window object reusable for the next OnAboutCommand.
        /// </summary>
        public void OnCloseAboutWindow()
        {
            _aboutUsWindow.Hide();
        }
        /// <summary>
        /// Collapses the about-us panel inside the character page; this is separate from the modal
        /// about window.
        /// </summary>
        public void OnCloseAboutUsPage()
        {
            _mainWindow.Page_Character.Page_AboutUs.Visibility = Visibility.Collapsed;
        }
        public void OnCloseMyFriendPage()
        {
            _mainWindow.Page_Character.Page_InviteFriend.Visibility = Visibility.Collapsed;
        }
        

        /// <summary>
        /// Can be called from any thread. The stop runs with immediate true so the status is
        /// already EDisconnecting when OnEvvetiaLogoutCommand runs; its CheckLoginBeforeLogin
        /// therefore returns true without asking for confirmation, and the logout goes ahead before
        /// the message appears.
        /// </summary>
        public void ForceLogout()
        {
            Application.Current.Dispatcher.Invoke(new Action(delegate
            {
                StopTunnel(true, true);
                OnEvvetiaLogoutCommand();
                evvetiaMessageBox.Show(evvetiaTranslate.GetString("S_Label_TokenNotExist"), "", MessageBoxButton.OK);
            }));
        }

        /// <summary>
        /// Returns true when a login or logout may proceed. Outside EConnected and EConnecting it
        /// returns at once; otherwise it asks, and Yes stops the tunnel, with a status change,
        /// before returning true.
        /// </summary>
        private bool CheckLoginBeforeLogin()
        {
            if (MyMainViewModel.Instance.CurrentStatus != ClientStatus.EConnected
                && MyMainViewModel.Instance.CurrentStatus != ClientStatus.EConnecting)//在别的状态下不用断网
            {
                return true;
            }

            // 如果中途点击注销，那么直接调用断网，但是不切换到启动图片页面
            if (evvetiaMessageBox.Show(evvetiaTranslate.GetString("S2_Label_ContinueWhileConnected"), "", MessageBoxButton.YesNo) == System.Windows.MessageBoxResult.Yes)
            {
                StopTunnel(true);
                return true;
            }
            // 否则就等于跳转到登录框，但是取消了登录
            return false;
        }

        /// <summary>
        /// Opens the login dialog after the modal and connection checks. ShowModalWindow uses
        /// ShowDialog, which blocks, so when the window was hidden the autoLogin callback runs only
        /// after the dialog closes; when it was already visible, the callback runs at once.
        /// </summary>
        public void OnEvvetiaLoginCommand(bool uniqueModal = true, string loginJumpUrl = null, bool autoLogin = false)
        {
            // uniqueModal false lets callers open the login window even while another modal window
            // is showing.
            if (uniqueModal && TryModalWindow())
            {
                return;
            }

            if (!CheckLoginBeforeLogin())
            {
                return;
            }

            GaManager.Instance.Action("OnLoginCommand");
            BrirazoTutorDataSdk.TDSClient.Instance.trackViewOrClick("$AppClick", "OnLoginCommand", _controller.GetCurrentConfiguration().evvetia_isFirstTime);
            // The jump target, button state and focus are set before the window is shown, because
            // ShowDialog does not return until the window closes.
            _loginWindow.LoginJumpUrl = loginJumpUrl;
            _loginWindow.EnableLoginButton();
            _loginWindow.InitFocus();
            if (_loginWindow.IsVisible)
            {
                _loginWindow.BringIntoView();
            }
            else
            {
                ShowModalWindow(_loginWindow);
            }
            if (autoLogin)
            {
                _loginWindow.LoginCallback();
            }
        }

        /// <summary>
        /// Logs out after the connection check, then resets the UI: line page index 0, overlays and
        /// side windows hidden, main page selected, pay panel closed, coupons and line servers
        /// cleared, and all windows rebound.
        /// </summary>
        public void OnEvvetiaLogoutCommand()
        {
            if (!CheckLoginBeforeLogin())
            {
                return;
            }

            // A non-visitor account is marked as becoming a visitor before the logout call.
            if (!IneVpnLoginTable.CheckVisitor(MyMainViewModel.Instance.VpnLoginTable))
            {
                MyMainViewModel.Instance.VpnLoginTable.evvetiaBeingVisitor = true;
            }

            // The server-side logout is only requested when a login table exists; the UI reset
            // below runs either way.
            if (MyMainViewModel.Instance.VpnLoginTable != null)
            {
                _userManagerController.Logout();
            }
            MyLineModel.Instance.PageIndex = 0;
            HideOverlayWindows();
            HideRightSideWindows(1);
            SetWindowPageIndex(MyMainViewModel.PAGE_INDEX_MAIN);
            Instance.OnCloseVipChargeWindow();
            MyNewVipViewModel.Instance.ClearCoupons();
            MyMainViewModel.Instance.ClearCoupons();
            MyMainViewModel.Instance.ClearLineServers();
            UpdateAllwindowBindings();
        }

        /// <summary>
        /// Login callbacks can arrive off the UI thread; all follow-up work runs synchronously on
        /// the dispatcher.
        /// </summary>
        public void OnEvvetiaLoginSucceed(int code)
        {
            Application.Current.Dispatcher.Invoke(new Action(delegate
            {
                OnEvvetiaLoginSucceedMainThread(code);
                return;
            }));
        }
        /// <summary>
        /// Applies a successful login in order: hands the login table to the controller, updates
        /// analytics, clears the visitor flag, closes the login window, follows a pending jump URL
        /// once, shows the main window, re-arms or stops a tunnel that was waiting for a new token,
        /// reloads lines and queries messages.
        /// </summary>
        private void OnEvvetiaLoginSucceedMainThread(int code)
        {
            _controller.SetLoginTable(MyMainViewModel.Instance.VpnLoginTable);
            BrirazoTutorDataSdk.TDSClient.Instance.LoginId = MyMainViewModel.Instance.VpnLoginTable.userId.ToString() ?? "";
            // The fourth argument is the configuration's first-time flag, which the other
            // analytics calls in this class pass as well.
            BrirazoTutorDataSdk.TDSClient.Instance.track("SignUp", "track_signup", null, _controller.GetCurrentConfiguration().evvetia_isFirstTime);
            if (!IneVpnLoginTable.CheckVisitor(MyMainViewModel.Instance.VpnLoginTable))
            {
                MyMainViewModel.Instance.VpnLoginTable.evvetiaBeingVisitor = false;
            }
            OnCloseEvvetiaLoginWindow();

            // 01.25
            if (!StringEx.IsNullOrEmpty(_loginJumpUrl))
            {
                UrlManager.HandleInAppUrl(_loginJumpUrl, false);
                _loginJumpUrl = null;
            }

            ShowCurrentWindow();

            //  登录后要求刷新线路
            if (_refreshVipToken)
            {
                _refreshVipToken = false;
                // A token that is empty or equal to the literal "wintoken" is treated as unusable:
                // the tunnel is stopped with a status change and the user is asked to log in
                // again.
                if (MyMainViewModel.Instance.VpnLoginTable != null &&
                        !StringEx.IsNullOrEmpty(MyMainViewModel.Instance.VpnLoginTable.token) &&
                        MyMainViewModel.Instance.VpnLoginTable.token != "wintoken")
                {
                    StartTunnelWatchTimer();
                }
                else
                {
                    StopTunnel(true);
                    evvetiaMessageBox.Show(evvetiaTranslate.GetString("S_Title_QuitLoginAndRelogin"), evvetiaTranslate.GetString("S_Title_ApplicationConnectionFailed"));
                }
            }

            // For code 119 the login is refreshed with lines fetched afterwards; any other code
            // fetches lines directly.
            if (code == 119)
            {
                RefreshUserLogin(false, true);
            }
            else
            {
                GetLinesInternal();
            }
            CheckMessage();
        }

        /// <summary>
        /// Only code 1 triggers a line reload. The checks inside the delegate return early if the
        /// application or its dispatcher has gone away by the time the delegate runs.
        /// </summary>
        public void OnEvvetiaRefreshSucceed(int code)
        {
            if (code == 1)
            {
                Application.Current.Dispatcher?.Invoke(new Action(delegate
                {
                    if (Application.Current == null)
                        return;
                    if (Application.Current.Dispatcher == null)
                        return;
                    GetLinesInternal();
                }));
            }
        }

        /// <summary>
        /// Lets the login flow re-enable the button after a failed attempt.
        /// </summary>
        public void EnableLoginButton()
        {
            _loginWindow.EnableLoginButton();
        }

        /// <summary>
        /// Changing the email is not done in this client; the method only shows a note, unless a
        /// modal window is open.
        /// </summary>
        public void OnChangeEmailCommand()
        {
            if (TryModalWindow())
            {
                return;
            }
            evvetiaMessageBox.Show(evvetiaTranslate.GetString("S_Label_OperationOnMobilePhone"), evvetiaTranslate.GetString("S_Title_Note"), MessageBoxButton.OK, false, null, null, true, false, false);
        }

        /// <summary>
        /// Logged-in users get the coupon page; others get the login or charge window through
        /// ShowLoginOrVipWindow.
        /// </summary>
        public void OnMyCouponCommand()
        {
            if (IneVpnLoginTable.isLogin(MyMainViewModel.Instance.VpnLoginTable))
            {
                ShowMyCouponWindow();
            }
            else
            {
                ShowLoginOrVipWindow(0, false);
            }
        }

        public void OnMyQQGroupCommand()
        {
            string key = "GROUP_KEY_PLACEHOLDER";
            string card_key = "CARD_KEY_PLACEHOLDER";

            string url = string.Format("mqqopensdkapi://card/show_pslcard?src_type=internal&version=1&uni=%s&key=%s&card_type=group&source=external", key, card_key);

            url = "tencent://groupwpa/?subcmd=all&fuin=GROUP_UIN_PLACEHOLDER&param=GROUP_PARAM_PLACEHOLDER";
            url = "tencent://groupwpa/?subcmd=all&param=7B22457874506172616D223A7B226170704964223A20223231227D2C2267726F757055696E223A3C2276697369746F72223A317D";

            // GetCustomServiceQQGroup falls back to a default number when the setting is empty, so
            // qq is never empty and the Substring below always has at least one character to
            // remove.
            string qq = Instance.GetCustomServiceQQGroup();

            //encode a string
            string qqCode = "";
            // Appends each character followed by "3", then drops the final "3" and adds "2". For
            // "12" this gives "1323", then "132", then "1322"; for "5" it gives "53", then "5",
            // then "52".
            foreach (char c in qq)
            {
                qqCode += c;
                qqCode += "3";
            }

            qqCode = qqCode.Substring(0, qqCode.Length - 1);
            qqCode += "2";
            url = "tencent://groupwpa/?subcmd=all&param=7B22457874506172616D223A7B226170704964223A20223231227D2C2267726F757055696E223A3" + qqCode + "C2276697369746F72223A317D";

            // Process.Start on this URL only works when a handler is registered for the scheme; if
            // it throws, the messaging client's web page is opened in the browser instead, and a
            // second failure is ignored.
            try
            {
                System.Diagnostics.Process.Start(url);
            }
            catch
            {
                try
                {
                    //如果直接启动QQ聊天客户端失败，那么就使用浏览器进行链接启动
                    System.Diagnostics.Process.Start("https://im.qq.com/");
                }
                catch { }
            }
        }

        /// <summary>
        /// Unlike most commands this one does not call TryModalWindow; a visible window is brought
        /// into view, a hidden one is shown modally.
        /// </summary>
        public void OnModifyPasswordCommand()
        {
            if (_changePasswordWindow.IsVisible)
            {
                _changePasswordWindow.BringIntoView();
            }
            else
            {
                ShowModalWindow(_changePasswordWindow);
            }
        }
        /// <summary>
        /// Buttons are re-enabled before the window is hidden, so it is usable the next time it
        /// opens.
        /// </summary>
        public void OnChangePasswordSuccess()
        {
            Application.Current.Dispatcher?.Invoke(new Action(delegate
            {
                if (Application.Current == null)
                    return;
                if (Application.Current.Dispatcher == null)
                    return;
                _changePasswordWindow.EnableButtons();
                _changePasswordWindow.Visibility = Visibility.Hidden;
                evvetiaMessageBox.Show(evvetiaTranslate.GetString("S2_Label_ChangePasswordSuccess"), "", MessageBoxButton.OK);
            }));
        }

        /// <summary>
        /// On failure the window stays open with its buttons re-enabled so the user can retry.
        /// </summary>
        public void OnChangePasswordFailure()
        {
            Application.Current.Dispatcher?.Invoke(new Action(delegate
            {
                if (Application.Current == null)
                    return;
                if (Application.Current.Dispatcher == null)
                    return;
                _changePasswordWindow.EnableButtons();
                evvetiaMessageBox.Show(evvetiaTranslate.GetString("S2_Label_ChangePasswordFailure"), "", MessageBoxButton.OK);
            }));
        }

        /// <summary>
        /// The login window is hidden first, then the register window is shown.
        /// </summary>
        public void OnRegisterAccountCommand()
        {
            OnCloseEvvetiaLoginWindow();
            if (_registerWindow.IsVisible)
            {
                _registerWindow.BringIntoView();
            }
            else
            {
                ShowModalWindow(_registerWindow);
            }
        }

        /// <summary>
        /// Hides the login window, then opens the email step of password recovery.
        /// </summary>
        public void OnForgetPasswordCommand()
        {
            OnCloseEvvetiaLoginWindow();
            if (_passwordEmailWindow.IsVisible)
            {
                _passwordEmailWindow.BringIntoView();
            }
            else
            {
                ShowModalWindow(_passwordEmailWindow);
            }
        }
        /// <summary>
        /// Records the time the recovery email was sent, hides the email step and, after the
        /// message box, opens the verify step. TargetEmail and the resend counter are set before
        /// ShowModalWindow because ShowDialog blocks until that window closes.
        /// </summary>
        public void OnForgetPasswordSuccess(string openId)
        {
            Application.Current.Dispatcher.Invoke(new Action(delegate
            {
                _controller.SaveEmailVerifyTime(DateTime.Now);
                _passwordEmailWindow.EnableButtons();
                _passwordEmailWindow.Visibility = Visibility.Collapsed;
                evvetiaMessageBox.Show(string.Format(evvetiaTranslate.GetString("S2_Label_EmailVerifySuccess"), openId), "", MessageBoxButton.OK, false, null, null, false, false, false);
                if (_passwordVerifyWindow.IsVisible)
                {
                    _passwordVerifyWindow.BringIntoView();
                }
                else
                {
                    _passwordVerifyWindow.TargetEmail = openId;
                    _passwordVerifyWindow.StartResendCounter();
                    ShowModalWindow(_passwordVerifyWindow);
                }
            }));
        }
        /// <summary>
        /// Only a null message gets the default text; an empty string is shown as it is, unlike the
        /// other failure handlers, which also replace empty strings.
        /// </summary>
        public void OnForgetPasswordFailure(string msg)
        {
            if (msg == null)
            {
                msg = evvetiaTranslate.GetString("S2_Label_SendEmailFailure");
            }
            Application.Current.Dispatcher?.Invoke(new Action(delegate
            {
                if (Application.Current == null)
                    return;
                if (Application.Current.Dispatcher == null)
                    return;
                _passwordEmailWindow.EnableButtons();
                evvetiaMessageBox.Show(msg, "", MessageBoxButton.OK);
            }));
        }
        /// <summary>
        /// Hidden rather than collapsed; both keep the window object for reuse.
        /// </summary>
        public void OnClosePasswordEmailWindow()
        {
            _passwordEmailWindow.Visibility = Visibility.Hidden;
        }
        /// <summary>
        /// The verify fields are cleared on close so a later recovery starts empty.
        /// </summary>
        public void OnClosePasswordVerifyWindow()
        {
            _passwordVerifyWindow.Visibility = Visibility.Collapsed;
            _passwordVerifyWindow.ClearFields();
        }
        /// <summary>
        /// A successful reset closes the verify step and opens the login window.
        /// </summary>
        public void OnPasswordVerifySuccess()
        {
            Application.Current.Dispatcher?.Invoke(new Action(delegate
            {
                if (Application.Current == null)
                    return;
                if (Application.Current.Dispatcher == null)
                    return;
                _passwordVerifyWindow.EnableButtons();
                _passwordVerifyWindow.Visibility = Visibility.Collapsed;
                evvetiaMessageBox.Show(evvetiaTranslate.GetString("S2_Label_ChangePasswordSuccess"), "", MessageBoxButton.OK);
                OnEvvetiaLoginCommand();
            }));
        }
        /// <summary>
        /// A null or empty message is replaced by the generic change-password failure text.
        /// </summary>
        public void OnPasswordVerifyFailure(string msg)
        {
            Application.Current.Dispatcher?.Invoke(new Action(delegate
            {
                if (Application.Current == null)
                    return;
                if (Application.Current.Dispatcher == null)
                    return;
                _passwordVerifyWindow.EnableButtons();
                if (StringEx.IsNullOrEmpty(msg))
                {
                    msg = evvetiaTranslate.GetString("S2_Label_ChangePasswordFailure");
                }
                evvetiaMessageBox.Show(msg, "", MessageBoxButton.OK);
            }));
        }

        // 游客绑定邮箱
        public void OnBindEmailSuccess()
        {
            // The bound flag is set on the calling thread before the rest is marshalled to the UI
            // thread.
            if (MyMainViewModel.Instance.VpnLoginTable != null)
            {
                MyMainViewModel.Instance.VpnLoginTable.evvetiaVisitorBound = true;
            }
            Application.Current.Dispatcher?.Invoke(new Action(delegate
            {
                if (Application.Current == null)
                    return;
                if (Application.Current.Dispatcher == null)
                    return;
                // In visitor-login mode, the visitor login is run once and the register window is
                // left as it is; otherwise the window closes, remember-password is forced on and a
                // login with the registered credentials starts.
                if (_userManagerController.IsLoginToVisitor)
                {
                    _userManagerController.LoginToEvvetiaVisitorForOnce();
                    return;
                }
                _registerWindow.EnableButtons();
                OnCloseEvvetiaRegisterWindow();
                evvetiaMessageBox.Show(evvetiaTranslate.GetString("S2_Label_RegisterSuccess"), "", MessageBoxButton.OK);
                MyMainViewModel.Instance.ShouldRememberPassword = true;
                LoginInternal(MyMainViewModel.Instance.ManualRegisterUserId, MyMainViewModel.Instance.ManualRegisterPassword, null);
            }));
        }

        //正常注册一个账号
        public void OnRegisterSuccess()
        {
            // After an ordinary registration the registered credentials are copied into the manual
            // login fields, so the login window that opens last is prefilled.
            Application.Current.Dispatcher?.Invoke(new Action(delegate
            {
                if (Application.Current == null)
                    return;
                if (Application.Current.Dispatcher == null)
                    return;
                // Same visitor short-cut as OnBindEmailSuccess: nothing below runs in
                // visitor-login mode.
                if (_userManagerController.IsLoginToVisitor)
                {
                    _userManagerController.LoginToEvvetiaVisitorForOnce();
                    return;
                }
                MyMainViewModel.Instance.ManualLoginUserId = MyMainViewModel.Instance.ManualRegisterUserId;
                MyMainViewModel.Instance.ManualLoginPassword = MyMainViewModel.Instance.ManualRegisterPassword;
                _registerWindow.EnableButtons();
                OnCloseEvvetiaRegisterWindow();
                evvetiaMessageBox.Show(evvetiaTranslate.GetString("S2_Label_RegisterSuccess"), "", MessageBoxButton.OK);
                OnEvvetiaLoginCommand();
            }));
        }

        /// <summary>
        /// An empty or null message falls back to the generic register failure text.
        /// </summary>
        public void OnRegisterFailure(string msg)
        {
            Application.Current.Dispatcher?.Invoke(new Action(delegate
            {

                if (Application.Current == null)
                    return;
                if (Application.Current.Dispatcher == null)
                    return;
                _registerWindow.EnableButtons();
                if (StringEx.IsNullOrEmpty(msg))
                {
                    msg = evvetiaTranslate.GetString("S2_Label_RegisterFailure");
                }
                evvetiaMessageBox.Show(msg, "", MessageBoxButton.OK);
            }));
        }

        /// <summary>
        /// Closing the login window also rebinds every window, since login state may have changed
        /// what they show.
        /// </summary>
        public void OnCloseEvvetiaLoginWindow()
        {
            _loginWindow.Hide();
            UpdateAllwindowBindings();
        }

        public void OnCloseEvvetiaRegisterWindow()
        {
            _registerWindow.Hide();
        }

        public void OnCloseChangePasswordWindow()
        {
            _changePasswordWindow.Hide();
        }

        /// <summary>
        /// Pass-through to the controller's stored time of the last recovery email.
        /// </summary>
        public DateTime GetLastEmailVerifyTime()
        {
            return _controller.GetLastEmailVerifyTime();
        }

        /// <summary>
        /// Both animation calls marshal synchronously to the UI thread, so they are safe to call
        /// from network callbacks.
        /// </summary>
        public void StartLoginAnimation()
        {
            Application.Current.Dispatcher.Invoke(new Action(delegate
            {
                _loginWindow.StartLoginAnimation();
            }));
        }

        public void StopLoginAnimation()
        {
            Application.Current.Dispatcher.Invoke(new Action(delegate
            {
                _loginWindow.StopLoginAnimation();
            }));
        }

        /// <summary>
        /// Ignored while a page animation runs; a fresh data context is set on each open, placed
        /// against the main window.
        /// </summary>
        public void ShowUserContextMenu()
        {
            if (acceptCommand())
            {
                GaManager.Instance.Action("ShowUserContextMenu");
                System.Windows.Controls.ContextMenu darkMenu = Application.Current.FindResource("MyUserContextMenu") as System.Windows.Controls.ContextMenu;
                if (darkMenu != null)
                {
                    UserMenuDataContext umdc = new UserMenuDataContext();
                    darkMenu.DataContext = umdc;
                    darkMenu.PlacementTarget = _mainWindow;
                    darkMenu.IsOpen = true;
                }
            }
        }

        /// <summary>
        /// With the non-short-circuit "|" both operands are evaluated, but for two bools the result
        /// is the same as "||": a refresh runs when a login table exists or force is set. With no
        /// table and force false nothing happens.
        /// </summary>
        public void RefreshUserLogin(bool closeVipChargeWindow, bool bGetLinesAfterRefresh, bool force = false)
        {
            if (MyMainViewModel.Instance.VpnLoginTable != null | force)
            {
                _userManagerController.Refresh(closeVipChargeWindow, bGetLinesAfterRefresh, force);
            }
        }

        /// <summary>
        /// A login refresh is requested before the VIP window is shown, so its data is refreshed
        /// while the dialog is open; a visible window is only brought into view.
        /// </summary>
        public void ShowVipWindow()
        {
            if (TryModalWindow())
            {
                return;
            }
            GaManager.Instance.Action("OnVipCommand");
            if (_vipWindow.IsVisible)
            {
                _vipWindow.BringIntoView();
            }
            else
            {
                Instance.RefreshUserLogin(false, false);
                ShowModalWindow(_vipWindow);
            }
        }

        public void OnCloseEvvetiaVipWindow()
        {
            _vipWindow.Hide();
        }

        /// <summary>
        /// Rebinds the VIP window so it shows updated account data.
        /// </summary>
        public void UpdateVipWindow()
        {
            _vipWindow.UpdateBindings();
        }

        /// <summary>
        /// Syncs servers and rules and stops the lower layer first, then saves and records
        /// analytics, and shuts the application down last.
        /// </summary>
        public void OnQuitCommand()
        {
            Instance.beforeExit();
            SaveData();
            GaManager.Instance.Action("OnQuitCommand");
            BrirazoTutorDataSdk.TDSClient.Instance.trackViewOrClick("$AppClick", "OnQuitCommand", _controller.GetCurrentConfiguration().evvetia_isFirstTime);
            Application.Current.Shutdown();
        }

        /// <summary>
        /// A double-click on the tray icon brings the main window back.
        /// </summary>
        public void OnTrayDoubleClick()
        {
            GaManager.Instance.Action("OnTrayDoubleClick");
            ShowCurrentWindow();
        }

        /// <summary>
        /// Stores the jump URL for after login, fills both the manual and the login credential
        /// fields and starts the login. The password is handed to SetSecurities only when
        /// remember-password is on; otherwise an empty string is saved with the user id.
        /// </summary>
        public void LoginInternal(string userid, string password, string loginJumpUrl)
        {
            // 01.25
            _loginJumpUrl = loginJumpUrl;

            MyMainViewModel.Instance.ManualLoginUserId = MyMainViewModel.Instance.LoginUserid = userid;
            MyMainViewModel.Instance.ManualLoginPassword = MyMainViewModel.Instance.LoginPassword = password;
            _userManagerController.Login(loginJumpUrl);
            if (MyMainViewModel.Instance.ShouldRememberPassword)
            {
                _controller.SetSecurities(MyMainViewModel.Instance.LoginUserid, MyMainViewModel.Instance.LoginPassword, MyMainViewModel.Instance.ShouldRememberPassword);
            }
            else
            {
                _controller.SetSecurities(MyMainViewModel.Instance.LoginUserid, "", MyMainViewModel.Instance.ShouldRememberPassword);
            }
        }

        /// <summary>
        /// Sends the end event only if a connection was connecting or up, stops the tunnel without
        /// a status change, stops the controller, then sets EGetInfoFailed and shows the main
        /// window.
        /// </summary>
        public void OnQuitLogin()
        {
            ClientStatus cs = MyMainViewModel.Instance.CurrentStatus;

            if (cs == ClientStatus.EConnecting || cs == ClientStatus.EConnected)
                SendEvent_EndConnectVPN(1, "主动断开");

            StopTunnel(false);//  need to update connecting status message on tray text

            _controller.Stop();
            MyMainViewModel.Instance.SetCurrentStatus(ClientStatus.EGetInfoFailed);
            ShowCurrentWindow();
        }

        public void OnLoginWindowClosed()
        {
            _loginWindow = null;
        }

        /// <summary>
        /// Chooses the colour icon when connected and the grey one otherwise, and applies it to
        /// each listed window; each entry must be non-null when this runs.
        /// </summary>
        public void UpdateTopWindowIcon()
        {
            List<System.Windows.Window> items = new List<System.Windows.Window>
                            {
                                _mainWindow,_filterHelpWindow,_aboutUsWindow,_loginWindow,_registerWindow,
                                _changePasswordWindow,_passwordEmailWindow,_passwordVerifyWindow,
                                _barcodeLoginWindow, _vipWindow, _vipChargeWindow,
                                _checkingUpdateWindow, _updateNotificationWindow,_giveCouponWindow,_promoteCodeWindow,
                                _debugLogWindow
                            };
            foreach (System.Windows.Window window in items)
            {
                if (MyMainViewModel.Instance.CurrentStatus == ClientStatus.EConnected)
                {
                    window.Icon = Utils.CreateBitmapImageFromResource("appicon.png");
                }
                else
                {
                    window.Icon = Utils.CreateBitmapImageFromResource("appicon-gray.png");
                }
            }
        }

        #region 短期无效

        /// <summary>
        /// Returns false only when the call does not come from the server list, the mode is
        /// Sockscap and the client is not connected; it then opens the proxy-mode page and asks the
        /// user to start an app from the list.
        /// </summary>
        public bool CheckSockscapMode(bool fromServerList)
        {
            if (!fromServerList)
            {
                if (Instance.GetVpnMode() == VpnMode.Sockscap)
                {
                    if (MyMainViewModel.Instance.CurrentStatus != ClientStatus.EConnected)
                    {
                        UrlManager.HandleInAppUrl("brirazo://proxyMode", false);
                        evvetiaMessageBox.Show(evvetiaTranslate.GetString("S_Label_StartAppInTheList"), evvetiaTranslate.GetString("S_Title_Note"), MessageBoxButton.OK, false, null, null, false, false, false);
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Passes checkCurrentStatus true, so a call while the tunnel is enabled or connected stops
        /// it instead of starting it.
        /// </summary>
        public bool OnEnableTunnelCommand(bool fromServerList, bool fromAppStarting)
        {
            return EnableTunnelCommand(true, fromServerList, fromAppStarting);
        }

        /// <summary>
        /// Returns false when the server may not be used now. A VIP server requires level 3 if its
        /// parent group is 3 and level 2 otherwise. In smart mode a server without a downloaded
        /// smart rule switches the mode to BrowserGlobal; the two branches differ only in the
        /// message shown. A null server passes.
        /// </summary>
        public bool CheckServer(IneServer selectedServer, bool fromServerList)
        {
            if (selectedServer != null)
            {
                if (selectedServer.Vip == "1")
                {
                    if (CheckUserLoginAndVip(selectedServer.GroupParentId == 3 ? 3 : 2, true))
                    {
                        return false;
                    }
                }
                if (MyMainViewModel.Instance.EnableSmartMode && string.IsNullOrEmpty(MyMainViewModel.Instance.GetSmartRule(selectedServer.RuleUrl)))
                {
                    if (fromServerList)
                    {
                        SetVpnMode(VpnMode.BrowserGlobal);
                        evvetiaMessageBox.Show(evvetiaTranslate.GetString("S_Label_SmartModeShuttedDown"), evvetiaTranslate.GetString("S_Title_Note"), MessageBoxButton.OK);
                        return false;
                    }

                    SetVpnMode(VpnMode.BrowserGlobal);
                    evvetiaMessageBox.Show(evvetiaTranslate.GetString("S_Label_NeedSmartModeRule"), evvetiaTranslate.GetString("S_Title_OperationFailure"), MessageBoxButton.OK);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// If no V2Ray server exists yet but a running server does, a new V2Ray server object is
        /// placed in the selected V2Ray target and RunningV2RayServer is read again. The result is
        /// only whether a V2Ray server object is now available.
        /// </summary>
        private bool CheckServer(Models.V2RayServer runningV2RayServer, bool fromServerList)
        {
            if (MyMainViewModel.Instance.RunningV2RayServer == null && MyMainViewModel.Instance.RunningServer != null)
            {
                MyMainViewModel.Instance.SelectedV2RayTarget.Server = new Models.V2RayServer(null, null);
                runningV2RayServer = MyMainViewModel.Instance.RunningV2RayServer;
            }
            return (runningV2RayServer != null);
        }

        /// <summary>
        /// Only the idle, failed and disconnecting states start a connection. Any other state, such
        /// as EConnecting or EConnected, just shows the main window. The method returns false only
        /// when no V2Ray server is available and returns true even when nothing was started.
        /// </summary>
        public bool EnableTunnelInternal(ClientStatus cs, bool fromServerList, bool fromAppStarting)
        {
            if (!CheckServer(MyMainViewModel.Instance.RunningV2RayServer, fromServerList))
            {
                evvetiaMessageBox.Show("请选择一个有效的线路!", "错误", MessageBoxButton.YesNo, false, null, null, false, true, false);
                return false;
            }

            switch (cs)
            {
                case ClientStatus.ENone:
                case ClientStatus.EConnectFailed:
                case ClientStatus.ELogSucceeded:
                case ClientStatus.ELogFailed:
                case ClientStatus.EGetInfoFailed:
                case ClientStatus.EDisconnecting:
                    // Set before StartTunnel, which clears it again if no line is selected.
                    tunnelNeededRestarted = true;
                    StartTunnel();
                    break;
                default:
                    ShowCurrentWindow();
                    break;
            }

            return true;
        }

        /// <summary>
        /// Acts as a toggle when checkCurrentStatus is true: an enabled or connected tunnel is
        /// stopped, with a status change, and an end event is reported; otherwise, or when
        /// checkCurrentStatus is false, the start path runs with the current status.
        /// </summary>
        public bool EnableTunnelCommand(bool checkCurrentStatus, bool fromServerList, bool fromAppStarting)
        {
            if (TryModalWindow())
            {
                return false;
            }

            if (checkCurrentStatus)
            {
                //enabled and running or selected server with occupied ips
                if (MyMainViewModel.Instance.EnableTunnel || MyMainViewModel.Instance.CurrentStatus == ClientStatus.EConnected)
                {
                    StopTunnel(true);
                    CaltarenBigDataManager.Instance.Event("EndConnectVPN", null);
                    return true;
                }
            }

            ClientStatus cs = MyMainViewModel.Instance.CurrentStatus;
            return EnableTunnelInternal(cs, fromServerList, fromAppStarting);
        }

        /// <summary>
        /// True only when the system reports a network and at least one adapter is up whose name
        /// contains none of "Virtual", "VMware" or "Pseudo". The match is case-sensitive, so an up
        /// adapter named "Loopback Pseudo-Interface 1" does not count; with only a "VMware Network
        /// Adapter" up, the result is false.
        /// </summary>
        private static bool IsNetworkUp()
        {
            bool up = NetworkInterface.GetIsNetworkAvailable();
            NetworkInterface[] m_NetworkInterface = NetworkInterface.GetAllNetworkInterfaces();

            bool isNetWorkOk = false;
            foreach (NetworkInterface adapter in m_NetworkInterface)
            {
                if (adapter.OperationalStatus == OperationalStatus.Up)
                {
                    if (!adapter.Name.Contains("Virtual") &&
                        !adapter.Name.Contains("VMware") &&
                        !adapter.Name.Contains("Pseudo"))
                        isNetWorkOk = true;
                }
            }
            if (!isNetWorkOk)
            {
                up = false;
            }

            return up;
        }

        public void OnMainWindowClosed()
        {

        }

        /// <summary>
        /// Kept as the hook for moves of the main window; AdjustAttachedWindowPosition currently
        /// has nothing to move.
        /// </summary>
        public void OnMainWindowMoved()
        {
            AdjustAttachedWindowPosition();
        }

        public void OnMainWindowMinimized()
        {
        }

        /// <summary>
        /// Reactivates the windows in order; the barcode login window is activated last, when
        /// visible, so it ends up above the main window. ForegroundFilterWindow activates the main
        /// window itself.
        /// </summary>
        public void OnMainWindowNormalized()
        {
            if (_currentMainContainerStatus == MAIN_CONTAINER_FILTER)
            {
                ForegroundFilterWindow();
            }
            ForegroundAppMainWindow();
            ForegroundFilterWindow();
            ForegroundBarcodeLoginWindow();
        }

        /// <summary>
        /// Same activation order as after a restore, without the filter-page check.
        /// </summary>
        public void ActivateBothWindows()
        {
            ForegroundFilterWindow();
            ForegroundAppMainWindow();
            ForegroundBarcodeLoginWindow();
        }

        /// <summary>
        /// Ignored during page animations; records the click, then opens the title menu with a
        /// fresh data context against the main window.
        /// </summary>
        public void ShowTitleContextMenu()
        {
            if (acceptCommand())
            {
                GaManager.Instance.Action("ShowTitleContextMenu");
                BrirazoTutorDataSdk.TDSClient.Instance.trackViewOrClick("$AppClick", "ShowTitleContextMenu", _controller.GetCurrentConfiguration().evvetia_isFirstTime);
                System.Windows.Controls.ContextMenu darkMenu = Application.Current.FindResource("MyTitleContextMenu") as System.Windows.Controls.ContextMenu;
                if (darkMenu != null)
                {
                    TitleMenuDataContext tmdc = new TitleMenuDataContext();
                    darkMenu.DataContext = tmdc;
                    darkMenu.PlacementTarget = _mainWindow;
                    darkMenu.IsOpen = true;
                }
            }
        }

        /// <summary>
        /// Ignored while a page animation is running.
        /// </summary>
        public void MinimizeMainWindow()
        {
            if (acceptCommand())
            {
                _mainWindow.WindowState = WindowState.Minimized;
            }
        }

        /// <summary>
        /// Hides the main window instead of closing it, so the process keeps running and can be
        /// restored from the tray.
        /// </summary>
        public void CloseMainWindow()
        {
            if (acceptCommand())
            {
                _mainWindow.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Rebinds the character page and the VIP title so profile changes show up.
        /// </summary>
        public void UpdateUserProfileBindings()
        {
            _mainWindow.Page_Character.UpdateBindings();
            _mainWindow.Page_Vip.VipProductPanel.UpdateVipTitle();
        }

        /// <summary>
        /// Rebinds the tray menu model, then every window and the tray tooltip and icon.
        /// </summary>
        public void UpdateBindings()
        {
            _trayMenu.UpdateBindings();
            UpdateAllwindowBindings();
        }
        /// <summary>
        /// Hides overlays before switching pages. Entering the VIP page also loads products, with
        /// the network check and the loading animation, and refreshes the login.
        /// </summary>
        public void SetWindowPageIndex(int index)
        {
            HideOverlayWindows();
            MyMainViewModel.Instance.CurrentPageIndex = index;
            if (index == MyMainViewModel.PAGE_INDEX_VIP)
            {
                CheckVipProduct(true, true);
                RefreshUserLogin(false, false);
            }
            _mainWindow.UpdateBindings();
        }

        /// <summary>
        /// Hides the notification and customer-service overlays and stops the full-client loading
        /// animation.
        /// </summary>
        private void HideOverlayWindows()
        {
            HideNotificationWindow();
            HideCustomServiceWindow();
            HideClientLoadingWindow();
        }

        /// <summary>
        /// The tag is ignored; the lines page is left with tag 3, then the other side panels are
        /// hidden.
        /// </summary>
        private void HideRightSideWindows(int debugTag)
        {
            LeaveLinesPage(3);
            HideRightSideWindowButLinePage();
        }

        /// <summary>
        /// Leaves the lines page where it is and only closes the notification and service panels.
        /// </summary>
        private void HideRightSideWindowButLinePage()
        {
            HideNotificationWindow();
            HideCustomServiceWindow();
        }

        /// <summary>
        /// The notification panel counts as shown only when its canvas is Visible; Hidden or
        /// Collapsed both read as false.
        /// </summary>
        public bool MessageWindowShown
        {
            get
            {
                return _mainWindow.NotificationCanvas.Visibility == Visibility.Visible;
            }
        }
        /// <summary>
        /// The page is initialised and other side panels are hidden first. That hide includes
        /// HideNotificationWindow, which collapses this canvas and saves pending read status, so
        /// the canvas is made visible only after it, once messages have been queried.
        /// </summary>
        public void ShowNotificationWindow()
        {
            _mainWindow.Page_Notification.InitPageIndex();
            _mainWindow.Page_Notification.UpdateBindings();
            HideRightSideWindows(2);
            CheckMessage();
            _mainWindow.NotificationCanvas.Visibility = Visibility.Visible;
            _mainWindow.Panel_Title.UpdateBindings();
        }

        /// <summary>
        /// Pending read status, flagged by ReadMessage for type 3 messages, is pushed before the
        /// panel collapses.
        /// </summary>
        public void HideNotificationWindow()
        {
            if (MyMessageModel.Instance.Dirty)
            {
                MyMessageModel.Instance.UpdateStatus();
            }
            _mainWindow.NotificationCanvas.Visibility = Visibility.Collapsed;
            _mainWindow.Panel_Title.UpdateBindings();
        }

        /// <summary>
        /// Marshalled synchronously; refreshes the read status of system messages before rebuilding
        /// the list and the title badge bindings.
        /// </summary>
        public void UpdateNotificationWindow()
        {
            Application.Current.Dispatcher?.Invoke(new Action(delegate
            {
                if (Application.Current == null)
                    return;
                if (Application.Current.Dispatcher == null)
                    return;
                MyMessageModel.Instance.UpdateSystemMessageReadStatus();
                _mainWindow.Page_Notification.UpdateMessageList();
                _mainWindow.Page_Notification.UpdateBindings();
                _mainWindow.Panel_Title.UpdateBindings();
            }));
        }

        /// <summary>
        /// Pass-through to the controller's stored IDs of system messages already read.
        /// </summary>
        public List<long> GetReadSystemMessageId()
        {
            return _controller.GetReadSystemMessageId();
        }

        /// <summary>
        /// Toggles the notification panel from the visibility of its canvas.
        /// </summary>
        public void ShowOrHideNotificationWindow()
        {
            if (_mainWindow.NotificationCanvas.Visibility == Visibility.Visible)
            {
                HideNotificationWindow();
            }
            else
            {
                ShowNotificationWindow();
            }
        }

        /// <summary>
        /// Reads the customer-service canvas visibility, which only HideCustomServiceWindow changes
        /// in this class.
        /// </summary>
        public bool ServiceWindowShown
        {
            get
            {
                return _mainWindow.CustomServiceCanvas.Visibility == Visibility.Visible;
            }
        }
        /// <summary>
        /// Opens the support chat page in the default browser with the user's id appended; the
        /// login table must be non-null here.
        /// </summary>
        public void ShowCustomServiceWindow()
        {
            System.Diagnostics.Process.Start("https://chat.vendor.example/kchat/" + MyMainViewModel.Instance.VpnLoginTable.userId.ToString());
        }

        public void HideCustomServiceWindow()
        {
            _mainWindow.CustomServiceCanvas.Visibility = Visibility.Collapsed;
            _mainWindow.Panel_Title.UpdateBindings();
        }

        /// <summary>
        /// Toggles on the service canvas's visibility: Visible hides it, anything else opens the
        /// external chat page.
        /// </summary>
        public void ShowOrHideCustomServiceWindow()
        {
            if (_mainWindow.CustomServiceCanvas.Visibility == Visibility.Visible)
            {
                HideCustomServiceWindow();
            }
            else
            {
                ShowCustomServiceWindow();
            }
        }

        /// <summary>
        /// Starts the full-client loading animation on the UI thread; HideClientLoadingWindow stops
        /// it.
        /// </summary>
        public void ShowClientLoadingWindow()
        {
            Application.Current.Dispatcher?.Invoke(new Action(delegate
            {
                if (Application.Current == null)
                    return;
                if (Application.Current.Dispatcher == null)
                    return;

                _mainWindow.Loading_FullClient.Start();
            }));
        }

        public void HideClientLoadingWindow()
        {
            Application.Current.Dispatcher?.Invoke(new Action(delegate
            {
                if (Application.Current == null)
                    return;
                if (Application.Current.Dispatcher == null)
                    return;

                _mainWindow.Loading_FullClient.Stop();
            }));
        }

        /// <summary>
        /// Marks an unread message as read only once. For type 1 the message id is stored locally;
        /// for type 3 the model is flagged dirty so the status is sent when the panel closes; other
        /// types only change the in-memory flag. The message becomes the one being read in every
        /// case.
        /// </summary>
        public void ReadMessage(EvvetiaMessageQueryResponseTable.Message msg)
        {
            if (msg.read == 0)
            {
                msg.read = 1;
                if (msg.evvetia_type == 1)
                {
                    SaveReadSystemMessageId(msg.messageId);
                }
                if (msg.evvetia_type == 3)
                {
                    MyMessageModel.Instance.Dirty = true;
                }
            }
            MyMessageModel.Instance.ReadingMessage = msg;
            _mainWindow.Page_Notification.UpdateBindings();
            _mainWindow.Panel_Title.UpdateBindings();
        }

        /// <summary>
        /// Saves a read system-message id through the controller.
        /// </summary>
        private void SaveReadSystemMessageId(long id)
        {
            _controller.SaveReadSystemMessageId(id);
        }

        /// <summary>
        /// Saves the new remember-password choice; turning it off also clears the password held in
        /// the model.
        /// </summary>
        public void OnRememberPasswordClick()
        {
            _controller.ToggleRememberPassword(MyMainViewModel.Instance.ShouldRememberPassword);
            if (!MyMainViewModel.Instance.ShouldRememberPassword)
            {
                MyMainViewModel.Instance.LoginPassword = "";
            }
        }
        #endregion
        #region 20180118
        /// <summary>
        /// Set when the system session is ending; it changes how SaveData persists.
        /// </summary>
        public void SetSessionEnding(bool value)
        {
            _isSessionEnding = value;
        }

        public bool IsSessionEnding()
        {
            return _isSessionEnding;
        }

        /// <summary>
        /// During normal running only the analytics client's persistent string is saved; when the
        /// session is ending the full controller save runs instead.
        /// </summary>
        public void SaveData()
        {
            if (!_isSessionEnding)
            {
                _controller.SaveTDSContent(BrirazoTutorDataSdk.TDSClient.Instance.GetPersistentString());
            }
            else
            {
                _controller.Save();
            }
        }
        #endregion
        #region 20180115

        /// <summary>
        /// Reports the user-ended connection and the app-end event before the tunnel and controller
        /// stop, then hides the tray icon.
        /// </summary>
        public void doQuit()
        {
            SendEvent_EndConnectVPN(1, "主动断开");
            BrirazoTutorDataSdk.TDSClient.Instance.track("$AppEnd", "track", null, _controller.GetCurrentConfiguration().evvetia_isFirstTime);
            QuitTunnel();
            _trayController.Hide();
        }

        /// <summary>
        /// Stops the tunnel without a status change, then stops the controller.
        /// </summary>
        public void QuitTunnel()
        {
            StopTunnel(false);
            _controller.Stop();
        }
        /// <summary>
        /// Syncs servers and rules back to the controller before the WFP driver stops.
        /// </summary>
        public void beforeExit()
        {
            MyMainViewModel.Instance.SyncServerToShadowsocks();
            MyMainViewModel.Instance.SyncRulesToShadowsocks();
            StopLowerLayer();
        }

        /// <summary>
        /// The driver is stopped only when the WFP layer is enabled in the constants.
        /// </summary>
        public void StopLowerLayer()
        {
            if (ConstConfig.UseWfp)
            {
                DriverManager.DriverStop();
            }
        }
        #endregion

        #region 20180109
        /// <summary>
        /// Brings the main window to the front on the UI thread: shows it, restores it from
        /// minimized, reactivates related windows and activates it. The ShowDebugDialog calls are
        /// step markers, and any exception inside is caught without effect.
        /// </summary>
        public void ShowCurrentWindow()
        {
            System.Windows.Window w = GetActivatingWindow();
            Util.Utils.ShowDebugDialog("startup step 8.6.2");
            if (w != null)
            {
                Application.Current.Dispatcher?.Invoke(new Action(delegate
                {
                    if (Application.Current == null)
                        return;
                    if (Application.Current.Dispatcher == null)
                        return;
                    Util.Utils.ShowDebugDialog("startup step 8.6.3");
                    // GetActivatingWindow returns _mainWindow, so this call never closes it here.
                    CloseOtherWindows(w);
                    Util.Utils.ShowDebugDialog("startup step 8.6.4");
                    try
                    {
                        Util.Utils.ShowDebugDialog("startup step 8.6.4.1");
                        Util.Utils.ShowDebugDialog("startup step 8.6.4.1.1 " + w.Title);
                        w.Visibility = Visibility.Visible;
                        Util.Utils.ShowDebugDialog("startup step 8.6.4.1.5");
                        w.Show();
                        Util.Utils.ShowDebugDialog("startup step 8.6.4.2");
                        if (w.WindowState == WindowState.Minimized)
                        {
                            w.WindowState = WindowState.Normal;
                            Util.Utils.ShowDebugDialog("startup step 8.6.4.3");
                            AdjustAttachedWindowPosition();
                        }
                        Util.Utils.ShowDebugDialog("startup step 8.6.5");
                        OnMainWindowNormalized();
                        w.Activate();
                        // Setting Topmost on and straight off again lifts the window above others
                        // without pinning it there.
                        w.Topmost = true;
                        w.Topmost = false;
                    }
                    catch (Exception e)
                    {
                        Util.Utils.ShowDebugDialog("startup step 8.6.4.9");
                    }
                }));
            }
        }

        /// <summary>
        /// Recreates the main window if it was closed and cleared, so callers always get a window.
        /// </summary>
        public System.Windows.Window GetActivatingWindow()
        {
            if (_mainWindow == null)
            {
                _mainWindow = new MainWindow();
            }
            return _mainWindow;
        }

        /// <summary>
        /// Closes and clears the main window only when it is not the window being activated and its
        /// ShowActivated flag is set.
        /// </summary>
        internal void CloseOtherWindows(System.Windows.Window w)
        {
            if (_mainWindow != null)
            {
                if (_mainWindow != w)
                {
                    if (_mainWindow.ShowActivated)
                    {
                        _mainWindow.Close();
                        _mainWindow = null;
                    }
                }
            }
        }
        /// <summary>
        /// Runs the startup steps in a fixed order. CheckAutoStart comes first so an -autorun start
        /// sets AutoStartChannel before CheckWindow decides whether to show the window. The timing
        /// markers go to ShowDebugDialog and AddDebugLog.
        /// </summary>
        internal void OnAppStart()
        {
            CheckAutoStart();

            Util.Utils.ShowDebugDialog("startup step 8.6");
            Util.Utils.ShowDebugDialog("startup step 8.7");
            DateTime startTime = DateTime.Now;
            CheckTrayIcon();
            Util.Utils.ShowDebugDialog("startup step 8.8 " + (DateTime.Now.Subtract(startTime).TotalMilliseconds));
            AddDebugLog("startup step 8.8 " + (DateTime.Now.Subtract(startTime).TotalMilliseconds));
            // The proxy rules are loaded before lines and the VPN mode, so the rule file is in
            // place early.
            CheckRule();
            Util.Utils.ShowDebugDialog("startup step 8.8.5 " + (DateTime.Now.Subtract(startTime).TotalMilliseconds));
            AddDebugLog("startup step 8.8.5 " + (DateTime.Now.Subtract(startTime).TotalMilliseconds));

            // Messages are queried at startup only for non-visitor accounts.
            if (!IneVpnLoginTable.CheckVisitor(MyMainViewModel.Instance.VpnLoginTable))
            {
                CheckMessage();
            }

            Util.Utils.ShowDebugDialog("startup step 8.9 " + (DateTime.Now.Subtract(startTime).TotalMilliseconds));
            AddDebugLog("startup step 8.9 " + (DateTime.Now.Subtract(startTime).TotalMilliseconds));
            Util.Utils.ShowDebugDialog("startup step 8.10 " + (DateTime.Now.Subtract(startTime).TotalMilliseconds));
            AddDebugLog("startup step 8.10 " + (DateTime.Now.Subtract(startTime).TotalMilliseconds));
            CheckPayExtraAndResource();
            Util.Utils.ShowDebugDialog("startup step 8.11 " + (DateTime.Now.Subtract(startTime).TotalMilliseconds));
            AddDebugLog("startup step 8.11 " + (DateTime.Now.Subtract(startTime).TotalMilliseconds));
            // VIP products are loaded without the network check and without the loading animation.
            CheckVipProduct(false, false);
            Util.Utils.ShowDebugDialog("startup step 8.11.5 " + (DateTime.Now.Subtract(startTime).TotalMilliseconds));
            AddDebugLog("startup step 8.11.5 " + (DateTime.Now.Subtract(startTime).TotalMilliseconds));

            Util.Utils.ShowDebugDialog("startup step 8.12 " + (DateTime.Now.Subtract(startTime).TotalMilliseconds));
            AddDebugLog("startup step 8.12 " + (DateTime.Now.Subtract(startTime).TotalMilliseconds));

            // 更新收集到的类型
            if (IneVpnLoginTable.isLogin(MyMainViewModel.Instance.VpnLoginTable))
            {
                BrirazoTutorDataSdk.TDSClient.Instance.LoginId = MyMainViewModel.Instance.VpnLoginTable.userId.ToString() ?? "";
            }

            Util.Utils.ShowDebugDialog("startup step 8.13 " + (DateTime.Now.Subtract(startTime).TotalMilliseconds));
            AddDebugLog("startup step 8.13 " + (DateTime.Now.Subtract(startTime).TotalMilliseconds));
            _userManagerController.GetServerHttpDns();
            Util.Utils.ShowDebugDialog("startup step 8.14 " + (DateTime.Now.Subtract(startTime).TotalMilliseconds));
            AddDebugLog("startup step 8.14 " + (DateTime.Now.Subtract(startTime).TotalMilliseconds));

            SyncVpnMode();

            Util.Utils.ShowDebugDialog("startup step 8.15 " + (DateTime.Now.Subtract(startTime).TotalMilliseconds));
            AddDebugLog("startup step 8.15 " + (DateTime.Now.Subtract(startTime).TotalMilliseconds));
            // Logs in as a visitor if no real login is present, before the free and VIP
            // authorities are queried.
            CheckVisitorLogin();
            AddDebugLog("startup step 8.15.3 " + (DateTime.Now.Subtract(startTime).TotalMilliseconds));
            CheckFreeAuthority();
            CheckVipAuthority();
            AddDebugLog("startup step 8.15.5 " + (DateTime.Now.Subtract(startTime).TotalMilliseconds));
            Util.Utils.ShowDebugDialog("startup step 8.16 " + (DateTime.Now.Subtract(startTime).TotalMilliseconds));
            AddDebugLog("startup step 8.16 " + (DateTime.Now.Subtract(startTime).TotalMilliseconds));

            CheckWindow();
            Util.Utils.ShowDebugDialog("startup step 8.17 " + (DateTime.Now.Subtract(startTime).TotalMilliseconds));
            AddDebugLog("startup step 8.17 " + (DateTime.Now.Subtract(startTime).TotalMilliseconds));

            // Preset lines load after the window shows and apply only if no server list is present
            // yet.
            LoadPresetLines();

            CheckFirstStartupOfToday();

            // The splash panel is shown here and hidden two seconds later by DelayCloseFlashPanel.
            _mainWindow.FlashPanel.ShowAnimation();
            DelayCloseFlashPanel();
        }

        /// <summary>
        /// The embedded preset is decoded on every start, but it is parsed and applied only when
        /// there are no active servers yet, for example on first use or after line fetching failed.
        /// </summary>
        private void LoadPresetLines()
        {
            string configTxt = Util.AuthKeyDecode.decode(Properties.Resources.pre);

            _presetLines = configTxt;

            //只有当第一次使用或者出错没有服务器线路结果的时候，才使用预制久的线路列表
            if (MyMainViewModel.Instance.ActiveServers.Count == 0)
            {
                EvvetiaLinesConfigTable ilct = JsonConvert.DeserializeObject<EvvetiaLinesConfigTable>(configTxt);
                SetLinesRightNow(ilct);
            }
        }

        /// <summary>
        /// Asks the user manager to query free-line authority.
        /// </summary>
        private void CheckFreeAuthority()
        {
            _userManagerController.QueryFreeAuthority();
        }

        /// <summary>
        /// The VIP authority is queried only when no VIP order id is stored.
        /// </summary>
        public void CheckVipAuthority()
        {
            if (StringEx.IsNullOrEmpty(GetVipOrderId()))
            {
                QueryVipAuthority();
            }
        }

        public void QueryVipAuthority()
        {
            _userManagerController.QueryVipAuthority();
        }

        /// <summary>
        /// Hides the splash panel two seconds after it was shown.
        /// </summary>
        private async void DelayCloseFlashPanel()
        {
            await Task.Delay(TimeSpan.FromSeconds(2));
            _mainWindow.FlashPanel.HideAnimation();
        }

        /// <summary>
        /// Updates pay extras when forced, or when at least 59 minutes have passed since the last
        /// update. The threshold sits a minute below the hourly timer, so small drift does not skip
        /// a tick: last 10:00 and a tick at 10:59:30 gives 59.5 and an update.
        /// </summary>
        internal void CheckPayExtraAndResourceInternal(bool force = false)
        {
            DateTime lastTime = _controller.GetCurrentConfiguration().evvetia_lastPayUpdateTime;
            DateTime nowTime = DateTime.Now;
            if (force || nowTime.Subtract(lastTime).TotalMinutes >= 59)
            {
                MyNewVipViewModel.Instance.UpdatePayExtraAndResource();
                Configuration config = _controller.GetCurrentConfiguration();
                lock (config)
                {
                    // The timestamp is written under the configuration lock after the update call
                    // and is not saved to disk here.
                    config.evvetia_lastPayUpdateTime = nowTime;
                }
            }
        }

        /// <summary>
        /// Updates at once, then every hour. A running DispatcherTimer is kept referenced by its
        /// dispatcher, so the local variable is enough; each call adds another timer.
        /// </summary>
        internal void CheckPayExtraAndResource()
        {
            CheckPayExtraAndResourceInternal(true);
            DispatcherTimer timer = new DispatcherTimer();//计时器
            timer.Interval = TimeSpan.FromHours(1);//一个小时检查一次
            timer.Tick += new EventHandler((object sender, EventArgs args) =>
            {
                CheckPayExtraAndResourceInternal(false);
            });
            timer.Start();
        }

        /// <summary>
        /// The pay settings below read from the current configuration and write under its lock;
        /// none of them saves to disk.
        /// </summary>
        public double PayStripeExtra
        {
            get
            {
                return _controller.GetCurrentConfiguration().evvetia_stripeExtra;
            }
            set
            {
                Configuration config = _controller.GetCurrentConfiguration();
                lock (config)
                {
                    config.evvetia_stripeExtra = value;
                }
            }
        }

        public double PayStripeRatio
        {
            get
            {
                return _controller.GetCurrentConfiguration().evvetia_stripeRatio;
            }
            set
            {
                Configuration config = _controller.GetCurrentConfiguration();
                lock (config)
                {
                    config.evvetia_stripeRatio = value;
                }
            }
        }

        public string PayStripeExtraNote
        {
            get
            {
                return _controller.GetCurrentConfiguration().evvetia_stripeExtraNote;
            }
            set
            {
                Configuration config = _controller.GetCurrentConfiguration();
                lock (config)
                {
                    config.evvetia_stripeExtraNote = value;
                }
            }
        }

        public string PayStripePublishKey
        {
            get
            {
                return _controller.GetCurrentConfiguration().evvetia_stripePublishKey;
            }
            set
            {
                Configuration config = _controller.GetCurrentConfiguration();
                lock (config)
                {
                    config.evvetia_stripePublishKey = value;
                }
            }
        }

        /// <summary>
        /// Downloads the scan-help image at most once per calendar date, comparing day, month and
        /// year. The download callback can run off the UI thread, so the image is set through the
        /// dispatcher. The fetch is recorded only after the image decodes, and decode failures are
        /// ignored, so a later call retries.
        /// </summary>
        internal void CheckBarcodeImage()
        {
            DateTime lastTime = _controller.GetCurrentConfiguration().evvetia_lastGetBarcodeScanImageTime;
            DateTime nowTime = DateTime.Now;//转到自然日
            if (lastTime.Day != nowTime.Day || lastTime.Month != nowTime.Month || lastTime.Year != nowTime.Year)
            {
                Utils.LoadWebContent("https://www.vendor.example/client/qrcodePic.png", null,
                                                new Action<byte[], object>((byte[] data, object obj) =>
                                                {
                                                    if (data != null)
                                                    {
                                                        try
                                                        {
                                                            BitmapImage evvetiaIconImage = Utils.CreateBitmapImage(data);
                                                            Application.Current.Dispatcher.Invoke(new Action(delegate
                                                            {
                                                                SetBarcodeScanImage(evvetiaIconImage);
                                                            }));
                                                            _controller.SaveGetBarcodeScanImageTime(data);
                                                        }
                                                        catch (Exception e)
                                                        {
                                                            // do nothing
                                                        }
                                                    }
                                                }));
            }

        }

        /// <summary>
        /// Shows the pay page and schedules it to close after thirty minutes; each call stops the
        /// previous timer and starts a new one, restarting the countdown.
        /// </summary>
        public void ShowVipPayPanel()
        {
            Instance.RefreshUserLogin(false, false);
            _mainWindow.Page_Vip.Page_VipPay.Init();
            _mainWindow.Page_Vip.Page_VipPay.UpdateBindings();
            _mainWindow.Page_Vip.Page_VipPay.Visibility = Visibility.Visible;

            if (_hidePayPageTimer != null)
            {
                _hidePayPageTimer.Stop();
            }
            _hidePayPageTimer = new DispatcherTimer();//计时器
            _hidePayPageTimer.Interval = TimeSpan.FromMinutes(30);//半小时
            _hidePayPageTimer.Tick += new EventHandler((object sender, EventArgs args) =>
            {
                Application.Current.Dispatcher.Invoke(new Action(delegate
                {
                    OnCloseVipChargeWindow();
                }));
            });
            _hidePayPageTimer.Start();
        }

        /// <summary>
        /// Same once-per-date download as CheckBarcodeImage, for the VIP server banner on the lines
        /// page.
        /// </summary>
        internal void CheckServerImage()
        {
            DateTime lastTime = _controller.GetCurrentConfiguration().evvetia_lastGetServerImageTime;
            DateTime nowTime = DateTime.Now;
            if (lastTime.Day != nowTime.Day || lastTime.Month != nowTime.Month || lastTime.Year != nowTime.Year)
            {
                Utils.LoadWebContent("http://www.vendor.example/img/ad/rag_buxiansu/rag_buxiansu.png", null,
                                                new Action<byte[], object>((byte[] data, object obj) =>
                                                {
                                                    if (data != null)
                                                    {
                                                        try
                                                        {
                                                            BitmapImage evvetiaIconImage = Utils.CreateBitmapImage(data);
                                                            Application.Current.Dispatcher.Invoke(new Action(delegate
                                                            {
                                                                SetVipServerImage(evvetiaIconImage);
                                                            }));
                                                            _controller.SaveGetServerImageTime(data);
                                                        }
                                                        catch (Exception e)
                                                        {
                                                            // do nothing
                                                        }
                                                    }
                                                }));
            }

        }

        /// <summary>
        /// Uses the saved rule file when RulesManager.Load returns one and the embedded default
        /// rule otherwise, then starts watching for rule updates with the current configuration.
        /// </summary>
        internal void CheckRule()
        {
            Util.Utils.ShowDebugDialog("startup step 8.3.1");
            string ruleString = _ruleManager.Load();
            Util.Utils.ShowDebugDialog("startup step 8.3.2");
            if (ruleString != null)
            {
                Util.Utils.ShowDebugDialog("startup step 8.3.3");
                UseProxyRule(ruleString);
            }
            else
            {
                ruleString = Properties.Resources.IneRule_evveTia;
                Util.Utils.ShowDebugDialog("startup step 8.3.4");
                UseProxyRule(ruleString);
            }
            Util.Utils.ShowDebugDialog("startup step 8.3.5");
            _ruleManager.StartWatchingUpdate(ShadowsocksController.Instance.GetCurrentConfiguration());
            Util.Utils.ShowDebugDialog("startup step 8.3.6");
        }

        /// <summary>
        /// Asks the message manager for a single message query.
        /// </summary>
        public void CheckMessage()
        {
            _messageManager.QueryMessageForOnce();
        }

        /// <summary>
        /// The window is not shown when the app was started by -autorun and connected
        /// automatically.
        /// </summary>
        internal void CheckWindow()
        {
            if (!AutoStartChannel)
            {
                ShowCurrentWindow();
            }
        }

        /// <summary>
        /// On the first run, shows the first tray tooltip and the first connection tip and clears
        /// the first-time flag under the configuration lock. On later runs with remember-password
        /// on, the current status is applied again through SetCurrentStatus.
        /// </summary>
        internal void CheckTrayIcon()
        {
            _trayController.UseIdleTooltip();
            if (_controller.GetCurrentConfiguration().evvetia_isFirstTime)
            {
                ShowFirstTrayIconTooltip();
                MyMainViewModel.Instance.ShowFirstTimeConnectionTip = true;
                Configuration config = _controller.GetCurrentConfiguration();
                lock (config)
                {
                    config.evvetia_isFirstTime = false;
                }
            }
            else
            {
                //init server info
                if (MyMainViewModel.Instance.ShouldRememberPassword)
                {
                    MyMainViewModel.Instance.SetCurrentStatus(MyMainViewModel.Instance.CurrentStatus);
                }
            }
        }

        /// <summary>
        /// On a start on a different date than the last recorded one, and only after the very first
        /// run, cached fastest lines are sent and the blacklist starts a new day. The first run
        /// only sets alreadyStarted; lastStartupTime is first written on the second start. None of
        /// this saves to disk.
        /// </summary>
        private void CheckFirstStartupOfToday()
        {
            DateTime lastTime = _controller.GetCurrentConfiguration().evvetia_lastStartupTime;
            DateTime nowTime = DateTime.Now;
            if(lastTime.Date != nowTime.Date && _controller.GetCurrentConfiguration().evvetia_alreadyStarted)
            {
                //当前不是应用首次启动，且和上次在不同的一天打开软件
                //那么直接发送本次缓存的最快速度线路
                TryToSendFastestLines();
                BlacklistManager.StartNewDay();
            }
            if (_controller.GetCurrentConfiguration().evvetia_alreadyStarted)
            {
                _controller.GetCurrentConfiguration().evvetia_lastStartupTime = nowTime;
            }
            _controller.GetCurrentConfiguration().evvetia_alreadyStarted = true;
        }

        /// <summary>
        /// Orders active servers by PingTime, the moment each was pinged, earliest first, and sends
        /// at most count entries, for example all 5 when only 5 servers exist. Each entry carries
        /// the address, the ping time as a yyyyMMddHHmmssfff string and the delay, serialized as
        /// one compact JSON string, and the analytics client is flushed right away.
        /// </summary>
        private void TryToSendFastestLines()
        {
            //这个数目，在Setting_Lines.xaml.cs中的 GetPingLogs 获取server Delay时所用的数值相同
            int count = 8;
            List<IneServer> sortedList = new List<IneServer>(MyMainViewModel.Instance.ActiveServers);
            sortedList.Sort(delegate (IneServer server1, IneServer server2)
                    {
                        return server1.PingTime.CompareTo(server2.PingTime);
                    });
            if (count > sortedList.Count)
            {
                count = sortedList.Count;
            }
            List<PingCacheLog> plogs = new List<PingCacheLog>();
            for (int i = 0; i < count; ++i)
            {
                IneServer server = sortedList[i];
                PingCacheLog plog = new PingCacheLog()
                {
                    ip = server.Address,
                    pingTime = server.PingTime.ToString("yyyyMMddHHmmssfff"),
                    pingDelay = server.PingDelay
                };
                plogs.Add(plog);
            }
            string json = JsonConvert.SerializeObject(plogs, Formatting.None);
            Dictionary<String, object> pairs = new Dictionary<string, object>();
            pairs.Add("result", json);
            BrirazoTutorDataSdk.TDSClient.Instance.track("LinePingCache", "track", pairs, true);
            BrirazoTutorDataSdk.TDSClient.Instance.Flush();
        }
        /// <summary>
        /// Field names become the JSON keys of each sent entry.
        /// </summary>
        private class PingCacheLog
        {
            public string ip;
            public string pingTime;
            public long pingDelay;
        }

        /// <summary>
        /// Command-line index 0 is the program path, so the scan starts at 1. The first exact,
        /// case-sensitive "-autorun" ends the scan; the tunnel starts only if a line is selected, a
        /// login table with a token exists and the configuration is enabled. First-run analytics
        /// are sent either way.
        /// </summary>
        internal void CheckAutoStart()
        {
            string[] mArgs = System.Environment.GetCommandLineArgs();
            if (mArgs.Length > 1)
            {
                //通过 -autorun 启动
                for (int i = 1; i < mArgs.Length; i++)
                {
                    if (mArgs[i].Equals("-autorun"))
                    {
                        if (
                            MyMainViewModel.Instance.SelectedLineTarget.UsingServer != null &&
                            MyMainViewModel.Instance.VpnLoginTable != null &&
                            MyMainViewModel.Instance.VpnLoginTable.token != null &&
                            _controller.GetCurrentConfiguration().enabled
                            )
                        {
                            AutoStartChannel = true;
                            OnEnableTunnelCommand(false, false);
                        }
                        break;
                    }
                }
            }
            CaltarenBigDataManager.Instance.IsFirstTime = _controller.GetCurrentConfiguration().evvetia_isFirstTime;
            if (_controller.GetCurrentConfiguration().evvetia_isFirstTime)
            {
                CaltarenBigDataManager.Instance.PromoEvent();
                //新增事件
                BrirazoTutorDataSdk.TDSClient.Instance.track("$AppInstall", "track", null, true);
            }
        }

        /// <summary>
        /// Opens the three probe URLs through the local proxy port at the same time. Each
        /// completion closes its stream and disposes its client, and if the client is connecting or
        /// connected but not yet marked as actually connected, it reports events, stores the last
        /// connected line and, on success, sets EConnected.
        /// </summary>
        private void StartPeekConnection()
        {
            Configuration config = _controller.GetCurrentConfiguration();
            DateTime start = DateTime.Now;

            string[] checkUrls = new string[] { /*0*/ "http://www.baidu.com", /*1*/ "http://www.youku.com", /*2*/ "http://www.qq.com" };

            for (int i = 0; i < _detectClients.Length; ++i)
            {
                _detectClients[i] = new System.Net.WebClient();
                _detectClients[i].Proxy = null;
                _detectClients[i].Proxy = new System.Net.WebProxy() { Address = new Uri("http://127.0.0.1:" + config.localPort.ToString()) };
                // The handler runs once per client, so up to three completions can reach the
                // status block; whether later ones repeat it depends on ActuallyConnected.
                _detectClients[i].OpenReadCompleted += delegate (object sender, OpenReadCompletedEventArgs args)
                {
                    DateTime end = DateTime.Now;
                    TimeSpan len = end.Subtract(start);
                    try
                    {
                        if (args.Error == null)
                        {
                            if (args.Result != null)
                            {
                                args.Result.Close();
                            }
                        }
                        WebClient client = sender as WebClient;
                        if (client != null)
                        {
                            client.Dispose();
                        }
                    }
                    catch (Exception e)
                    {
                        // do nothing
                    }

                    if (MyMainViewModel.Instance.CurrentStatus == ClientStatus.EConnecting ||
                        MyMainViewModel.Instance.CurrentStatus == ClientStatus.EConnected
                        )
                    {
                        if (MyMainViewModel.Instance.ActuallyConnected == false)
                        {
                            CaltarenBigDataManager.Instance.Event("StartConnectVPN", null);
                            SendEvent_StartConnectVPN(DateTime.Now.Subtract(start).TotalSeconds);
                            _controller.SetLastConnectedLine(MyMainViewModel.Instance.SelectedLineTarget.UsingServer.Address, MyMainViewModel.Instance.SelectedLineTarget.UsingServer.Port);
                            if (args.Error == null)
                            {
                                MyMainViewModel.Instance.SetCurrentStatus(ClientStatus.EConnected);
                                CaltarenBigDataManager.Instance.Event("CheckNetwork", "OK");
                            }
                            else
                            {
                                CaltarenBigDataManager.Instance.Event("CheckNetwork", null);
                            }
                        }
                    }
                };
                try
                {
                    // The URL is passed as the user token; an exception while starting one probe
                    // is logged and the other probes still start.
                    _detectClients[i].OpenReadAsync(new Uri(checkUrls[i]), checkUrls[i]);
                }
                catch (Exception e)
                {
                    AddDebugLog("connect peek 1.3 " + i.ToString() + ": " + e.ToString());
                }
            }
        }

        #endregion

        #region extra
        /// <summary>
        /// Forwards extra result codes to the extra controller unchanged.
        /// </summary>
        public void OnExtraResult(int code, int detail)
        {
            _extraController.OnExtraResult(code, detail);
        }

        #endregion extra

        /// <summary>
        /// Saves the target type and id of the selected line through the controller.
        /// </summary>
        public void SaveLineTarget()
        {
            _controller.SetLineTarget(MyMainViewModel.Instance.SelectedLineTarget.TargetType, MyMainViewModel.Instance.SelectedLineTarget.TargetId);
        }
        /// <summary>
        /// Rebinds the home line panel and the main window's line display.
        /// </summary>
        public void UpdateLineBindings()
        {
            _mainWindow.Page_Home.LinePanel.UpdateBindings();
            _mainWindow.UpdateLineBindings();
        }

        /// <summary>
        /// Marshalled; refreshes the lines-page advertisement.
        /// </summary>
        public void UpdateLineAdvertisement()
        {
            Application.Current.Dispatcher?.Invoke(new Action(delegate
            {
                if (Application.Current == null)
                    return;
                if (Application.Current.Dispatcher == null)
                    return;
                _mainWindow.Page_Lines.UpdateAdvertisement();
            }));
        }

        /// <summary>
        /// The tooltip is built from the server currently in use, which may be null.
        /// </summary>
        public void UpdateTrayIconTooltip()
        {
            _trayController.SetIconTipText(MyMainViewModel.Instance.SelectedLineTarget.UsingServer);
        }

        public void UpdateTrayIconImage()
        {
            _trayController.UpdateTrayIcon();
        }

        #region Tray controls

        /// <summary>
        /// Shows the first-run tray balloon.
        /// </summary>
        public void ShowFirstTrayIconTooltip()
        {
            _trayController.ShowFirstTrayIconTooltip();
        }

        #endregion

        private bool IsCheckingUpdate { get; set; }
        private bool NeedShowResult { get; set; }
        /// <summary>
        /// The background update check first runs 20000 ms, that is twenty seconds, after startup.
        /// </summary>
        private void StartUpdateCheck()
        {
            updateChecker.StartWatchingUpdate(_controller.GetCurrentConfiguration(), 20000);//启动主程序后20秒 20000
        }

        /// <summary>
        /// Marks the check as user-started, so OnCheckUpdateCompleted reports "already latest"
        /// instead of staying silent, shows the checking window and checks after 1000 ms.
        /// </summary>
        public void OnCheckUpdateCommand()
        {
            if (TryModalWindow())
            {
                return;
            }
            GaManager.Instance.Action("OnCheckUpdateCommand");
            BrirazoTutorDataSdk.TDSClient.Instance.trackViewOrClick("$AppClick", "OnCheckUpdateCommand", _controller.GetCurrentConfiguration().evvetia_isFirstTime);
            NeedShowResult = true;
            _checkingUpdateWindow.Show();
            updateChecker.CheckUpdate(_controller.GetCurrentConfiguration(), 1000);
        }

        /// <summary>
        /// The completion event may come from another thread; any exception from Invoke, such as a
        /// dispatcher already shut down, is swallowed.
        /// </summary>
        private void updateChecker_CheckUpdateCompleted(object sender, EventArgs e)
        {
            try
            {
                Application.Current.Dispatcher.Invoke(new Action(delegate
                {
                    OnCheckUpdateCompleted(e);
                }));
            }
            catch (Exception err)
            {

            }
        }

        /// <summary>
        /// Hides the checking window, then decides what to do. An ignored version shows only the
        /// latest-version note, and only when the check was user-started. A forced update either
        /// runs the installer and quits, or quits. A silent update starts the downloaded file with
        /// no prompt; otherwise the notification window opens.
        /// </summary>
        private void OnCheckUpdateCompleted(EventArgs e)
        {
            _checkingUpdateWindow.Visibility = Visibility.Hidden;
            if (updateChecker.NewVersionFound && e != null)
            {
                List<string> ingnoredUpdates = ShadowsocksController.Instance.GetCurrentConfiguration().evvetia_ingnoredUpdates;
                bool isIgnored = false;
                if (ingnoredUpdates != null && ingnoredUpdates.Contains(updateChecker.LatestVersionNumber))
                {
                    isIgnored = true;
                }
                if (!isIgnored)
                {
                    if (updateChecker.ForceUpdate)
                    {
                        // A forced update has no option to continue: Yes installs and quits,
                        // anything else quits.
                        if (evvetiaMessageBox.Show(evvetiaTranslate.GetString("S_Label_ForceToUpgrade") + updateChecker.LatestDesc, evvetiaTranslate.GetString("S_Title_Note"), MessageBoxButton.YesNo, true, evvetiaTranslate.GetString("S_Button_Upgrade"), evvetiaTranslate.GetString("S_Label_Quit")) == MessageBoxResult.Yes)
                        {
                            ShowDownloadedUpdate(true);
                        }
                        else
                        {
                            OnQuitCommand();
                        }
                    }
                    else if (updateChecker.SilenceUpdate)
                    {
                        String filename = updateChecker.LatestVersionLocalName;
                        Process process = new Process();
                        process.StartInfo = new System.Diagnostics.ProcessStartInfo();
                        process.StartInfo.FileName = filename;
                        process.Start();
                    }
                    else
                    {
                        _updateNotificationWindow.UpdateBindings();
                        _updateNotificationWindow.Show();
                    }
                }
                else if (NeedShowResult)
                {
                    NeedShowResult = false;
                    evvetiaMessageBox.Show(evvetiaTranslate.GetString("S_Label_CurrentVersionIsLatest"), evvetiaTranslate.GetString("S_Label_CheckNewVersion"), MessageBoxButton.OK, false, null, null, false, false, false);
                }
            }
            else if (NeedShowResult)
            {
                NeedShowResult = false;
                evvetiaMessageBox.Show(evvetiaTranslate.GetString("S_Label_CurrentVersionIsLatest"), evvetiaTranslate.GetString("S_Label_CheckNewVersion"), MessageBoxButton.OK, false, null, null, false, false, false);
            }
            // Cleared in every path, so a later background check stays silent.
            NeedShowResult = false;
        }

        /// <summary>
        /// A plain release note wins; otherwise the multi-language note key is translated.
        /// </summary>
        public string GetNewVersionReleaseNote()
        {
            if (updateChecker.LatestDesc != null)
            {
                return updateChecker.LatestDesc;
            }

            return evvetiaTranslate.GetString(updateChecker.LatestMultiDesc);
        }

        /// <summary>
        /// Clears NewVersionFound first, so it acts at most once per detection. A missing file
        /// returns without quitting; a start failure is ignored, but the quit still happens when
        /// needQuit is set.
        /// </summary>
        public void ShowDownloadedUpdate(bool needQuit)
        {
            if (updateChecker.NewVersionFound)
            {
                updateChecker.NewVersionFound = false;

                string fileFullPath = updateChecker.LatestVersionLocalName;
                if (File.Exists(fileFullPath))
                {
                    try
                    {
                        Process.Start(fileFullPath);
                    }
                    catch { }

                    if (needQuit)
                    {
                        OnQuitCommand();
                    }
                }
            }
        }

        /// <summary>
        /// Adds the latest version to the ignored list. When the configuration has no list, a new
        /// one is created and only reaches the configuration through SaveIgnoredUpdates.
        /// </summary>
        public void IgnoreCurrentUpdate()
        { 
            Configuration config = ShadowsocksController.Instance.GetCurrentConfiguration();
            List<string> ingnoredUpdates = config.evvetia_ingnoredUpdates;
            if (ingnoredUpdates == null)
            {
                ingnoredUpdates = new List<string>();
            }
            lock (config)
            {
                ingnoredUpdates.Add(updateChecker.LatestVersionNumber);
            }
            ShadowsocksController.Instance.SaveIgnoredUpdates(ingnoredUpdates);
        }

        /// <summary>
        /// Clicking the balloon starts the downloaded installer without quitting.
        /// </summary>
        public void OnIconBallonTipClicked()
        {
            GaManager.Instance.Action("IconBallonTipClicked");
            BrirazoTutorDataSdk.TDSClient.Instance.trackViewOrClick("$AppClick", "IconBallonTipClicked", _controller.GetCurrentConfiguration().evvetia_isFirstTime);
            ShowDownloadedUpdate(false);
        }

        /// <summary>
        /// Closing the balloon dismisses the current update, so a later ShowDownloadedUpdate does
        /// nothing.
        /// </summary>
        public void OnIconBalloonTipClosed()
        { 
            if (updateChecker.NewVersionFound)
            {
                updateChecker.NewVersionFound = false;
            }
        }
        #region ModalWindow
        public void ShowModalWindow(Window w)
        {
            // set WindowStartupLocation="CenterOwner" in xaml won't make mainwindow changed, so must set mainwindow.
            _modalWindow = w;
            // Owner is set on every call, so the dialog centres on the main window and is
            // minimized and closed with it.
            w.Owner = _mainWindow;
            if (w.IsVisible)
            {
                w.Activate();
            }
            else
            {
                // ShowDialog blocks until the window is closed or hidden, so code after a
                // ShowModalWindow call runs only then.
                w.ShowDialog();
            }
        }

        /// <summary>
        /// Returns true, and flashes the window, while the last modal window is still visible;
        /// callers then drop their command. A hidden or never-shown modal window lets commands
        /// through.
        /// </summary>
        public bool TryModalWindow()
        {
            if (_modalWindow == null) { return false; }

            if (!_modalWindow.IsVisible) { return false; }

            FlashWindowHelper helper = new FlashWindowHelper(Application.Current);
            helper.FlashWindow(_modalWindow);

            return true;
        }

        /// <summary>
        /// Only a page animation in progress blocks commands; every other container state accepts
        /// them.
        /// </summary>
        private bool acceptCommand()
        {
            return _currentMainContainerStatus != MAIN_CONTAINER_CHANGING;
        }
        #endregion

        /// <summary>
        /// Records the page an animation ended on, which lets acceptCommand pass again.
        /// </summary>
        public void mainAnimationDone(int newPageStatus)
        {
            _currentMainContainerStatus = newPageStatus;
        }

        /// <summary>
        /// Makes s the only in-use server, selects its index in the controller, turns auto line off
        /// and starts the tunnel. OnEnableTunnelCommand toggles, so this starts a connection only
        /// when the tunnel is not already enabled or connected; callers stop the tunnel first when
        /// it is.
        /// </summary>
        public void StartOneLine(IneServer s, string forceDisplayName)
        {
            if (MyMainViewModel.Instance.SelectedLineTarget.UsingServer != null)
            {
                MyMainViewModel.Instance.SelectedLineTarget.UsingServer.IsInUse = false;
            }
            MyMainViewModel.Instance.ClearServerUsage();
            MyMainViewModel.Instance.SelectedLineTarget.UsingServer = s;
            MyMainViewModel.Instance.SelectedLineTarget.UsingServer.IsInUse = true;
            _controller.SetServerInited(true);
            _controller.SelectServerIndex(s.ControlIndex);
            _controller.SetAutoLine(false);
            OnEnableTunnelCommand(true, false);
        }

        /// <summary>
        /// Selects the auto server, starts the tunnel and leaves the lines page with tag 4.
        /// </summary>
        public void EnableAutoTunnel()
        {
            PreEnableAutoTunnel();
            OnEnableTunnelCommand(true, false);
            LeaveLinesPage(4);
        }

        /// <summary>
        /// Points both the group target and the server in use at the auto server. SetAutoLine(true)
        /// also clears the free server's in-use flag.
        /// </summary>
        public void PreEnableAutoTunnel()
        {
            if (MyMainViewModel.Instance.SelectedLineTarget.UsingServer != null)
            {
                MyMainViewModel.Instance.SelectedLineTarget.UsingServer.IsInUse = false;
            }
            MyMainViewModel.Instance.SelectedLineTarget.OneServer = MyMainViewModel.Instance.AutoServer;
            MyMainViewModel.Instance.SelectedLineTarget.UsingServer = MyMainViewModel.Instance.AutoServer;
            MyMainViewModel.Instance.AutoServer.IsInUse = true;
            SetAutoLine(true);
        }

        /// <summary>
        /// The status is read before the server changes and passed on; EnableTunnelInternal does
        /// not toggle, so a connected state only shows the window.
        /// </summary>
        public void StartFirstAutoLine(IneServer server, bool fromAppStarting)
        {
            ClientStatus cs = MyMainViewModel.Instance.CurrentStatus;
            MyMainViewModel.Instance.SelectedLineTarget.UsingServer = server;
            _controller.SetServerInited(true);
            _controller.SelectServerIndex(server.ControlIndex);
            EnableTunnelInternal(cs, true, fromAppStarting);
        }

        public bool GetAutoLine()
        {
            return _controller.GetAutoLine();
        }

        /// <summary>
        /// Turning auto line on clears the free server's in-use flag before the setting is stored.
        /// </summary>
        public void SetAutoLine(bool value)
        {
            if (value)
            {
                MyMainViewModel.Instance.ChinaFreeServer.IsInUse = false;
            }
            _controller.SetAutoLine(value);
        }

        /// <summary>
        /// Selects the free subline, then starts from the status it had before the switch.
        /// </summary>
        public void StartFirstFreeLine(IneServer server, bool forceSameServer, string displayName)
        {
            ClientStatus cs = PreEnableFreeTunnel(server);
            EnableTunnelInternal(cs, true, false);
        }

        /// <summary>
        /// Marks the free target as in use and selects server within it, turning auto line off. It
        /// returns the status read before the switch, for the caller to pass into
        /// EnableTunnelInternal.
        /// </summary>
        public ClientStatus PreEnableFreeTunnel(IneServer server)
        {
            if (MyMainViewModel.Instance.SelectedLineTarget.UsingServer != null)
            {
                MyMainViewModel.Instance.SelectedLineTarget.UsingServer.IsInUse = false;
            }
            MyMainViewModel.Instance.ChinaFreeServer.IsInUse = true;
            MyMainViewModel.Instance.SelectedLineTarget.OneServer = MyMainViewModel.Instance.ChinaFreeServer;
            ClientStatus cs = MyMainViewModel.Instance.CurrentStatus;
            MyMainViewModel.Instance.SelectedLineTarget.UsingServer = server;
            _controller.SetServerInited(true);
            _controller.SelectServerIndex(server.ControlIndex);
            _controller.SetAutoLine(false);
            return cs;
        }

        /// <summary>
        /// Probes every domestic subline (abroad equal to 0) and starts the first one whose delay
        /// probe answers; later answers are ignored through the captured flag. For probes A, B and
        /// C where B answers first, only B is started. With no domestic subline nothing happens.
        /// </summary>
        public void StartOrSetFromFreeLines(List<IneServer> servers, bool forceSameServer, string displayName)
        {
            bool bFirstBack = false;
            foreach (IneServer server in servers)
            {
                if (server.ServerNode.abroad == 0)
                {
                    server.DetectDelayForFirst((IneServer returnServer) =>
                    {
                        if (bFirstBack)
                        {
                            return;
                        }

                        //选第一个
                        bFirstBack = true;
                        StartFirstFreeLine(returnServer, forceSameServer, displayName);
                        LeaveLinesPage(5);
                    });
                }
            }
        }

        /// <summary>
        /// True only for a logged-in account that is VIP or SVIP.
        /// </summary>
        public bool VipTest()
        {
            return IneVpnLoginTable.isLogin(MyMainViewModel.Instance.VpnLoginTable) && (MyMainViewModel.Instance.IsInVip || MyMainViewModel.Instance.IsInSVip);
        }

        /// <summary>
        /// Members probe every domestic VIP server that allows auto selection and start the first
        /// to answer. Non-members get the login or charge flow, and the result is true only if that
        /// check passes. A null server list returns true without doing anything.
        /// </summary>
        public bool StartAutoLine(bool fromAppStarting)
        {
            GaManager.Instance.Action("OnEnableAutoLine");
            BrirazoTutorDataSdk.TDSClient.Instance.trackViewOrClick("$AppClick", "OnEnableAutoLine", _controller.GetCurrentConfiguration().evvetia_isFirstTime);
            bool vipTest = VipTest();
            List<IneServer> _servers = MyMainViewModel.Instance.ActiveServers;
            if (_servers != null)
            {
                bool bFirstBack = false;
                if (vipTest)
                {
                    // fromAppStarting is passed as the fromServerList argument, so at app start
                    // the Sockscap check never blocks.
                    if (!CheckSockscapMode(fromAppStarting))
                    {
                        return false;
                    }
                    foreach (IneServer server in _servers)
                    {
                        if (server.ServerNode.abroad == 0 && server.Vip == "1" && server.AllowAuto != 0)
                        {
                            server.DetectDelayForFirst((IneServer returnServer) =>
                            {
                                if (bFirstBack)
                                {
                                    return;
                                }

                                //选第一个
                                bFirstBack = true;
                                StartFirstAutoLine(returnServer, fromAppStarting);
                            });
                        }
                    }
                }
                else
                {
                    return !CheckUserLoginAndVip(2, true);
                }
            }
            return true;
        }

        /// <summary>
        /// Decides from account kind, parent group and privilege whether a VIP line may be used.
        /// Privilege 1 allows it; privilege 0 sends the user to the VIP or SVIP page, or shows the
        /// expired-line message, and returns false; any other privilege value, and any account that
        /// is neither visitor, SVIP nor VIP, returns true. For example, a VIP account asking for
        /// group 3 with privilege 0 opens the SVIP page and gets false.
        /// </summary>
        public bool CheckVipAndPrivilege(long parentId, long privilege, bool fromLinePage)
        {
            if (IneVpnLoginTable.CheckVisitor(MyMainViewModel.Instance.VpnLoginTable))
            {
                if (parentId == 3)//请求s线路
                {
                    if (privilege == 1)
                        return true;

                    if (privilege == 0)
                    {
                        UrlManager.HandleInAppUrl("brirazo://myVip?page=svip", fromLinePage);
                        return false;
                    }
                }
                else
                {
                    if (privilege == 1)
                        return true;

                    if (privilege == 0)
                    {
                        UrlManager.HandleInAppUrl("brirazo://myVip?page=vip", fromLinePage);
                        return false;
                    }
                }
            }
            else if (MyMainViewModel.Instance.VpnLoginTable.isSVip)
            {
                if (parentId == 3)
                {
                    if (privilege == 1)
                        return true;

                    if (privilege == 0)
                    {
                        //过期的SVIP
                        evvetiaMessageBox.Show(evvetiaTranslate.GetString("S2_Label_LineExpiredAndRelogin"), "", MessageBoxButton.OK);
                        return false;
                    }
                }
                else
                {
                    if (privilege == 1)
                        return true;

                    if (privilege == 0)
                    {
                        UrlManager.HandleInAppUrl("brirazo://myVip?page=vip", fromLinePage);
                        return false;
                    }
                }
            }
            else if (MyMainViewModel.Instance.VpnLoginTable.isVip)
            {
                if (parentId == 3)//请求svip线路
                {
                    if (privilege == 1)
                        return true;

                    if (privilege == 0)
                    {
                        UrlManager.HandleInAppUrl("brirazo://myVip?page=svip", fromLinePage);
                        return false;
                    }
                }
                else //请求Vip线路，但已过期
                {
                    if (privilege == 1)
                        return true;

                    if (privilege == 0)
                    {
                        evvetiaMessageBox.Show(evvetiaTranslate.GetString("S2_Label_LineExpiredAndRelogin"), "", MessageBoxButton.OK);
                        return false;
                    }
                }
            }

            return true;
        }

        //返回值为TRUE，表示校验不通过，已弹出充值界面或登录界面
        public bool CheckUserLoginAndVip(int vipLevel, bool fromLinePage = false)
        {
            // VIP satisfies levels up to 2 and SVIP levels up to 3. A logged-in VIP asking for
            // level 3 gets the charge window and true; a user who is not logged in gets the login
            // window and true.
            if (IneVpnLoginTable.isLogin(MyMainViewModel.Instance.VpnLoginTable))
            {
                if (!((MyMainViewModel.Instance.IsInVip && vipLevel <= 2) ||
                    (MyMainViewModel.Instance.IsInSVip && vipLevel <= 3)))
                {
                    ShowVipChargeWindow(vipLevel, fromLinePage);
                    return true;
                }
            }
            else
            {
                //没有登录过
                OnEvvetiaLoginCommand();
                return true;
            }
            return false;
        }

        /// <summary>
        /// param must be an IneServer, since a null cast result is used right away. Auto and
        /// free-group entries go straight to their start paths, after confirmation when a
        /// connection is active. A concrete line is resolved, checked for VIP privilege and then
        /// started unless it is already the line in use. False means the user cancelled or was
        /// refused.
        /// </summary>
        public bool OnSelectLinkCommand(object param, bool ignoreSameLine, string displayName)
        {
            if (TryModalWindow())
            {
                return false;
            }

            IneServer selectedServer = param as IneServer;
            if (selectedServer.Auto || selectedServer.FreeGroup)
            {
                if (MyMainViewModel.Instance.CurrentStatus == ClientStatus.EConnected
                        || MyMainViewModel.Instance.CurrentStatus == ClientStatus.EConnecting)
                {
                    // Yes stops the connection at once with a status change and then switches; No
                    // returns false and leaves the connection alone.
                    if (evvetiaMessageBox.Show(evvetiaTranslate.GetString("S_Label_DisconectAndChangeLink"), evvetiaTranslate.GetString("S_Title_NeedConfirmation"), MessageBoxButton.YesNo) == System.Windows.MessageBoxResult.Yes)
                    {
                        StopTunnel(true, true);
                        if (selectedServer.Auto)
                        {
                            EnableAutoTunnel();
                        }
                        else
                        {
                            StartOrSetFromFreeLines(selectedServer.InternalSubLines, ignoreSameLine, displayName);
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    if (selectedServer.Auto)
                    {
                        EnableAutoTunnel();
                    }
                    else
                    {
                        StartOrSetFromFreeLines(selectedServer.InternalSubLines, ignoreSameLine, displayName);
                    }
                }

                return true;
            }

            //从代理线路拿到实际的线路，在之后的不再需要代理线路
            IneServer selected = MyMainViewModel.Instance.GetDueServer(selectedServer);

            // When no real line is found for the entry, the entry itself is used.
            if (selected == null)
            {
                selected = selectedServer;
            }

            if (selected.Vip == "1" && !CheckVipAndPrivilege(selected.GroupParentId, selected.GroupPrivilege, true))
            {
                return false;
            }

            if (selected != MyMainViewModel.Instance.SelectedLineTarget.UsingServer || //不是同一条线
                MyMainViewModel.Instance.SelectedLineTarget.TargetType != IneLineTarget.TargetTypeEnum.Server || //或者没有选择具体线路，而是选择了分组
                !selected.IsInUse || //或者目前服务器没有被选定
                ignoreSameLine) // 或者明确指示忽略重复
            {
                // Set while the new line is applied, so a concurrent line-list update does not
                // replace servers during the switch.
                IsSelectingLink = true;
                // Abroad lines (abroad equal to 1) always run in global mode: smart mode is turned
                // off and BrowserSmart becomes BrowserGlobal.
                if (selected.ServerNode.abroad == 1)
                {
                    MyMainViewModel.Instance.EnableSmartMode = false;
                    _controller.ToggleGlobal(true);
                    if (Instance.GetVpnMode() == VpnMode.BrowserSmart)
                    {
                        Instance.SetVpnMode(VpnMode.BrowserGlobal);
                    }
                    _mainWindow.UpdateBindings();
                }

                if (MyMainViewModel.Instance.CurrentStatus == ClientStatus.EConnected
                        || MyMainViewModel.Instance.CurrentStatus == ClientStatus.EConnecting)
                {
                    if (evvetiaMessageBox.Show(evvetiaTranslate.GetString("S_Label_DisconectAndChangeLink"), evvetiaTranslate.GetString("S_Title_NeedConfirmation"), MessageBoxButton.YesNo) == System.Windows.MessageBoxResult.Yes)
                    {
                        // The end event is reported before the stop so it still describes the line
                        // being left.
                        SendEvent_EndConnectVPN(1, "主动断开");
                        StopTunnel(true, true);
                        GaManager.Instance.Action("SelectLine-" + selected.GetLineDisplayName() + "-" + selected.Address + "-" + selected.Port + "-" + selected.DelayDisplayName);
                        BrirazoTutorDataSdk.TDSClient.Instance.trackViewOrClick("$AppClick", "SelectLine-" + selected.GetLineDisplayName() + "-" + selected.Address + "-" + selected.Port + "-" + selected.DelayDisplayName, _controller.GetCurrentConfiguration().evvetia_isFirstTime);
                        StartOneLine(selected, displayName);
                        LeaveLinesPage(6);
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    GaManager.Instance.Action("SelectLine-" + selected.GetLineDisplayName() + "-" + selected.Address + "-" + selected.Port + "-" + selected.DelayDisplayName);
                    BrirazoTutorDataSdk.TDSClient.Instance.trackViewOrClick("$AppClick", "SelectLine-" + selected.GetLineDisplayName() + "-" + selected.Address + "-" + selected.Port + "-" + selected.DelayDisplayName, _controller.GetCurrentConfiguration().evvetia_isFirstTime);
                    StartOneLine(selected, displayName);
                    LeaveLinesPage(7);
                }
                IsSelectingLink = false;
            }
            return true;
        }

        /// <summary>
        /// Records the given alert text as an AlertWords analytics event.
        /// </summary>
        public void SendEvent_AlertWords(string event_msg)
        {
            Dictionary<String, object> pairs = new Dictionary<string, object>();
            pairs.Add("msg", event_msg);
            BrirazoTutorDataSdk.TDSClient.Instance.track("AlertWords", "track", pairs, _controller.GetCurrentConfiguration().evvetia_isFirstTime);
        }

        /// <summary>
        /// Builds the StartConnectVPN analytics record: the line name (fixed texts for the auto and
        /// free entries), whether the line differs from the one last reported, whether the choice
        /// was automatic (group target, auto or free), the address and port for manual choices, and
        /// the duration passed in.
        /// </summary>
        private void SendEvent_StartConnectVPN(double event_duration)
        {
            Dictionary<String, object> pairs = new Dictionary<string, object>();
            pairs.Add("mac", GaManager.Instance.UsingMac);
            pairs.Add("smart_mode", (Instance.GetVpnMode() == VpnMode.BrowserSmart) ? 1 : 0);
            pairs.Add("double_access", 0);
            if (MyMainViewModel.Instance.SelectedLineTarget.UsingServer != null)
            {
                if (MyMainViewModel.Instance.SelectedLineTarget.UsingServer.Auto)
                {
                    pairs.Add("line_name", "会员自动选路");
                }
                else if (MyMainViewModel.Instance.SelectedLineTarget.UsingServer.FreeGroup)
                {
                    pairs.Add("line_name", "免费自动选路");
                }
                else
                {
                    pairs.Add("line_name", MyMainViewModel.Instance.SelectedLineTarget.DisplayName);
                }
                // Compares by display name; the stored name is updated afterwards, so the first
                // event after startup reports a change whenever a server is set.
                if (this._lastEventUsingServerName == MyMainViewModel.Instance.SelectedLineTarget.UsingServer.DisplayName)
                {
                    pairs.Add("is_change_line", false);
                }
                else
                {
                    pairs.Add("is_change_line", true);
                }
                this._lastEventUsingServerName = MyMainViewModel.Instance.SelectedLineTarget.UsingServer.DisplayName;
            }
            else
            {
                pairs.Add("is_change_line", false);
            }
            if (MyMainViewModel.Instance.SelectedLineTarget.UsingServer != null &&
                ((MyMainViewModel.Instance.SelectedLineTarget.TargetType == IneLineTarget.TargetTypeEnum.Group) ||
                 (MyMainViewModel.Instance.SelectedLineTarget.UsingServer.Auto) ||
                 (MyMainViewModel.Instance.SelectedLineTarget.UsingServer.FreeGroup)))
            {
                pairs.Add("is_auto", true);
            }
            else
            {
                pairs.Add("is_auto", false);
                pairs.Add("line", MyMainViewModel.Instance.SelectedLineTarget.UsingServer.Address);
                pairs.Add("port", MyMainViewModel.Instance.SelectedLineTarget.UsingServer.Port);
            }
            pairs.Add("status", 1);
            pairs.Add("msg", "");
            if (MyMainViewModel.Instance.SelectedLineTarget.UsingServer != null)
            {
                bool isAuto = MyMainViewModel.Instance.SelectedLineTarget.UsingServer.Auto;
                long newLastServerIndex = _controller.IsLastConnectedLine(MyMainViewModel.Instance.SelectedLineTarget.UsingServer.Address, MyMainViewModel.Instance.SelectedLineTarget.UsingServer.Port);
                pairs.Add("event_duration", event_duration);
            }

            BrirazoTutorDataSdk.TDSClient.Instance.track("StartConnectVPN", "track", pairs, _controller.GetCurrentConfiguration().evvetia_isFirstTime);
        }

        /// <summary>
        /// EndConnectVPN命令，收集用户关闭主动开启的连接VPN。
        /// </summary>
        private void SendEvent_EndConnectVPN(long status, string msg)
        {
            // The plain EndConnectVPN event goes to the big-data manager first; the detailed
            // record follows on the analytics client.
            CaltarenBigDataManager.Instance.Event("EndConnectVPN", null);
            Dictionary<String, object> pairs = new Dictionary<string, object>();
            pairs.Add("mac", GaManager.Instance.UsingMac);
            pairs.Add("smart_mode", (Instance.GetVpnMode() == VpnMode.BrowserSmart) ? 1 : 0);
            if (MyMainViewModel.Instance.SelectedLineTarget.UsingServer != null)
            {
                pairs.Add("line", MyMainViewModel.Instance.SelectedLineTarget.UsingServer.Address);
                pairs.Add("port", MyMainViewModel.Instance.SelectedLineTarget.UsingServer.Port);
                pairs.Add("line_name", MyMainViewModel.Instance.SelectedLineTarget.DisplayName);
            }
            pairs.Add("status", status);
            pairs.Add("msg", msg);
            BrirazoTutorDataSdk.TDSClient.Instance.track("EndConnectVPN", "track", pairs, _controller.GetCurrentConfiguration().evvetia_isFirstTime);
        }

        /// <summary>
        /// Records a failed line request with the smart-mode flag, the status and a message.
        /// </summary>
        private void SendEvent_FailRequestLine(
            int smart_mode,
            long status,
            string msg)
        {
            Dictionary<String, object> pairs = new Dictionary<string, object>();
            pairs.Add("mac", GaManager.Instance.UsingMac);
            pairs.Add("smart_mode", smart_mode);
            pairs.Add("status", status);
            pairs.Add("msg", msg);
            BrirazoTutorDataSdk.TDSClient.Instance.track("FailRequestLine", "track", pairs, _controller.GetCurrentConfiguration().evvetia_isFirstTime);
        }

        /// <summary>
        /// Records an automatic network-detection event with the MAC and the smart-mode flag.
        /// </summary>
        private void SendEvent_AutomaticDetectionNetwork()
        {
            Dictionary<String, object> pairs = new Dictionary<string, object>();
            pairs.Add("mac", GaManager.Instance.UsingMac);
            pairs.Add("smart_mode", (Instance.GetVpnMode() == VpnMode.BrowserSmart) ? 1 : 0);
            BrirazoTutorDataSdk.TDSClient.Instance.track("AutomaticDetectionNetwork", "track", pairs, _controller.GetCurrentConfiguration().evvetia_isFirstTime);
        }

        /// <summary>
        /// Set by HideLinePages and ShowLinePages on the UI thread to mirror whether the line
        /// options are hidden.
        /// </summary>
        public bool ShouldHideLinePage
        {
            get;
            set;
        }

        /// <summary>
        /// True while the line manager has a query running.
        /// </summary>
        public bool IsGettingLines()
        {
            return _lineManager.IsQuerying;
        }

        /// <summary>
        /// Ignored during animations or while a query runs. The refresh button is disabled until a
        /// result handler enables it again. The connecting animation is shown when forced or when
        /// no servers are known. Lines are fetched when forced or when 24 hours have passed since
        /// the last rule check; otherwise only the options are refreshed.
        /// </summary>
        public void RefreshLinesPage(bool forceRefresh = false, bool forceConnecting = true)
        {
            if (!acceptCommand())
            {
                return;
            }
            if (_lineManager.IsQuerying)
            {
                return;
            }
            _mainWindow.Page_Lines.EnableRefreshButton(false);
            if (forceConnecting || MyMainViewModel.Instance.ActiveServers == null || MyMainViewModel.Instance.ActiveServers.Count == 0)
            {
                _mainWindow.Page_Lines.PageLinesConnecting.ShowAnimation();
            }

            bool needRefresh = false;

            if (DateTime.Now.Subtract(_controller.GetCurrentConfiguration().evvetia_lastCheckRuleTime).TotalHours >= 24)
            {
                needRefresh = true;
            }

            if (needRefresh || forceRefresh)
            {
                GaManager.Instance.Action("EnterLinesPage");
                BrirazoTutorDataSdk.TDSClient.Instance.trackViewOrClick("$AppViewScreen", "EnterLinesPage", _controller.GetCurrentConfiguration().evvetia_isFirstTime);
                GetLinesInternal();
            }
            else
            {
                _mainWindow.Page_Lines.PageLinesConnecting.HideAnimation();
                _mainWindow.Page_Lines.PageChinaLinesOptions.UpdateOptions();
            }
        }

        /// <summary>
        /// Without a usable network adapter the failure page opens with its no-network flag set. An
        /// empty server list goes through WebGetLines, which also shows the connecting page;
        /// otherwise the query runs without changing the page.
        /// </summary>
        public void GetLinesInternal()
        {
            if (!IsNetworkUp())
            {
                ShowGetLinesFailurePage(true);
                return;
            }

            if (MyMainViewModel.Instance.ActiveServers == null || MyMainViewModel.Instance.ActiveServers.Count == 0)
            {
                WebGetLines();
            }
            else
            {
                _lineManager.QueryLines(this, false, null);
            }
        }

        /// <summary>
        /// While connecting or connected, the page animates in and shows the current list without
        /// fetching. Otherwise, and only if no animation is running, it animates in and does a
        /// forced refresh 200 ms later, with the connecting animation shown only if no servers are
        /// known.
        /// </summary>
        public void EnterLinesPage()
        {
            if (MyMainViewModel.Instance.CurrentStatus == ClientStatus.EConnecting || MyMainViewModel.Instance.CurrentStatus == ClientStatus.EConnected)
            {
                EnterLinesPageInternal(new Action(delegate
                {
                    Application.Current.Dispatcher?.Invoke(new Action(delegate
                    {
                        if (Application.Current == null)
                            return;
                        if (Application.Current.Dispatcher == null)
                            return;
                        UpdateAndShowLinesResultPage();
                    }));
                }));
            }
            else
            {
                if (acceptCommand())
                {
                    DateTime begin = DateTime.Now;
                    EnterLinesPageInternal(new Action(
                     delegate
                     {
                         DateTime endingTime = DateTime.Now;

                         DelayRefreshLinesPage();
                     }));
                }
            }
        }

        /// <summary>
        /// The short delay lets the page animation settle before the refresh; the refresh itself
        /// runs on the UI thread.
        /// </summary>
        private async void DelayRefreshLinesPage()
        {
            await Task.Delay(200);
            Application.Current.Dispatcher.Invoke(new Action(
                          delegate
                          {
                              RefreshLinesPage(true, false);
                          }));
        }

        /// <summary>
        /// Commands are blocked from here until the animation reports its final page through
        /// mainAnimationDone.
        /// </summary>
        private void EnterLinesPageInternal(Action completionAction)
        {
            HideRightSideWindowButLinePage();
            _currentMainContainerStatus = MAIN_CONTAINER_CHANGING;
            _animationController.EnterLinesPage(_mainWindow, MAIN_CONTAINER_LINES, completionAction);
        }

        /// <summary>
        /// The tag is ignored. Leaving is skipped entirely while another animation runs; otherwise
        /// groups are expanded as needed before the animation back to the home page.
        /// </summary>
        public void LeaveLinesPage(int debugTag)
        {
            if (acceptCommand())
            {
                _mainWindow.Page_Lines.PageChinaLinesOptions.ExpandGroupAsNeed();
                _currentMainContainerStatus = MAIN_CONTAINER_CHANGING;
                _animationController.LeaveLinesPage(_mainWindow, MAIN_CONTAINER_HOME);
            }
        }

        //这个函数，可能被提示框和菜单函数调用，因为菜单函数，只对主窗口做了锁定，线路窗口没哟
        public void HideLineFailurePage()
        {
            // Hides the failure and connecting views and shows the line options again.
            ShowServerLinesResultPage();
        }

        /// <summary>
        /// Retry is ignored while a page animation is running.
        /// </summary>
        public void RetryGetLines()
        {
            if (acceptCommand())
            {
                GetLinesInternal();
            }
        }

        /// <summary>
        /// With no servers yet, the options are hidden, the failure page collapsed and the
        /// connecting animation shown before the query starts.
        /// </summary>
        public void WebGetLines()
        {
            if (MyMainViewModel.Instance.ActiveServers == null ||
                MyMainViewModel.Instance.ActiveServers.Count <= 0)//如果还没有拿到线路
            {
                HideLinePages();
                _mainWindow.Page_Lines.PageLinesConnectionFailed.Visibility = Visibility.Collapsed;
                _mainWindow.Page_Lines.PageLinesConnecting.ShowAnimation();
            }

            _lineManager.QueryLines(this, false, null);
        }

        /// <summary>
        /// The ShouldHideLinePage flag changes together with the visibility; exceptions, such as a
        /// dispatcher already shut down, are swallowed.
        /// </summary>
        private void HideLinePages()
        {
            try
            {
                Application.Current.Dispatcher?.Invoke(new Action(
                                                    delegate
                                                    {
                                                        if (Application.Current == null)
                                                            return;
                                                        if (Application.Current.Dispatcher == null)
                                                            return;
                                                        _mainWindow.Page_Lines.PageLinesOptions.Visibility = Visibility.Collapsed;
                                                        ShouldHideLinePage = true;
                                                    }));
            }
            catch(Exception e)
            {

            }
        }

        /// <summary>
        /// The counterpart of HideLinePages; it also rebinds the China line options.
        /// </summary>
        private void ShowLinePages()
        {
            try
            {
                Application.Current.Dispatcher?.Invoke(new Action(
                                                    delegate
                                                    {
                                                        if (Application.Current == null)
                                                            return;
                                                        if (Application.Current.Dispatcher == null)
                                                            return;
                                                        _mainWindow.Page_Lines.PageLinesOptions.Visibility = Visibility.Visible;
                                                        ShouldHideLinePage = false;
                                                        _mainWindow.Page_Lines.PageChinaLinesOptions.UpdateBindings();
                                                    }));
            }
            catch(Exception e)
            {

            }
        }

        /// <summary>
        /// noNetworkOrNoServer is true when no local network was found and false when the server
        /// request failed with no cached lines. The nested HideLinePages call runs inline, because
        /// Invoke from the dispatcher's own thread runs the delegate directly.
        /// </summary>
        private void ShowGetLinesFailurePage(bool noNetworkOrNoServer)
        {
            try
            {
                Application.Current.Dispatcher?.Invoke(new Action(
                    delegate
                    {
                        if (Application.Current == null)
                            return;
                        if (Application.Current.Dispatcher == null)
                            return;
                        _mainWindow.Page_Lines.PageLinesConnectionFailed.Visibility = Visibility.Visible;
                        _mainWindow.Page_Lines.PageLinesConnectionFailed.NoNetworkOrNoServer = noNetworkOrNoServer;
                        _mainWindow.Page_Lines.PageLinesConnectionFailed.UpdateBindings();
                        _mainWindow.Page_Lines.PageLinesConnecting.HideAnimation();
                        HideLinePages();
                    }));
            }
            catch(Exception e)
            {

            }
        }

        //不会更新ServerList
        private void UIOnServerLinesFailed()
        {
            // The refresh button is re-enabled on the UI thread; the page choice below runs on the
            // calling thread.
            Application.Current.Dispatcher?.Invoke(new Action(delegate
            {
                if (_mainWindow != null)
                    _mainWindow.Page_Lines.EnableRefreshButton(true);
            }));
            // A failed refresh keeps showing cached lines; the failure page appears only when
            // there are none.
            if (MyMainViewModel.Instance.ActiveServers.Count == 0)
            {
                ShowGetLinesFailurePage(false);
            }
            else
            {
                ShowLinePages();
            }
        }

        /// <summary>
        /// Hides the failure and loading views, then shows the options.
        /// </summary>
        private void ShowServerLinesResultPage()
        {
            _mainWindow.Page_Lines.PageLinesConnectionFailed.Visibility = Visibility.Collapsed;
            _mainWindow.Page_Lines.PageLinesConnecting.HideAnimation();
            ShowLinePages();
        }

        /// <summary>
        /// Invoke is synchronous, so the view model's servers are already updated when control
        /// returns to SetLinesRightNow, which reads ActiveServers next. While a line is being
        /// selected the new list is skipped entirely.
        /// </summary>
        public void UIOnServerLinesSucceed(EvvetiaLinesConfigTable ilct)
        {
            try
            {
                Application.Current.Dispatcher.Invoke(new Action(delegate
                {
                    if (_mainWindow != null)
                        _mainWindow.Page_Lines.EnableRefreshButton(true);
                    if (!IsSelectingLink)
                    {
                        MyMainViewModel.Instance.UpdateServersAndGroups(ilct);
                        UpdateAndShowLinesResultPage();
                    }
                }));
            }
            catch (Exception err)
            {

            }
        }

        /// <summary>
        /// Rebuilds the China line options, expands groups and shows the result page.
        /// </summary>
        private void UpdateAndShowLinesResultPage()
        {
            _mainWindow.Page_Lines.PageChinaLinesOptions.UpdateOptions();
            _mainWindow.Page_Lines.PageChinaLinesOptions.ExpandGroupAsNeed();
            ShowServerLinesResultPage();
        }

        /// <summary>
        /// A null result counts as a network failure: status 0 is reported, connectivity is probed
        /// and the failure UI is shown. Otherwise the text is decoded and parsed. Status 1 applies
        /// the lines at once, or, while connected, only shows the page and keeps the lines in
        /// PendingLines. Any other status is reported as a failure, and status -5 also forces a
        /// logout.
        /// </summary>
        public void OnGetLineResult(string strResult)
        {
            if (strResult == null)
            {
                GaManager.Instance.Action("GetLinesFailed-1");
                SendEvent_FailRequestLine((Instance.GetVpnMode() == VpnMode.BrowserSmart) ? 1 : 0, 0, "");

                StartProbeBaiduAndBrirazo("GetLines");

                UIOnServerLinesFailed();
            }
            else
            {
                string ilcts = TotalEvvetiaLineServerConfig.decode(strResult);

                EvvetiaLinesConfigTable ilct = JsonConvert.DeserializeObject<EvvetiaLinesConfigTable>(ilcts);
                if (ilct.status == 1)
                {
                    GaManager.Instance.Action("GetLinesOK");
                    _controller.SetGetLineTime();

                    // While connected, the list in use is not replaced; the new table waits in
                    // PendingLines.
                    if (MyMainViewModel.Instance.CurrentStatus == ClientStatus.EConnected)
                    {
                        try//取线路界面可能已关闭
                        {
                            Application.Current.Dispatcher.Invoke(new Action(
                                     delegate
                                     {
                                         ShowServerLinesResultPage();//不更新serverlist 暂用寄存器解决
                                     }));
                        }
                        catch (Exception e)
                        {

                        }
                        MyMainViewModel.Instance.PendingLines = ilct;
                    }
                    else
                    {
                        SetLinesRightNow(ilct);
                    }
                }
                else
                {
                    GaManager.Instance.Action("GetLinesFailed-2");
                    SendEvent_FailRequestLine((Instance.GetVpnMode() == VpnMode.BrowserSmart) ? 1 : 0, ilct.status, "");
                    CaltarenBigDataManager.Instance.ProbeEvent("GetLines", ilct.status.ToString() ?? "", ilcts);
                    UIOnServerLinesFailed();

                    if (ilct.status == -5)
                    {
                        Instance.ForceLogout();
                    }
                }
            }
        }

        /// <summary>
        /// Applies a line table: clears PendingLines, updates the UI and server list, starts delay
        /// probes unless connected, and makes sure the smart and default rule of every line is
        /// cached. Rules for URLs no longer used are dropped, and missing ones are downloaded in
        /// the background.
        /// </summary>
        private void SetLinesRightNow(EvvetiaLinesConfigTable ilct)
        {
            MyMainViewModel.Instance.PendingLines = null;//暂用寄存器解决
            UIOnServerLinesSucceed(ilct);

            // The delay manager is sized from the server count read after UIOnServerLinesSucceed
            // has updated the list.
            DelayManager dm = new DelayManager(MyMainViewModel.Instance.ActiveServers.Count);

            List<string> smartRuleList = new List<string>();
            List<string> defaultRuleList = new List<string>();

            List<IneServer> sortedList = new List<IneServer>(MyMainViewModel.Instance.ActiveServers);
            sortedList.Sort(delegate (IneServer server1, IneServer server2)
            {
                return server1.PingTime.CompareTo(server2.PingTime);
            });
            foreach (IneServer server in sortedList)
            {
                // Delay probing is skipped while connected, so measurements are not taken through
                // the tunnel.
                if (MyMainViewModel.Instance.CurrentStatus != ClientStatus.EConnected)
                {
                    server.DelayStatus = DelayManager.DelayStatus.eDelayUnknown;
                    server.DetectDelay(dm);
                }

                // Collects each distinct rule URL once; List.Contains keeps the order in which
                // URLs are first seen.
                if (!smartRuleList.Contains(server.RuleUrl))
                {
                    smartRuleList.Add(server.RuleUrl);
                }
                if (!defaultRuleList.Contains(server.DefaultRuleUrl))
                {
                    defaultRuleList.Add(server.DefaultRuleUrl);
                }
            }

            List<string> needDownloadSmartRuleList = new List<string>();
            List<string> needDownloadDefaultRuleList = new List<string>();

            // Stale rules are pruned before the missing check, so the cache ends up holding
            // exactly the rules of the current lines.
            MyMainViewModel.Instance.ClearSmartRuleNotIn(smartRuleList);
            foreach (string smartRule in smartRuleList)
            {
                if (!MyMainViewModel.Instance.HasSmartRule(smartRule))
                {
                    needDownloadSmartRuleList.Add(smartRule);
                }
            }

            MyMainViewModel.Instance.ClearDefaultRuleNotIn(defaultRuleList);
            foreach (string defaultRule in defaultRuleList)
            {
                if (!MyMainViewModel.Instance.HasDefaultRule(defaultRule))
                {
                    needDownloadDefaultRuleList.Add(defaultRule);
                }
            }

            foreach (string smartTarget in needDownloadSmartRuleList)
            {
                // Each foreach iteration captures its own variable, so every callback stores its
                // content under the URL it requested; empty content leaves that rule missing.
                IneServer.GetLineRule(smartTarget, (string content) =>
                {
                    if (!String.IsNullOrEmpty(content))
                    {
                        MyMainViewModel.Instance.SetSmartRule(smartTarget, content);
                    }
                }
                );
            }
            foreach (string defaultTarget in needDownloadDefaultRuleList)
            {
                IneServer.GetLineRule(defaultTarget, (string content) =>
                {
                    if (!String.IsNullOrEmpty(content))
                    {
                        MyMainViewModel.Instance.SetDefaultRule(defaultTarget, content);
                    }
                }
                );
            }
        }

        #region group and line tags
        /// <summary>
        /// Saves the page index, then rebinds the line options.
        /// </summary>
        public void SetLinePageIndex(int index)
        {
            _controller.SaveLinePageIndex(index);
            _mainWindow.Page_Lines.PageChinaLinesOptions.UpdateBindings();
        }

        /// <summary>
        /// Reads the saved line page index from the controller.
        /// </summary>
        public int GetLinePageIndex()
        {
            return _controller.GetLinePageIndex();
        }

        /// <summary>
        /// Opens the refresh menu against the lines page; unlike the other context menus it does
        /// not check acceptCommand.
        /// </summary>
        public void ShowAllLineContextMenu()
        {
            System.Windows.Controls.ContextMenu darkMenu = null;
            darkMenu = Application.Current.FindResource("RefreshLinesContextMenu") as System.Windows.Controls.ContextMenu;
            if (darkMenu != null)
            {
                RefreshLinesMenuDataContext rlmdc = new RefreshLinesMenuDataContext();
                darkMenu.DataContext = rlmdc;
                darkMenu.PlacementTarget = _mainWindow.Page_Lines;
                darkMenu.IsOpen = true;
            }
        }
        /// <summary>
        /// Auto and free entries have no context menu. A pinned server gets the menu for unpinning
        /// and an unpinned one the menu for pinning.
        /// </summary>
        public void ShowLineContextMenu(IneServer ineServer)
        {
            if (acceptCommand())
            {
                if (ineServer.Auto || ineServer.FreeGroup)
                {
                    return;
                }
                System.Windows.Controls.ContextMenu darkMenu = null;
                if (ineServer.OnTop)
                {
                    darkMenu = Application.Current.FindResource("OffTopLineContextMenu") as System.Windows.Controls.ContextMenu;
                }
                else
                {
                    darkMenu = Application.Current.FindResource("OnTopLineContextMenu") as System.Windows.Controls.ContextMenu;
                }
                if (darkMenu != null)
                {
                    TitleMenuDataContext tmdc = new TitleMenuDataContext();
                    tmdc.Param = ineServer;
                    darkMenu.DataContext = tmdc;
                    darkMenu.PlacementTarget = _mainWindow;
                    darkMenu.IsOpen = true;
                }
            }
        }

        /// <summary>
        /// Pins the server and re-sorts the affected page.
        /// </summary>
        public void OnTopLine(IneServer ineServer)
        {
            ineServer.OnTop = true;
            SortLinePage(ineServer);

        }
        /// <summary>
        /// Only a domestic server (abroad other than 1) re-sorts the China lines page; servers and
        /// rules are synced to the controller in both cases.
        /// </summary>
        private void SortLinePage(IneServer ineServer)
        {
            if (ineServer.ServerNode.abroad != 1)
            {
                _mainWindow.Page_Lines.PageChinaLinesOptions.SortAndUpdateOptions();
            }


            MyMainViewModel.Instance.SyncServerToShadowsocks();
            MyMainViewModel.Instance.SyncRulesToShadowsocks();

        }
        /// <summary>
        /// Unpins the server and re-sorts the affected page.
        /// </summary>
        public void OffTopLine(IneServer ineServer)
        {
            ineServer.OnTop = false;
            SortLinePage(ineServer);

        }
        #endregion

        private void AdjustAttachedWindowPosition()
        {
        }

        #region Filter controls
        public void ShowNewFilterWindow()
        {
        }

        /// <summary>
        /// Activates the main window.
        /// </summary>
        private void ForegroundFilterWindow()
        {
            _mainWindow.Activate();
        }

        /// <summary>
        /// The analytics action is recorded even when the page change is rejected because of an
        /// animation.
        /// </summary>
        public void EnterFilterPage()
        {

            GaManager.Instance.Action("EnterFilterPage");

            if (acceptCommand())
            {
                _currentMainContainerStatus = MAIN_CONTAINER_CHANGING;
                _mainWindow.Page_Filter.UpdateBindings();
                _animationController.EnterFilterPage(_mainWindow, MAIN_CONTAINER_FILTER);
                AdjustAttachedWindowPosition();
            }
        }
        /// <summary>
        /// Leaving the filter page is ignored while another animation runs.
        /// </summary>
        public void LeaveFilterPage()
        {
            if (acceptCommand())
            {
                _currentMainContainerStatus = MAIN_CONTAINER_CHANGING;
                _animationController.LeaveFilterPage(_mainWindow, MAIN_CONTAINER_HOME);
            }
        }

        /// <summary>
        /// Opens the help modally without the TryModalWindow check.
        /// </summary>
        public void OnShowFilterHelp()
        {
            GaManager.Instance.Action("FilterHelp");
            ShowModalWindow(_filterHelpWindow);
        }

        /// <summary>
        /// Hidden, not closed, so ShowModalWindow can show it again.
        /// </summary>
        public void OnCloseFilterHelpWindow()
        {
            _filterHelpWindow.Hide();
        }

        /// <summary>
        /// Places the new rule first in the list; the Count check only chooses between Add and
        /// Insert(0), which give the same order. Duplicates are not checked. A null model list is
        /// replaced by a new list that is only saved, not put back into the model here.
        /// </summary>
        public void AddFilterRule(string rule)
        {
            GaManager.Instance.Action("AddFilter-" + rule);
            BrirazoTutorDataSdk.TDSClient.Instance.trackViewOrClick("$AppClick", "AddFilter-" + rule, _controller.GetCurrentConfiguration().evvetia_isFirstTime);
            List<FilterRule> filterRules = MyMainViewModel.Instance.FilterRules;
            if (filterRules == null)
            {
                filterRules = new List<FilterRule>();
            }
            if (filterRules.Count == 0)
            {
                filterRules.Add(new FilterRule() { FilterText = rule });
            }
            else
            {
                filterRules.Insert(0, new FilterRule() { FilterText = rule });
            }

            ShadowsocksController.Instance.SaveFilterRules(filterRules);
        }

        /// <summary>
        /// Contains and Remove use FilterRule equality; the list is saved only when a rule was
        /// actually removed.
        /// </summary>
        public void RemoveFilterRule(FilterRule fr)
        {
            GaManager.Instance.Action("RemoveFilter-" + fr.FilterText);
            BrirazoTutorDataSdk.TDSClient.Instance.trackViewOrClick("$AppClick", "RemoveFilter-" + fr.FilterText, _controller.GetCurrentConfiguration().evvetia_isFirstTime);
            List<FilterRule> filterRules = MyMainViewModel.Instance.FilterRules;
            if (filterRules.Contains(fr))
            {
                filterRules.Remove(fr);
                ShadowsocksController.Instance.SaveFilterRules(filterRules);
            }
        }

        /// <summary>
        /// Opens the given URL in the default handler.
        /// </summary>
        public void VisitSomeSite(String url)
        {
            Utils.OpenUri(url);
        }

        /// <summary>
        /// A non-null rule text is saved; a null result is tracked as a failed download and
        /// followed by a connectivity probe tagged with the detail.
        /// </summary>
        public void OnGetRuleResult(string strResult, string detail)
        {
            SaveProxyRule(strResult);
            if (strResult == null)
            {
                BrirazoTutorDataSdk.TDSClient.Instance.track("FailedDownloadRulesFile", "track", null, Instance.IsFirstTime());
                StartProbeBaiduAndBrirazo("GetRule-" + detail);
            }
        }

        /// <summary>
        /// Reads the forcerule string from the embedded resources.
        /// </summary>
        private static String getForceRule()
        {
            return Properties.Resources.ResourceManager.GetString("forcerule");
        }

        /// <summary>
        /// A null rule text changes nothing; otherwise it becomes the proxy rule file and rule-file
        /// mode is switched on.
        /// </summary>
        public static void UseProxyRule(string strResult)
        {
            if (strResult != null)
            {
                Util.Utils.ShowDebugDialog("startup step 8.3.3.1");
                ProxyRuleManager.Instance.SetRuleFile(strResult);
                Util.Utils.ShowDebugDialog("startup step 8.3.3.2");
                ProxyRuleManager.Instance.UsingRuleFile = true;
                Util.Utils.ShowDebugDialog("startup step 8.3.3.3");
            }
        }

        /// <summary>
        /// Only a non-null rule text is saved.
        /// </summary>
        private void SaveProxyRule(string strResult)
        {
            if (strResult != null)
            {
                _ruleManager.Save(strResult);
            }
        }
        #endregion

        #region language

        /// <summary>
        /// The main window is null-checked because CloseOtherWindows can clear it; every other
        /// window must exist. The tray tooltip and icon are refreshed last.
        /// </summary>
        private void UpdateAllwindowBindings()
        {
            _mainWindow?.UpdateBindings();
            _aboutUsWindow.UpdateBindings();
            _filterHelpWindow.UpdateBindings();
            _checkingUpdateWindow.UpdateBindings();
            _updateNotificationWindow.UpdateBindings();
            _loginWindow.UpdateBindings();
            _changePasswordWindow.UpdateBindings();
            _passwordEmailWindow.UpdateBindings();
            _passwordVerifyWindow.UpdateBindings();
            _barcodeLoginWindow.UpdateBindings();
            _vipWindow.UpdateBindings();
            _newVipWindow.UpdateBindings();
            _vipChargeWindow.UpdateBindings();
            _giveCouponWindow.UpdateBindings();

            _trayController.SetIconTipText(MyMainViewModel.Instance.SelectedLineTarget.UsingServer);
            _trayController.UpdateTrayIcon();
        }

        /// <summary>
        /// Compares the active language before and after setting UsingLanguage and rebinds only
        /// when it changed, so choosing English while English is active does nothing.
        /// </summary>
        public void OnUseEnglish()
        {
            if (TryModalWindow()) { return; }

            GaManager.Instance.Action("UseEnglish");
            String origActiveLang = LanguageManager.getActiveLang();
            MyMainViewModel.Instance.UsingLanguage = "en";
            if (origActiveLang != LanguageManager.getActiveLang())
            {
                UpdateBindings();
            }
        }

        /// <summary>
        /// Same change-then-compare pattern for Simplified Chinese.
        /// </summary>
        public void OnUseZhCn()
        {
            if (TryModalWindow()) { return; }

            GaManager.Instance.Action("UseZhCn");
            String origActiveLang = LanguageManager.getActiveLang();
            MyMainViewModel.Instance.UsingLanguage = "zh-cn";
            if (origActiveLang != LanguageManager.getActiveLang())
            {
                UpdateBindings();
            }
        }

        /// <summary>
        /// Same change-then-compare pattern for Traditional Chinese.
        /// </summary>
        public void OnUseZhTw()
        {
            if (TryModalWindow()) { return; }

            GaManager.Instance.Action("UseZhTw");
            String origActiveLang = LanguageManager.getActiveLang();
            MyMainViewModel.Instance.UsingLanguage = "zh-tw";
            if (origActiveLang != LanguageManager.getActiveLang())
            {
                UpdateBindings();
            }
        }
        #endregion

        #region New configuration management
        /// <summary>
        /// The auto-connection settings below are strings that autoChooseServerWorker_DoWork parses
        /// as integers; setters write under the configuration lock without saving to disk.
        /// </summary>
        public void SetAutoConnectionLinesFree(string value)
        {
            Configuration config = _controller.GetCurrentConfiguration();
            lock (config)
            {
                config.autoConnectionLinesFree = value;
            }
        }

        public string GetAutoConnectionLinesFree()
        {
            return _controller.GetCurrentConfiguration().autoConnectionLinesFree;
        }

        public void SetAutoConnectionLinesVip(string value)
        {
            Configuration config = _controller.GetCurrentConfiguration();
            lock (config)
            {
                config.autoConnectionLinesVip = value;
            }
        }

        public string GetAutoConnectionLinesVip()
        {
            return _controller.GetCurrentConfiguration().autoConnectionLinesVip;
        }

        public void SetAutoConnectionLinesGroup(string value)
        {
            Configuration config = _controller.GetCurrentConfiguration();
            lock (config)
            {
                config.autoConnectionLinesGroup = value;
            }
        }

        public string GetAutoConnectionLinesGroup()
        {
            return _controller.GetCurrentConfiguration().autoConnectionLinesGroup;
        }

        public void SetCustomServiceQQ(string value)
        {
            Configuration config = _controller.GetCurrentConfiguration();
            lock (config)
            {
                config.service_qq = value;
            }
        }

        /// <summary>
        /// An empty setting falls back to a fixed default number.
        /// </summary>
        public string GetCustomServiceQQ()
        {
            if (String.IsNullOrEmpty(_controller.GetCurrentConfiguration().service_qq))
            {
                return "10000001";
            }
            return _controller.GetCurrentConfiguration().service_qq;
        }
        public void SetCustomServiceQQGroup(string value)
        {
            Configuration config = _controller.GetCurrentConfiguration();
            lock (config)
            {
                config.service_qq_group = value;
            }
        }

        /// <summary>
        /// An empty setting falls back to a fixed default number, so the encoding loop in
        /// OnMyQQGroupCommand always has at least one character.
        /// </summary>
        public string GetCustomServiceQQGroup()
        {
            if (String.IsNullOrEmpty(_controller.GetCurrentConfiguration().service_qq_group))
            {
                return "10000002";
            }
            return _controller.GetCurrentConfiguration().service_qq_group;
        }

        public void SetWsDomain(string value)
        {
            if (value.EndsWith("/"))
            {
                value = value.Substring(0, value.Length - 1);
            }
            Configuration config = _controller.GetCurrentConfiguration();
            lock (config)
            {
                config.ws_domain = value;
            }
        }
        /// <summary>
        /// Falls back to the built-in address when there is no configuration or the value is empty.
        /// </summary>
        public string GetWsDomain()
        {
            if (_controller.GetCurrentConfiguration() == null || string.IsNullOrEmpty(_controller.GetCurrentConfiguration().ws_domain))
            {
                return "http://ws.vendor.example";
            }
            return _controller.GetCurrentConfiguration().ws_domain;
        }
        public string GetDevWsDomain()
        {
            return "http://devws.vendor.example";
        }

        /// <summary>
        /// Same single trailing-slash removal as SetWsDomain.
        /// </summary>
        public void SetWWWDomain(string value)
        {
            if (value.EndsWith("/"))
            {
                value = value.Substring(0, value.Length - 1);
            }
            Configuration config = _controller.GetCurrentConfiguration();
            lock (config)
            {
                config.www_domain = value;
            }
        }
        /// <summary>
        /// Falls back to the built-in address when the value is empty.
        /// </summary>
        public string GetWWWDomain()
        {
            if (String.IsNullOrEmpty(_controller.GetCurrentConfiguration().www_domain))
            {
                return "https://www.vendor.example";
            }
            return _controller.GetCurrentConfiguration().www_domain;
        }

        /// <summary>
        /// Same single trailing-slash removal as SetWsDomain.
        /// </summary>
        public void SetUpdateDomain(string value)
        {
            if (value.EndsWith("/"))
            {
                value = value.Substring(0, value.Length - 1);
            }
            Configuration config = _controller.GetCurrentConfiguration();
            lock (config)
            {
                config.update_domain = value;
            }
        }
        /// <summary>
        /// Falls back to the built-in download address when the value is empty.
        /// </summary>
        public string GetUpdateDomain()
        {
            if (String.IsNullOrEmpty(_controller.GetCurrentConfiguration().update_domain))
            {
                return "http://download.vendor.example";
            }
            return _controller.GetCurrentConfiguration().update_domain;
        }
        #endregion

        #region Filter controls
        public void ShowAppMainWindow()
        {
        }

        private void ForegroundAppMainWindow()
        {
        }

        public void UpdateRecentAppPage()
        {
        }

        /// <summary>
        /// Re-reads the visibility binding of the waiting cover, if it has one.
        /// </summary>
        public void UpdateCoverPage()
        {
            _mainWindow.Page_Filter.Page_WaitConnection.GetBindingExpression(UIElement.VisibilityProperty)?.UpdateTarget();
        }

        /// <summary>
        /// The local proxy port from the configuration.
        /// </summary>
        public int GetProxyPort()
        {
            return _controller.GetCurrentConfiguration().localPort;
        }

        /// <summary>
        /// The WFP proxy listens one port above the local proxy, for example 1081 when localPort is
        /// 1080.
        /// </summary>
        public int GetWfpProxyPort()
        {
            return _controller.GetCurrentConfiguration().localPort + 1;
        }

        /// <summary>
        /// The app to delete travels in the menu data context's Param; the menu is ignored during
        /// animations.
        /// </summary>
        public void ShowAppContextMenu(object ai)
        {
            if (acceptCommand())
            {
                System.Windows.Controls.ContextMenu darkMenu = null;
                darkMenu = Application.Current.FindResource("DeleteAppContextMenu") as System.Windows.Controls.ContextMenu;
                if (darkMenu != null)
                {
                    TitleMenuDataContext tmdc = new TitleMenuDataContext();
                    tmdc.Param = ai;
                    darkMenu.DataContext = tmdc;
                    darkMenu.PlacementTarget = _mainWindow;
                    darkMenu.IsOpen = true;
                }
            }
        }

        /// <summary>
        /// Same as ShowAppContextMenu, using the menu for manually added apps.
        /// </summary>
        public void ShowManualAppContextMenu(object ai)
        {
            if (acceptCommand())
            {
                System.Windows.Controls.ContextMenu darkMenu = null;
                darkMenu = Application.Current.FindResource("DeleteManualAppContextMenu") as System.Windows.Controls.ContextMenu;
                if (darkMenu != null)
                {
                    TitleMenuDataContext tmdc = new TitleMenuDataContext();
                    tmdc.Param = ai;
                    darkMenu.DataContext = tmdc;
                    darkMenu.PlacementTarget = _mainWindow;
                    darkMenu.IsOpen = true;
                }
            }
        }

        /// <summary>
        /// Only rebinds the filter page; the item passed in is not used here.
        /// </summary>
        public void DeleteFromMyApps(object ai)
        {
            _mainWindow.Page_Filter.UpdateBindings();
        }
        #endregion

        #region Launcher controls
        public void ShowWaitLaunchingAppWindow()
        {
            _mainWindow.Page_Filter.ShowWaitLaunchingAppWindow();
        }
        #endregion

        /// <summary>
        /// Routes a banner image to the slot for its position id on the UI thread. Slots whose
        /// image control is missing are skipped. The new-user and new-coupon windows also need a
        /// non-null image and then record the position and enable the ad, while the server pop
        /// receives the image, even a null one.
        /// </summary>
        public void SetBannerImage(string positionId, BitmapImage adImage)
        {
            Application.Current?.Dispatcher?.Invoke(new Action(delegate
            {
                if (positionId == ConstConfig.HomeAdPositionId)
                {//第一个
                    if (_mainWindow.Page_Home.Image_Advertise != null)
                    {
                        _mainWindow.Page_Home.Image_Advertise.Source = adImage;
                        _mainWindow.Page_Home.TryShowAdvertise();
                    }
                }
                else if (positionId == ConstConfig.NoLoginAdPositionId)
                {
                    if (_mainWindow.Page_Lines.Image_AdvertiseNoLogin != null)
                    {
                        _mainWindow.Page_Lines.Image_AdvertiseNoLogin.Source = adImage;
                    }
                }
                else if (positionId == ConstConfig.NoVipAdPositionId)
                {
                    if (_mainWindow.Page_Lines.Image_AdvertiseNoVip != null)
                    {
                        _mainWindow.Page_Lines.Image_AdvertiseNoVip.Source = adImage;
                    }
                }
                else if (positionId == ConstConfig.ServerPopPositionId)
                {
                    _mainWindow.Page_ServerPop.TryShowTheWindow(adImage);
                }
                else if (positionId == ConstConfig.UserPagePositionId)
                {
                    if (_mainWindow.Page_Character.Image_UserAd != null)
                    {
                        _mainWindow.Page_Character.Image_UserAd.Source = adImage;
                        _mainWindow.Page_Character.UpdateAdBindings();
                    }
                }
                else if (positionId == ConstConfig.NewUserCouponPositionId)
                {
                    if (_mainWindow.NewUserBonusWindow.Image_Ad != null && adImage != null)
                    {
                        _mainWindow.NewUserBonusWindow.Image_Ad.Source = adImage;
                        _mainWindow.NewUserBonusWindow.AdEnabled = true;
                        _mainWindow.NewUserBonusWindow.AdPosition = positionId;
                    }
                }
                else if (positionId == ConstConfig.NewObtainCouponPositionId)
                {
                    if (_mainWindow.NewCouponBonusWindow.Image_Ad != null && adImage != null)
                    {
                        _mainWindow.NewCouponBonusWindow.Image_Ad.Source = adImage;
                        _mainWindow.NewCouponBonusWindow.AdEnabled = true;
                        _mainWindow.NewCouponBonusWindow.AdPosition = positionId;
                    }
                }
            }), System.Windows.Threading.DispatcherPriority.Normal);
        }

        /// <summary>
        /// Stores the downloaded scan-help image on the barcode window and rebinds it.
        /// </summary>
        public void SetBarcodeScanImage(BitmapImage scanImage)
        {
            _barcodeLoginWindow.DownloadedScanImage = scanImage;
            _barcodeLoginWindow.UpdateBindings();
        }

        /// <summary>
        /// Skipped when the VIP bar is not present on the lines page.
        /// </summary>
        public void SetVipServerImage(BitmapImage adImage)
        {
            if (_mainWindow.Page_Lines.PageChinaLinesOptions.VipBar != null)
            {
                _mainWindow.Page_Lines.PageChinaLinesOptions.VipBar.VipServerImage = adImage;
            }
        }

        /// <summary>
        /// Records both a click and a screen view, updates the pay page for the entry point, then
        /// switches to the VIP page on the tab for the level.
        /// </summary>
        public void ShowVipChargeWindow(int vipLevel, bool fromLinePage = false)
        {
            GaManager.Instance.Action("OnVipChargeCommand");
            BrirazoTutorDataSdk.TDSClient.Instance.trackViewOrClick("$AppClick", "VipCharge", _controller.GetCurrentConfiguration().evvetia_isFirstTime);
            BrirazoTutorDataSdk.TDSClient.Instance.trackViewOrClick("$AppViewScreen", "VipCharge", _controller.GetCurrentConfiguration().evvetia_isFirstTime);
            UpdateNewVipChargeWindow(fromLinePage);

            ShowNewVipChargeWindow(vipLevel);
        }

        /// <summary>
        /// Level 2 or below selects tab 0 and level 3 selects tab 1; any higher level keeps the
        /// current tab.
        /// </summary>
        private void ShowNewVipChargeWindow(int vipLevel)
        {
            if (vipLevel <= 2)
            {
                MyNewVipViewModel.Instance.ProductTabIndex = 0;
            }
            else if (vipLevel == 3)
            {
                MyNewVipViewModel.Instance.ProductTabIndex = 1;
            }

            Instance.SetWindowPageIndex(MyMainViewModel.PAGE_INDEX_VIP);
        }

        /// <summary>
        /// Opens the web charge page 60 pixels right of and below the main window's corner. The
        /// user id and token are put into a JSON string, encoded with LoginKeyDecode.encode and
        /// URL-escaped into the q parameter. The login table must be non-null.
        /// </summary>
        public void ShowOldVipChargeWindow()
        {
            if (_vipChargeWindow.IsVisible)
            {
                _vipChargeWindow.BringIntoView();
                return;
            }
            Instance.RefreshUserLogin(true, false);
            Point p = _mainWindow.PointToScreen(new Point(0, 0));
            _vipChargeWindow.Left = _mainWindow.Left + 60;
            _vipChargeWindow.Top = _mainWindow.Top + 60;
            String js1 = LoginKeyDecode.encode(String.Format("{{\"userid\":{0},\"token\":\"{1}\"}}", MyMainViewModel.Instance.VpnLoginTable.userId, MyMainViewModel.Instance.VpnLoginTable.evvetiaToken));
            String base64encoded = System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(js1));
            String escapedkey = Uri.EscapeDataString(js1);
            String vipchargeaddress = TotalEvvetiaLineServerConfig.getVipChargeAddress() + "?os=" + "WINDOWS" + "&q=" + escapedkey;

            _vipChargeWindow.LoadUrl(vipchargeaddress);
            ShowModalWindow(_vipChargeWindow);
        }

        public void OnCloseOldVipChargeWindow()
        {
            _vipChargeWindow.Hide();
        }

        /// <summary>
        /// Stops the auto-hide timer so it cannot collapse a pay page that is opened again later.
        /// </summary>
        public void OnCloseVipChargeWindow()
        {
            if (_hidePayPageTimer != null)
            {
                _hidePayPageTimer.Stop();
            }
            _mainWindow.Page_Vip.Page_VipPay.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Logged-in users get the charge page for the level and others the login window.
        /// </summary>
        public void ShowLoginOrVipWindow(int level, bool fromLine = false)
        {
            if (IneVpnLoginTable.isLogin(MyMainViewModel.Instance.VpnLoginTable))
            {
                Instance.ShowVipChargeWindow(level, fromLine);
                return;
            }
            else
            {
                Instance.OnEvvetiaLoginCommand(); //显示顶层登陆框
            }
        }
        /// <summary>
        /// Returns 0 when there is no configuration.
        /// </summary>
        public int GetFakeVpnMode()
        {
            Configuration config = _controller.GetCurrentConfiguration();
            if (config == null)
            {
                return 0;
            }
            return config.evvetia_fakeVpnMode;
        }

        /// <summary>
        /// Returns 0 when there is no configuration; callers compare the result with the VpnMode
        /// constants.
        /// </summary>
        public int GetVpnMode()
        {
            Configuration config = _controller.GetCurrentConfiguration();
            if (config == null)
            {
                return 0;
            }
            return config.evvetia_vpnMode;
        }

        /// <summary>
        /// Returns false, changing nothing, when the mode is unchanged or BrowserSmart is not
        /// allowed. With WFP enabled, the driver gets the new mode, and while connected Sockscap
        /// stops the driver and any other mode starts it. The mode is then stored and applied, and
        /// the method returns true.
        /// </summary>
        public bool SetVpnMode(int mode)
        {
            if (GetVpnMode() == mode)
            {
                return false;
            }
            if (mode == VpnMode.BrowserSmart)
            {
                if (MyMainViewModel.Instance.BrowserSmartAllowd == false)
                {
                    return false;
                }
            }

            if (ConstConfig.UseWfp)
            {
                DriverManager.DriverSetMode(mode);
                if (MyMainViewModel.Instance.CurrentStatus == ClientStatus.EConnected)
                {
                    if(mode == VpnMode.Sockscap)
                    {
                        DriverManager.DriverStop();
                    }
                    else
                    {
                        MyMainViewModel.Instance.TryToStartWfpDriver();
                    }
                }
            }

            _controller.SetVpnMode(mode);

            UpdateVpnMode(mode);
            return true;
        }

        /// <summary>
        /// RunApp and Sockscap use global routing with the system proxy updated with true,
        /// BrowserSmart uses smart routing and BrowserGlobal global routing, both updated with
        /// false. Any other value only rebinds.
        /// </summary>
        private void UpdateVpnMode(int mode)
        {
            switch(mode)
            {
                case VpnMode.RunApp:
                case VpnMode.Sockscap:
                    MyMainViewModel.Instance.EnableSmartMode = false;
                    _controller.ToggleGlobal(true);
                    SystemProxy.Update(_controller.GetCurrentConfiguration(), true);
                    break;
                case VpnMode.BrowserSmart:
                    MyMainViewModel.Instance.EnableSmartMode = true;
                    _controller.ToggleGlobal(false);
                    SystemProxy.Update(_controller.GetCurrentConfiguration(), false);
                    break;
                case VpnMode.BrowserGlobal:
                    MyMainViewModel.Instance.EnableSmartMode = false;
                    _controller.ToggleGlobal(true);
                    SystemProxy.Update(_controller.GetCurrentConfiguration(), false);
                    break;
            }
            UpdateBindings();
        }

        /// <summary>
        /// Shows the run-app tip until the configuration records that it has been shown.
        /// </summary>
        public void SyncVpnMode()
        {
            if (!_controller.GetCurrentConfiguration().RunAppTipShown)
            {
                _mainWindow.Page_Filter.ShowRunAppWindow();
            }
        }

        /// <summary>
        /// Makes the how-to-add-app overlay visible.
        /// </summary>
        public void ShowHowToAddAppWindow()
        {
            _mainWindow.ShowHowToAddAppWindow.Visibility = Visibility.Visible;
        }

        public void ShowRunAppWindow()
        {
            _mainWindow.Page_Filter.ShowRunAppWindow();
        }

        /// <summary>
        /// Records through the controller that the run-app tip has been shown.
        /// </summary>
        public void SetRunAppWindowShown()
        {
            _controller.SaveRunAppWindowShown();
        }

        public void SaveAndUpdateRunAppWindow()
        {
            _mainWindow.Page_Filter.RunAppPage.UpdateBindings();
        }

        /// <summary>
        /// Requests a public site and then the service's own site, each with a timestamp query so
        /// no cached response is used, and reports each status code with the tag. The second
        /// request runs only after the first completes; any exception, such as a DNS failure, ends
        /// the probe silently.
        /// </summary>
        public async void StartProbeBaiduAndBrirazo(string tag)
        {
            try
            {
                HttpClient baiduClient = new HttpClient();

                String baiduUrl = "http://www.baidu.com/?=" + DateTime.Now.ToString("yyyyMMddHHmmssfff");
                var baiduResponse = await baiduClient.GetAsync(baiduUrl);
                CaltarenBigDataManager.Instance.ProbeEvent("baidu", baiduResponse.StatusCode.ToString() ?? "", tag);

                HttpClient brirazoClient = new HttpClient();
                String brirazoUrl = "http://www.vendor.example/?=" + DateTime.Now.ToString("yyyyMMddHHmmssfff");
                var brirazoResponse = await brirazoClient.GetAsync(brirazoUrl);
                CaltarenBigDataManager.Instance.ProbeEvent("brirazo", brirazoResponse.StatusCode.ToString() ?? "", tag);
            }
            catch (Exception e)
            {

            }
        }

        #region Detect control
        /// <summary>
        /// Null-safe at every step, so it does nothing when the application, dispatcher or window
        /// is gone.
        /// </summary>
        public void UpdateDetectIpBindings()
        {
            Application.Current?.Dispatcher?.Invoke(new Action(delegate
            {
                _mainWindow?.Page_Home?.UpdateDetectIpBindings();
            }));
        }
        #endregion

        #region New Coupon
        /// <summary>
        /// Skipped when the coupon page does not exist.
        /// </summary>
        public void LoadCoupons()
        {
            _mainWindow.Page_Character.Page_Coupon?.LoadCoupons();
        }

        /// <summary>
        /// The loading overlay is shown only when no coupons are cached yet, then the coupons load
        /// and the page becomes visible.
        /// </summary>
        public void ShowMyCouponWindow()
        {
            if (MyMainViewModel.Instance.AllCoupons == null || MyMainViewModel.Instance.AllCoupons.Count == 0)
            {
                Instance.ShowClientLoadingWindow();
            }
            _mainWindow.Page_Character.Page_Coupon.LoadCoupons();
            _mainWindow.Page_Character.Page_Coupon.Visibility = Visibility.Visible;
        }

        public void OnCloseMyCouponWindow()
        {
            _mainWindow.Page_Character.Page_Coupon.Visibility = Visibility.Hidden;
        }

        public void SetCouponPageIndex(int value)
        {
            _controller.SetCouponPageIndex(value);
        }

        /// <summary>
        /// Reads the saved coupon tab index from the configuration.
        /// </summary>
        public int GetCouponPageIndex()
        {
            return _controller.GetCurrentConfiguration().evvetia_couponPageIndex;
        }

        /// <summary>
        /// Marshalled synchronously; refreshes the coupon list.
        /// </summary>
        public void UpdateCouponWindow()
        {
            Application.Current.Dispatcher.Invoke(new Action(
                delegate
                {
                    _mainWindow.Page_Character.Page_Coupon.RefreshCouponList();
                }));
        }

        /// <summary>
        /// The coupon is set before showing, because ShowDialog blocks until the window closes.
        /// </summary>
        public void ShowGiveCouponWindow(IneCoupon coupon)
        {
            _giveCouponWindow.Coupon = coupon;
            if (_giveCouponWindow.IsVisible)
            {
                _giveCouponWindow.BringIntoView();
            }
            else
            {
                ShowModalWindow(_giveCouponWindow);
            }
        }

        public void HideGiveCouponWindow()
        {
            _giveCouponWindow.Hide();
        }

        /// <summary>
        /// Clears the giving state and shows the error in the give window.
        /// </summary>
        public void OnGiveCouponError()
        {
            Application.Current.Dispatcher?.Invoke(new Action(delegate
            {
                if (Application.Current == null)
                    return;
                if (Application.Current.Dispatcher == null)
                    return;
                _giveCouponWindow.SetGiving(false);
                _giveCouponWindow.OnGiveError();
            }));
        }

        /// <summary>
        /// Clears the giving state, reloads coupons, hides the window and confirms.
        /// </summary>
        public void OnGiveCouponSucceed()
        {
            Application.Current.Dispatcher?.Invoke(new Action(delegate
            {
                if (Application.Current == null)
                    return;
                if (Application.Current.Dispatcher == null)
                    return;
                _giveCouponWindow.SetGiving(false);
                _mainWindow.Page_Character.Page_Coupon.LoadCoupons();
                HideGiveCouponWindow();
                evvetiaMessageBox.Show(evvetiaTranslate.GetString("S_Label_GiveSucceed"), evvetiaTranslate.GetString("S_Title_Note"));
            }));
        }

        /// <summary>
        /// Logged-in users use the coupon from the coupon page; others get the login window.
        /// </summary>
        public void UseCoupon(IneCoupon coupon)
        {
            if (IneVpnLoginTable.isLogin(MyMainViewModel.Instance.VpnLoginTable))
            {
                _mainWindow.Page_Character.Page_Coupon.UseCoupon(coupon);
            }
            else
            {
                ShowLoginOrVipWindow(0, false);
            }
        }

        public void OnUseCouponError()
        {
            _mainWindow.Page_Character.Page_Coupon.LoadCoupons();
            evvetiaMessageBox.Show(evvetiaTranslate.GetString("S_Label_UseCouponFailed"), evvetiaTranslate.GetString("S_Title_Note"));
        }

        /// <summary>
        /// After a coupon is used the login is refreshed so the account data is read again.
        /// </summary>
        public void OnUseCouponSucceed()
        {
            _mainWindow.Page_Character.Page_Coupon.LoadCoupons();
            RefreshUserLogin(false, false);
            evvetiaMessageBox.Show(evvetiaTranslate.GetString("S_Label_UseCouponSucceed"), evvetiaTranslate.GetString("S_Title_Note"));
        }

        /// <summary>
        /// The error tip is cleared only when the window opens fresh, so an open window keeps its
        /// last message.
        /// </summary>
        public void ShowPromoteCodeWindow()
        {
            _promoteCodeWindow.UpdateBindings();
            if (_promoteCodeWindow.IsVisible)
            {
                _promoteCodeWindow.BringIntoView();
            }
            else
            {
                _promoteCodeWindow.SetErrorTip("");
                ShowModalWindow(_promoteCodeWindow);
            }
        }

        public void OnClosePromoteCodeWindow()
        {
            _promoteCodeWindow.Hide();
        }

        /// <summary>
        /// Treats every coupon whose id is not in the cached list as new; with no cache all coupons
        /// are new. For non-visitors, new coupons are shown and appended to the cache: cached ids
        /// {1,2} and incoming {2,3} show coupon 3 and save {1,2,3}. Visitors' coupons are neither
        /// shown nor cached.
        /// </summary>
        public void CompareAndMergeCoupon(List<IneCoupon> coupons)
        {
            List<IneCoupon> activatedCoupons = _controller.GetCacheCoupons();
            List<IneCoupon> newCoupons = new List<IneCoupon>();
            if (activatedCoupons == null)
            {
                newCoupons = coupons;
                activatedCoupons = new List<IneCoupon>();
            }
            else
            {
                foreach (var coupon in coupons)
                {
                    bool found = false;
                    foreach (var activatedCoupon in activatedCoupons)
                    {
                        if (activatedCoupon.id == coupon.id)
                        {
                            found = true;
                            break;
                        }
                    }
                    if (!found)
                    {
                        newCoupons.Add(coupon);
                    }
                }
            }
            if (newCoupons.Count > 0 && !IneVpnLoginTable.CheckVisitor(MyMainViewModel.Instance.VpnLoginTable))
            {
                ShowNewCouponWindow(Coupon_NewCouponWindow.BonusType.NewCouponBonus, newCoupons);
                foreach (IneCoupon coupon in newCoupons)
                {
                    activatedCoupons.Add(coupon);
                }
                _controller.SaveCacheCoupons(activatedCoupons);
            }
        }

        /// <summary>
        /// Shows every coupon as a new-user bonus when any exist.
        /// </summary>
        public void ShowNewUserCouponsWindow()
        {
            if (MyMainViewModel.Instance.AllCoupons.Count > 0)
            {
                ShowNewCouponWindow(Coupon_NewCouponWindow.BonusType.NewUserBonus, MyMainViewModel.Instance.AllCoupons);
            }
        }

        /// <summary>
        /// Closes the promo-code window first, picks the bonus window for the type and fills and
        /// shows it; an unknown type shows nothing.
        /// </summary>
        public void ShowNewCouponWindow(Coupon_NewCouponWindow.BonusType bonusType, List<IneCoupon> coupons)
        {
            Application.Current.Dispatcher.Invoke(new Action(
                delegate
                {
                    OnClosePromoteCodeWindow();
                    Coupon_NewCouponWindow wnd = null;
                    switch (bonusType)
                    {
                        case Coupon_NewCouponWindow.BonusType.NewUserBonus:
                            wnd = _mainWindow.NewUserBonusWindow;
                            break;
                        case Coupon_NewCouponWindow.BonusType.NewCouponBonus:
                            wnd = _mainWindow.NewCouponBonusWindow;
                            break;
                        case Coupon_NewCouponWindow.BonusType.ConvertBonus:
                            wnd = _mainWindow.NewConvertBonusWindow;
                            break;
                    }
                    if (wnd != null)
                    {
                        wnd.SetBonus(bonusType, coupons);
                        wnd.UpdateBindings();
                        wnd.Visibility = Visibility.Visible;
                    }
                }
                ));
        }

        /// <summary>
        /// Only the new-coupon bonus window is closed here, then the coupon list is reloaded.
        /// </summary>
        public void OnCloseNewCouponWindow()
        {
            _mainWindow.NewCouponBonusWindow.Visibility = Visibility.Collapsed;
            _mainWindow.Page_Character.Page_Coupon.LoadCoupons();
        }

        /// <summary>
        /// A logged-in non-visitor gets the coupon tab that matches the type and the My page.
        /// Anyone else gets the login window with the coupon link as the jump target.
        /// </summary>
        public void JumpToMyCoupons(long couponType)
        {
            if (IneVpnLoginTable.isLogin(MyMainViewModel.Instance.VpnLoginTable) && !IneVpnLoginTable.CheckVisitor(MyMainViewModel.Instance.VpnLoginTable))
            {
                _mainWindow.Page_Character.Page_AboutUs.Visibility = Visibility.Collapsed;
                switch (couponType)
                {
                    case IneCoupon.COUPON_TYPE_REDUCE_PRICE:
                        _mainWindow.Page_Character.Page_Coupon.DiscountCouponButton_Click(null, null);
                        break;
                    case 3:
                        _mainWindow.Page_Character.Page_Coupon.RedeemCouponButton_Click(null, null);
                        break;
                }
                SetWindowPageIndex(MyMainViewModel.PAGE_INDEX_MY);
                ShowMyCouponWindow();
            }
            else
            {
                Instance.OnEvvetiaLoginCommand(true, "brirazo://myCoupons");
            }
        }
        #endregion

        #region New VIP

        /// <summary>
        /// The failure page appears only when neither the VIP nor the SVIP list has any products;
        /// otherwise cached products stay visible.
        /// </summary>
        public void UIOnVipProductFailed()
        {
            Application.Current.Dispatcher?.Invoke(new Action(delegate
            {
                if (Application.Current == null)
                    return;
                if (Application.Current.Dispatcher == null)
                    return;
                _mainWindow.Page_Vip.VipProductPanel.HideLoadingAnimation();
                if (MyNewVipViewModel.Instance.TypeList.Count == 0 && MyNewVipViewModel.Instance.STypeList.Count == 0)
                {
                    ShowGetVipProductFailurePage(false);
                }
                else
                {
                    _mainWindow.Page_Vip.VipProductPanel.PageProductConnectionFailed.Visibility = Visibility.Collapsed;
                }
            }));
        }

        /// <summary>
        /// Hides the loading animation and the failure page.
        /// </summary>
        public void UIOnVipProductSucceed()
        {
            Application.Current.Dispatcher?.Invoke(new Action(delegate
            {
                if (Application.Current == null)
                    return;
                if (Application.Current.Dispatcher == null)
                    return;
                _mainWindow.Page_Vip.VipProductPanel.HideLoadingAnimation();
                _mainWindow.Page_Vip.VipProductPanel.PageProductConnectionFailed.Visibility = Visibility.Collapsed;
            }));
        }
        /// <summary>
        /// noNetworkOrNoServer is true only when the local network check failed.
        /// </summary>
        private void ShowGetVipProductFailurePage(bool noNetworkOrNoServer)
        {
            try
            {
                Application.Current.Dispatcher?.Invoke(new Action(
                    delegate
                    {
                        if (Application.Current == null)
                            return;
                        if (Application.Current.Dispatcher == null)
                            return;
                        _mainWindow.Page_Vip.VipProductPanel.PageProductConnectionFailed.Visibility = Visibility.Visible;
                        _mainWindow.Page_Vip.VipProductPanel.PageProductConnectionFailed.NoNetworkOrNoServer = noNetworkOrNoServer;
                        _mainWindow.Page_Vip.VipProductPanel.PageProductConnectionFailed.UpdateBindings();
                    }));
            }
            catch (Exception e)
            {

            }
        }

        /// <summary>
        /// With checkNetwork, a missing network shows the failure page and skips loading. The
        /// loading animation is shown only when requested and when both product lists are empty.
        /// </summary>
        internal void CheckVipProduct(bool checkNetwork, bool showAnimation)
        {
            if (checkNetwork && !IsNetworkUp())
            {
                ShowGetVipProductFailurePage(true);
                return;
            }

            if (showAnimation)
            {
                _mainWindow.Page_Vip.VipProductPanel.PageProductConnectionFailed.Visibility = Visibility.Collapsed;
                if (MyNewVipViewModel.Instance.TypeList.Count == 0 && MyNewVipViewModel.Instance.STypeList.Count == 0)
                {
                    _mainWindow.Page_Vip.VipProductPanel.ShowAnimation();
                }
            }
            MyNewVipViewModel.Instance.LoadVipProducts();
        }

        /// <summary>
        /// Tells the VIP title bar whether the page was opened from the lines page.
        /// </summary>
        public void SetVipProductFromLine(bool fromLinePage)
        {
            _mainWindow.Page_Vip.VipProductPanel.VipTitleBar.EnterFromLine = fromLinePage;
            _mainWindow.Page_Vip.VipProductPanel.VipTitleBar.UpdateBindings();
        }

        /// <summary>
        /// Applies the entry point and rebinds the pay page.
        /// </summary>
        public void UpdateNewVipChargeWindow(bool fromLinePage = false)
        {
            SetVipProductFromLine(fromLinePage);
            _mainWindow.Page_Vip.Page_VipPay.UpdateBindings();
        }

        public void ResetNewVipPayPanel()
        {
            _mainWindow.Page_Vip.Page_VipPay.ResetPayPanel();
        }

        public void ResetNewVipDataPanel()
        {
            _mainWindow.Page_Vip.Page_VipPay.ResetDataPanel();
        }

        /// <summary>
        /// Decides from the first product's category whether this is an SVIP or a VIP list and
        /// clears only that list; "SVIP" is checked first because it also contains "VIP". The list
        /// must be non-empty. Every product's category id is recorded, but only products whose
        /// platform contains ALIPAY or WEIXIN are listed. A category "svip monthly" becomes "SVIP
        /// MONTHLY" and counts as SVIP.
        /// </summary>
        public void UpdateVipTypes(List<EvvetiaGoodsGoodsListResponseTable.Good> listTypes)
        {
            _mainWindow.Page_Vip.VipProductPanel.HideLoadingAnimation();
            bool isSVip = false;
            bool isVip = false;
            if (listTypes[0].categoryName.ToUpper().Contains("SVIP"))
            {
                isSVip = true;
            }
            else if (listTypes[0].categoryName.ToUpper().Contains("VIP"))
            {
                isVip = true;
            }

            if (isSVip)
            {
                MyNewVipViewModel.Instance.STypeList.Clear();
            }
            if (isVip)
            {
                MyNewVipViewModel.Instance.TypeList.Clear();
            }
            foreach (EvvetiaGoodsGoodsListResponseTable.Good good in listTypes)
            {
                if (good != null)
                {
                    if (good.categoryName.ToUpper().Contains("SVIP"))
                    {
                        MyNewVipViewModel.Instance.AddSvipCategoryId(good.categoryId);
                    }
                    else if (good.categoryName.ToUpper().Contains("VIP"))
                    {
                        MyNewVipViewModel.Instance.AddVipCategoryId(good.categoryId);
                    }
                    String payPlatform = good.payPlatform.ToUpper();
                    if (payPlatform.Contains("ALIPAY") || payPlatform.Contains("WEIXIN"))
                    {
                        if (good.categoryName.ToUpper().Contains("SVIP"))
                        {
                            MyNewVipViewModel.Instance.STypeList.Add(good);
                        }
                        else if(good.categoryName.ToUpper().Contains("VIP"))
                        {
                            MyNewVipViewModel.Instance.TypeList.Add(good);
                        }
                    }
                }
            }
            if (isVip)
            {
                _mainWindow.Page_Vip.UpdateProductVip();
            }
            if (isSVip)
            {
                _mainWindow.Page_Vip.UpdateProductSVip();
            }
        }

        /// <summary>
        /// Refreshes the product panel's ad images.
        /// </summary>
        public void UpdateVipAdvertisement()
        {
            _mainWindow.Page_Vip.VipProductPanel.UpdateAdImages();
        }

        /// <summary>
        /// Renders codeUrl as a 190 by 190 QR code, converts it to PNG and then to a BitmapImage.
        /// The description is cut at the first "*", so "Monthly*promo" shows "Monthly". The hint
        /// text depends on whether the platform contains WEIXIN or ALI, and a platform with neither
        /// keeps the previous text. Polling of the order's payment status then starts.
        /// </summary>
        public void OnVipBarcodeUrl(String codeUrl, String orderId, String payPlatform, String currencyName, String salePrice, String desc)
        {
            var barcodeWriter = new BarcodeWriter();
            barcodeWriter.Format = BarcodeFormat.QR_CODE;
            barcodeWriter.Options = new EncodingOptions
            {
                Width = 190,
                Height = 190
            };
            System.Drawing.Bitmap bitmap = barcodeWriter.Write(codeUrl);
            using (MemoryStream ms = new MemoryStream())
            {
                bitmap.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                ms.Position = 0;
                MyNewVipViewModel.Instance.PayBarcode = Utils.CreateBitmapImage(ms.ToArray());
            }

            if (desc.Contains("*"))
            {
                MyNewVipViewModel.Instance.BarcodePayDesc = desc.Split('*')[0];
            }
            else
            {
                MyNewVipViewModel.Instance.BarcodePayDesc = desc;
            }
            MyNewVipViewModel.Instance.ShowPayBarcode = true;
            if (payPlatform.Contains("WEIXIN"))
            {
                MyNewVipViewModel.Instance.BarcodePayFeedbackText = evvetiaTranslate.GetString("S_Label_PayWithWechatApp");
            }
            else if (payPlatform.Contains("ALI"))
            {
                MyNewVipViewModel.Instance.BarcodePayFeedbackText = evvetiaTranslate.GetString("S_Label_PayWithAlipayApp");
            }
            MyNewVipViewModel.Instance.BarcodePayFeedbackVisible = true;
            MyNewVipViewModel.Instance.StartCheckingBarcodePayStatus(orderId);
            MyNewVipViewModel.Instance.ShowLoadingBarcode = false;
            UpdateNewVipChargeWindow();
        }

        /// <summary>
        /// Has the pay page refresh the coupon list and then load the pay QR code.
        /// </summary>
        public void RefreshVipCouponListThenLoadBarcode()
        {
            _mainWindow.Page_Vip.Page_VipPay.GetVipCouponThenLoadBarcode();
        }
        #endregion

        #region control debug log
        public static void AddDebugLog(string line)
        {
        }
        public void AddDebugLogInternal(string line)
        {
        }

        /// <summary>
        /// Makes the debug log window visible.
        /// </summary>
        public void ShowDebugWindow()
        {
            _debugLogWindow.Visibility = Visibility.Visible;
        }
        #endregion

        /// <summary>
        /// Stores the HTTP DNS result under the configuration lock without saving to disk.
        /// </summary>
        public void SetHttpDnsResult(string value)
        {
            Configuration config = _controller.GetCurrentConfiguration();
            lock (config)
            {
                config.evvetia_httpDnsResult = value;
            }
        }

        public string GetHttpDnsResult()
        {
            return _controller.GetCurrentConfiguration().evvetia_httpDnsResult;
        }

        #region BarcodeLogin
        /// <summary>
        /// Hides the password login and opens the QR-code login.
        /// </summary>
        public void ChangeToBarcodeLogin()
        {
            OnCloseEvvetiaLoginWindow();
            ShowBarcodeLoginWindow();
        }

        /// <summary>
        /// Closes the QR-code login and opens the password login.
        /// </summary>
        public void ChangeToAccountLogin()
        {
            CloseBarcodeLoginWindow();
            OnEvvetiaLoginCommand();
        }

        /// <summary>
        /// A hidden window first gets the daily scan-help image and a fresh login code request,
        /// since ShowDialog blocks until the window closes.
        /// </summary>
        public void ShowBarcodeLoginWindow()
        {
            if (_barcodeLoginWindow.IsVisible)
            {
                _barcodeLoginWindow.BringIntoView();
            }
            else
            {
                CheckBarcodeImage();
                LoadLoginBarcode();
                ShowModalWindow(_barcodeLoginWindow);
            }
        }

        /// <summary>
        /// Resets the window to its loading state; the result arrives through OnLoginBarcodeSucceed
        /// or OnLoginBarcodeFailed.
        /// </summary>
        public void LoadLoginBarcode()
        {
            _barcodeLoginWindow.ShowScanResult = false;
            _barcodeLoginWindow.DownloadedBarcodeImage = null;
            _barcodeLoginWindow.NetworkFailed = _barcodeLoginWindow.BarcodeExpired = false;
            _userManagerController.GetLoginBarcode();
            _barcodeLoginWindow.UpdateBindings();
        }

        public void CloseBarcodeLoginWindow()
        {
            Application.Current.Dispatcher.Invoke(new Action(delegate
            {
                _barcodeLoginWindow.Hide();
            }));
        }

        /// <summary>
        /// Stops any earlier poller, stores the expiry and tag of the new code and starts polling.
        /// </summary>
        public void OnLoginBarcodeSucceed(BitmapImage image, DateTime dtExp, string tag)
        {
            Application.Current.Dispatcher.Invoke(new Action(delegate
            {
                StopBarcodeLoginTimer();
                _loginBarcodeExpireTime = dtExp;
                _loginBarcodeTag = tag;
                _barcodeLoginWindow.DownloadedBarcodeImage = image;
                _barcodeLoginWindow.UpdateBindings();
                StartLoginBarcodeTimer();
            }));
        }
        /// <summary>
        /// A failed code request stops polling and shows the network-failure state.
        /// </summary>
        public void OnLoginBarcodeFailed()
        {
            Application.Current.Dispatcher.Invoke(new Action(delegate
            {
                StopBarcodeLoginTimer();
                _barcodeLoginWindow.DownloadedBarcodeImage = null;
                _barcodeLoginWindow.NetworkFailed = true;
                _barcodeLoginWindow.BarcodeExpired = false;
                _barcodeLoginWindow.UpdateBindings();
            }));
        }
        /// <summary>
        /// Stops polling and shows the expired state with no code image.
        /// </summary>
        public void OnLoginBarcodeExpired()
        {
            Application.Current.Dispatcher.Invoke(new Action(delegate
            {
                StopBarcodeLoginTimer();
                _barcodeLoginWindow.DownloadedBarcodeImage = null;
                _barcodeLoginWindow.NetworkFailed = false;
                _barcodeLoginWindow.BarcodeExpired = true;
                _barcodeLoginWindow.UpdateBindings();
            }));
        }

        /// <summary>
        /// Every five seconds the poller switches to the expired state once the expiry has passed,
        /// skips the check while there is no tag, and otherwise asks whether the code has been
        /// scanned. A code expiring in 60 seconds gets about 12 checks.
        /// </summary>
        private void StartLoginBarcodeTimer()
        {
            StopBarcodeLoginTimer();
            _loginBarcodeTimer = new DispatcherTimer();
            _loginBarcodeTimer.Tick += new EventHandler(delegate (object sender, EventArgs args)
            {
                if (DateTime.Now > _loginBarcodeExpireTime)
                {
                    OnLoginBarcodeExpired();
                    return;
                }

                if (_loginBarcodeTag == null)
                {
                    return;
                }

                _userManagerController.QueryLoginBarcodeResult(_loginBarcodeTag);
            }
            );
            _loginBarcodeTimer.Interval = new TimeSpan(0, 0, 0, 5);
            _loginBarcodeTimer.Start();
        }

        /// <summary>
        /// Stops the poller if one exists; the object is kept and replaced on the next start.
        /// </summary>
        private void StopBarcodeLoginTimer()
        {
            if (_loginBarcodeTimer != null)
            {
                _loginBarcodeTimer.Stop();
            }
        }

        /// <summary>
        /// Shows the scan success state, then closes the window three seconds later.
        /// </summary>
        public void OnBarcodeLoginSucceed()
        {
            Application.Current.Dispatcher.Invoke(new Action(delegate
            {
                StopBarcodeLoginTimer();
                _barcodeLoginWindow.DownloadedBarcodeImage = null;
                _barcodeLoginWindow.NetworkFailed = false;
                _barcodeLoginWindow.BarcodeExpired = false;
                _barcodeLoginWindow.ShowScanResult = true;
                _barcodeLoginWindow.ScanResult = true;
                _barcodeLoginWindow.UpdateBindings();
            }));
            DelayCloseBarcodeLoginWindow();
        }

        /// <summary>
        /// CloseBarcodeLoginWindow marshals to the UI thread itself, so the thread this resumes on
        /// does not matter.
        /// </summary>
        private async void DelayCloseBarcodeLoginWindow()
        {
            await Task.Delay(3000);//延迟三秒
            CloseBarcodeLoginWindow();
        }

        /// <summary>
        /// Activates the QR-code login window only while it is visible.
        /// </summary>
        private void ForegroundBarcodeLoginWindow()
        {
            if(_barcodeLoginWindow.IsVisible)
            {
                _barcodeLoginWindow.Activate();
            }
        }
        #endregion
        #region Track Checking Window
        /// <summary>
        /// Reads the first-time flag from the configuration.
        /// </summary>
        public bool IsFirstTime()
        {
            return _controller.GetCurrentConfiguration().evvetia_isFirstTime;
        }

        public void trackPay(string totalCost, string orderId, string productId, string userId, string version, string currencyName)
        {
            //string orderId: 订单号（  由平台系统生成  ）
            //string totalCost: 订单总价（ 保留小数点后两位，如99.1等于99.10   ）（实际支付的费用）
            //string currencyName: 币种标识符（   如RMB等   ）
            //string productId: 商品ID（  必填参数，与商家后台对应  ）
            //string userId: 登录ID                   (  无登录ID等情况请留空  )
            //string version: 系统或应用版本号                （  请填写版本号形如1.0.3  ）

            String prehead = "https://affiliate.vendor.example/scripts/TRACKING_SCRIPT_ID?";
            Dictionary<String, String> orderInfo = new Dictionary<string, string>();
            orderInfo.Add("ac", "");
            orderInfo.Add("t", totalCost);
            orderInfo.Add("o", orderId);
            orderInfo.Add("p", productId);
            orderInfo.Add("d1", userId);
            orderInfo.Add("d2", "purchase");
            orderInfo.Add("d3", "PC");
            orderInfo.Add("d4", version);
            orderInfo.Add("cr", currencyName);
            // The sale data is a one-element JSON array holding the order dictionary, URL-escaped
            // into the sale parameter.
            string orderInfoString = JsonConvert.SerializeObject(new List<Dictionary<String, String>> { orderInfo }, Formatting.None);

            StringBuilder sb = new StringBuilder();
            sb.Append("visitorId=" + "abcde123")
                .Append("&" + "accountId=" + "default1")
                .Append("&" + "tracking=" + "S")
                .Append("&" + "url=" + Uri.EscapeDataString("file:///c:/pcpay.html"))
                .Append("&" + "referrer=" + "")
                .Append("&" + "getParams=" + "")
                .Append("&" + "anchor=" + "")
                .Append("&" + "isInIframe=" + "false")
                .Append("&" + "sale=" + Uri.EscapeDataString(orderInfoString))
                .Append("&" + "cookies=" + "");
            String urlAppendix = sb.ToString();
            // A hidden browser control loads the tracking URL; the field keeps it referenced while
            // the request runs.
            _payTrackWebBrowser = new System.Windows.Forms.WebBrowser();
            _payTrackWebBrowser.DocumentCompleted += new System.Windows.Forms.WebBrowserDocumentCompletedEventHandler(delegate(object sender, System.Windows.Forms.WebBrowserDocumentCompletedEventArgs args)
            {
            });
            _payTrackWebBrowser.Navigate(new Uri(prehead + urlAppendix));
        }

        /// <summary>
        /// Loads the embedded pay page and, once the document is complete, calls its setData script
        /// with the five values in this fixed order: cost, order id, product id, user id, version.
        /// </summary>
        public void trackPay2(string totalCost, string orderId, string productId, string userId, string version)
        {
            _payTrackWebBrowser = new System.Windows.Forms.WebBrowser();
            _payTrackWebBrowser.ObjectForScripting = this;
            _payTrackWebBrowser.DocumentCompleted += new System.Windows.Forms.WebBrowserDocumentCompletedEventHandler(
            delegate(object sender, System.Windows.Forms.WebBrowserDocumentCompletedEventArgs args)
            {
                object[] orderInfo = new object[5];

                orderInfo[0] = totalCost;
                orderInfo[1] = orderId;
                orderInfo[2] = productId;
                orderInfo[3] = userId;
                orderInfo[4] = version;

                _payTrackWebBrowser.Document?.InvokeScript("setData", orderInfo);
            }
            );

            _payTrackWebBrowser.DocumentText = Properties.Resources.pay;
        }
        #endregion

        #region new vip guide
        /// <summary>
        /// Increments today's count when the stored date has the same year and day of year as now;
        /// otherwise it stores today and restarts at 1. A stored date from today with count 2
        /// returns 3; the same day of year in another year resets to 1.
        /// </summary>
        public int AddTodayConnectionCount()
        {
            DateTime lastConnectionDate = _controller.GetLastConnectionDate();
            int todayCount = 0;
            if (lastConnectionDate.Year == DateTime.Now.Year)
            {
                if (lastConnectionDate.DayOfYear == DateTime.Now.DayOfYear)
                {
                    todayCount = _controller.GetTodayConnectionCount();
                    todayCount++;
                    _controller.SetTodayConnectionCount(todayCount);
                    return todayCount;
                }
            }
            _controller.SetLastConnectionDate(DateTime.Now);
            _controller.SetTodayConnectionCount(1);
            todayCount = 1;
            return todayCount;
        }

        /// <summary>
        /// Sets the guide flag, then shows the guide in the main window.
        /// </summary>
        public void ShowVipGuideWindow()
        {
            MyMainViewModel.Instance.ShowVipGuide = true;
            _mainWindow.ShowVipGuideWindow();
        }
        #endregion

        #region Convert vip
        /// <summary>
        /// The success text is shown through the same tip label used for errors; bonus coupons open
        /// the convert-bonus window.
        /// </summary>
        public void OnActivityConvertSucceed(string msg, List<IneCoupon> coupons)
        {
            if (StringEx.IsNullOrEmpty(msg))
            {
                msg = evvetiaTranslate.GetString("S2_Label_ActivityConvertSuccess");
            }
            _promoteCodeWindow.SetErrorTip(msg);
            if (coupons != null && coupons.Count > 0)
            {
                ShowNewCouponWindow(Coupon_NewCouponWindow.BonusType.ConvertBonus, coupons);
            }
        }

        /// <summary>
        /// An empty or null message falls back to the generic convert failure text.
        /// </summary>
        public void OnActivityConvertError(string msg)
        {
            if (StringEx.IsNullOrEmpty(msg))
            {
                msg = evvetiaTranslate.GetString("S2_Label_ActivityConvertFailure");
            }
            _promoteCodeWindow.SetErrorTip(msg);
        }
        #endregion
        #region InviteFriendPage
        /// <summary>
        /// Makes the invite-friend panel visible inside the character page.
        /// </summary>
        public void ShowInviteFriendWindow()
        {
            _mainWindow.Page_Character.Page_InviteFriend.Visibility = Visibility.Visible;
        }
        #endregion

        #region MessageData
        /// <summary>
        /// Hands the messages for the user to the controller to store.
        /// </summary>
        public void SetMessageData(long userId, List<EvvetiaMessageQueryResponseTable.Message> systemMessages, List<EvvetiaMessageQueryResponseTable.Message> privateMessages)
        {
            _controller.SetMessageData(userId, systemMessages, privateMessages);
        }

        /// <summary>
        /// Reads stored messages for a user through the ref parameters; the boolean comes from the
        /// controller.
        /// </summary>
        public bool GetMessageData(ref long userId, ref List<EvvetiaMessageQueryResponseTable.Message> systemMessages, ref List<EvvetiaMessageQueryResponseTable.Message> privateMessages)
        {
            return _controller.GetMessageData(ref userId, ref systemMessages, ref privateMessages);
        }
        #endregion
        /// <summary>
        /// Makes sure a login table exists, then logs in as a visitor when not logged in, or marks
        /// the existing login with the visitor-login flag.
        /// </summary>
        private void CheckVisitorLogin()
        {
            if (MyMainViewModel.Instance.VpnLoginTable == null)
            {
                MyMainViewModel.Instance.VpnLoginTable = new IneVpnLoginTable();
            }
            if (!IneVpnLoginTable.isLogin(MyMainViewModel.Instance.VpnLoginTable))
            {
                _userManagerController.LoginToEvvetiaVisitor();
            }
            else
            {
                MyMainViewModel.Instance.VpnLoginTable.evvetiaVisitorLogin = true;
            }
        }

        /// <summary>
        /// Marshalled; sets the opacity of the disconnect label on the home page.
        /// </summary>
        public void SetDisconnectButtonOpacity(double op)
        {
            Application.Current.Dispatcher?.Invoke(new Action(delegate
            {
                if (Application.Current == null)
                    return;
                if (Application.Current.Dispatcher == null)
                    return;
                _mainWindow.Page_Home.CenterPanel.label_disconnect.Opacity = op;
            }));
        }

        #region  Full version client
        /// <summary>
        /// Rebinds and shows the full-version info window.
        /// </summary>
        public void ShowFullVersionInfo()
        {
            _mainWindow.FullVersionWindow.UpdateBindings();
            _mainWindow.FullVersionWindow.Visibility = Visibility.Visible;
        }
        #endregion

        #region Order Id
        /// <summary>
        /// The order id accessors below pass straight through to the controller; CheckVipAuthority
        /// queries only while no VIP order id is stored.
        /// </summary>
        public void SetFreeOrderId(string orderId)
        {
            _controller.SetFreeOrderId(orderId);
        }

        public string GetFreeOrderId()
        {
            return _controller.GetFreeOrderId();
        }

        public void SetVipOrderId(string orderId)
        {
            _controller.SetVipOrderId(orderId);
        }

        public string GetVipOrderId()
        {
            return _controller.GetVipOrderId();
        }
        #endregion

        /// <summary>
        /// Rebinds the debug log window.
        /// </summary>
        private void UpdateDebugLogWindowBindings()
        {
            _debugLogWindow.UpdateBindings();
        }
    }
}
