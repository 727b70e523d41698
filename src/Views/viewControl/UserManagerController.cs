/*
 * Runs account login as a small state machine that sets _loginStatus and then hands a request to
 * UserLoginManager, with this object as the receiver. Login, authority and refresh replies are
 * moved onto the UI thread with Dispatcher.Invoke. OnLoggingResult then picks a handler from the
 * current _loginStatus, so the status must be set before each request goes out. A reply with
 * status 1 or 119 counts as success: it rebuilds MyMainViewModel.Instance.VpnLoginTable through
 * UpdateLoginTable and moves the status to a Done value, which leads to LoginSucceed. Other
 * replies move it to a Failed value and show a message box. State shared with the rest of the app
 * lives in the MyMainViewModel and MainViewController singletons.
 */
using System;
using System.Net.Http;
using System.Windows;
using System.Windows.Media.Imaging;
using cc.brirazo.evvetia.Controller;
using cc.brirazo.evvetia.Models;
using cc.brirazo.evvetia.Myga;
using cc.brirazo.evvetia.Localization;
using cc.brirazo.evvetia.Util;
using cc.brirazo.evvetia.Controller.evvetia;
using Newtonsoft.Json;
using cc.brirazo.evvetia.Views.Update;
using System.Collections.Generic;
using cc.brirazo.evvetia.Controller.evvetia.login;
using cc.brirazo.evvetia.Advertise;
using BrirazoTutorDataSdk;

namespace cc.brirazo.evvetia.Views.viewControl
{
    /// <summary>
    /// Implements the three receiver interfaces so UserLoginManager can call back into it. A single
    /// instance holds one _loginStatus, so if requests overlap, whichever set the status last
    /// decides how the next reply is routed.
    /// </summary>
    internal class UserManagerController : GetAuthorityResultReceiver, HttpDnsManagerResultReceiver, LoginBarcodeManagerResultReceiver
    {
        /// <summary>
        /// Receives the finished login table through SetLoginTable, and supplies the current
        /// configuration's first-time flag for failure tracking.
        /// </summary>
        private ShadowsocksController _controller;
        /// <summary>
        /// Current step of the login flow. A reply is routed on it, then it moves to Done or Failed
        /// and picks the failure title. It starts at None (0), and OnLoggingResult drops replies in
        /// that state.
        /// </summary>
        private LoginStatus _loginStatus;

        private HttpClient _httpClient;
        private CheckingUpdateWindow _evvetiaWaitingBox;

        /// <summary>
        /// Sends every request. Results come back through this class's receiver methods, or through
        /// the lambdas passed in QueryFreeAuthority and QueryVipAuthority.
        /// </summary>
        private UserLoginManager _loginManager;

        /// <summary>
        /// True only while a guest login is in flight. Once it completes, the status becomes
        /// LoggingToinvpnDone or LoggingToinvpnFailed, so this reads false again.
        /// </summary>
        public bool IsLoginToVisitor
        {
            get { return _loginStatus == LoginStatus.LoggingToEvvetiaVisitor; }
        }

        /// <summary>
        /// Requests can be sent as soon as this returns, because no other setup method has to be
        /// called first.
        /// </summary>
        public UserManagerController(ShadowsocksController controller)
        {
            _controller = controller;
            _httpClient = new HttpClient();
            _loginManager = new UserLoginManager();
        }

        /// <summary>
        /// Progress is shown as an animation on the main view. OnLoggingDone and OnLoggingError
        /// stop it through CloseWaitingBox.
        /// </summary>
        private void ShowWaitingBox()
        {
            MainViewController.Instance.StartLoginAnimation();
        }

        private void CloseWaitingBox()
        {
            MainViewController.Instance.StopLoginAnimation();
        }

        /// <summary>
        /// The evvetia, Ine11 and Ine12 steps each have in-progress, Failed and Done values. The
        /// guest login has only an in-progress value and reuses the evvetia Done and Failed values.
        /// No method here sets LoggingToIne11; only the toggle and text methods handle it.
        /// </summary>
        private enum LoginStatus
        {
            None = 0,
            LoggingToinvpn,
            LoggingToinvpnFailed,
            LoggingToinvpnDone,
            LoggingToIne11,
            LoggingToIne11Failed,
            LoggingToIne11Done,
            LoggingToIne12,
            LoggingToIne12Failed,
            LoggingToIne12Done,
            LoggingToEvvetiaVisitor,
        }

        /// <summary>
        /// The credentials come from LoginUserid and LoginPassword as they stand in
        /// MyMainViewModel. The status is set inside LoginToinvpn before the animation starts.
        /// </summary>
        public void Login(string loginJumpUrl)
        {
            LoginToinvpn(loginJumpUrl);
            ShowWaitingBox();
        }

