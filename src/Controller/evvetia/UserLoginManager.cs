/*
 * Builds JSON request bodies for account, messaging, coupon, shop, payment and DNS endpoints and
 * posts them to the server address held by MainViewController. Each public request method fills a
 * table object or dictionary with its own fields, a yyyyMMddHHmmssfff time string, the active
 * server language and a nonce, then hands the serialized JSON to the callback overload of
 * UserAction. UserAction encodes the body with LoginKeyDecode.encode, posts it from a background
 * thread and passes the decoded reply, or a small status JSON it makes up itself, to a result
 * callback that forwards it to the receiver. If writing the body fails and no IP retry has been
 * tried yet, UserAction asks MainViewController for an HTTP DNS result and repeats the request
 * once against that IP. Login and barcode login also carry a verify string derived from the MAC
 * and the time.
 */
using cc.brirazo.evvetia.Controller.evvetia.login;
using cc.brirazo.evvetia.Encryption;
using cc.brirazo.evvetia.Localization;
using cc.brirazo.evvetia.Util;
using cc.brirazo.evvetia.Views;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace cc.brirazo.evvetia.Controller.evvetia
{
    /// <summary>
    /// Keeps no per-request state apart from IsQuerying. Each call builds its own HttpWebRequest,
    /// and the callback overload of UserAction starts a fresh thread per call, so several requests
    /// can be in flight at once.
    /// </summary>
    public class UserLoginManager
    {
        /// <summary>
        /// Supplies the randomPos argument of GetVerifyString, which is the index in the Base64
        /// digest where four extra characters are inserted. GetVerifyString also removes four
        /// characters at the literal index 10, so that index and this value have to change
        /// together.
        /// </summary>
        private int getVerifyOffset()
        {
            var usedVerifyOffset = 10;

            return usedVerifyOffset;
        }

        private string getVerifyServer()
        {
            return MainViewController.Instance.GetWsDomain();
        }

        /// <summary>
        /// Returns null when baseString is null or empty. Otherwise it returns len characters, each
        /// drawn independently from baseString, so repeats are possible. A len of zero or less
        /// returns an empty string.
        /// </summary>
        private string GetRandomString(string baseString, int len)
        {
            string returnString = null;
            if (!StringEx.IsNullOrEmpty(baseString))
            {
                int allnum = baseString.Length;
                if (allnum > 0)
                {
                    returnString = "";

                    Random random = new Random();

                    // Each pass appends one character at a random index in the range 0 to allnum -
                    // 1, so the result has exactly len characters.
                    for (int i = 0; i < len; i++)
                    {
                        returnString += baseString[random.Next(allnum)];
                    }
                }
            }
            return returnString;
        }

        /// <summary>
        /// Produces the login verify token. It concatenates deviceId and time, splits the result
        /// near its middle at a random point, appends four characters picked by the last four
        /// digits of time, and hashes that with MD5. The lowercase hex digest is then
        /// Base64-encoded, and four characters are inserted at randomPos: three random alphabet
        /// letters followed by the letter that records the split point. The time string is expected
        /// to end in at least four decimal digits, which the yyyyMMddHHmmssfff format guarantees.
        /// </summary>
        private string GetVerifyString(string deviceId, string time, int randomPos)
        {
            // This 64-character alphabet is used both as the source of the three random filler
            // letters and to encode the split length as a single character.
            string letters = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/";
            string verify = deviceId + time;

            // When both deviceId and time are null or empty, the concatenation is empty, this
            // block is skipped, and an empty string is returned.
            if (!StringEx.IsNullOrEmpty(verify))
            {
                // The split point starts at half the length. An even random offset moves it right
                // and an odd offset moves it left. Example: for a 34-character input the half is
                // 17; offset 4 gives 21 and offset 5 gives 12. Because the offset stays below the
                // half, both pieces are non-empty whenever the input has at least two characters.
                int length = verify.Length / 2;
                Random random = new Random();
                int offset = random.Next(length);
                length += ((offset % 2 == 0) ? offset : -offset);

                string headStr = verify.Substring(0, length);
                string tailStr = verify.Substring(length);
                int headLen = headStr.Length;
                int tailLen = tailStr.Length;

                // Subtracting 48 turns an ASCII digit into its value. With a head of 21
                // characters, a tail of 13 and time ending in 2,4,6,9, the appended characters are
                // headStr[2], headStr[20 - 4] = headStr[16], tailStr[6] and tailStr[12 - 9] =
                // tailStr[3]. The modulo keeps each index inside its piece even when the piece is
                // shorter than 10.
                int timeLen = time.Length;
                verify += string.Format("{0}{1}{2}{3}",
                    headStr[(time[timeLen - 4] - 48) % headLen],
                    headStr[headLen - 1 - (time[timeLen - 3] - 48) % headLen],
                    tailStr[(time[timeLen - 2] - 48) % tailLen],
                    tailStr[tailLen - 1 - (time[timeLen - 1] - 48) % tailLen]
                    );
                // The 16-byte MD5 becomes 32 lowercase hex characters. Base64 of those 32 ASCII
                // bytes gives 44 characters, ending in one '=' pad because 32 mod 3 is 2.
                byte[] md5verify = MbedTLS.MD5(UTF8Encoding.UTF8.GetBytes(verify));
                string finalMD5String = "";
                for (int i = 0; i < md5verify.Length; ++i)
                {
                    finalMD5String += md5verify[i].ToString("x2");
                }
                string baseString = Convert.ToBase64String(Encoding.UTF8.GetBytes(finalMD5String));
                // The result is baseString[0..randomPos], three random letters, letters[length -
                // 1], then the rest of baseString, which is 48 characters in total. Example: a
                // split length of 21 inserts 'U', the letter at index 20 of the alphabet.
                verify = string.Format("{0}{1}{2}{3}", baseString.Substring(0, randomPos), GetRandomString(letters, 3), letters[length - 1], baseString.Substring(randomPos));
                // Taking four characters out at index 10 removes exactly the three filler letters
                // and the split letter inserted when randomPos is 10, which gives back baseString.
                string verifyData = verify.Remove(10, 4);
                string decodedString = Encoding.UTF8.GetString(Convert.FromBase64String(verifyData));
            }
            // Returns the 48-character token built above. It returns the unchanged concatenation
            // only when that concatenation is empty.
            return verify;
        }

        /// <summary>
        /// Builds the login payload shared by Login and GetLoginBarcode. Every device identifier
        /// field except mac and imei receives uuid, while the verify token is derived from mac, not
        /// uuid. loginType is fixed at 4, the same value ChangeAccount sends.
        /// </summary>
        private EvvetiaLoginConfigTable GetQueryObject(string userId, string password, string mac, string uuid)
        {
            // One time string is read once and used for both the time field and the verify
            // derivation, so the two fields carry the same instant. It is 17 digits long, and its
            // last four are the final seconds digit and the three millisecond digits.
            string time = DateTime.Now.ToString("yyyyMMddHHmmssfff");
            return new EvvetiaLoginConfigTable
            {
                account = userId,
                loginType = 4,
                password = password,
                deviceId = uuid,
                mac = mac,
                imei = "",
                udid = uuid,
                openUdid = uuid,
                uuid = uuid,
                idfa = uuid,
                os = "WINDOWS",
                osVersion = Environment.OSVersion.Version.Major + "." + Environment.OSVersion.Version.Minor,
                deviceType = "WINDOWS",
                clientVersion = UpdateChecker.Version,
                promoPlatformCode = "brirazo.cc",
                time = time,
                verify = GetVerifyString(mac, time, getVerifyOffset()),
                signature = "",
                certification = "",
                packageName = "brirazo",
                lang = LanguageManager.getActiveServerLang(),
                sdkPartnerKey = "",
                sdkPartnerUserId = "",
                edition = "INTERNATIONAL",
                nonce = "07531556"
            };
        }

        /// <summary>
        /// Both UserAction overloads reset this to false whenever they produce a reply or a status.
        /// Nothing in this class sets it to true.
        /// </summary>
        public bool IsQuerying { get; set; }

        /// <summary>
        /// The blocking form of UserAction. It returns the decoded reply body, or a status JSON
        /// whose status field tells where it failed: -108 writing a DNS request, -107 writing with
        /// no DNS IP available, -106 writing during the IP retry, -102 a response that was not 200,
        /// -103 reading the response, and -105 opening the request stream. It runs on the caller's
        /// thread and does not return until the request completes or fails.
        /// </summary>
        public string UserAction(string actionPath, string objectString, bool useIpRetry = false, string ipTarget = null, bool forHttpDns = false)
        {
            string verifyServer = getVerifyServer();
            string verifyHost = null;
            // On a retry the request goes to ipTarget instead of the configured host. The scheme
            // of the configured server decides whether http or https is used.
            if (useIpRetry)
            {
                if (verifyServer.StartsWith("https"))
                {
                    verifyHost = new Uri(verifyServer).Authority;
                    verifyServer = "https://" + ipTarget;
                }
                else
                {
                    verifyServer = "http://" + ipTarget;
                }
            }
            // A DNS request goes to the fixed DNS service address whatever the retry arguments
            // say, and it skips the Host override.
            if (forHttpDns)
            {
                verifyServer = "http://dns.service.example";
            }
            HttpWebRequest request = WebRequest.Create(verifyServer + actionPath) as HttpWebRequest;
            // A WebProxy with no address makes this request connect directly instead of using the
            // system default proxy.
            request.Proxy = new WebProxy();
            if (verifyHost != null && !forHttpDns)
            {
                request.Host = verifyHost;
            }
            request.Method = "POST";
            request.ContentType = "application/json;charset=UTF-8";
            request.UserAgent = "BRIRAZO";
            // The JSON is encoded first, and ContentLength is the UTF-8 byte count of the encoded
            // text rather than its character count, so multi-byte characters are counted
            // correctly.
            string data = LoginKeyDecode.encode(objectString);
            byte[] utf8Data = Encoding.UTF8.GetBytes(data);
            request.ContentLength = utf8Data.Length;
            DateTime dtStart = DateTime.Now;
            try
            {
                // In this overload a failure to open the request stream, such as a refused
                // connection, is outside the inner try. It therefore reaches the outer catch and
                // returns -105 without attempting the IP retry.
                Stream requestStream = request.GetRequestStream();
                try
                {
                    requestStream.Write(utf8Data, 0, utf8Data.Length);
                    requestStream.Flush();
                    requestStream.Close();
                }
                catch (Exception)
                {
                    requestStream.Close();
                    IsQuerying = false;
                    if (forHttpDns)
                    {
                        return "{\"status\":-108, \"msg\":null, \"fields\":null}";
                    }
                    // The recursive call passes useIpRetry true, so a second write failure ends
                    // with -106 rather than asking for DNS again. At most one retry happens per
                    // original call.
                    if (!useIpRetry)
                    {
                        string ip = MainViewController.Instance.GetHttpDnsResult();
                        if (ip != null)
                        {
                            return UserAction(actionPath, objectString, true, ip, false);
                        }
                        return "{\"status\":-107, \"msg\":null, \"fields\":null}";
                    }
                    return "{\"status\":-106, \"msg\":null, \"fields\":null}";
                }
                try
                {
                    // HttpWebRequest throws a WebException for 4xx and 5xx statuses, so those end
                    // up in the catch below with -103. The -102 branch handles only non-200
                    // statuses that do not throw, such as 204.
                    HttpWebResponse webResponse = request.GetResponse() as HttpWebResponse;
                    IsQuerying = false;
                    if (webResponse.StatusCode == HttpStatusCode.OK)
                    {
                        StreamReader readStream = new StreamReader(webResponse.GetResponseStream(), Encoding.UTF8, false);
                        string str = readStream.ReadToEnd();
                        readStream.Close();
                        webResponse.Close();
                        // Only a 200 body is passed through LoginKeyDecode.decode. The synthetic
                        // status strings are returned as plain JSON.
                        return LoginKeyDecode.decode(str);
                    }
                    else
                    {
                        webResponse.Close();
                        return "{\"status\":-102, \"msg\":null, \"fields\":null}";
                    }
                }
                catch (Exception)
                {
                    IsQuerying = false;
                    return "{\"status\":-103, \"msg\":null, \"fields\":null}";
                }
            }
            catch (Exception)
            {
                IsQuerying = false;
                return "{\"status\":-105, \"msg\":null, \"fields\":null}";
            }
        }

        /// <summary>
        /// The asynchronous form of UserAction. It starts a background thread that builds the
        /// request and then uses BeginGetRequestStream and BeginGetResponse. resultCallback runs on
        /// whichever thread completes the asynchronous step, not on the caller's thread, so
        /// receivers that update UI must marshal themselves. msDelay in each UserActionData is the
        /// time in milliseconds from just before the request starts to the moment its result is
        /// reported.
        /// </summary>
        public void UserAction(string actionPath, string objectString, UserActionResultCallback resultCallback, bool useIpRetry = false, string ipTarget = null, bool forHttpDns = false)
        {
            // The path is logged on the calling thread, before the worker thread exists.
            MainViewController.AddDebugLog(actionPath);

            Thread thread = new Thread(delegate ()
            {
                string verifyServer = getVerifyServer();
                string verifyHost = null;
                if(useIpRetry)
                {
                    if (verifyServer.StartsWith("https"))
                    {
                        verifyHost = new Uri(verifyServer).Authority;
                        verifyServer = "https://" + ipTarget;
                    }
                    else
                    {
                        verifyServer = "http://" + ipTarget;
                    }
                }
                if(forHttpDns)
                {
                    verifyServer = "http://dns.service.example";
                }
                HttpWebRequest request = WebRequest.Create(verifyServer + actionPath) as HttpWebRequest;
                request.Proxy = new WebProxy();
                if (verifyHost != null && !forHttpDns)
                {
                    request.Host = verifyHost;
                }
                request.Method = "POST";
                request.ContentType = "application/json;charset=UTF-8";
                request.UserAgent = "BRIRAZO";
                string data = LoginKeyDecode.encode(objectString);
                byte[] utf8Data = Encoding.UTF8.GetBytes(data);
                request.ContentLength = utf8Data.Length;
                DateTime dtStart = DateTime.Now;
                // The outer catch returns -105 only when BeginGetRequestStream throws immediately.
                // Errors that happen later surface inside the callbacks below.
                try
                {
                    // Unlike the blocking overload, a connection failure appears when
                    // EndGetRequestStream is called inside this try. That failure therefore
                    // reaches the retry branch instead of -105.
                    request.BeginGetRequestStream(delegate (IAsyncResult ac)
                    {
                        try
                        {
                            using Stream requestStream = request.EndGetRequestStream(ac);
                            requestStream.Write(utf8Data, 0, utf8Data.Length);
                            requestStream.Flush();
                            requestStream.Close();
                        }
                        catch (Exception)
                        {
                            IsQuerying = false;
                            // A failed DNS request reports -108 and does not look up DNS again, so
                            // a DNS lookup cannot trigger a further DNS lookup.
                            if (forHttpDns)
                            {
                                resultCallback(new UserActionData { pathAction= actionPath, msDelay = DateTime.Now.Subtract(dtStart).TotalMilliseconds}, "{\"status\":-108, \"msg\":null, \"fields\":null}");
                                return;
                            }
                            if (!useIpRetry)
                            {
                                string ip = MainViewController.Instance.GetHttpDnsResult();
                                if (ip != null)
                                {
                                    // The retry goes through this same overload with useIpRetry
                                    // true, on a new thread with its own dtStart. The return keeps
                                    // this callback from also reporting a result.
                                    UserAction(actionPath, objectString, resultCallback, true, ip, false);
                                    return;
                                }
                                resultCallback(new UserActionData { pathAction = actionPath, msDelay = DateTime.Now.Subtract(dtStart).TotalMilliseconds }, "{\"status\":-107, \"msg\":null, \"fields\":null}");
                                return;
                            }
                            resultCallback(new UserActionData { pathAction = actionPath, msDelay = DateTime.Now.Subtract(dtStart).TotalMilliseconds}, "{\"status\":-106, \"msg\":null, \"fields\":null}");
                            return;
                        }
                        try
                        {
                            // The response is requested only after the body has been written and
                            // the stream closed, because the callback that receives the request
                            // stream is what starts this step.
                            request.BeginGetResponse(delegate (IAsyncResult ar)
                            {
                                try
                                {
                                    // AsyncState is the request object passed as the second
                                    // argument of BeginGetResponse, so this is the same request
                                    // that was created above.
                                    var stateRequest = ar.AsyncState as HttpWebRequest;
                                    HttpWebResponse webResponse = stateRequest.EndGetResponse(ar) as HttpWebResponse;
                                    IsQuerying = false;
                                    if (webResponse.StatusCode == HttpStatusCode.OK)
                                    {
                                        StreamReader readStream = new StreamReader(webResponse.GetResponseStream(), Encoding.UTF8, false);
                                        string str = readStream.ReadToEnd();
                                        readStream.Close();
                                        webResponse.Close();
                                        string result = LoginKeyDecode.decode(str);
                                        // The receiver gets the decoded body together with the
                                        // path and elapsed time, so a receiver shared by several
                                        // actions can tell which call finished.
                                        resultCallback(new UserActionData { pathAction = actionPath, msDelay = DateTime.Now.Subtract(dtStart).TotalMilliseconds}, result);
                                    }
                                    else
                                    {
                                        webResponse.Close();
                                        resultCallback(new UserActionData { pathAction = actionPath, msDelay = DateTime.Now.Subtract(dtStart).TotalMilliseconds}, "{\"status\":-102, \"msg\":null, \"fields\":null}");
                                    }
                                }
                                catch (Exception)
                                {
                                    IsQuerying = false;
                                    resultCallback(new UserActionData { pathAction = actionPath, msDelay = DateTime.Now.Subtract(dtStart).TotalMilliseconds}, "{\"status\":-103, \"msg\":null, \"fields\":null}");
                                }
                            }, request);
                        }
                        catch (Exception)
                        {
                            IsQuerying = false;
                            // -104 exists only in this overload. It covers BeginGetResponse
                            // throwing immediately, before any response callback runs.
                            resultCallback(new UserActionData { pathAction = actionPath, msDelay = DateTime.Now.Subtract(dtStart).TotalMilliseconds}, "{\"status\":-104, \"msg\":null, \"fields\":null}");
                        }
                    }, request);
                }
                catch (Exception)
                {
                    IsQuerying = false;
                    resultCallback(new UserActionData { pathAction = actionPath, msDelay = DateTime.Now.Subtract(dtStart).TotalMilliseconds}, "{\"status\":-105, \"msg\":null, \"fields\":null}");
                }
            });
            // A background thread does not keep the process alive, so requests still waiting at
            // shutdown are abandoned.
            thread.IsBackground = true;
            thread.Start();
        }
       
        /// <summary>
        /// Sends a registration request. Each of these request methods is a thin wrapper: it fills
        /// the request fields, then lets UserAction post it and deliver the result to the named
        /// receiver method.
        /// </summary>
        public void Register(string openId, string password, string smsCode, int loginType, UserManagerResultReceiver receiver)
        {
            string objectString = JsonConvert.SerializeObject(new EvvetiaRegisterConfigTable
            {
                account = openId,
                password = password,
                smsCode = smsCode,
                loginType = loginType,
                time = DateTime.Now.ToString("yyyyMMddHHmmssfff"),
                lang = LanguageManager.getActiveServerLang(),
                nonce = "07531556"
            });
            // With a null receiver the request is still sent and its result is dropped. Most
            // request methods below follow the same pattern.
            UserAction("/v4/user/regist.do", objectString, delegate(UserActionData userActionData, string result)
            {
                receiver?.OnRegisterResult(userActionData, result);
            }, false, null, false);
        }

        /// <summary>
        /// The old account value is sent both as openId and as account, and oldPassword goes in the
        /// password field. The new address and new password travel in their own fields.
        /// </summary>
        public void BindEmail(string oldPassword, string newPassword, string oldAccount, string newAccount, int logintype, string token, long userId, UserManagerResultReceiver receiver)
        {
            string objectString = JsonConvert.SerializeObject(new EvvetiaBindEmailConfigTable
            {
                password = oldPassword,
                newPassword = newPassword,
                openId = oldAccount,
                account = oldAccount,
                newAccount = newAccount,
                loginType = logintype,
                token = token,
                userId = userId,
                time = DateTime.Now.ToString("yyyyMMddHHmmssfff"),
                lang = LanguageManager.getActiveServerLang(),
                nonce = Utils.GetNonceParam()
            });
            UserAction("/v4/user/account/bindEmail.do", objectString, delegate(UserActionData userActionData, string result)
            {
                receiver?.OnBindEmailResult(userActionData, result);
            }, false, null, false);
        }

        /// <summary>
        /// Serializes the payload from GetQueryObject, so every login carries a freshly generated
        /// verify token and a new time.
        /// </summary>
        public void Login(string userId, string password, string mac, string uuid, GetAuthorityResultReceiver receiver)
        {
            string objectString = JsonConvert.SerializeObject(GetQueryObject(userId, password, mac, uuid));
            UserAction("/v4/user/login.do", objectString, delegate(UserActionData userActionData, string result)
            {
                receiver?.OnLoginResult(userActionData, result);
            }, false, null, false);
        }
        
        /// <summary>
        /// Sends the configured host name to the DNS endpoint. The forHttpDns flag routes the
        /// request to the fixed DNS service and turns off the retry.
        /// </summary>
        public void HttpDns(HttpDnsManagerResultReceiver receiver)
        {
            string verifyServer = getVerifyServer();
            int index = verifyServer.IndexOf("://");
            string hostString = verifyServer.Substring(index + 3);
            string objectString = JsonConvert.SerializeObject(new Dictionary<string, string>
            {
                {
                    "domain",
                    hostString
                },
                {
                    "lang",
                    LanguageManager.getActiveServerLang()
                },
                {
                    "nonce",
                    Utils.GetNonceParam()
                },
                {
                    "time",
                    DateTime.Now.ToString("yyyyMMddHHmmssfff")
                }
            });
            UserAction("/v4/utils/dns.do", objectString, delegate (UserActionData userActionData, string result)
            {
                receiver?.OnHttpDnsResult(userActionData, result);
            }, false, null, true);
        }
        
        /// <summary>
        /// Asks the server to start the forgotten-password flow for an account. openId is captured
        /// and handed back to the receiver together with the reply, so the receiver knows which
        /// account the result belongs to.
        /// </summary>
        public void ForgetPasswrod(string openId, UserManagerResultReceiver receiver)
        {
            string objectString = JsonConvert.SerializeObject(new Dictionary<string, string>
            {
                {
                    "account",
                    openId
                },
                {
                    "lang",
                    LanguageManager.getActiveServerLang()
                },
                {
                    "nonce",
                    Utils.GetNonceParam()
                },
                {
                    "time",
                    DateTime.Now.ToString("yyyyMMddHHmmssfff")
                }
            });
            UserAction("/v4/user/forgetPassword.do", objectString, delegate(UserActionData userActionData, string result)
            {
                receiver?.OnForgetPasswordResult(userActionData, openId, result);
            }, false, null, false);
        }

        /// <summary>
        /// Sends the account together with the mail verification code for checking.
        /// </summary>
        public void VerifyMail(string openId, string code, UserManagerResultReceiver receiver)
        {
            string objectString = JsonConvert.SerializeObject(new Dictionary<string, string>
            {
                {
                    "account",
                    openId
                },
                {
                    "verificationCode",
                    code
                },
                {
                    "lang",
                    LanguageManager.getActiveServerLang()
                },
                {
                    "time",
                    DateTime.Now.ToString("yyyyMMddHHmmssfff")
                },
                {
                    "nonce",
                    Utils.GetNonceParam()
                }
            });
            UserAction("/v4/user/verificationMail.do", objectString, delegate(UserActionData userActionData, string result)
            {
                receiver?.OnVerificationMailResult(userActionData, result);
            }, false, null, false);
        }

        /// <summary>
        /// Sends the account, the mailed verification code and the new password in a single
        /// request.
        /// </summary>
        public void ForgetUpdatePassword(string openId, string code, string newPassword, UserManagerResultReceiver receiver)
        {
            string objectString = JsonConvert.SerializeObject(new Dictionary<string, string>
            {
                {
                    "account",
                    openId
                },
                {
                    "verificationCode",
                    code
                },
                {
                    "newPassword",
                    newPassword
                },
                {
                    "lang",
                    LanguageManager.getActiveServerLang()
                },
                {
                    "time",
                    DateTime.Now.ToString("yyyyMMddHHmmssfff")
                },
                {
                    "nonce",
                    Utils.GetNonceParam()
                }
            });
            UserAction("/v4/user/forgetUpdatePassword.do", objectString, delegate(UserActionData userActionData, string result)
            {
                receiver?.OnForgetUpdatePasswordResult(userActionData, result);
            }, false, null, false);
        }
       
        /// <summary>
        /// loginType is sent as a string in this request, while Register, BindEmail and CouponGift
        /// send it as an integer.
        /// </summary>
        public void UpdatePassword(long userId, string password, string newPassword, string token, int loginType, UserManagerResultReceiver receiver)
        {
            string objectString = JsonConvert.SerializeObject(new EvvetiaUpdatePasswordConfigTable
            {
                userId = userId,
                password = password,
                newPassword = newPassword,
                token = token,
                loginType = loginType.ToString(),
                time = DateTime.Now.ToString("yyyyMMddHHmmssfff"),
                lang = LanguageManager.getActiveServerLang(),
                nonce = Utils.GetNonceParam()
            });
            UserAction("/v4/user/updatePassword.do", objectString, delegate(UserActionData userActionData, string result)
            {
                receiver?.OnUpdatePasswordResult(userActionData, result);
            }, false, null, false);
        }
        
        /// <summary>
        /// userId is a string parameter here, so it is serialized as a JSON string.
        /// QueryPayResource and the Action-based GetAuthority send it as a number.
        /// </summary>
        public void Logout(string userId, string token, GetAuthorityResultReceiver receiver)
        {
            string objectString = JsonConvert.SerializeObject(new Dictionary<string, string>
            {
                {
                    "userId",
                    userId
                },
                {
                    "token",
                    token
                },
                {
                    "lang",
                    LanguageManager.getActiveServerLang()
                },
                {
                    "time",
                    DateTime.Now.ToString("yyyyMMddHHmmssfff")
                },
                {
                    "nonce",
                    Utils.GetNonceParam()
                }
            });
            UserAction("/v4/user/logout.do", objectString, delegate(UserActionData userActionData, string result)
            {
                receiver?.OnLogoutResult(userActionData, result);
            }, false, null, false);
        }

        /// <summary>
        /// The two branches post an identical body. They differ only in which receiver method gets
        /// the result, and bGetLinesAfterRefresh is passed through to that method unchanged.
        /// </summary>
        public void Refresh(string userId, string token, GetAuthorityResultReceiver receiver, bool closeVipChargeWindow, bool bGetLinesAfterRefresh)
        {
            string objectString = JsonConvert.SerializeObject(new Dictionary<string, string>
            {
                {
                    "userId",
                    userId
                },
                {
                    "token",
                    token
                },
                {
                    "lang",
                    LanguageManager.getActiveServerLang()
                },
                {
                    "time",
                    DateTime.Now.ToString("yyyyMMddHHmmssfff")
                },
                {
                    "nonce",
                    Utils.GetNonceParam()
                }
            });
            if (closeVipChargeWindow)
            {
                UserAction("/v4/user/refresh.do", objectString, delegate(UserActionData userActionData, string result)
                {
                    receiver?.OnRefreshResultMayCloseVipChargeWindow(userActionData, result, bGetLinesAfterRefresh);
                }, false, null, false);
                return;
            }
            UserAction("/v4/user/refresh.do", objectString, delegate(UserActionData userActionData, string result)
            {
                receiver?.OnRefreshResult(userActionData, result, bGetLinesAfterRefresh);
            }, false, null, false);
        }

        /// <summary>
        /// loginType is fixed at 4 here, the same value GetQueryObject uses for login.
        /// Formatting.None keeps the JSON on a single line.
        /// </summary>
        public void ChangeAccount(string openId, string password, string newAccount, string token, long userId, UserManagerResultReceiver receiver)
        {
            string objectString = JsonConvert.SerializeObject(new EvvetiaChangeAccountConfigTable
            {
                account = openId,
                password = password,
                newAccount = newAccount,
                lang = LanguageManager.getActiveServerLang(),
                loginType = 4,
                token = token,
                userId = userId,
                time = DateTime.Now.ToString("yyyyMMddHHmmssfff"),
                nonce = Utils.GetNonceParam()
            }, Formatting.None);
            UserAction("/v4/user/changeAccount.do", objectString, delegate(UserActionData userActionData, string result)
            {
                receiver?.OnChangeAccountResult(userActionData, result);
            }, false, null, false);
        }

        /// <summary>
        /// The receiver-based form of the authority query. Unlike the Action-based overload, it
        /// passes the UserActionData on to the receiver.
        /// </summary>
        public void GetAuthority(string evvetiaToken, long userId, GetAuthorityResultReceiver receiver)
        {
            string objectString = JsonConvert.SerializeObject(new AuthorityQueryTable
            {
                userId = userId,
                token = evvetiaToken,
                lang = LanguageManager.getActiveServerLang(),
                time = DateTime.Now.ToString("yyyyMMddHHmmssfff"),
                nonce = "07531556"
            });
            UserAction("/v4/evvetia/getAuthority.do", objectString, delegate(UserActionData userActionData, string result)
            {
                receiver?.OnGetAuthorityResult(userActionData, result);
            }, false, null, false);
        }

        /// <summary>
        /// Sends a daily check-in for the given user and token.
        /// </summary>
        public void Checkin(long userId, string token, CheckinManagerResultReceiver receiver)
        {
            string objectString = JsonConvert.SerializeObject(new EvvetiaCheckinConfigTable
            {
                userId = userId,
                token = token,
                lang = LanguageManager.getActiveServerLang(),
                time = DateTime.Now.ToString("yyyyMMddHHmmssfff"),
                nonce = "07531556"
            });
            UserAction("/v4/user/checkin.do", objectString, delegate(UserActionData userActionData, string result)
            {
                receiver?.OnCheckinResult(userActionData, result);
            }, false, null, false);
        }

        /// <summary>
        /// monthAgo is sent as given and selects which month of check-in history the server
        /// returns.
        /// </summary>
        public void CheckinHistory(long userId, string token, int monthAgo, CheckinManagerResultReceiver receiver)
        {
            string objectString = JsonConvert.SerializeObject(new EvvetiaCheckinHistoryConfigTable
            {
                userId = userId,
                token = token,
                monthAgo = monthAgo,
                lang = LanguageManager.getActiveServerLang(),
                time = DateTime.Now.ToString("yyyyMMddHHmmssfff"),
                nonce = "07531556"
            });
            UserAction("/v4/user/checkin/history.do", objectString, delegate(UserActionData userActionData, string result)
            {
                receiver?.OnCheckinHistoryResult(userActionData, result);
            }, false, null, false);
        }

        /// <summary>
        /// lastId and pageSize are sent for paging. nPenddingAction is not sent; it is only handed
        /// back to the receiver together with couponType.
        /// </summary>
        public void CouponList(long userId, string token, int couponStatus, int couponType, int pageSize, long lastId, int nPenddingAction, CouponManagerResultReceiver receiver)
        {
            string objectString = JsonConvert.SerializeObject(new EvvetiaCouponListConfigTable
            {
                userId = userId,
                couponStatus = couponStatus,
                couponType = couponType,
                lang = LanguageManager.getActiveServerLang(),
                lastId = lastId,
                pageSize = pageSize,
                token = token,
                currency = "CNY",
                time = DateTime.Now.ToString("yyyyMMddHHmmssfff"),
                nonce = Utils.GetNonceParam()
            });
            UserAction("/v4/coupon/list.do", objectString, delegate(UserActionData userActionData, string result)
            {
                receiver?.OnCouponListResult(userActionData, result, nPenddingAction, couponType);
            }, false, null, false);
        }

        /// <summary>
        /// Sends the coupon id to be used up for the given user and token.
        /// </summary>
        public void CouponConsume(long userId, string token, int couponId, CouponManagerResultReceiver receiver)
        {
            string objectString = JsonConvert.SerializeObject(new EvvetiaCouponConsumeConfigTable
            {
                couponId = couponId,
                lang = LanguageManager.getActiveServerLang(),
                token = token,
                userId = userId,
                time = DateTime.Now.ToString("yyyyMMddHHmmssfff"),
                nonce = Utils.GetNonceParam()
            });
            UserAction("/v4/coupon/consume.do", objectString, delegate(UserActionData userActionData, string result)
            {
                receiver?.OnCouponConsumeResult(userActionData, result);
            }, false, null, false);
        }

        /// <summary>
        /// give names the recipient of the coupon and is sent as given, alongside the giver's
        /// loginType.
        /// </summary>
        public void CouponGift(long userId, string token, int couponId, string give, int loginType, CouponManagerResultReceiver receiver)
        {
            string objectString = JsonConvert.SerializeObject(new EvvetiaCouponGiftConfigTable
            {
                userId = userId,
                token = token,
                couponId = couponId,
                give = give,
                loginType = loginType,
                lang = LanguageManager.getActiveServerLang(),
                time = DateTime.Now.ToString("yyyyMMddHHmmssfff"),
                nonce = Utils.GetNonceParam()
            });
            UserAction("/v4/coupon/gift.do", objectString, delegate(UserActionData userActionData, string result)
            {
                receiver?.OnCouponGiftResult(userActionData, result);
            }, false, null, false);
        }

        /// <summary>
        /// Sends an activity code (activeSn) to be exchanged, with a fixed currency of CNY.
        /// </summary>
        public void ActivityConvert(long userId, string token, string activeSn, ActivityManagerResultReceiver receiver)
        {
            string objectString = JsonConvert.SerializeObject(new EvvetiaActivityConvertConfigTable
            {
                userId = userId,
                token = token,
                activeSn = activeSn,
                currency = "CNY",
                time = DateTime.Now.ToString("yyyyMMddHHmmssfff"),
                lang = LanguageManager.getActiveServerLang(),
                nonce = "07531556"
            });

            UserAction("/v4/active/convert.do", objectString, delegate(UserActionData userActionData, string result)
            {
                receiver?.OnActivityConvertResult(userActionData, result);
            }, false, null, false);
        }

        /// <summary>
        /// Requests one page of messages of the given type for the WINDOWS os value.
        /// </summary>
        public void MessageQuery(string token, long userId, int type, int page, int pageSize, MessageManagerResultReceiver receiver)
        {
            string objectString = JsonConvert.SerializeObject(new EvvetiaMessageQueryConfigTable
            {
                token = token,
                userId = userId,
                type = type,
                os = "WINDOWS",
                page = page,
                pageSize = pageSize,
                time = DateTime.Now.ToString("yyyyMMddHHmmssfff"),
                lang = LanguageManager.getActiveServerLang(),
                nonce = Utils.GetNonceParam()
            });
            UserAction("/v4/message/query.do", objectString, delegate(UserActionData userActionData, string result)
            {
                receiver?.OnMessageQueryResult(userActionData, result);
            }, false, null, false);
        }

        /// <summary>
        /// Requests the unread message count for the given user and token.
        /// </summary>
        public void MessageUnread(string token, long userId, MessageManagerResultReceiver receiver)
        {
            string objectString = JsonConvert.SerializeObject(new EvvetiaMessageUnreadConfigTable
            {
                token = token,
                userId = userId,
                time = DateTime.Now.ToString("yyyyMMddHHmmssfff"),
                lang = LanguageManager.getActiveServerLang(),
                nonce = "07531556"
            });
            UserAction("/v4/message/countUnread.do", objectString, delegate(UserActionData userActionData, string result)
            {
                receiver?.OnMessageCountUnreadResult(userActionData, result);
            }, false, null, false);
        }

        /// <summary>
        /// Marks a single message as read by its id.
        /// </summary>
        public void MessageRead(string token, long userId, long messageId, MessageManagerResultReceiver receiver)
        {
            string objectString = JsonConvert.SerializeObject(new EvvetiaMessageReadConfigTable
            {
                token = token,
                userId = userId,
                messageId = messageId,
                time = DateTime.Now.ToString("yyyyMMddHHmmssfff"),
                lang = LanguageManager.getActiveServerLang(),
                nonce = "07531556"
            });
            UserAction("/v4/message/read.do", objectString, delegate(UserActionData userActionData, string result)
            {
                receiver?.OnMessageReadResult(userActionData, result);
            }, false, null, false);
        }

        /// <summary>
        /// The id list is serialized as a JSON array, so an empty list sends [] and a null list
        /// sends null.
        /// </summary>
        public void MessageUpdateStatus(string token, long userId, List<long> ids, MessageManagerResultReceiver receiver)
        {
            string objectString = JsonConvert.SerializeObject(new EvvetiaMessageUpdateStatusTable
            {
                token = token,
                userId = userId,
                messageIds = ids,
                os = "WINDOWS",
                time = DateTime.Now.ToString("yyyyMMddHHmmssfff"),
                lang = LanguageManager.getActiveServerLang(),
                nonce = Utils.GetNonceParam()
            });
            UserAction("/v4/message/updateStatus.do", objectString, delegate(UserActionData userActionData, string result)
            {
                receiver?.OnMessageUpdateStatusResult(userActionData, result);
            }, false, null, false);
        }

        /// <summary>
        /// channel is sent as given and identifies where the share was made.
        /// </summary>
        public void ShareShare(string token, long userId, int channel, ShareManagerResultReceiver receiver)
        {
            string objectString = JsonConvert.SerializeObject(new EvvetiaShareShareConfigTable
            {
                channel = channel,
                token = token,
                userId = userId,
                time = DateTime.Now.ToString("yyyyMMddHHmmssfff"),
                lang = LanguageManager.getActiveServerLang(),
                nonce = "07531556"
            });
            UserAction("/v4/share/share.do", objectString, delegate(UserActionData userActionData, string result)
            {
                receiver?.OnShareShareResult(userActionData, result);
            }, false, null, false);
        }

        /// <summary>
        /// Requests the share message text for the given user and token.
        /// </summary>
        public void ShareShareMsg(string token, long userId, ShareManagerResultReceiver receiver)
        {
            string objectString = JsonConvert.SerializeObject(new EvvetiaShareShareMsgConfigTable
            {
                token = token,
                userId = userId,
                time = DateTime.Now.ToString("yyyyMMddHHmmssfff"),
                lang = LanguageManager.getActiveServerLang(),
                nonce = "07531556"
            });
            UserAction("/v4/share/shareMsg.do", objectString, delegate (UserActionData userActionData, string result)
            {
                receiver?.OnShareShareMsgResult(userActionData, result);
            }, false, null, false);
        }

        /// <summary>
        /// os is an integer here, while the login payload sends the string WINDOWS.
        /// </summary>
        public void ClientModuleCheck(string promoPlatformCode, string clientVersion, int os, ClientManagerResultReceiver receiver)
        {
            string objectString = JsonConvert.SerializeObject(new EvvetiaClientModuleCheckConfigTable
            {
                promoPlatformCode = promoPlatformCode,
                clientVersion = clientVersion,
                os = os,
                time = DateTime.Now.ToString("yyyyMMddHHmmssfff"),
                lang = LanguageManager.getActiveServerLang(),
                nonce = "07531556"
            });
            UserAction("/v4/client/moduleCheck.do", objectString, delegate(UserActionData userActionData, string result)
            {
                receiver?.OnClientModuleCheckResult(userActionData, result);
            }, false, null, false);
        }

        /// <summary>
        /// position, page and pageSize are sent as given to select which list entries come back.
        /// </summary>
        public void AppflatList(string token, int position, long userId, int page, int pageSize, AppflatManagerResultReceiver receiver)
        {
            string objectString = JsonConvert.SerializeObject(new EvvetiaAppflatListConfigTable
            {
                token = token,
                position = position,
                userId = userId,
                page = page,
                pageSize = pageSize,
                time = DateTime.Now.ToString("yyyyMMddHHmmssfff"),
                lang = LanguageManager.getActiveServerLang(),
                nonce = "07531556"
            });
            UserAction("/v4/appflat/list.do", objectString, delegate(UserActionData userActionData, string result)
            {
                receiver?.OnAppflatListResult(userActionData, result);
            }, false, null, false);
        }

        /// <summary>
        /// Sends the app id to notify for the given user and token.
        /// </summary>
        public void AppflatNotifySelf(string token, long userId, string appId, AppflatManagerResultReceiver receiver)
        {
            string objectString = JsonConvert.SerializeObject(new EvvetiaAppflatNotifySelfConfigTable
            {
                token = token,
                userId = userId,
                appId = appId,
                time = DateTime.Now.ToString("yyyyMMddHHmmssfff"),
                lang = LanguageManager.getActiveServerLang(),
                nonce = "07531556"
            });
            UserAction("/v4/appflat/notifySelf.do", objectString, delegate(UserActionData userActionData, string result)
            {
                receiver?.OnAppflatNotifySelfResult(userActionData, result);
            }, false, null, false);
        }

        /// <summary>
        /// Carries no user id or token, only sn and appId plus the standard time, lang and nonce
        /// fields.
        /// </summary>
        public void AppflatNotifyCallback(string sn, string appId, AppflatManagerResultReceiver receiver)
        {
            string objectString = JsonConvert.SerializeObject(new Dictionary<string, string>
            {
                {
                    "sn",
                    sn
                },
                {
                    "appId",
                    appId
                },
                {
                    "time",
                    DateTime.Now.ToString("yyyyMMddHHmmssfff")
                },
                {
                    "lang",
                    LanguageManager.getActiveServerLang()
                },
                {
                    "nonce",
                    Utils.GetNonceParam()
                }
            });
            UserAction("/v4/appflat/notifyCallback.do", objectString, delegate(UserActionData userActionData, string result)
            {
                receiver?.OnAppflatNotifyCallbackResult(userActionData, result);
            }, false, null, false);
        }
        
        /// <summary>
        /// Sends the logged-in user id as a string when MyMainViewModel has a login table.
        /// Otherwise the empty nullable formats as "", so userId is sent as an empty string.
        /// </summary>
        public void ClientVersionCheck(string clientVersion, int os, ClientManagerResultReceiver receiver)
        {
            string objectString = JsonConvert.SerializeObject(new EvvetiaClientVersionCheckConfigTable
            {
                userId = ((MyMainViewModel.Instance.VpnLoginTable == null) ? null : new long?(MyMainViewModel.Instance.VpnLoginTable.userId)).ToString() ?? "",
                clientVersion = clientVersion,
                os = os,
                time = DateTime.Now.ToString("yyyyMMddHHmmssfff"),
                lang = LanguageManager.getActiveServerLang(),
                nonce = "07531556"
            }, Formatting.None);
            UserAction("/v4/client/versionCheck.do", objectString, delegate(UserActionData userActionData, string result)
            {
                receiver?.OnClientVersionCheckResult(userActionData, result);
            }, false, null, false);
        }
        
        /// <summary>
        /// Sends only the category name, lang and nonce, without a time field.
        /// </summary>
        public void RootCategory(string rootName, GoodsManagerResultReceiver receiver)
        {
            string objectString = JsonConvert.SerializeObject(new Dictionary<string, string>
            {
                {
                    "rootCategoryName",
                    rootName
                },
                {
                    "lang",
                    LanguageManager.getActiveServerLang()
                },
                {
                    "nonce",
                    "07531556"
                }
            });
            UserAction("/v4/goods/rootCategory.do", objectString, delegate(UserActionData userActionData, string result)
            {
                receiver?.OnRootCategory(userActionData, result);
            }, false, null, false);
        }

        /// <summary>
        /// Requests one page of the child categories of parentCategoryId.
        /// </summary>
        public void GoodsCategory(int page, int pageSize, int parentCategoryId, GoodsManagerResultReceiver receiver)
        {
            string objectString = JsonConvert.SerializeObject(new EvvetiaGoodsCategoryConfigTable
            {
                page = page,
                pageSize = pageSize,
                parentCategoryId = parentCategoryId,
                time = DateTime.Now.ToString("yyyyMMddHHmmssfff"),
                lang = LanguageManager.getActiveServerLang(),
                nonce = "07531556"
            });
            UserAction("/v4/mall/goodsCategory/list.do", objectString, delegate(UserActionData userActionData, string result)
            {
                receiver?.OnGoodsCategoryResult(userActionData, result);
            }, false, null, false);
        }

        /// <summary>
        /// Requests one page of goods in a category, priced in CNY for the WINDOWS os value.
        /// </summary>
        public void GoodsGoodsList(int page, int pageSize, long categoryId, GoodsManagerResultReceiver receiver)
        {
            string objectString = JsonConvert.SerializeObject(new EvvetiaGoodsGoodsListConfigTable
            {
                page = page,
                pageSize = pageSize,
                categoryId = categoryId,
                currency = "CNY",
                os = "WINDOWS",
                time = DateTime.Now.ToString("yyyyMMddHHmmssfff"),
                lang = LanguageManager.getActiveServerLang(),
                nonce = "07531556"
            });
            UserAction("/v4/mall/goods/list.do", objectString, delegate(UserActionData userActionData, string result)
            {
                receiver?.OnGoodsGoodsListResult(userActionData, result);
            }, false, null, false);
        }

        /// <summary>
        /// The availablePoint argument is written to the table's avaiablePoint member, and the
        /// goods list is serialized as given.
        /// </summary>
        public void GoodsBuy(long userId, string token, int availablePoint, List<GoodsTable> goods, GoodsManagerResultReceiver receiver)
        {
            string objectString = JsonConvert.SerializeObject(new EvvetiaGoodsBuyConfigTable
            {
                userId = userId,
                token = token,
                avaiablePoint = availablePoint,
                goods = goods,
                time = DateTime.Now.ToString("yyyyMMddHHmmssfff"),
                lang = LanguageManager.getActiveServerLang(),
                nonce = "07531556"
            });
            UserAction("/v4/goods/buy.do", objectString, delegate(UserActionData userActionData, string result)
            {
                receiver?.OnGoodsBuyResult(userActionData, result);
            }, false, null, false);
        }

        /// <summary>
        /// Requests one page of the user's orders, priced in CNY.
        /// </summary>
        public void GoodsOrderList(long userId, string token, int page, int pageSize, GoodsManagerResultReceiver receiver)
        {
            string objectString = JsonConvert.SerializeObject(new EvvetiaGoodsOrderListConfigTable
            {
                userId = userId,
                token = token,
                page = page,
                pageSize = pageSize,
                currency = "CNY",
                time = DateTime.Now.ToString("yyyyMMddHHmmssfff"),
                lang = LanguageManager.getActiveServerLang(),
                nonce = "07531556"
            });
            UserAction("/v4/goods/order/orderList.do", objectString, delegate(UserActionData userActionData, string result)
            {
                receiver?.OnGoodsOrderListResult(userActionData, result);
            }, false, null, false);
        }

        /// <summary>
        /// Requests the details of a single order by its id.
        /// </summary>
        public void GoodsOrderDetail(long userId, string token, long orderId, GoodsManagerResultReceiver receiver)
        {
            string objectString = JsonConvert.SerializeObject(new EvvetiaGoodsOrderDetailConfigTable
            {
                userId = userId,
                token = token,
                orderId = orderId,
                currency = "CNY",
                time = DateTime.Now.ToString("yyyyMMddHHmmssfff"),
                lang = LanguageManager.getActiveServerLang(),
                nonce = "07531556"
            });
            UserAction("/v4/mall/order/detail.do", objectString, delegate(UserActionData userActionData, string result)
            {
                receiver?.OnGoodsOrderDetailResult(userActionData, result);
            }, false, null, false);
        }

        /// <summary>
        /// Asks the server to cancel a single order by its id.
        /// </summary>
        public void GoodsOrderCancel(long userId, string token, long orderId, GoodsManagerResultReceiver receiver)
        {
            string objectString = JsonConvert.SerializeObject(new EvvetiaGoodsOrderCancelConfigTable
            {
                userId = userId,
                token = token,
                orderId = orderId,
                time = DateTime.Now.ToString("yyyyMMddHHmmssfff"),
                lang = LanguageManager.getActiveServerLang(),
                nonce = "07531556"
            });
            UserAction("/v4/mall/order/cancel.do", objectString, delegate(UserActionData userActionData, string result)
            {
                receiver?.OnGoodsOrderCancelResult(userActionData, result);
            }, false, null, false);
        }

        /// <summary>
        /// Joins the ids with "|", for example [3, 17, 42] becomes "3|17|42" and a single id 5
        /// becomes "5". An empty list returns "", and a null list throws.
        /// </summary>
        private string PropertyIdToString(List<long> ids)
        {
            string retID = "";
            if (ids.Count > 0)
            {
                retID += ids[0];
            }
            if (ids.Count > 1)
            {
                for (int i = 1; i < ids.Count; i++)
                {
                    retID += "|";
                    retID += ids[i];
                }
            }
            return retID;
        }

        /// <summary>
        /// Places an order for exactly one unit of one good. availablePoint, receivingAddrId and
        /// freightType are fixed values. targetPayPlatform is not sent; it is only handed back to
        /// the receiver so the next payment step can use it.
        /// </summary>
        public void Order(long userId, string token, long rootCategoryId, bool salesPromotion, long couponId, long goodsId, long goodCategoryId, List<long> goodPropertyIds, List<Dictionary<string, object>> goodProperties, string targetPayPlatform, PayManagerResultReceiver receiver)
        {
            var orderObj = new EvvetiaOrderConfigTabel
            {
                token = token,
                userId = userId,
                availablePoint = 0L,
                rootCategoryId = rootCategoryId,
                salesPromotion = salesPromotion,
                couponId = couponId,
                receivingAddrId = 123L,
                freightType = 1L,
                remark = "",
                currency = "CNY",
                time = DateTime.Now.ToString("yyyyMMddHHmmssfff"),
                lang = LanguageManager.getActiveServerLang(),
                nonce = "07531556"
            };
            // The property ids are sent twice, as a list in propertyIds and as the "|"-joined
            // string in propIds.
            var good = new EvvetiaOrderConfigTabel.Good
            {
                goodsId = goodsId,
                count = 1L,
                categoryId = goodCategoryId,
                propertyIds = goodPropertyIds,
                propIds = PropertyIdToString(goodPropertyIds),
                properties = goodProperties
            };
            orderObj.goods = new List<EvvetiaOrderConfigTabel.Good>();
            orderObj.goods.Add(good);
            string objectString = JsonConvert.SerializeObject(orderObj);
            UserAction("/v4/mall/order.do", objectString, delegate(UserActionData userActionData, string result)
            {
                receiver?.OnOrderResult(userActionData, result, targetPayPlatform);
            }, false, null, false);
        }

        /// <summary>
        /// The receiver gets subject with "*1" appended, for example "Plan" becomes "Plan*1",
        /// together with payPlatform and orderCode.
        /// </summary>
        public void PayOrder(long userId, string token, string orderCode, long orderId, string subject, string payPlatform, PayManagerResultReceiver receiver)
        {
            string objectString = JsonConvert.SerializeObject(new EvvetiaPayOrderConfigTable
            {
                token = token,
                userId = userId,
                edition = "INTERNATIONAL",
                payPlatform = payPlatform,
                orderCode = orderCode,
                orderId = orderId,
                subject = subject,
                time = DateTime.Now.ToString("yyyyMMddHHmmssfff"),
                lang = LanguageManager.getActiveServerLang(),
                nonce = "07531556"
            });
            UserAction("/v4/pay/payOrder.do", objectString, delegate(UserActionData userActionData, string result)
            {
                receiver?.OnPayOrderResult(userActionData, result, subject + "*1", payPlatform, orderCode);
            }, false, null, false);
        }

        /// <summary>
        /// The Stripe token, the description and the payer account are nested inside verifyData.
        /// salePrice and currencyName are not sent; they are only passed back to the receiver along
        /// with orderId, desc and orderCode.
        /// </summary>
        public void PayVerify(long userId, string token, string orderId, string orderCode, string payPlatform, string stripeToken, string desc, string salePrice, string currencyName, string account, PayManagerResultReceiver receiver)
        {
            string objectString = JsonConvert.SerializeObject(new EvvetiaPayVerifyConfigTable
            {
                token = token,
                userId = userId,
                orderId = orderId,
                orderCode = orderCode,
                payPlatform = payPlatform,
                verifyData = new EvvetiaPayVerifyConfigTable.StripeVerifyData
                {
                    edition = "INTERNATIONAL",
                    token = stripeToken,
                    description = desc,
                    payAccount = account
                },
                time = DateTime.Now.ToString("yyyyMMddHHmmssfff"),
                lang = LanguageManager.getActiveServerLang(),
                nonce = "07531556"
            });
            UserAction("/v4/pay/payVerify.do", objectString, delegate(UserActionData userActionData, string result)
            {
                receiver?.OnPayVerifyResult(userActionData, result, orderId, desc, salePrice, currencyName, orderCode);
            }, false, null, false);
        }

        /// <summary>
        /// Asks for currency data for the three payment platforms named in the list, without any
        /// user id or token.
        /// </summary>
        public void QueryCreditCardExtra(CreditCardManagerResultReceiver receiver)
        {
            string objectString = JsonConvert.SerializeObject(new Dictionary<string, object>
            {
                {
                    "payPlatform",
                    new List<string>
                    {
                        "STRIPE",
                        "WEIXIN",
                        "ALIPAY"
                    }
                },
                {
                    "time",
                    DateTime.Now.ToString("yyyyMMddHHmmssfff")
                },
                {
                    "lang",
                    LanguageManager.getActiveServerLang()
                },
                {
                    "nonce",
                    "07531556"
                }
            });
            UserAction("/v4/pay/currency.do", objectString, delegate(UserActionData userActionData, string result)
            {
                receiver?.OnExtraResult(userActionData, result);
            }, false, null, false);
        }

        /// <summary>
        /// Because this dictionary holds objects, userId is serialized as a JSON number rather than
        /// a string.
        /// </summary>
        public void QueryPayResource(long userId, string token, CreditCardManagerResultReceiver receiver)
        {
            string objectString = JsonConvert.SerializeObject(new Dictionary<string, object>
            {
                {
                    "userId",
                    userId
                },
                {
                    "token",
                    token
                },
                {
                    "time",
                    DateTime.Now.ToString("yyyyMMddHHmmssfff")
                },
                {
                    "lang",
                    LanguageManager.getActiveServerLang()
                },
                {
                    "nonce",
                    "07531556"
                }
            });
            UserAction("/v4/pay/resource.do", objectString, delegate(UserActionData userActionData, string result)
            {
                receiver?.OnResourceResult(userActionData, result);
            }, false, null, false);
        }

        /// <summary>
        /// The login payload is built with an empty account and password, then serialized to a
        /// string and stored under "data". That makes "data" a JSON string nested inside the outer
        /// JSON. "${tag}" is an ordinary string literal, not C# interpolation, so those characters
        /// are sent unchanged.
        /// </summary>
        public void GetLoginBarcode(string mac, string uuid, LoginBarcodeManagerResultReceiver receiver)
        {
            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            EvvetiaLoginConfigTable queryObject = GetQueryObject("", "", mac, uuid);
            dictionary.Add("data", JsonConvert.SerializeObject(queryObject));
            dictionary.Add("source", "https://www.service.example/download.html?tag=${tag}");
            string objectString = JsonConvert.SerializeObject(dictionary);
            UserAction("/v4/utils/qrcode.do", objectString, delegate(UserActionData userActionData, string result)
            {
                receiver?.OnLoginBarcodeResult(userActionData, result);
            }, false, null, false);
        }

        /// <summary>
        /// The body holds only the tag, with no time, lang or nonce.
        /// </summary>
        public void QueryBarcodeLoginResult(string tag, LoginBarcodeManagerResultReceiver receiver)
        {
            string objectString = JsonConvert.SerializeObject(new Dictionary<string, string>
            {
                {
                    "tag",
                    tag
                }
            });
            UserAction("/v4/user/userIdLoginResult.do", objectString, delegate(UserActionData userActionData, string result)
            {
                // This receiver is called without a null check, so receiver must not be null.
                receiver.OnBarcodeLoginResult(userActionData, result);
            }, false, null, false);
        }

        /// <summary>
        /// Posts an empty string as the body. callback receives only the result string, which is
        /// either the decoded reply or one of UserAction's status JSON strings, and it is invoked
        /// without a null check.
        /// </summary>
        public void QueryIp(Action<string> callback)
        {
            UserAction("/v4/utils/ip/query.do", "", delegate(UserActionData userActionData, string result)
            {
                callback(result);
            }, false, null, false);
        }

        /// <summary>
        /// Uses the same endpoint as the receiver-based GetAuthority, but takes an Action, drops
        /// the UserActionData and invokes callback without a null check.
        /// </summary>
        public void GetAuthority(long userId, string token, Action<string> callback)
        {
            string objectString = JsonConvert.SerializeObject(new Dictionary<string, object>
            {
                {
                    "userId",
                    userId
                },
                {
                    "token",
                    token
                },
                {
                    "time",
                    DateTime.Now.ToString("yyyyMMddHHmmssfff")
                },
                {
                    "lang",
                    LanguageManager.getActiveServerLang()
                },
                {
                    "nonce",
                    Utils.GetNonceParam()
                }
            });
            UserAction("/v4/evvetia/getAuthority.do", objectString, delegate(UserActionData userActionData, string result)
            {
                callback(result);
            }, false, null, false);
        }

        public void GetFreeAuthority(string mac, string udid, Action<string> callback)
        {
            // When nobody is logged in, num is null and str is null. The request then sends userid
            // "0" and an empty token.
            long? num = ((MyMainViewModel.Instance.VpnLoginTable == null) ? null : new long?(MyMainViewModel.Instance.VpnLoginTable.userId));
            string str = MyMainViewModel.Instance.VpnLoginTable?.evvetiaToken;
            Dictionary<string, object> dictionary = new Dictionary<string, object>() {
                {
                    "mac",
                    mac
                },
                {
                    "openUdid",
                    udid
                }
            };
            // The key is the lowercase "userid", unlike the "userId" key used by the other
            // requests.
            dictionary.Add("userid", ((num == null) ? 0L : num.GetValueOrDefault()).ToString() ?? "");
            dictionary.Add("token", str ?? "");
            dictionary.Add("time", DateTime.Now.ToString("yyyyMMddHHmmssfff"));
            dictionary.Add("lang", LanguageManager.getActiveServerLang());
            dictionary.Add("nonce", Utils.GetNonceParam());
            string objectString = JsonConvert.SerializeObject(dictionary);
            UserAction("/v4/evvetia/getFreeAuthority.do", objectString, delegate(UserActionData userActionData, string result)
            {
                callback(result);
            }, false, null, false);
        }

        private const bool _bUseTestServer = false;

        private Thread _loginThread;

        private Thread _authorityThread;

        /// <summary>
        /// The shape of the callbacks given to the asynchronous UserAction. userActionData carries
        /// the action path and the elapsed milliseconds, and result is either the decoded reply
        /// JSON or a status JSON.
        /// </summary>
        public delegate void UserActionResultCallback(UserActionData userActionData, string result);
    }
}
