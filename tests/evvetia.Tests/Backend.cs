extern alias standin;

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using cc.brirazo.evvetia;
using cc.brirazo.evvetia.Controller;
using cc.brirazo.evvetia.Controller.evvetia;
using cc.brirazo.evvetia.Controller.evvetia.login;
using cc.brirazo.evvetia.Model;
using cc.brirazo.evvetia.Models;
using cc.brirazo.evvetia.Myga;
using cc.brirazo.evvetia.Views;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Xunit;
using StandInServer = standin::evvetia.Server.StandInServer;

namespace evvetia.Tests
{
    /// <summary>
    /// The tests below share the program's singletons (MainViewController, MyMainViewModel,
    /// ShadowsocksController, ProxyRuleManager), so none of them runs beside another.
    /// </summary>
    [CollectionDefinition("program statics", DisableParallelization = true)]
    public class ProgramStatics
    {
    }

    /// <summary>
    /// A fresh stand-in backend, with the program pointed at it without WPF, which does not run
    /// here: MainViewController and MyMainViewModel are made without their constructors, which
    /// build windows, and MainViewController holds the real ShadowsocksController whose ws_domain
    /// names the stand-in.
    /// </summary>
    internal sealed class Backend : IDisposable
    {
        public readonly StandInServer Server = new StandInServer(0);
        public readonly Replies Replies = new Replies();
        public readonly UserLoginManager Manager = new UserLoginManager();

        private readonly string _oldDirectory = Environment.CurrentDirectory;
        private readonly string _directory = Path.Combine(Path.GetTempPath(), "evvetia-backend-" + Guid.NewGuid().ToString("N"));

        static Backend()
        {
            MainViewController.Instance = (MainViewController)RuntimeHelpers.GetUninitializedObject(typeof(MainViewController));
            var model = (MyMainViewModel)RuntimeHelpers.GetUninitializedObject(typeof(MyMainViewModel));
            model.SmartModeRules = new Dictionary<string, string>();
            model.DefaultModeRules = new Dictionary<string, string>();
            typeof(MyMainViewModel).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, model);
        }

        /// <summary>
        /// The settings, ir.ini and the v2ray config go to the current directory: each test has
        /// its own.
        /// </summary>
        public Backend()
        {
            Directory.CreateDirectory(_directory);
            Environment.CurrentDirectory = _directory;
            SetField(MainViewController.Instance, "_controller", ShadowsocksController.Instance ?? new ShadowsocksController());
            Server.Start();
            Config.ws_domain = Server.BaseUrl;
            Config.evvetia_httpDnsResult = null;
            Config.global = false;
            MyMainViewModel.Instance.VpnLoginTable = null;
        }

        public static Configuration Config => (ShadowsocksController.Instance ?? new ShadowsocksController()).GetCurrentConfiguration();

        public static string Mac => GaManager.Instance.UsingMac;

        public static void SetField(object target, string name, object value)
        {
            target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(target, value);
        }

        public void Dispose()
        {
            Server.Stop();
            Environment.CurrentDirectory = _oldDirectory;
            try
            {
                Directory.Delete(_directory, true);
            }
            catch (IOException)
            {
            }
        }

        public EvvetiaLoginResponseTable Login(string account, string password)
        {
            Manager.Login(account, password, Mac, "test-uuid", Replies);
            return Replies.Next<EvvetiaLoginResponseTable>("OnLoginResult");
        }

        /// <summary>Registers the account and logs in, as a visitor's first start does.</summary>
        public EvvetiaLoginResponseTable SignUp(string account, string password)
        {
            Manager.Register(account, password, "", 4, Replies);
            Assert.Equal(1, Replies.Status("OnRegisterResult"));
            return Login(account, password);
        }

        /// <summary>Signs up and makes the account the program's logged-in table.</summary>
        public IneVpnLoginTable SignIn(string account, string password)
        {
            var login = SignUp(account, password);
            var table = new IneVpnLoginTable { userId = login.fields.userId, evvetiaToken = login.fields.token, openId = login.fields.openId, evvetiaLogin = true, token = "wintoken" };
            MyMainViewModel.Instance.VpnLoginTable = table;
            return table;
        }