        public void Refresh(bool closeVipChargeWindow, bool bGetLinesAfterRefresh, bool force)
        {
            // A refresh is sent when a login table with a non-empty openId exists, or whenever
            // force is true. Its reply arrives through one of the OnRefreshResult callbacks along
            // with bGetLinesAfterRefresh.
            if (MyMainViewModel.Instance.VpnLoginTable != null && !MyMainViewModel.Instance.VpnLoginTable.openId.IsNullOrEmpty() | force)
            {
                _loginManager.Refresh(MyMainViewModel.Instance.VpnLoginTable.userId.ToString() , MyMainViewModel.Instance.VpnLoginTable.evvetiaToken, this, closeVipChargeWindow, bGetLinesAfterRefresh);
            }
        }

        public void Logout()
        {
            // The request goes out only when a login table has a non-zero userId and a non-null
            // token. Otherwise nothing happens, and local login state is not reset either.
            if (MyMainViewModel.Instance.VpnLoginTable != null && MyMainViewModel.Instance.VpnLoginTable.userId != 0 && MyMainViewModel.Instance.VpnLoginTable.evvetiaToken != null)
            {
                _loginManager.Logout(MyMainViewModel.Instance.VpnLoginTable.userId.ToString() , MyMainViewModel.Instance.VpnLoginTable.evvetiaToken, this);
            }
        }
        /// <summary>
        /// The reply body is not parsed. It is tracked with a fixed status of "1", and local state
        /// is reset whatever the server answered. This callback runs on the calling thread, without
        /// the Dispatcher hop the login callbacks use.
        /// </summary>
        public void OnLogoutResult(UserActionData userActionData, string result)
        {
            TDSClient.Instance.trackApiRequest("ApiRequest", userActionData.pathAction, 1.ToString(), result, Convert.ToInt64(userActionData.msDelay), MainViewController.Instance.IsFirstTime());

            MyMainViewModel.Instance.VpnLoginTable.evvetiaLogin = false;
            // The connection token returns to the same literal that UpdateLoginTable uses for a
            // fresh table, and the VIP order id is cleared.
            MyMainViewModel.Instance.VpnLoginTable.token = "wintoken";
            MainViewController.Instance.SetVipOrderId("");

            // When evvetiaVisitorBound is set, a new guest account is generated before the guest
            // login below runs with those table fields.
            if (MyMainViewModel.Instance.VpnLoginTable.evvetiaVisitorBound)
            {
                MyMainViewModel.Instance.VpnLoginTable.RegenerateVisitorAccount();
            }

            LoginToEvvetiaVisitor();
        }

