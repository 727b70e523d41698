/*
 * Connects the account screens to the login manager. Four request methods pass the current user's
 * stored ids and token from MyMainViewModel to UserLoginManager, with this object as the receiver.
 * The result callbacks turn each JSON reply into a call on MainViewController. Every callback that
 * acts follows the same path: a null result is a failure, ParseReply screens the text, a reply
 * with a status is reported to TDSClient, and a status of 1 means success. Callers reach the
 * object through Instance, so all requests share the one login manager it holds.
 */
using System;
using System.Collections.Generic;
using cc.brirazo.evvetia.Controller.evvetia;
using cc.brirazo.evvetia.Views;
using Newtonsoft.Json;
using BrirazoTutorDataSdk;

namespace cc.brirazo.evvetia.Controller
{
    /// <summary>
    /// Receives the results of the requests it starts, because each request hands this object to
    /// the login manager as the receiver.
    /// </summary>
    class UserAccountController : UserManagerResultReceiver
    {
        /// <summary>
        /// One manager per controller; since the controller is reached through Instance, every
        /// request goes through this same manager.
        /// </summary>
        private UserLoginManager _loginManager = new UserLoginManager();
        private static UserAccountController _instance = null;

        #region Singleton

        /// <summary>
        /// Created on the first read and kept in _instance, so later reads return the same object
        /// and the same _loginManager.
        /// </summary>
        public static UserAccountController Instance => _instance ?? (_instance = new UserAccountController());

        #endregion

        /// <summary>
        /// The reply as a dictionary, or null when it is not a JSON object or its status is not a
        /// number, so that the handlers report a failure instead of throwing.
        /// </summary>
        private static Dictionary<string, object> ParseReply(string result)
        {
            // Any exception from deserializing or from the status check ends here, so malformed
            // text yields null instead of reaching the callbacks.
            try
            {
                // Text that is not a JSON object, such as an array, makes this throw; the literal
                // text null deserializes to null and is returned as null.
                var reply = JsonConvert.DeserializeObject<Dictionary<string, object>>(result);
                if (reply != null && reply.ContainsKey("status"))
                {
                    // The result is discarded; the call only checks that status converts to int.
                    // {"status":"abc"} throws FormatException and gives null, while {"status":"1"}
                    // passes and later counts as success.
                    Convert.ToInt32(reply["status"]);
                }
                // A reply without a status key is still returned here; the callers treat it as a
                // failure.
                return reply;
            }
            catch (Exception)
            {
                return null;
            }
        }

        #region user_account_function

        public void UpdatePassword(string oldPassword, string newPassword)
        {
            // The user id and token are read from VpnLoginTable when the request is made, so this
            // request uses whatever values the table holds at that moment.
            _loginManager.UpdatePassword(MyMainViewModel.Instance.VpnLoginTable.userId,
                oldPassword, newPassword, MyMainViewModel.Instance.VpnLoginTable.evvetiaToken, 0, this);
        }

        public void PasswordEmailVerify(string email)
        {
            // Only the email is sent; unlike UpdatePassword and RegsiterNewAccount, no stored
            // login data is needed.
            _loginManager.ForgetPasswrod(email, this);
        }

        public void EmailVerifyCode(string email, string verifyCode, string newPassword)
        {
            // The code the user received is sent together with the new password in a single
            // request.
            _loginManager.ForgetUpdatePassword(email, verifyCode, newPassword, this);
        }

        public void RegsiterNewAccount(string email, string password)
        {
            // Sends the stored visitor account and visitor password with the new email and
            // password, plus the stored token and user id; these four stored values all come from
            // VpnLoginTable.
            _loginManager.BindEmail(MyMainViewModel.Instance.VpnLoginTable.evvetiaVisitorPassword, password,
                MyMainViewModel.Instance.VpnLoginTable.evvetiaVisitorAccount, email, 4,
                MyMainViewModel.Instance.VpnLoginTable.evvetiaToken, MyMainViewModel.Instance.VpnLoginTable.userId,
                this);
        }

        #endregion

        #region ResultReceiver

