// Stand-in for the vendor's backend, which cannot be had: the API evvetia calls, on HttpListener at
// 127.0.0.1. Accounts, tokens, messages and coupons are kept in memory; lines, goods, ads and the rule
// file come from data/. Billing answers unpaid: nothing over HTTP marks an order paid or an account VIP.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using cc.brirazo.evvetia.Advertise;
using cc.brirazo.evvetia.Controller.evvetia.login;
using cc.brirazo.evvetia.Util;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ZXing;
using ZXing.QrCode;

namespace evvetia.Server
{
    /// <summary>
    /// Stand-in for the vendor's account, lines, store and rule backend. It answers the client's
    /// POST routes with bodies and replies encoded as the client encodes them (LoginKeyDecode, or
    /// EvvetiaKeyDecode for lines and ads), keeps accounts, tokens, message read states, coupons,
    /// orders and QR tags in memory, and reads lines, goods, content and rule files from data/.
    /// Billing stays unpaid: no reply makes an account VIP or an order paid.
    /// </summary>
    public class StandInServer
    {
        private class Account
        {
            public long Id;
            public string Name, Password, MailedCode;
            public bool Visitor, LoggedIn;
            public readonly HashSet<long> Read = new HashSet<long>();
            public readonly HashSet<string> Redeemed = new HashSet<string>();
        }

        private class OwnedCoupon
        {
            public long Owner;
            public int Status;
            public EvvetiaCouponListResponseTable.Coupon Coupon;
        }

        private class Order
        {
            public long Id, Owner;
            public string Code, Price;
        }

        private class QrTag
        {
            public DateTime Expire;
            public Account Confirmed;
        }

        private class Route
        {
            public string[] Need;
            public bool LinesKey;
            public Func<JObject, object> Run;
        }

        private const string Letters = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/";
        private const long QrLifeMs = 120000;

        private readonly object _lock = new object();
        private readonly Dictionary<string, Account> _accounts = new Dictionary<string, Account>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, Account> _tokens = new Dictionary<string, Account>();
        private readonly Dictionary<long, OwnedCoupon> _coupons = new Dictionary<long, OwnedCoupon>();
        private readonly Dictionary<long, Order> _orders = new Dictionary<long, Order>();
        private readonly Dictionary<string, QrTag> _qrTags = new Dictionary<string, QrTag>();
        private readonly Dictionary<string, Route> _routes;
        private readonly string _dataDir = Path.Combine(AppContext.BaseDirectory, "data");
        private readonly JObject _lines, _goods, _content;
        private long _nextUserId = 10001, _nextCouponId = 1, _nextOrderId = 900001;
        private HttpListener _listener;

        public int Port { get; }
        public string BaseUrl => "http://127.0.0.1:" + Port;

