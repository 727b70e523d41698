/*
 * Defines the shape of the line-list response and runs two kinds of server query.
 * EvvetiaLinesConfigTable mirrors the response: a status plus fields holding a group list and a
 * line list, with group and line nodes nested inside it. LinesManager builds a query dictionary,
 * serializes and encodes it, and POSTs it asynchronously to the line server. On a failed body
 * write it retries once against the IP from GetHttpDnsResult, and it hands the raw response text,
 * or null on failure, to a LineResultReceiver. MessageManager runs a two-pass message query
 * through UserLoginManager, first type 1 and then type 3, feeds successful lists into
 * MyMessageModel, and after the second pass syncs the model and refreshes the notification window.
 */
using cc.brirazo.evvetia.Localization;
using cc.brirazo.evvetia.Util;
using cc.brirazo.evvetia.Views;
using cc.brirazo.evvetia.Controller.evvetia.login;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using System.Windows.Media.Imaging;
using cc.brirazo.evvetia.Models;

namespace cc.brirazo.evvetia.Controller.evvetia
{
    #region lines.json

    /// <summary>
    /// Deserialization target for the line-list reply, a status code plus fields holding the groups
    /// and lines; its field names act as the JSON keys.
    /// </summary>
    public class EvvetiaLinesConfigTable
    {
        /// <summary>
        /// One display name of a line together with the language it is written in.
        /// </summary>
        [Serializable]
        public class LineNameNode
        {
            public string name;
            public string language;
        };

        [Serializable]
        public class LineNode
        {
            /// <summary>
            /// Display names of this line, one entry per language.
            /// </summary>
            public List<LineNameNode> lineName;
            /// <summary>
            ///     IP or domain
            /// </summary>
            public string host;
            public long port;
            public long delay;
            public long mode;

            public string provider;
            public string updateTime;
            public string os;
            public long abroad;
            public string desc;

            public string ruleUrl;
            public string defaultRuleUrl;

            #region from local

            public long groupId;
            public long auto;

            public string method;
            public string password;

            public string evvetiaRule;
            public string evvetiaDefaultRule;

            #endregion
        }

        [Serializable]
        public class GroupNode
        {
            public long groupId;
            public string groupName;
            public string iconUrl;
            public string groupDesc;
            public long privilege;
            public long parentId;

            /// <summary>
            /// Null until raw icon bytes are stored; kept beside evvetiaIconImage, which is what
            /// the list view shows.
            /// </summary>
            public byte[] evvetiaRawIcon = null;
            //image for list view
            public BitmapImage evvetiaIconImage;

            /// <summary>
            /// Per-group line list, held separately from Fields.lines.
            /// </summary>
            public List<LineNode> evvetiaSubLines;
        }

        public class Fields
        {
            public List<GroupNode> groups;
            public List<LineNode> lines;
        }

        public Fields fields;
        public long status;
    }
    #endregion

    #region evvetiaManager

    public class LinesManager
    {
        /// <summary>
        /// Builds the body sent by QueryLines. userId and token are added only when
        /// IneVpnLoginTable.isLogin accepts the current login table, so anonymous queries omit both
        /// keys. time is local time as a 17-digit string down to milliseconds. A fresh nonce is
        /// taken on each call.
        /// </summary>
        private Dictionary<string, object> GetQueryObject()
        {
            string time = DateTime.Now.ToString("yyyyMMddHHmmssfff");

            Dictionary<string, object> query = new Dictionary<string, object>();
            if (IneVpnLoginTable.isLogin(MyMainViewModel.Instance.VpnLoginTable))
            {
                query.Add("userId", MyMainViewModel.Instance.VpnLoginTable.userId);
                query.Add("token", MyMainViewModel.Instance.VpnLoginTable.evvetiaToken);
            }

            query.Add("os", "WINDOWS");
            query.Add("time", time);
            query.Add("clientVersion", UpdateChecker.Version);
            query.Add("edition", "INTERNATIONAL");
            query.Add("lang", LanguageManager.getActiveServerLang());
            query.Add("nonce", Utils.GetNonceParam());

            return query;
        }

        /// <summary>
        /// Set when QueryLines starts and cleared in each catch and once a response arrives; while
        /// it is true, further QueryLines calls do nothing.
        /// </summary>
        public bool IsQuerying { get; set; }