        //bind email--register
        public void OnRegisterResult(UserActionData userActionData, string result)
        {
            // A null result is reported like a rejected reply, with no message and no analytics
            // event.
            if (result == null)
            {
                MainViewController.Instance.OnRegisterFailure(null);
                return;
            }
            // A reply that is not a JSON object, or whose status is not a number, is a failure
            // like a null result.
            var reply = ParseReply(result);
            if (reply != null && reply.ContainsKey("status"))
            {
                var status = reply["status"];
                // JSON integers come back from Newtonsoft as Int64, so the status is narrowed to
                // int before use. A reply of {"status":1} sends "1" to analytics.
                string statusText = Convert.ToInt32(status).ToString();
                // Tracking runs before the view is told, for every reply that has a status,
                // whether it succeeded or not. The raw reply text is sent with the request path
                // and the converted delay.
                TDSClient.Instance.trackApiRequest("ApiRequest", userActionData.pathAction,
                    statusText, result, Convert.ToInt64(userActionData.msDelay),
                    MainViewController.Instance.IsFirstTime());
                // Only exactly 1 is success. {"status":0,"msg":"taken"} goes to
                // OnRegisterFailure("taken"), and a JSON null status converts to 0 and fails too.
                if (Convert.ToInt32(status) == 1)
                {
                    if (reply.ContainsKey("msg") && reply["msg"] != null)
                    {
                        // On success the message is shown as an alert before OnRegisterSuccess
                        // runs; a reply without msg skips the alert.
                        MainViewController.Instance.SendEvent_AlertWords(reply["msg"].ToString());
                    }
                    MainViewController.Instance.OnRegisterSuccess();
                }
                else
                {
                    // The failure message is passed on as text when present; otherwise the view
                    // gets null.
                    if (reply.ContainsKey("msg") && reply["msg"] != null)
                    {
                        var msg = reply["msg"];
                        if (msg != null)
                        {
                            var content = msg.ToString();
                            MainViewController.Instance.OnRegisterFailure(content);
                        }
                        else
                        {
                            MainViewController.Instance.OnRegisterFailure(null);
                        }
                    }
                    else
                    {
                        MainViewController.Instance.OnRegisterFailure(null);
                    }
                }
            }
            else
            {
                // Reached when ParseReply returned null or the reply has no status key; these
                // replies are not tracked.
                MainViewController.Instance.OnRegisterFailure(null);
            }
        }

        //verify code--bind
        public void OnBindEmailResult(UserActionData userActionData, string result)
        {
            // Same steps as OnRegisterResult. Success goes to OnBindEmailSuccess, while every
            // failure, including a null or unreadable reply, is reported through
            // OnRegisterFailure.
            if (result == null)
            {
                MainViewController.Instance.OnRegisterFailure(null);
                return;
            }
            var reply = ParseReply(result);
            if (reply != null && reply.ContainsKey("status"))
            {
                var status = reply["status"];
                string statusText = Convert.ToInt32(status).ToString();
                TDSClient.Instance.trackApiRequest("ApiRequest", userActionData.pathAction,
                    statusText, result, Convert.ToInt64(userActionData.msDelay),
                    MainViewController.Instance.IsFirstTime());
                if (Convert.ToInt32(status) == 1)
                {
                    if (reply.ContainsKey("msg") && reply["msg"] != null)
                    {
                        MainViewController.Instance.SendEvent_AlertWords(reply["msg"].ToString());
                    }
                    // The alert, if any, has already been raised, so the success callback only has
                    // to move the view on.
                    MainViewController.Instance.OnBindEmailSuccess();
                }
                else
                {
                    if (reply.ContainsKey("msg") && reply["msg"] != null)
                    {
                        var msg = reply["msg"];
                        if (msg != null)
                        {
                            var content = msg.ToString();
                            MainViewController.Instance.OnRegisterFailure(content);
                        }
                        else
                        {
                            MainViewController.Instance.OnRegisterFailure(null);
                        }
                    }
                    else
                    {
                        MainViewController.Instance.OnRegisterFailure(null);
                    }
                }
            }
            else
            {
                MainViewController.Instance.OnRegisterFailure(null);
            }
        }

        #region ForgetPassword