        /// <summary>Port 0 picks a free port.</summary>
        public StandInServer(int port)
        {
            Port = port != 0 ? port : FreePort();
            _lines = ReadData("lines.json");
            _goods = ReadData("goods.json");
            _content = ReadData("content.json");
            _routes = new Dictionary<string, Route>
            {
                ["/v4/user/regist.do"] = R(Register, "account", "password"),
                ["/v4/user/account/bindEmail.do"] = R(BindEmail, "account", "password", "newAccount", "newPassword", "token"),
                ["/v4/user/login.do"] = R(Login, "account", "password"),
                ["/v4/user/refresh.do"] = R(Refresh, "token"),
                ["/v4/user/logout.do"] = R(Logout, "token"),
                ["/v4/user/forgetPassword.do"] = R(ForgetPassword, "account"),
                ["/v4/user/forgetUpdatePassword.do"] = R(ForgetUpdatePassword, "account", "verificationCode", "newPassword"),
                ["/v4/user/updatePassword.do"] = R(UpdatePassword, "token", "password", "newPassword"),
                ["/v4/utils/qrcode.do"] = R(QrCode, "data", "source"),
                ["/v4/user/userIdLoginResult.do"] = R(QrLoginResult, "tag"),
                ["/v4/utils/dns.do"] = R(q => Reply(1, null, new EvvetiaHttpDnsResponseTable.HttpDnsFields { ip = "127.0.0.1:" + Port }), "domain"),
                ["/v4/evvetia/getLines.do"] = new Route { Need = new string[0], LinesKey = true, Run = GetLines },
                ["/v4/evvetia/getAuthority.do"] = R(GetAuthority, "token"),
                ["/v4/evvetia/getFreeAuthority.do"] = R(GetFreeAuthority, "mac"),
                ["/v4/message/query.do"] = R(MessageQuery),
                ["/v4/message/updateStatus.do"] = R(MessageUpdateStatus, "messageIds"),
                ["/v4/coupon/list.do"] = R(CouponList, "token"),
                ["/v4/coupon/consume.do"] = R(CouponConsume, "token", "couponId"),
                ["/v4/coupon/gift.do"] = R(CouponGift, "token", "couponId", "give"),
                ["/v4/active/convert.do"] = R(ActivityConvert, "token", "activeSn"),
                ["/v4/goods/rootCategory.do"] = R(RootCategory, "rootCategoryName"),
                ["/v4/mall/goodsCategory/list.do"] = R(GoodsCategory),
                ["/v4/mall/goods/list.do"] = R(GoodsList, "categoryId"),
                ["/v4/mall/order.do"] = R(PlaceOrder, "token", "goods"),
                ["/v4/mall/order/detail.do"] = R(OrderDetail, "token", "orderId"),
                ["/v4/pay/payOrder.do"] = R(PayOrder, "token", "orderCode", "payPlatform"),
                ["/v4/pay/payVerify.do"] = R(PayVerify, "token", "orderCode"),
                ["/v4/pay/currency.do"] = R(Currency, "payPlatform"),
                ["/v4/pay/resource.do"] = R(PayResource, "token"),
                ["/v4/client/versionCheck.do"] = R(VersionCheck, "clientVersion"),
                ["/v4/client/moduleCheck.do"] = R(q => new EvvetiaClientModuleCheckResponseTable { status = 1, fields = new EvvetiaClientModuleCheckResponseTable.Fields { open = _content["client"]["open"].ToObject<List<string>>() } }),
                ["/v4/ad/adDetail.do"] = new Route { Need = new[] { "position" }, LinesKey = true, Run = AdDetail },
            };
        }

        public void Start()
        {
            _listener = new HttpListener();
            _listener.Prefixes.Add(BaseUrl + "/");
            _listener.Start();
            Task.Run(async () =>
            {
                while (_listener != null && _listener.IsListening)
                {
                    HttpListenerContext context;
                    try
                    {
                        context = await _listener.GetContextAsync();
                    }
                    catch (Exception)
                    {
                        return;
                    }
                    _ = Task.Run(() => Serve(context));
                }
            });
        }

        public void Stop()
        {
            var listener = _listener;
            _listener = null;
            listener?.Close();
        }

        /// <summary>
        /// The phone's side of a QR login, which only a test calls: the account signs in by the
        /// shown tag, and the next userIdLoginResult.do for that tag answers as a login.
        /// </summary>
        public bool ConfirmQrLogin(string tag, string account, string password)
        {
            lock (_lock)
            {
                if (tag == null || !_qrTags.TryGetValue(tag, out var qr) || qr.Expire < DateTime.UtcNow
                    || !_accounts.TryGetValue(account ?? "", out var a) || a.Password != password)
                {
                    return false;
                }
                qr.Confirmed = a;
                return true;
            }
        }

        /// <summary>The mailbox of an account: the last verification code mailed to it, or null.</summary>
        public string MailedCode(string account)
        {
            lock (_lock)
            {
                return _accounts.TryGetValue(account, out var a) ? a.MailedCode : null;
            }
        }