        public void QueryLines(LineResultReceiver receiver, bool useIpRetry = false, string ipTarget = null)
        {
            // A call made while another query is in flight returns at once, and its receiver is
            // never called.
            if (IsQuerying)
            {
                return;
            }
            IsQuerying = true;

            // On a retry the URL is built from ipTarget, and Host is set to the authority of the
            // normal server address so the server still sees the usual name.
            HttpWebRequest request = (HttpWebRequest) WebRequest.Create(TotalEvvetiaLineServerConfig.getServerAddress(useIpRetry, ipTarget));
            // An empty WebProxy has no address, so the request goes out directly without a system
            // proxy.
            request.Proxy = new WebProxy();
            if (useIpRetry)
            {
                request.Host = new Uri(TotalEvvetiaLineServerConfig.getServerAddress(false, null)).Authority;
            }
            request.Method = "POST";
            request.ContentType = "application/json;charset=UTF-8";
            request.UserAgent = "SPEEDIN";

            // The query dictionary is serialized to compact JSON and passed through encode before
            // it is turned into UTF-8 bytes; ContentLength is set from that byte count, not from
            // the string length.
            string data = TotalEvvetiaLineServerConfig.encode(JsonConvert.SerializeObject(GetQueryObject(), Formatting.None));
            byte[] postBytes = Encoding.UTF8.GetBytes(data);
            request.ContentLength = postBytes.Length;

            try
            {
                // Two async stages chain here: this callback writes the body, and only after that
                // succeeds does it begin the response stage.
                request.BeginGetRequestStream(ac =>
                {
                    try
                    {
                        using Stream reqStream = request.EndGetRequestStream(ac);
                        reqStream.Write(postBytes, 0, postBytes.Length);
                        reqStream.Flush();
                        reqStream.Close();
                    }
                    catch (Exception e)
                    {
                        // The flag is cleared before the retry below, otherwise the recursive
                        // QueryLines call would hit the IsQuerying guard and return silently.
                        IsQuerying = false;

                        // Only a first attempt may retry, so there is at most one retry; if the
                        // retry also fails to write, or no IP is available, the receiver gets
                        // null.
                        if (!useIpRetry)
                        {
                            string ip = MainViewController.Instance.GetHttpDnsResult();
                            if (ip != null)
                            {
                                // The retry reports to the same receiver, so this path returns
                                // without a callback of its own.
                                QueryLines(receiver, true, ip);
                                return;
                            }
                        }

                        receiver?.OnGetLineResult(null);
                        return;
                    }

                    try
                    {
                        request.BeginGetResponse(ar =>
                        {
                            try
                            {
                                using HttpWebResponse response = ((ar.AsyncState as HttpWebRequest)?.EndGetResponse(ar)) as HttpWebResponse;
                                // The flag is cleared as soon as a response object exists, before
                                // the body is read.
                                IsQuerying = false;

                                // HttpWebRequest usually raises WebException for error statuses,
                                // so those land in the catch below; the else branch covers other
                                // non-200 replies.
                                if (response.StatusCode == HttpStatusCode.OK)
                                {
                                    using StreamReader respStreamReader = new StreamReader(response.GetResponseStream(), Encoding.UTF8, false);
                                    String content = respStreamReader.ReadToEnd();
                                    respStreamReader.Close();
                                    response.Close();

                                    // The body is passed on unparsed as a string; null from any
                                    // path means failure.
                                    receiver?.OnGetLineResult(content);
                                }
                                else
                                {
                                    response.Close();
                                    receiver?.OnGetLineResult(null);
                                }
                            }
                            catch (Exception e)
                            {
                                // Failures at the response stage give null directly; unlike the
                                // write stage, there is no IP retry here.
                                IsQuerying = false;
                                receiver?.OnGetLineResult(null);
                            }
                        }, request);
                    }
                    catch (Exception e)
                    {
                        IsQuerying = false;
                        receiver?.OnGetLineResult(null);
                    }
                }, request);
            }
            catch (Exception e)
            {
                // Catches a synchronous throw from BeginGetRequestStream itself.
                IsQuerying = false;
                receiver?.OnGetLineResult(null);
            }
        }
    }
    #endregion

    #region message

    /// <summary>
    /// Receives message results from UserLoginManager and drives a two-pass query, type 1 and then
    /// type 3, whose lists go to MyMessageModel.
    /// </summary>
    class MessageManager : MessageManagerResultReceiver
    {
        private UserLoginManager _loginManager = new UserLoginManager();

        /// <summary>
        /// True once any pass of the current chain got status 1; only QueryMessageForOnce resets
        /// it, so it spans both passes.
        /// </summary>
        private bool _queryResultReceived;
        /// <summary>
        /// Type of the pass in flight, 1 first and then 3; OnMessageQueryResult reads it to label
        /// the list and to decide whether to start the next pass.
        /// </summary>
        private int _queryingMessageType = 0;

        #region 消息查询

        /// <summary>
        /// Starts a chain with type 1, page 1 and up to 100 items; the result callback starts the
        /// type 3 pass itself.
        /// </summary>
        public void QueryMessageForOnce()
        {
            _queryResultReceived = false;
            _queryingMessageType = 1;
            QueryMessage(_queryingMessageType, 1, 100);
        }