        /// <summary>
        /// The same path reports to the forget-password callbacks, with openId carried through for
        /// the success case.
        /// </summary>
        public void OnForgetPasswordResult(UserActionData userActionData, string openId, string result)
        {
            if (result == null)
            {
                MainViewController.Instance.OnForgetPasswordFailure(null);
                return;
            }
            var reply = ParseReply(result);
            if (reply != null && reply.ContainsKey("status"))
            {
                var status = reply["status"];
                string statusText = Convert.ToInt32(status).ToString();
                TDSClient.Instance.trackApiRequest("ApiRequest", userActionData.pathAction,
                    statusText, result, Convert.ToInt64(userActionData.msDelay),
                    MainViewController.Instance.IsFirstTime());
                if (Convert.ToInt32(status) == 1)
                {
                    if (reply.ContainsKey("msg") && reply["msg"] != null)
                    {
                        MainViewController.Instance.SendEvent_AlertWords(reply["msg"].ToString());
                    }
                    // openId is not read from the reply; the value handed to this callback is
                    // passed through, and only on success.
                    MainViewController.Instance.OnForgetPasswordSuccess(openId);
                }
                else
                {
                    if (reply.ContainsKey("msg") && reply["msg"] != null)
                    {
                        var msg = reply["msg"];
                        if (msg != null)
                        {
                            var content = msg.ToString();
                            MainViewController.Instance.OnForgetPasswordFailure(content);
                        }
                        else
                        {
                            MainViewController.Instance.OnForgetPasswordFailure(null);
                        }
                    }
                    else
                    {
                        MainViewController.Instance.OnForgetPasswordFailure(null);
                    }
                }
            }
            else
            {
                // An unreadable reply or one without a status fails with no message and is not
                // tracked.
                MainViewController.Instance.OnForgetPasswordFailure(null);
            }
        }

        /// <summary>
        /// Receives the verification-mail result and does nothing with it; no view callback is
        /// made.
        /// </summary>
        public void OnVerificationMailResult(UserActionData userActionData, string result)
        {
        }

        public void OnForgetUpdatePasswordResult(UserActionData userActionData, string result)
        {
            // Follows the same steps as the other handlers, reporting to the password-verify
            // callbacks.
            if (result == null)
            {
                MainViewController.Instance.OnPasswordVerifyFailure(null);
                return;
            }
            var reply = ParseReply(result);
            if (reply != null && reply.ContainsKey("status"))
            {
                var status = reply["status"];
                string statusText = Convert.ToInt32(status).ToString();
                TDSClient.Instance.trackApiRequest("ApiRequest", userActionData.pathAction,
                    statusText, result, Convert.ToInt64(userActionData.msDelay),
                    MainViewController.Instance.IsFirstTime());
                if (Convert.ToInt32(status) == 1)
                {
                    if (reply.ContainsKey("msg") && reply["msg"] != null)
                    {
                        MainViewController.Instance.SendEvent_AlertWords(reply["msg"].ToString());
                    }
                    // Raised only after any msg alert, so the user sees the server text before the
                    // view reacts to success.
                    MainViewController.Instance.OnPasswordVerifySuccess();
                }
                else
                {
                    if (reply.ContainsKey("msg") && reply["msg"] != null)
                    {
                        var msg = reply["msg"];
                        if (msg != null)
                        {
                            var content = msg.ToString();
                            MainViewController.Instance.OnPasswordVerifyFailure(content);
                        }
                        else
                        {
                            MainViewController.Instance.OnPasswordVerifyFailure(null);
                        }
                    }
                    else
                    {
                        MainViewController.Instance.OnPasswordVerifyFailure(null);
                    }
                }
            }
            else
            {
                MainViewController.Instance.OnPasswordVerifyFailure(null);
            }
        }

        #endregion

        public void OnUpdatePasswordResult(UserActionData userActionData, string result)
        {
            // A null result fails with no alert and no tracking.
            if (result == null)
            {
                MainViewController.Instance.OnChangePasswordFailure();
                return;
            }
            var reply = ParseReply(result);
            if (reply != null && reply.ContainsKey("status"))
            {
                var status = reply["status"];
                string statusText = Convert.ToInt32(status).ToString();
                TDSClient.Instance.trackApiRequest("ApiRequest", userActionData.pathAction,
                    statusText, result, Convert.ToInt64(userActionData.msDelay),
                    MainViewController.Instance.IsFirstTime());
                // Unlike the other handlers, the message is shown before the status is checked, so
                // a rejected change also shows the server's text.
                if (reply.ContainsKey("msg") && reply["msg"] != null)
                {
                    MainViewController.Instance.SendEvent_AlertWords(reply["msg"].ToString());
                }
                if (Convert.ToInt32(status) == 1)
                {
                    MainViewController.Instance.OnChangePasswordSuccess();
                }
                else
                {
                    // The change-password callbacks take no message, so on failure the server text
                    // reaches the user only through the alert above.
                    MainViewController.Instance.OnChangePasswordFailure();
                }
            }
            else
            {
                // A reply that ParseReply rejects, or one with no status, fails silently: there is
                // no alert and no tracking.
                MainViewController.Instance.OnChangePasswordFailure();
            }
        }

        /// <summary>
        /// Receives the change-account result and does nothing with it; no view callback is made.
        /// </summary>
        public void OnChangeAccountResult(UserActionData userActionData, string result)
        {
        }

        #endregion
    }
}