        /// <summary>
        /// Login replies and authority replies both go to OnLoggingResult, which tells them apart
        /// only by _loginStatus, so both must be handled on the UI thread in the order they arrive.
        /// </summary>
        public void OnLoginResult(UserActionData userActionData, string result)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                OnLoggingResult(userActionData, result);
            });
        }

        public void OnGetAuthorityResult(UserActionData userActionData, string result)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                OnLoggingResult(userActionData, result);
            });
        }

        public void OnRefreshResult(UserActionData userActionData, string result, bool bGetLinesAfterRefresh)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                // The same handler as OnRefreshResultMayCloseVipChargeWindow, except that it
                // passes false for closeVipChargeWindow.
                HandleRefreshResult(userActionData, result, false, bGetLinesAfterRefresh);
            });
        }

        public void OnRefreshResultMayCloseVipChargeWindow(UserActionData userActionData, string result, bool bGetLinesAfterRefresh)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                HandleRefreshResult(userActionData, result, true, bGetLinesAfterRefresh);
            });
        }

        private void LoginToinvpn(string loginJumpUrl)
        {
            _loginStatus = LoginStatus.LoggingToinvpn;
            // Sends the stored user credentials together with the device MAC and UUID. The reply
            // comes back through OnLoginResult and, with this status, reaches HandleEvvetiaResult.
            _loginManager.Login(MyMainViewModel.Instance.LoginUserid, MyMainViewModel.Instance.LoginPassword, GaManager.Instance.UsingMac, GaManager.Instance.UsingUUID,this);
        }

        /// <summary>
        /// A failed guest login registers the guest account instead of showing an error (see
        /// HandleEvvetiaResult). The credentials are copied into LoginUserid/LoginPassword so
        /// LoginSucceed can carry them over as the connection credentials.
        /// </summary>
        public void LoginToEvvetiaVisitor()
        {
            // While this status holds, IsLoginToVisitor is true. On success, ToggleDoneStatus maps
            // it to LoggingToinvpnDone and sets evvetiaVisitorLogin on the new table.
            _loginStatus = LoginStatus.LoggingToEvvetiaVisitor;

            MyMainViewModel.Instance.LoginUserid = MyMainViewModel.Instance.VpnLoginTable.evvetiaVisitorAccount;
            MyMainViewModel.Instance.LoginPassword = MyMainViewModel.Instance.VpnLoginTable.evvetiaVisitorPassword;

            _loginManager.Login(MyMainViewModel.Instance.VpnLoginTable.evvetiaVisitorAccount, MyMainViewModel.Instance.VpnLoginTable.evvetiaVisitorPassword, GaManager.Instance.UsingMac, GaManager.Instance.UsingUUID, this);
        }

        /// <summary>
        /// This uses the guest credentials but the ordinary LoggingToinvpn status. A failure shows
        /// an error instead of registering, and a success does not set evvetiaVisitorLogin.
        /// </summary>
        public void LoginToEvvetiaVisitorForOnce()
        {
            _loginStatus = LoginStatus.LoggingToinvpn;

            MyMainViewModel.Instance.LoginUserid = MyMainViewModel.Instance.VpnLoginTable.evvetiaVisitorAccount;
            MyMainViewModel.Instance.LoginPassword = MyMainViewModel.Instance.VpnLoginTable.evvetiaVisitorPassword;
                                
            _loginManager.Login(MyMainViewModel.Instance.VpnLoginTable.evvetiaVisitorAccount, MyMainViewModel.Instance.VpnLoginTable.evvetiaVisitorPassword, GaManager.Instance.UsingMac, GaManager.Instance.UsingUUID, this);
        }

        /// <summary>
        /// A VIP user goes on to the authority step. Anyone else finishes at once: the session
        /// token becomes the connection token, the table is pushed to the controller, and
        /// LoginSucceed(1) runs without changing _loginStatus or stopping the animation.
        /// </summary>
        public void CheckVipAndLoginToIne12()
        {
            if (MyMainViewModel.Instance.IsInVip)
            {
                LoginToIne12();
                return;
            }
            else
            {
                MyMainViewModel.Instance.VpnLoginTable.token = MyMainViewModel.Instance.VpnLoginTable.evvetiaToken;
                _controller.SetLoginTable(MyMainViewModel.Instance.VpnLoginTable);
                LoginSucceed(1);
            }
        }

        private void LoginToIne12()
        {
            _loginStatus = LoginStatus.LoggingToIne12;
            // The reply arrives through OnGetAuthorityResult and, with this status, lands in
            // HandleIne12Result.
            _loginManager.GetAuthority(MyMainViewModel.Instance.VpnLoginTable.evvetiaToken, MyMainViewModel.Instance.VpnLoginTable.userId, this);
        }

        /// <summary>
        /// Copies the login credentials into the connection credentials. After a barcode login
        /// LoginUserid has been set to null, so ConnectionUserid becomes null too. It must run
        /// after UpdateLoginTable, because it writes evvetiaLogin onto whichever table is current.
        /// </summary>
        private void LoginSucceed(int code)
        {
            MyMainViewModel.Instance.ConnectionUserid = MyMainViewModel.Instance.LoginUserid;
            MyMainViewModel.Instance.ConnectionPasword = MyMainViewModel.Instance.LoginPassword;

            // 已登录vpn
            MyMainViewModel.Instance.VpnLoginTable.evvetiaLogin = true;
            MainViewController.Instance.OnEvvetiaLoginSucceed(code);
        }

        private void OnLoggingResult(UserActionData userActionData, string strResult)
        {
            // Replies that arrive in any other state are dropped without feedback: None, any Done
            // or Failed value, or LoggingToIne11.
            switch (_loginStatus)
            {
                case LoginStatus.LoggingToinvpn:
                case LoginStatus.LoggingToEvvetiaVisitor:
                    HandleEvvetiaResult(userActionData, strResult);
                    break;
                case LoginStatus.LoggingToIne12:
                    HandleIne12Result(userActionData, strResult);
                    break;
            }
        }

        private void HandleRefreshResult(UserActionData userActionData, string strResult, bool closeVipChargeWindow, bool bGetLinesAfterRefresh)
        {
            // An empty reply starts a network probe tagged "Refresh" and leaves the login table
            // untouched. An exception while parsing or handling is caught and ignored, which also
            // keeps the current table.
            if (strResult.IsNullOrEmpty())
            {
                MainViewController.Instance.StartProbeBaiduAndBrirazo($"Refresh");

                return;
            }

            try
            {
                var result = JsonConvert.DeserializeObject<EvvetiaLoginResponseTable>(strResult);
                if (result != null)
                {
                    TDSClient.Instance.trackApiRequest("ApiRequest", userActionData.pathAction, result.status.ToString(), strResult, Convert.ToInt64(userActionData.msDelay), MainViewController.Instance.IsFirstTime());

                    // The server's msg is shown for every status, success or failure, before the
                    // status is checked.
                    if (!result.msg.IsNullOrEmpty())
                    {
                        MainViewController.Instance.SendEvent_AlertWords(result.msg);
                    }

                    // 1 and 119 both count as success here, but unlike the login paths, a refresh
                    // does not set NewbieResponse for 119.
                    if (result.status != 1 && result.status != 119)
                    {
                        CaltarenBigDataManager.Instance.ProbeEvent($"Refresh", result.status.ToString(), strResult);

                        // -5 forces a logout. Every other failure code is only reported through
                        // ProbeEvent.
                        if (result.status == -5)
                        {
                            MainViewController.Instance.ForceLogout();
                        }
                    }
                    else
                    {
                        // A refresh writes evvetiaLogin = true directly, while the login paths pass
                        // false and leave it to LoginSucceed.
                        UpdateLoginTable(result, true);
                        MainViewController.Instance.CheckPayExtraAndResourceInternal(false);
                        MainViewController.Instance.UpdateUserProfileBindings();

                        // OnEvvetiaRefreshSucceed is reached only when the caller asked for it
                        // through bGetLinesAfterRefresh. The table update and profile bindings
                        // above run either way.
                        if (bGetLinesAfterRefresh)
                        {
                            MainViewController.Instance.OnEvvetiaRefreshSucceed(result.status);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        private void HandleEvvetiaResult(UserActionData userActionData,  string strResult)
        {
            // Local error codes for this handler: -710 for an empty reply, -711 when JSON parses
            // to null, -712 for any exception. All of them go through OnLoggingError(int), which
            // also starts a probe.
            if (strResult.IsNullOrEmpty())
            {
                OnLoggingError(-710);
                return;
            }

            try
            {
                EvvetiaLoginResponseTable result = JsonConvert.DeserializeObject<EvvetiaLoginResponseTable>(strResult);

                if (result == null)
                {
                    OnLoggingError(-711);
                }
                else
                {
                    if (!result.msg.IsNullOrEmpty())
                    {
                        MainViewController.Instance.SendEvent_AlertWords(result.msg);
                    }
                    TDSClient.Instance.trackApiRequest("ApiRequest", userActionData.pathAction, result.status.ToString(), strResult, Convert.ToInt64(userActionData.msDelay), MainViewController.Instance.IsFirstTime());

                    if (result.status != 1 && result.status != 119)
                    {
                        // The registration result goes to UserAccountController.Instance, not to
                        // this object. The animation keeps running and _loginStatus stays
                        // LoggingToEvvetiaVisitor on this path.
                        if (_loginStatus == LoginStatus.LoggingToEvvetiaVisitor)
                        {
                            // visitor login fail register.
                            _loginManager.Register(MyMainViewModel.Instance.VpnLoginTable.evvetiaVisitorAccount, MyMainViewModel.Instance.VpnLoginTable.evvetiaVisitorPassword, "", 4, UserAccountController.Instance);
                        }
                        else
                        {
                            // The server's own msg and status are passed on. That lets
                            // OnLoggingError handle -5 and -12 with the re-login dialog, while
                            // other codes get a plain message.
                            MyMainViewModel.Instance.VpnLoginTable.evvetiaLogin = false;
                            CaltarenBigDataManager.Instance.ProbeEvent($"login", result.status.ToString(), strResult);
                            OnLoggingError(result.msg,result.status);
                        }
                    }
                    else
                    {
                        // 119 is a success that also marks the account as new, which refreshes the
                        // server pop-up advertisement.
                        if (result.status == 119)
                        {
                            MyMainViewModel.Instance.NewbieResponse = true;
                            AdvertiseManager.Instance.UpdateServerPopAdvertise();
                        }

                        UpdateLoginTable(result,false);

                        // Must follow UpdateLoginTable. OnLoggingDone reaches LoginSucceed, which
                        // sets evvetiaLogin on the newly assigned table, and for a guest login
                        // ToggleDoneStatus also writes evvetiaVisitorLogin there.
                        OnLoggingDone(result.status);

                        // CheckVisitor decides on the table just built, so coupons are loaded only
                        // for non-guest accounts.
                        if (!IneVpnLoginTable.CheckVisitor(MyMainViewModel.Instance.VpnLoginTable))
                        {
                            MainViewController.Instance.LoadCoupons();
                        }
                    }
                }
            }
            catch (Exception)
            {
                OnLoggingError(-712);
            }
        }

        /// <summary>
        /// Builds a new table instead of editing the current one. Server times are Unix epoch
        /// milliseconds converted to local time: for example, a vipEndTime of 86400000 becomes
        /// 1970-01-02 00:00 UTC, then shifted into the local zone. evvetiaVipDuration keeps the raw
        /// end-time milliseconds.
        /// </summary>
        private static void UpdateLoginTable(EvvetiaLoginResponseTable values, bool loginValue)
        {
            DateTime dateTimeOffset = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            DateTime vip_utc = dateTimeOffset.AddMilliseconds(Convert.ToInt64(values.fields.vipStartTime)); ;
            DateTime vipEnd_utc = dateTimeOffset.AddMilliseconds(Convert.ToInt64(values.fields.vipEndTime));

            TimeZoneInfo tz = TimeZoneInfo.Local;
            var tVipStart_local = TimeZoneInfo.ConvertTimeFromUtc(vip_utc, tz);
            var tVipEnd_local = TimeZoneInfo.ConvertTimeFromUtc(vipEnd_utc, tz);

            var newLoginTable = new IneVpnLoginTable()
            {
                token = "wintoken",
                evvetiaLogin = loginValue,
                orderId = "",
                evvetiaToken = values.fields.token,
                openId = values.fields.openId,
                loginType = values.fields.loginType,
                userId = values.fields.userId,
                lastConnectionTime = values.fields.lastConnectionTime ?? "",
                lastCheckInTime = values.fields.lastCheckInTime ?? "",
                smsPhone = values.fields.smsPhone ?? "",
                isVip = values.fields.isVip,
                vipStartTime = tVipStart_local,
                vipEndTime = tVipEnd_local,
                evvetiaVipDuration = Convert.ToInt64(values.fields.vipEndTime)
            };

            // Each group matches at most one branch, tried in this order. "svip" is matched
            // case-sensitively, while "_con_" and "_common" are matched after lowercasing, so
            // "Plan_CON_A" sets customer times. When several groups match the same branch, the
            // last one's times win.
            if (values.fields.vipGroups != null)
            {
                foreach (var vipGroup in values.fields.vipGroups)
                {
                    // svip -> vip -> ondemond -> common
                    if (vipGroup.groupName.Contains("svip"))
                    {
                        newLoginTable.isSVip = true;

                        DateTime svip_start_utc = dateTimeOffset.AddMilliseconds(Convert.ToInt64(vipGroup.start));
                        DateTime svip_end_utc = dateTimeOffset.AddMilliseconds(Convert.ToInt64(vipGroup.end));
                        newLoginTable.svipStartTime = TimeZoneInfo.ConvertTimeFromUtc(svip_start_utc, tz);
                        newLoginTable.svipEndTime = TimeZoneInfo.ConvertTimeFromUtc(svip_end_utc, tz); ;
                    }
                    else if (vipGroup.groupName.ToLower().Contains("_con_"))
                    {
                        // ondemond
                        newLoginTable.isCustomer = true;
                        DateTime customerstart_utc = dateTimeOffset.AddMilliseconds(Convert.ToInt64(vipGroup.start));
                        DateTime customerend_utc = dateTimeOffset.AddMilliseconds(Convert.ToInt64(vipGroup.end));
                        newLoginTable.customerStartTime = TimeZoneInfo.ConvertTimeFromUtc(customerstart_utc, tz);
                        newLoginTable.customerEndTime = TimeZoneInfo.ConvertTimeFromUtc(customerend_utc, tz); ;
                    }
                    else if(vipGroup.groupName.ToLower().Contains("_common"))
                    {
                        newLoginTable.isVisitor = true;
                    }
                }
            }

            // Copies fields the server reply does not carry from the previous table: connection
            // token, order id and the guest account details. This overrides the defaults set in
            // the initializer above.
            if (MyMainViewModel.Instance.VpnLoginTable != null)
            {
                newLoginTable.token = MyMainViewModel.Instance.VpnLoginTable.token;
                newLoginTable.orderId = MyMainViewModel.Instance.VpnLoginTable.orderId;
                newLoginTable.evvetiaVisitorAccount = MyMainViewModel.Instance.VpnLoginTable.evvetiaVisitorAccount;
                newLoginTable.evvetiaVisitorBound = MyMainViewModel.Instance.VpnLoginTable.evvetiaVisitorBound;
                newLoginTable.evvetiaVisitorLogin = MyMainViewModel.Instance.VpnLoginTable.evvetiaVisitorLogin;
            }

            // When the server sends no openId, the login user id is used instead. Refresh checks
            // openId before it will send a request without force.
            if(newLoginTable.openId.IsNullOrEmpty())
            {
                newLoginTable.openId = MyMainViewModel.Instance.LoginUserid;
            }

            // Replaces the whole table. Any field of the previous table not copied above is gone
            // from this point on.
            MyMainViewModel.Instance.VpnLoginTable = newLoginTable;

            // The VIP authority check runs only for non-guest tables, as decided by CheckVisitor.
            if (!IneVpnLoginTable.CheckVisitor(MyMainViewModel.Instance.VpnLoginTable))
            {
                MainViewController.Instance.CheckVipAuthority();
            }
        }

        private void HandleIne12Result(UserActionData userActionData, string strResult)
        {
            // Local error codes for this handler: -713 for an empty reply, -714 for a null parse,
            // -715 when there is no login table, -716 for any exception.
            if (strResult.IsNullOrEmpty())
            {
                OnLoggingError(-713);
                return;
            }

            try
            {
                EvvetiaGetAuthorityResponseTable result = JsonConvert.DeserializeObject<EvvetiaGetAuthorityResponseTable>(strResult);
                if (result == null)
                {
                    OnLoggingError(-714);
                }
                else
                {
                    if (!result.msg.IsNullOrEmpty())
                    {
                        MainViewController.Instance.SendEvent_AlertWords(result.msg);
                    }

                    TDSClient.Instance.trackApiRequest("ApiRequest", userActionData.pathAction, result.status.ToString(), strResult, Convert.ToInt64(userActionData.msDelay), MainViewController.Instance.IsFirstTime());

                    // A failed authority step stops the tunnel and shows a proxy-node message for
                    // 3035, or a retry message containing the status otherwise. It then refreshes
                    // the login without forcing it.
                    if (result.status != 1 && result.status != 119)
                    {
                        CaltarenBigDataManager.Instance.ProbeEvent($"Ine12", result.status.ToString(), strResult);
                        MainViewController.Instance.StopTunnel(true, false);
                        if(result.status == 3035)
                        {
                            evvetiaMessageBox.Show(evvetiaTranslate.GetString("S_Label_ProxyNodeError"));
                        }
                        else
                        {
                            evvetiaMessageBox.Show(string.Format(evvetiaTranslate.GetString("S2_Label_VIPInfoExpiredAndRetry"), result.status));
                        }

                        MainViewController.Instance.RefreshUserLogin(false, false, false);
                    }
                    else
                    {
                        // The authority token and order are written onto the existing table, so
                        // one must already exist from an earlier login.
                        if (MyMainViewModel.Instance.VpnLoginTable == null)
                        {
                            OnLoggingError(-715);
                            return;
                        }

                        // 成功dadada
                        MyMainViewModel.Instance.VpnLoginTable.token = result.fields.token;
                        MyMainViewModel.Instance.VpnLoginTable.orderId = result.fields.cpOrderNo;

                        // The table is pushed to the controller with the new token and order id
                        // before OnLoggingDone, which moves LoggingToIne12 to Done and calls
                        // LoginSucceed.
                        _controller.SetLoginTable(MyMainViewModel.Instance.VpnLoginTable);
                        OnLoggingDone(result.status);
                    }
                }
            }
            catch (Exception)
            {
                OnLoggingError(-716);
            }
        }

        private void OnLoggingDone(int code)
        {
            // Stops the animation, then advances the status. ToggleDoneStatus decides whether
            // LoginSucceed runs.
            CloseWaitingBox();
            ToggleDoneStatus(code);
        }

        /// <summary>
        /// ToggleFailStatus runs before the message, so GetLogFailString sees the Failed value. For
        /// example, an empty message with code -710 becomes the translated "log fail" title
        /// followed by "(-710)". That text is tracked with login_type fixed to "email".
        /// </summary>
        private void OnLoggingError(string errorMessage, int code)
        {
            MainViewController.Instance.EnableLoginButton();
            CloseWaitingBox();
            ToggleFailStatus();

            if (errorMessage.IsNullOrEmpty())
            {
                errorMessage = evvetiaTranslate.GetString("S_Title_LogFail");
            }
            errorMessage += "(" + code.ToString() + ")";
            System.Collections.Generic.Dictionary<string, object> trackParameter = new System.Collections.Generic.Dictionary<string, object>();
            trackParameter.Add("mac", GaManager.Instance.UsingMac);
            trackParameter.Add("login_type", "email");
            trackParameter.Add("status", code);
            trackParameter.Add("msg", errorMessage);
            TDSClient.Instance.track("UserLogin", "track", trackParameter, _controller.GetCurrentConfiguration().evvetia_isFirstTime);


            // Codes -5 and -12 replace the text with a token message and offer a re-login dialog.
            // Only a Yes answer starts a new login command.
            if (code == -5 || code == -12)        {
                if (code == -5)
                {
                    errorMessage = evvetiaTranslate.GetString("S_Label_TokenNotExist");
                }
                else if (code == -12)
                {
                    errorMessage = evvetiaTranslate.GetString("S_Label_TokenError");
                }

                if (evvetiaMessageBox.Show(errorMessage, evvetiaTranslate.GetString("S_Title_OfflineNote"), MessageBoxButton.YesNo, showCustomerEvvetiaMessageBox:false, yesButtonContent: evvetiaTranslate.GetString("S_Button_Relogin"), noButtonContent: evvetiaTranslate.GetString("S_Button_No"),yesButtonLabelStyle:true,noButtonLabelStyle:true) == MessageBoxResult.Yes)
                {
                    MainViewController.Instance.OnEvvetiaLoginCommand(true, null, true);
                }
            }
            else
            {
                evvetiaMessageBox.Show(errorMessage, GetLogFailString());
            }
        }

        /// <summary>
        /// Used for locally detected failures. The probe tag includes the code, for example
        /// "Logging-712", before the common error path runs with the translated fail title.
        /// </summary>
        private void OnLoggingError(int code)
        {
            MainViewController.Instance.StartProbeBaiduAndBrirazo($"Logging{code}");

            OnLoggingError(evvetiaTranslate.GetString("S_Title_LogFail"),code);
        }

        /// <summary>
        /// Only the evvetia and Ine12 Done states count as a completed login.
        /// </summary>
        private void JumpOnDone(int code)
        {
            switch (_loginStatus)
            {
                // Any status that is already LoggingToinvpnDone also reaches LoginSucceed here,
                // even if ToggleDoneStatus did not change it.
                case LoginStatus.LoggingToinvpnDone:
                    LoginSucceed(code);
                    break;
                case LoginStatus.LoggingToIne12Done:
                    LoginSucceed(code);
                    break;
            }
        }

        /// <summary>
        /// The guest status maps to the evvetia Done value, so JumpOnDone treats it as a finished
        /// login. The evvetiaVisitorLogin write relies on UpdateLoginTable having just assigned
        /// VpnLoginTable. Statuses not listed stay unchanged.
        /// </summary>
        private void ToggleDoneStatus(int code)
        {
            switch (_loginStatus)
            {
                case LoginStatus.LoggingToinvpn:
                    _loginStatus = LoginStatus.LoggingToinvpnDone;
                    break;
                case LoginStatus.LoggingToEvvetiaVisitor:
                    _loginStatus = LoginStatus.LoggingToinvpnDone;
                    MyMainViewModel.Instance.VpnLoginTable.evvetiaVisitorLogin = true;
                    break;
                case LoginStatus.LoggingToIne11:
                    _loginStatus = LoginStatus.LoggingToIne11Done;
                    break;
                case LoginStatus.LoggingToIne12:
                    _loginStatus = LoginStatus.LoggingToIne12Done;
                    break;
            }
            JumpOnDone(code);
        }

        /// <summary>
        /// The guest status shares the evvetia Failed value. Done, Failed and None values are left
        /// unchanged.
        /// </summary>
        private void ToggleFailStatus()
        {
            switch (_loginStatus)
            {
                case LoginStatus.LoggingToinvpn:
                case LoginStatus.LoggingToEvvetiaVisitor:
                    _loginStatus = LoginStatus.LoggingToinvpnFailed;
                    break;
                case LoginStatus.LoggingToIne11:
                    _loginStatus = LoginStatus.LoggingToIne11Failed;
                    break;
                case LoginStatus.LoggingToIne12:
                    _loginStatus = LoginStatus.LoggingToIne12Failed;
                    break;
            }
        }

        /// <summary>
        /// Chooses the message-box title from the step that failed. Both the in-progress and Failed
        /// values are accepted, because this runs after ToggleFailStatus. The Ine11 text comes from
        /// the resource class rather than the translator.
        /// </summary>
        private string GetLogFailString()
        {
            switch (_loginStatus)
            {
                case LoginStatus.LoggingToinvpn:
                case LoginStatus.LoggingToinvpnFailed:
                case LoginStatus.LoggingToEvvetiaVisitor:
                    return evvetiaTranslate.GetString("S_Label_LoginvpnFail");

                case LoginStatus.LoggingToIne11:
                case LoginStatus.LoggingToIne11Failed:
                    return Resource1.S_Label_LogIne11Fail;

                case LoginStatus.LoggingToIne12:
                case LoginStatus.LoggingToIne12Failed:
                    return evvetiaTranslate.GetString("S_Label_LogIne12Fail");

                default:
                    return evvetiaTranslate.GetString("S_Title_LogFail");
            }
        }

        private string GetLogNewbieString()
        {
            return evvetiaTranslate.GetString("S_Title_LogNewbie");
        }

        public void GetServerHttpDns()
        {
            // The reply arrives through OnHttpDnsResult.
            _loginManager.HttpDns(this);
        }

        public void OnHttpDnsResult(UserActionData userActionData, string strResult)
        {
            // Only status 1 with a non-empty ip updates the main view. An empty reply, any other
            // status or a parse exception leaves everything unchanged. This callback is not moved
            // onto the UI thread.
            if (!strResult.IsNullOrEmpty())
            {
                try
                {
                    var result = JsonConvert.DeserializeObject<EvvetiaHttpDnsResponseTable>(strResult);
                    if (result != null)
                    {
                        TDSClient.Instance.trackApiRequest("ApiRequest", userActionData.pathAction, result.status.ToString(), strResult, Convert.ToInt64(userActionData.msDelay), MainViewController.Instance.IsFirstTime());

                        if (result.status == 1 && !result.fields.ip.IsNullOrEmpty())
                        {
                            MainViewController.Instance.SetHttpDnsResult(result.fields.ip);
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        public void GetLoginBarcode()
        {
            // Asks for a login QR code for this device MAC and UUID. The reply arrives through
            // OnLoginBarcodeResult.
            _loginManager.GetLoginBarcode(GaManager.Instance.UsingMac, GaManager.Instance.UsingUUID, this);
        }

        public void QueryLoginBarcodeResult(string tag)
        {
            // Polls whether the code identified by tag has been scanned. The reply arrives through
            // OnBarcodeLoginResult.
            _loginManager.QueryBarcodeLoginResult(tag, this);
        }

        public void OnLoginBarcodeResult(UserActionData userActionData, string result)
        {
            // If JSON parses to null, reading status throws and the catch below reports failure.
            // If fields are present but status is not 1, nothing is reported.
            if (result.IsNullOrEmpty())
            {
                MainViewController.Instance.OnLoginBarcodeFailed();
                return;
            }

            try
            {
                var loginBarcodeTable = JsonConvert.DeserializeObject<EvvetiaLoginBarcodeResponseTable>(result);

                TDSClient.Instance.trackApiRequest("ApiRequest", userActionData.pathAction, loginBarcodeTable.status.ToString(), result, Convert.ToInt64(userActionData.msDelay), MainViewController.Instance.IsFirstTime());

                if (loginBarcodeTable.fields == null)
                {
                    MainViewController.Instance.OnLoginBarcodeFailed();
                }
                else
                {
                    if (1 == loginBarcodeTable.status)
                    {
                        // qrcode holds base64 image bytes. expire is milliseconds from now, so
                        // 120000 means two minutes after this reply was handled.
                        BitmapImage image = Utils.CreateBitmapImage(Convert.FromBase64String(loginBarcodeTable.fields.qrcode));
                        DateTime expireTimeStamp = DateTime.Now.AddMilliseconds(loginBarcodeTable.fields.expire);
                        DateTime localTime = expireTimeStamp.ToLocalTime();
                        string tag = loginBarcodeTable.fields.tag;
                        MainViewController.Instance.OnLoginBarcodeSucceed(image, localTime, tag);
                    }
                }

            }
            catch (Exception)
            {
                MainViewController.Instance.OnLoginBarcodeFailed();
            }
        }

        public void OnBarcodeLoginResult(UserActionData userActionData, string result)
        {
            // An empty reply, missing fields, or a status other than 1 or 119 leaves all state
            // unchanged, and so does any exception.
            if (!result.IsNullOrEmpty())
            {
                try
                {
                    var loginResult = JsonConvert.DeserializeObject<EvvetiaLoginResponseTable>(result);

                    TDSClient.Instance.trackApiRequest("ApiRequest", userActionData.pathAction, loginResult.status.ToString(), result, Convert.ToInt64(userActionData.msDelay), MainViewController.Instance.IsFirstTime());

                    if (loginResult.fields != null)
                    {

                        if (loginResult.status == 1 || loginResult.status == 119)
                        {
                            if (loginResult.status == 119)
                            {
                                MyMainViewModel.Instance.NewbieResponse = true;
                                AdvertiseManager.Instance.UpdateServerPopAdvertise();
                            }

                            MainViewController.Instance.OnBarcodeLoginSucceed();

                            // No request set the status for this path. It is set here so
                            // OnLoggingDone maps it to LoggingToinvpnDone and reaches
                            // LoginSucceed.
                            _loginStatus = LoginStatus.LoggingToinvpn;

                            // Cleared before UpdateLoginTable and LoginSucceed, so the openId
                            // fallback and the connection user id cannot carry a previous
                            // account's id.
                            MyMainViewModel.Instance.LoginUserid = null;

                            UpdateLoginTable(loginResult,false);
                            OnLoggingDone(loginResult.status);
                            // Unlike the password login, coupons load here without the
                            // CheckVisitor test, and a login refresh follows with its third
                            // argument true.
                            MainViewController.Instance.RefreshUserLogin(false, false, true);
                            MainViewController.Instance.LoadCoupons();
                        }
                    }


                }
                catch (Exception)
                {
                }
            }
        }

        public void QueryFreeAuthority()
        {
            // The callback is a lambda and does not touch _loginStatus. authKey is decoded by
            // Test2LoginKeyDecode, parsed as a JSON object, and only its orderId key is read.
            _loginManager.GetFreeAuthority(GaManager.Instance.UsingMac, GaManager.Instance.UsingUUID, result => {
                if (result != null)
                {
                    var authResult = JsonConvert.DeserializeObject<EvvetiaAuthorityResultTable>(result);
                    if (authResult.status == 1)
                    {
                        var info = JsonConvert.DeserializeObject<Dictionary<string, object>>(Test2LoginKeyDecode.decode(authResult.fields.authKey));
                        if (info.ContainsKey("orderId"))
                        {
                            MainViewController.Instance.SetFreeOrderId(info["orderId"].ToString());
                        }
                    }
                }
            });
        }

        public void QueryVipAuthority()
        {
            // This overload takes userId before the token and a callback instead of the receiver,
            // so its reply bypasses OnGetAuthorityResult. The orderId found goes to SetVipOrderId
            // rather than SetFreeOrderId.
            _loginManager.GetAuthority(MyMainViewModel.Instance.VpnLoginTable.userId, MyMainViewModel.Instance.VpnLoginTable.evvetiaToken, result => {
                if (result != null)
                {
                    var authResult = JsonConvert.DeserializeObject<EvvetiaAuthorityResultTable>(result);
                    if (authResult.status == 1)
                    {
                        var info = JsonConvert.DeserializeObject<Dictionary<string, object>>(Test2LoginKeyDecode.decode(authResult.fields.authKey));
                        if (info.ContainsKey("orderId"))
                        {
                            MainViewController.Instance.SetVipOrderId(info["orderId"].ToString());
                        }
                    }
                }
            });
        }
    }
}