        public static void WaitFor(Func<bool> condition)
        {
            var until = DateTime.Now.AddSeconds(15);
            while (!condition())
            {
                Assert.True(DateTime.Now < until, "timed out");
                Thread.Sleep(50);
            }
        }
    }

    /// <summary>
    /// Receives the program's replies in the order they come, as any of its receivers would.
    /// </summary>
    internal sealed class Replies : UserManagerResultReceiver, GetAuthorityResultReceiver, LoginBarcodeManagerResultReceiver,
        MessageManagerResultReceiver, LineResultReceiver, IRuleResultReceiver, CouponManagerResultReceiver, ActivityManagerResultReceiver,
        GoodsManagerResultReceiver, PayManagerResultReceiver, CreditCardManagerResultReceiver, ClientManagerResultReceiver
    {
        private readonly BlockingCollection<(string Name, string Result, string Detail)> _got = new BlockingCollection<(string, string, string)>();

        public string LastDetail { get; private set; }

        public string Next(string name)
        {
            Assert.True(_got.TryTake(out var reply, TimeSpan.FromSeconds(15)), "no reply for " + name);
            Assert.Equal(name, reply.Name);
            LastDetail = reply.Detail;
            return reply.Result;
        }

        public int Status(string name)
        {
            return (int)Newtonsoft.Json.Linq.JObject.Parse(Next(name))["status"];
        }

        public T Next<T>(string name)
        {
            return JsonConvert.DeserializeObject<T>(Next(name), WithoutWpfMembers.Settings);
        }

        private void Got(string result, string detail = null, [CallerMemberName] string name = null)
        {
            _got.Add((name, result, detail));
        }

        public void OnRegisterResult(UserActionData d, string result) => Got(result);
        public void OnBindEmailResult(UserActionData d, string result) => Got(result);
        public void OnForgetPasswordResult(UserActionData d, string openId, string result) => Got(result, openId);
        public void OnVerificationMailResult(UserActionData d, string result) => Got(result);
        public void OnForgetUpdatePasswordResult(UserActionData d, string result) => Got(result);
        public void OnUpdatePasswordResult(UserActionData d, string result) => Got(result);
        public void OnChangeAccountResult(UserActionData d, string result) => Got(result);
        public void OnLoginResult(UserActionData d, string result) => Got(result);
        public void OnLogoutResult(UserActionData d, string result) => Got(result);
        public void OnRefreshResult(UserActionData d, string result, bool getLines) => Got(result);
        public void OnRefreshResultMayCloseVipChargeWindow(UserActionData d, string result, bool getLines) => Got(result);
        public void OnGetAuthorityResult(UserActionData d, string result) => Got(result);
        public void OnLoginBarcodeResult(UserActionData d, string result) => Got(result);
        public void OnBarcodeLoginResult(UserActionData d, string result) => Got(result);
        public void OnMessageQueryResult(UserActionData d, string result) => Got(result);
        public void OnMessageCountUnreadResult(UserActionData d, string result) => Got(result);
        public void OnMessageReadResult(UserActionData d, string result) => Got(result);
        public void OnMessageUpdateStatusResult(UserActionData d, string result) => Got(result);
        public void OnGetLineResult(string strResult) => Got(strResult);
        public void OnGetRuleResult(string strResult, string detail) => Got(strResult, detail);
        public void OnCouponListResult(UserActionData d, string result, int pending, int couponType) => Got(result);
        public void OnCouponConsumeResult(UserActionData d, string result) => Got(result);
        public void OnCouponGiftResult(UserActionData d, string result) => Got(result);
        public void OnActivityConvertResult(UserActionData d, string result) => Got(result);
        public void OnRootCategory(UserActionData d, string result) => Got(result);
        public void OnGoodsCategoryResult(UserActionData d, string result) => Got(result);
        public void OnGoodsGoodsListResult(UserActionData d, string result) => Got(result);
        public void OnGoodsBuyResult(UserActionData d, string result) => Got(result);
        public void OnGoodsOrderListResult(UserActionData d, string result) => Got(result);
        public void OnGoodsOrderDetailResult(UserActionData d, string result) => Got(result);
        public void OnGoodsOrderCancelResult(UserActionData d, string result) => Got(result);
        public void OnOrderResult(UserActionData d, string result, string platform) => Got(result);
        public void OnPayOrderResult(UserActionData d, string result, string subject, string platform, string orderCode) => Got(result, subject);
        public void OnPayVerifyResult(UserActionData d, string result, string orderId, string desc, string price, string currency, string orderCode) => Got(result);
        public void OnExtraResult(UserActionData d, string result) => Got(result);
        public void OnResourceResult(UserActionData d, string result) => Got(result);
        public void OnClientModuleCheckResult(UserActionData d, string result) => Got(result);
        public void OnClientVersionCheckResult(UserActionData d, string result) => Got(result);
    }

    /// <summary>
    /// Reads the program's tables as the program does, less the members typed with WPF images
    /// (a line group's icon, a good's title image): the server never sends them, and their type
    /// cannot be loaded off Windows.
    /// </summary>
    internal sealed class WithoutWpfMembers : DefaultContractResolver
    {
        public static readonly JsonSerializerSettings Settings = new JsonSerializerSettings { ContractResolver = new WithoutWpfMembers() };

        protected override List<MemberInfo> GetSerializableMembers(Type objectType)
        {
            return objectType.GetFields(BindingFlags.Public | BindingFlags.Instance).Where(Loads).Cast<MemberInfo>().ToList();
        }

        private static bool Loads(FieldInfo field)
        {
            try
            {
                return field.FieldType != null;
            }
            catch (FileNotFoundException)
            {
                return false;
            }
        }
    }
}