        /// <summary>
        /// Checks the login verify field against mac + time, as UserLoginManager.GetVerifyString
        /// builds it: the character at 13 records the split point, the four at 10..13 are removed.
        /// </summary>
        private static bool CheckVerify(string mac, string time, string verify)
        {
            if (verify == null || verify.Length != 48 || time == null || time.Length < 4 || !time.All(char.IsAsciiDigit))
            {
                return false;
            }
            string v = (mac ?? "") + time;
            int split = Letters.IndexOf(verify[13]) + 1;
            if (split < 1 || split >= v.Length)
            {
                return false;
            }
            string head = v.Substring(0, split), tail = v.Substring(split);
            int D(int k) => time[time.Length - k] - '0';
            v += "" + head[D(4) % head.Length] + head[head.Length - 1 - D(3) % head.Length] + tail[D(2) % tail.Length] + tail[tail.Length - 1 - D(1) % tail.Length];
            string hex = Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(v)));
            return verify.Substring(0, 10) + verify.Substring(14) == Convert.ToBase64String(Encoding.UTF8.GetBytes(hex));
        }

        #region transport

        private static Route R(Func<JObject, object> run, params string[] need)
        {
            return new Route { Need = need, Run = run };
        }

        private void Serve(HttpListenerContext context)
        {
            var response = context.Response;
            try
            {
                string path = context.Request.Url.AbsolutePath;
                if (context.Request.HttpMethod == "GET")
                {
                    ServeGet(path, response);
                    return;
                }
                if (!_routes.TryGetValue(path, out var route))
                {
                    response.StatusCode = 404;
                    return;
                }
                string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
                JObject q;
                try
                {
                    string json = route.LinesKey ? EvvetiaKeyDecode.decode(body) : LoginKeyDecode.decode(body);
                    q = string.IsNullOrWhiteSpace(json) ? new JObject() : JObject.Parse(json);
                }
                catch (Exception)
                {
                    response.StatusCode = 400;
                    return;
                }
                object reply;
                if (route.Need.Any(k => q[k] == null || q[k].Type == JTokenType.Null || q[k].ToString() == ""))
                {
                    reply = Reply(-1, "Required field is empty");
                }
                else
                {
                    lock (_lock)
                    {
                        reply = route.Run(q);
                    }
                }
                string text = JsonConvert.SerializeObject(reply);
                Write(response, route.LinesKey ? EvvetiaKeyDecode.encode(text) : LoginKeyDecode.encode(text), "text/plain");
            }
            catch (Exception)
            {
                response.StatusCode = 500;
            }
            finally
            {
                response.Close();
            }
        }

        /// <summary>Rule files and line templates from data/, drawn images under /img/ and a stand-in installer under /download/.</summary>
        private void ServeGet(string path, HttpListenerResponse response)
        {
            string name = Path.GetFileName(path);
            string file = Path.Combine(_dataDir, name);
            if (path.StartsWith("/rule_evvetia/") && File.Exists(file))
            {
                Write(response, File.ReadAllText(file).Replace("${base}", BaseUrl), "text/plain; charset=utf-8");
            }
            else if (path.StartsWith("/img/") && name.Length > 0)
            {
                byte[] png = QrPng(name, 96);
                response.ContentType = "image/png";
                response.OutputStream.Write(png, 0, png.Length);
            }
            else if (path.StartsWith("/download/") && name.Length > 0)
            {
                Write(response, "stand-in installer " + name, "application/octet-stream");
            }
            else
            {
                response.StatusCode = 404;
            }
        }

        private static void Write(HttpListenerResponse response, string text, string type)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            response.ContentType = type;
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
        }

        private static object Reply(int status, string msg = null, object fields = null)
        {
            return new { status, msg, fields };
        }

        private JObject ReadData(string name)
        {
            return JObject.Parse(File.ReadAllText(Path.Combine(_dataDir, name)).Replace("${base}", BaseUrl));
        }

        private static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        private static string NewToken()
        {
            return Guid.NewGuid().ToString("N");
        }

        /// <summary>The account a token belongs to, or null when the token is unknown or the userId given is another's.</summary>
        private Account ByToken(JObject q)
        {
            string token = (string)q["token"];
            if (token == null || !_tokens.TryGetValue(token, out var a))
            {
                return null;
            }
            long userId = Num(q, "userId") != 0 ? Num(q, "userId") : Num(q, "userid");
            return userId == 0 || userId == a.Id ? a : null;
        }

        private static long Num(JObject q, string key)
        {
            return long.TryParse(q[key]?.ToString(), out var n) ? n : 0;
        }

        private static object TokenInvalid()
        {
            return Reply(-5, "Token invalid, please log in again");
        }

        #endregion

        #region accounts

        private object Register(JObject q)
        {
            var req = q.ToObject<EvvetiaRegisterConfigTable>();
            if (_accounts.ContainsKey(req.account))
            {
                return Reply(-2, "Account already exists");
            }
            var a = new Account { Id = _nextUserId++, Name = req.account, Password = req.password, Visitor = req.account.EndsWith("@brirazo.in") };
            _accounts[a.Name] = a;
            foreach (var c in _content["newUserCoupons"])
            {
                AddCoupon(a, c);
            }
            return Reply(1);
        }

        private object BindEmail(JObject q)
        {
            var req = q.ToObject<EvvetiaBindEmailConfigTable>();
            var a = ByToken(q);
            if (a == null)
            {
                return TokenInvalid();
            }
            if (!string.Equals(a.Name, req.account, StringComparison.OrdinalIgnoreCase) || a.Password != req.password)
            {
                return Reply(-3, "Wrong account or password");
            }
            if (_accounts.ContainsKey(req.newAccount))
            {
                return Reply(-2, "Account already exists");
            }
            _accounts.Remove(a.Name);
            a.Name = req.newAccount;
            a.Password = req.newPassword;
            a.Visitor = false;
            _accounts[a.Name] = a;
            return Reply(1);
        }

        private object Login(JObject q)
        {
            var req = q.ToObject<EvvetiaLoginConfigTable>();
            if (!CheckVerify(req.mac, req.time, req.verify))
            {
                return Reply(-6, "Verification failed");
            }
            if (!_accounts.TryGetValue(req.account, out var a))
            {
                return Reply(-4, "Account does not exist");
            }
            if (a.Password != req.password)
            {
                return Reply(-3, "Wrong account or password");
            }
            return LoginReply(a, NewToken());
        }

        private object LoginReply(Account a, string token)
        {
            _tokens[token] = a;
            int status = a.LoggedIn ? 1 : 119;
            a.LoggedIn = true;
            var groups = new List<EvvetiaLoginResponseTable.VipGroup>();
            if (a.Visitor)
            {
                groups.Add(new EvvetiaLoginResponseTable.VipGroup { groupId = 1, groupName = "evvetia_common", start = "0", end = "0" });
            }
            return new EvvetiaLoginResponseTable
            {
                status = status,
                fields = new EvvetiaLoginResponseTable.Fields
                {
                    token = token, openId = a.Name, loginType = 4, userId = a.Id, vipGroups = groups
                }
            };
        }

        private object Refresh(JObject q)
        {
            var a = ByToken(q);
            return a == null ? TokenInvalid() : LoginReply(a, (string)q["token"]);
        }

        private object Logout(JObject q)
        {
            if (ByToken(q) == null)
            {
                return TokenInvalid();
            }
            _tokens.Remove((string)q["token"]);
            return Reply(1);
        }

        private object ForgetPassword(JObject q)
        {
            if (!_accounts.TryGetValue((string)q["account"], out var a))
            {
                return Reply(-4, "Account does not exist");
            }
            a.MailedCode = RandomNumberGenerator.GetInt32(100000, 1000000).ToString();
            return Reply(1);
        }

        private object ForgetUpdatePassword(JObject q)
        {
            if (!_accounts.TryGetValue((string)q["account"], out var a) || a.MailedCode == null || a.MailedCode != (string)q["verificationCode"])
            {
                return Reply(-7, "Verification code is wrong");
            }
            a.Password = (string)q["newPassword"];
            a.MailedCode = null;
            return Reply(1);
        }

        private object UpdatePassword(JObject q)
        {
            var a = ByToken(q);
            if (a == null)
            {
                return TokenInvalid();
            }
            if (a.Password != (string)q["password"])
            {
                return Reply(-3, "Wrong password");
            }
            a.Password = (string)q["newPassword"];
            return Reply(1);
        }

        private object QrCode(JObject q)
        {
            var data = JsonConvert.DeserializeObject<EvvetiaLoginConfigTable>((string)q["data"]);
            if (!CheckVerify(data.mac, data.time, data.verify))
            {
                return Reply(-6, "Verification failed");
            }
            string tag = NewToken();
            _qrTags[tag] = new QrTag { Expire = DateTime.UtcNow.AddMilliseconds(QrLifeMs) };
            string png = Convert.ToBase64String(QrPng(((string)q["source"]).Replace("${tag}", tag), 200));
            return new EvvetiaLoginBarcodeResponseTable
            {
                status = 1,
                fields = new EvvetiaLoginBarcodeResponseTable.LoginBarcodeFields { tag = tag, qrcode = png, expire = QrLifeMs }
            };
        }

        private object QrLoginResult(JObject q)
        {
            if (!_qrTags.TryGetValue((string)q["tag"], out var qr) || qr.Expire < DateTime.UtcNow)
            {
                return Reply(-9, "QR code expired");
            }
            if (qr.Confirmed == null)
            {
                return Reply(0, "Waiting for the QR code to be scanned");
            }
            _qrTags.Remove((string)q["tag"]);
            return LoginReply(qr.Confirmed, NewToken());
        }

        #endregion

        #region lines and authority

        private object GetLines(JObject q)
        {
            if (q["token"] != null && ByToken(q) == null)
            {
                return TokenInvalid();
            }
            return Reply(1, null, _lines);
        }

        private object GetAuthority(JObject q)
        {
            var a = ByToken(q);
            return a == null ? TokenInvalid() : Authority(a.Id, "");
        }

        private object GetFreeAuthority(JObject q)
        {
            string token = (string)q["token"];
            var a = string.IsNullOrEmpty(token) ? null : ByToken(q);
            if (!string.IsNullOrEmpty(token) && a == null)
            {
                return TokenInvalid();
            }
            return Authority(a?.Id ?? 0, "FREE" + (string)q["mac"]);
        }

        /// <summary>authKey is Test2LoginKeyDecode JSON with userId and orderId (no paid order: empty).</summary>
        private object Authority(long userId, string orderId)
        {
            string authKey = Test2LoginKeyDecode.encode(JsonConvert.SerializeObject(new { userId, orderId }));
            return new EvvetiaAuthorityResultTable
            {
                status = 1,
                fields = new EvvetiaAuthorityResultTable.Fields { token = NewToken(), authKey = authKey, cpOrderNo = orderId }
            };
        }

        #endregion

        #region messages

        private object MessageQuery(JObject q)
        {
            Account a = null;
            if (!string.IsNullOrEmpty((string)q["token"]) && (a = ByToken(q)) == null)
            {
                return TokenInvalid();
            }
            int type = (int)Num(q, "type");
            var list = _content["messages"].ToObject<List<EvvetiaMessageQueryResponseTable.Message>>().Where(m => m.evvetia_type == type).ToList();
            list.ForEach(m => m.read = a != null && a.Read.Contains(m.messageId) ? 1 : 0);
            return new EvvetiaMessageQueryResponseTable { status = 1, fields = new EvvetiaMessageQueryResponseTable.Fields { list = list } };
        }

        private object MessageUpdateStatus(JObject q)
        {
            if (string.IsNullOrEmpty((string)q["token"]))
            {
                return Reply(1);
            }
            var a = ByToken(q);
            if (a == null)
            {
                return TokenInvalid();
            }
            a.Read.UnionWith(q["messageIds"].ToObject<List<long>>());
            return Reply(1);
        }

        #endregion

        #region coupons

        private EvvetiaCouponListResponseTable.Coupon AddCoupon(Account a, JToken template)
        {
            var c = template.ToObject<EvvetiaCouponListResponseTable.Coupon>();
            c.id = _nextCouponId++;
            c.startTime = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            c.expireTime = DateTimeOffset.UtcNow.AddDays(template.Value<int?>("days") ?? 30).ToUnixTimeMilliseconds();
            _coupons[c.id] = new OwnedCoupon { Owner = a.Id, Coupon = c };
            return c;
        }

        private static int StatusOf(OwnedCoupon c)
        {
            return c.Status == 0 && c.Coupon.expireTime < DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() ? 20 : c.Status;
        }

        private OwnedCoupon UsableCoupon(Account a, JObject q)
        {
            return _coupons.TryGetValue(Num(q, "couponId"), out var c) && c.Owner == a.Id && StatusOf(c) == 0 ? c : null;
        }

        private object CouponList(JObject q)
        {
            var a = ByToken(q);
            if (a == null)
            {
                return TokenInvalid();
            }
            long status = Num(q, "couponStatus"), type = Num(q, "couponType");
            var mine = _coupons.Values.Where(c => c.Owner == a.Id && StatusOf(c) == status && c.Coupon.couponType == type).Select(c => c.Coupon).OrderBy(c => c.id).ToList();
            return new EvvetiaCouponListResponseTable { status = 1, fields = new EvvetiaCouponListResponseTable.Fields { coupons = mine } };
        }

        private object CouponConsume(JObject q)
        {
            var a = ByToken(q);
            if (a == null)
            {
                return TokenInvalid();
            }
            var c = UsableCoupon(a, q);
            if (c == null)
            {
                return Reply(-8, "Coupon cannot be used");
            }
            c.Status = 10;
            return Reply(1);
        }

        private object CouponGift(JObject q)
        {
            var a = ByToken(q);
            if (a == null)
            {
                return TokenInvalid();
            }
            var c = UsableCoupon(a, q);
            if (c == null || c.Coupon.giftable != 1)
            {
                return Reply(-8, "Coupon cannot be given");
            }
            if (!_accounts.TryGetValue((string)q["give"], out var to) || to == a)
            {
                return Reply(-4, "Account does not exist");
            }
            c.Owner = to.Id;
            return Reply(1);
        }

        private object ActivityConvert(JObject q)
        {
            var a = ByToken(q);
            if (a == null)
            {
                return TokenInvalid();
            }
            string code = ((string)q["activeSn"]).Trim().ToUpperInvariant();
            var templates = _content["promoCodes"][code];
            if (templates == null || !a.Redeemed.Add(code))
            {
                return Reply(-10, templates == null ? "Promo code is invalid" : "Promo code was already redeemed");
            }
            var coupons = templates.Select(t => AddCoupon(a, t)).ToList();
            return new EvvetiaActivityConvertResponseTable { status = 1, fields = new EvvetiaActivityConvertResponseTable.Fields { coupons = coupons } };
        }

        #endregion

        #region goods and billing

        private object RootCategory(JObject q)
        {
            if ((string)q["rootCategoryName"] != (string)_goods["rootCategoryName"])
            {
                return Reply(-11, "Category does not exist");
            }
            return new EvvetiaRootCategoryResponseTable { status = 1, fields = new EvvetiaRootCategoryResponseTable.Fields { rootCategoryId = (int)_goods["rootCategoryId"] } };
        }

        private object GoodsCategory(JObject q)
        {
            long parent = Num(q, "parentCategoryId");
            var list = _goods["categorys"].Where(c => (long)c["parentId"] == parent).Select(c => c.ToObject<EvvetiaGoodsCategoryResponseTable.Category>()).ToList();
            return new EvvetiaGoodsCategoryResponseTable { status = 1, fields = new EvvetiaGoodsCategoryResponseTable.Fields { categorys = list } };
        }

        private object GoodsList(JObject q)
        {
            long category = Num(q, "categoryId");
            return Reply(1, null, new { goods = _goods["goods"].Where(g => (long)g["categoryId"] == category) });
        }

        private object PlaceOrder(JObject q)
        {
            var a = ByToken(q);
            if (a == null)
            {
                return TokenInvalid();
            }
            var req = q.ToObject<EvvetiaOrderConfigTabel>();
            var good = req.goods.Count == 1 ? _goods["goods"].FirstOrDefault(g => (long)g["goodsId"] == req.goods[0].goodsId) : null;
            if (good == null)
            {
                return Reply(-11, "Goods do not exist");
            }
            decimal price = (decimal)good["originalPrice"], off = 0;
            if (req.couponId != 0)
            {
                var c = UsableCoupon(a, q);
                if (c == null)
                {
                    return Reply(-8, "Coupon cannot be used");
                }
                off = Math.Min(price, (decimal)c.Coupon.props.fee);
            }
            var order = new Order { Id = _nextOrderId++, Owner = a.Id, Price = (price - off).ToString("0.00") };
            order.Code = "EV" + order.Id;
            _orders[order.Id] = order;
            return new EvvetiaOrderResponseTable
            {
                status = 1,
                fields = new EvvetiaOrderResponseTable.Fields { orderId = order.Id, orderCode = order.Code, salePrice = order.Price, preferential = off.ToString("0.00") }
            };
        }

        private Order OrderOf(Account a, JObject q)
        {
            return _orders.Values.FirstOrDefault(o => o.Code == (string)q["orderCode"] && o.Owner == a.Id);
        }

        /// <summary>The order's own status stays 0, unpaid.</summary>
        private object OrderDetail(JObject q)
        {
            var a = ByToken(q);
            if (a == null)
            {
                return TokenInvalid();
            }
            return _orders.TryGetValue(Num(q, "orderId"), out var o) && o.Owner == a.Id
                ? Reply(1, null, new { orderId = o.Id, salePrice = o.Price, status = 0 })
                : Reply(-11, "Order does not exist");
        }

        /// <summary>Gives the payment QR address; nothing is ever paid there.</summary>
        private object PayOrder(JObject q)
        {
            var a = ByToken(q);
            if (a == null)
            {
                return TokenInvalid();
            }
            var o = OrderOf(a, q);
            if (o == null)
            {
                return Reply(-11, "Order does not exist");
            }
            return Reply(1, null, new
            {
                currencyName = "CNY", orderId = o.Id.ToString(), salePrice = o.Price, brokage = "0.00", payData = new { codeUrl = BaseUrl + "/pay/" + o.Code }
            });
        }

        private object PayVerify(JObject q)
        {
            var a = ByToken(q);
            if (a == null)
            {
                return TokenInvalid();
            }
            return OrderOf(a, q) == null
                ? new EvvetiaPayVerifyResponseTable { status = -11, msg = "Order does not exist" }
                : new EvvetiaPayVerifyResponseTable { status = -13, msg = "Payment not received" };
        }

        private object Currency(JObject q)
        {
            var wanted = q["payPlatform"].ToObject<List<string>>();
            var list = _goods["payMetadata"].ToObject<List<EvvetiaPayExtraResponseTable.MetaData>>().Where(m => wanted.Contains(m.payPlatform)).ToList();
            return new EvvetiaPayExtraResponseTable { status = 1, fields = new EvvetiaPayExtraResponseTable.Fields { payMetadata = list } };
        }

        private object PayResource(JObject q)
        {
            return ByToken(q) == null ? TokenInvalid() : Reply(1, null, _goods["resource"]);
        }

        #endregion

        #region client and ads

        private object VersionCheck(JObject q)
        {
            var client = _content["client"];
            bool older = Version.TryParse((string)q["clientVersion"], out var mine) && Version.TryParse((string)client["version"], out var latest) && mine < latest;
            return new EvvetiaClientVersionCheckResponseTable
            {
                status = 1,
                fields = new EvvetiaClientVersionCheckResponseTable.Fields { enforce = older && (bool)client["enforce"], url = older ? (string)client["url"] : "" }
            };
        }

        private object AdDetail(JObject q)
        {
            var req = q.ToObject<AdvertiseQuertyTabel>();
            var ads = _content["ads"].ToObject<List<AdDetailFeedbackTable.Fields.AdDef>>().Where(ad => req.position.Contains(ad.position)).ToList();
            return new AdDetailFeedbackTable { status = 1, fields = new AdDetailFeedbackTable.Fields { ad = ads } };
        }

        #endregion

        /// <summary>Draws text as a QR code into a grey-scale PNG.</summary>
        private static byte[] QrPng(string text, int size)
        {
            var matrix = new QRCodeWriter().encode(text, BarcodeFormat.QR_CODE, size, size);
            var raw = new MemoryStream();
            for (int y = 0; y < matrix.Height; y++)
            {
                raw.WriteByte(0);
                for (int x = 0; x < matrix.Width; x++)
                {
                    raw.WriteByte(matrix[x, y] ? (byte)0 : (byte)255);
                }
            }
            var idat = new MemoryStream();
            using (var z = new ZLibStream(idat, CompressionLevel.Optimal, true))
            {
                raw.WriteTo(z);
            }
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            var header = new byte[13];
            System.Buffers.Binary.BinaryPrimitives.WriteInt32BigEndian(header, matrix.Width);
            System.Buffers.Binary.BinaryPrimitives.WriteInt32BigEndian(header.AsSpan(4), matrix.Height);
            header[8] = 8;
            Chunk(png, "IHDR", header);
            Chunk(png, "IDAT", idat.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        private static void Chunk(Stream png, string type, byte[] data)
        {
            var typed = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
            uint crc = 0xFFFFFFFF;
            foreach (byte b in typed)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                {
                    crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
                }
            }
            var buffer = new byte[4];
            System.Buffers.Binary.BinaryPrimitives.WriteInt32BigEndian(buffer, data.Length);
            png.Write(buffer);
            png.Write(typed);
            System.Buffers.Binary.BinaryPrimitives.WriteUInt32BigEndian(buffer, ~crc);
            png.Write(buffer);
        }
    }

    public static class Program
    {
        public static void Main(string[] args)
        {
            var server = new StandInServer(args.Length > 0 ? int.Parse(args[0]) : 8080);
            server.Start();
            Console.WriteLine("evvetia stand-in backend at " + server.BaseUrl + " (set ws_domain to it); Ctrl+C stops it.");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