        /// <summary>
        /// With no login table it returns without a request or callback, so a chain that reaches
        /// this point stops without refreshing the notification window.
        /// </summary>
        public void QueryMessage(int type, int page, int pageSize)
        {
            if (MyMainViewModel.Instance.VpnLoginTable == null)
            {
                return;
            }

            if (IneVpnLoginTable.isLogin(MyMainViewModel.Instance.VpnLoginTable))
            {
                _loginManager.MessageQuery(MyMainViewModel.Instance.VpnLoginTable.evvetiaToken,
                    MyMainViewModel.Instance.VpnLoginTable.userId, type, page, pageSize, this);
            }
            else
            {
                //未登录处理 未登录暂时都用0
                _loginManager.MessageQuery("", 0, type, page, pageSize, this);
            }
        }

        /// <summary>
        /// Parses the reply, shows any server msg as an alert, and tracks the request with its path
        /// and delay. On status 1 it reformats the times and stores the list. Status -5 forces a
        /// logout and ends the chain. Every other outcome, including null or empty text and
        /// swallowed exceptions, falls through to the chain step at the end.
        /// </summary>
        public void OnMessageQueryResult(UserActionData userActionData, string result)
        {
            try
            {
                if (!StringEx.IsNullOrEmpty(result))
                {
                    EvvetiaMessageQueryResponseTable queryResult =
                        JsonConvert.DeserializeObject<EvvetiaMessageQueryResponseTable>(result);

                    if (queryResult != null)
                    {
                        // A non-empty msg is shown whatever the status is.
                        if (!StringEx.IsNullOrEmpty(queryResult.msg))
                        {
                            MainViewController.Instance.SendEvent_AlertWords(queryResult.msg);
                        }

                        BrirazoTutorDataSdk.TDSClient.Instance.trackApiRequest("ApiRequest",
                            userActionData.pathAction,
                            queryResult.status.ToString(), result, Convert.ToInt64(userActionData.msDelay),
                            MainViewController.Instance.IsFirstTime());
                    }

                    if (queryResult != null && queryResult.status == 1)
                    {
                        // 成功 更新窗口消息列表
                        foreach (EvvetiaMessageQueryResponseTable.Message message in queryResult.fields.list)
                        {
                            // Reformats in place to the display format. DateTime.Parse uses the
                            // current culture. An unparsable value throws into the catch below,
                            // which skips UpdateMessages for this pass and leaves it unreceived.
                            message.createTime = DateTime.Parse(message.createTime).ToString("yyyy-MM-dd HH:mm");
                        }

                        // The list is stored under the type of the current pass, 1 or 3.
                        MyMessageModel.Instance.UpdateMessages(_queryingMessageType, queryResult.fields.list);
                        _queryResultReceived = true;
                    }
                    else if (queryResult != null && queryResult.status == -5)
                    {
                        // Returning here skips the chain step, so no type 3 pass and no
                        // notification refresh follow a -5.
                        MainViewController.Instance.ForceLogout();

                        return;
                    }
                }
            }
            catch (Exception ex)
            {

            }

            Debug.WriteLine("查询消息{0}2 resultreceived {1}",
                (_queryingMessageType == 1 ? "限次" : "常驻"),
                _queryResultReceived);
            // After the type 1 pass the type 3 pass always starts, whether the first one succeeded
            // or failed.
            if (_queryingMessageType == 1)
            {
                _queryingMessageType = 3;
                QueryMessage(_queryingMessageType, 1, 100);
            }
            else
            {
                // After the type 3 pass: if neither pass returned status 1, the model tries
                // TrySyncDataFromController; otherwise it calls SyncDataToController.
                if (!_queryResultReceived)
                {
                    MyMessageModel.Instance.TrySyncDataFromController();
                }
                else
                {
                    MyMessageModel.Instance.SyncDataToController();
                }

                MainViewController.Instance.UpdateNotificationWindow();
            }
        }
        #endregion 消息查询

        #region 统计未查看消息
        public void OnMessageCountUnreadResult(UserActionData userActionData, string result)
        {
        }
        #endregion 统计未查看消息

        #region 消息已读实现
        public void OnMessageReadResult(UserActionData userActionData, string result)
        {
        }
        #endregion 消息已读实现

        #region 消息置为已读
        public void OnMessageUpdateStatusResult(UserActionData userActionData, string result)
        {
        }
        /// <summary>
        /// Sends the ids to be marked. As in QueryMessage, a missing login table sends nothing, and
        /// a table that is not logged in sends an empty token with user id 0.
        /// </summary>
        public void UpdateMessageStatus(List<long> ids)
        {
            if (MyMainViewModel.Instance.VpnLoginTable == null)
            {
                return;
            }

            if (IneVpnLoginTable.isLogin(MyMainViewModel.Instance.VpnLoginTable))
            {
                _loginManager.MessageUpdateStatus(MyMainViewModel.Instance.VpnLoginTable.evvetiaToken,
                    MyMainViewModel.Instance.VpnLoginTable.userId, ids, this);
            }
            else
            {
                //未登录处理
                _loginManager.MessageUpdateStatus("", 0, ids, this);
            }
        }
        #endregion 消息置为已读
    }
    #endregion
}
