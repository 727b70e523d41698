/*
 * Tests the messages, coupons, VIP purchase, pricing, update check and ad paths against a Backend
 * helper that each test creates and disposes. Calls on b.Manager deliver their answers to
 * b.Replies, and the test takes each answer by its callback name with Next or Status.
 * b.Replies.LastDetail holds an extra value from the last call. The class shares the "program
 * statics" collection with TranslationAndErrorTests, so xUnit runs their tests one after another.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Threading;
using cc.brirazo.evvetia.Advertise;
using cc.brirazo.evvetia.Controller;
using cc.brirazo.evvetia.Controller.evvetia.login;
using cc.brirazo.evvetia.Models;
using cc.brirazo.evvetia.Util;
using Newtonsoft.Json;
using Xunit;

namespace evvetia.Tests
{
    /// <summary>Messages, coupons, the VIP store, the update check and the ads.</summary>
    [Collection("program statics")]
    public class StoreTests
    {
        /// <summary>Type 1 system messages, type 3 private ones, as MessageManager asks.</summary>
        private static List<EvvetiaMessageQueryResponseTable.Message> Messages(Backend b, IneVpnLoginTable me, int type)
        {
            // Asks for page 1 with up to 100 entries. The reply is read back by its callback name,
            // and status 1 counts as success.
            b.Manager.MessageQuery(me.evvetiaToken, me.userId, type, 1, 100, b.Replies);
            var table = b.Replies.Next<EvvetiaMessageQueryResponseTable>("OnMessageQueryResult");
            Assert.Equal(1, table.status);
            return table.fields.list;
        }

        /// <summary>
        /// A private message read in the message centre (MainViewController.ReadMessage marks it)
        /// is reported by MyMessageModel.UpdateStatus through MessageManager.
        /// </summary>
        [Fact]
        public void MessagesAreFetchedAndMarkedRead()
        {
            using var b = new Backend();
            var me = b.SignIn("msg@mail.test", "pw");
            var system = Messages(b, me, 1);
            Assert.Equal(2, system.Count);
            // DateTime.Parse throws if any createTime does not parse, which fails the test.
            Assert.All(system, m => DateTime.Parse(m.createTime));
            var mine = Messages(b, me, 3);
            // The user has exactly one private message, and it starts out unread (read is 0).
            Assert.Equal(0, mine.Single().read);

            // The model is given the list, one entry is marked read locally, and UpdateStatus
            // reports the change. WaitFor keeps asking the backend until it shows read as 1.
            MyMessageModel.Instance.UpdateMessages(3, mine);
            mine[0].read = 1;
            MyMessageModel.Instance.UpdateStatus();
            Backend.WaitFor(() => Messages(b, me, 3).Single().read == 1);
        }

        /// <summary>The list of one type, as CouponManager asks: 2 discount, 3 redeem.</summary>
        private static List<EvvetiaCouponListResponseTable.Coupon> Coupons(Backend b, long userId, string token, int status, int type)
        {
            // Asks for up to 100 coupons of the given status and type. The last two arguments are
            // 0. Each returned coupon must have the type that was asked for.
            b.Manager.CouponList(userId, token, status, type, 100, 0, 0, b.Replies);
            var table = b.Replies.Next<EvvetiaCouponListResponseTable>("OnCouponListResult");
            Assert.Equal(1, table.status);
            Assert.All(table.fields.coupons, c => Assert.Equal(type, c.couponType));
            return table.fields.coupons;
        }

        [Fact]
        public void CouponsAreListedUsedGivenAndRedeemed()
        {
            using var b = new Backend();
            var ann = b.SignUp("ann@mail.test", "pw").fields;
            var bob = b.SignUp("bob@mail.test", "pw").fields;
            // A new account starts with exactly one coupon of each type in status 0.
            var gift = Coupons(b, ann.userId, ann.token, 0, 2).Single();
            var use = Coupons(b, ann.userId, ann.token, 0, 3).Single();

            // The id is cast to int for this call. Once consumed, the redeem coupon shows up under
            // status 10 with the same id.
            b.Manager.CouponConsume(ann.userId, ann.token, (int)use.id, b.Replies);
            Assert.Equal(1, b.Replies.Status("OnCouponConsumeResult"));
            Assert.Equal(use.id, Coupons(b, ann.userId, ann.token, 10, 3).Single().id);

            // Gives ann's discount coupon to bob by email. Afterwards ann has no status-0 discount
            // coupons, and bob holds one with the same id.
            b.Manager.CouponGift(ann.userId, ann.token, (int)gift.id, "bob@mail.test", 4, b.Replies);
            Assert.Equal(1, b.Replies.Status("OnCouponGiftResult"));
            Assert.Empty(Coupons(b, ann.userId, ann.token, 0, 2));
            Assert.Contains(Coupons(b, bob.userId, bob.token, 0, 2), c => c.id == gift.id);

            // Redeeming the code gives one coupon with a fee of 10.0. Because the gift took ann's
            // earlier coupon, this new one is her only discount coupon.
            b.Manager.ActivityConvert(ann.userId, ann.token, "WELCOME2026", b.Replies);
            var converted = b.Replies.Next<EvvetiaActivityConvertResponseTable>("OnActivityConvertResult");
            Assert.Equal(1, converted.status);
            Assert.Equal(10.0, converted.fields.coupons.Single().props.fee);
            Assert.Equal(converted.fields.coupons[0].id, Coupons(b, ann.userId, ann.token, 0, 2).Single().id);
        }

        /// <summary>The whole purchase path answers, and the account is still not VIP.</summary>
        [Fact]
        public void PurchaseStaysUnpaid()
        {
            using var b = new Backend();
            var me = b.SignUp("buyer@mail.test", "pw").fields;
            // The store is read as a chain: the root category id, then its categories, then the
            // goods under "VIP". From those the test picks the 12-month plan.
            b.Manager.RootCategory("BrirazoVIP", b.Replies);
            int root = b.Replies.Next<EvvetiaRootCategoryResponseTable>("OnRootCategory").fields.rootCategoryId;
            b.Manager.GoodsCategory(1, 10, root, b.Replies);
            var categories = b.Replies.Next<EvvetiaGoodsCategoryResponseTable>("OnGoodsCategoryResult").fields.categorys;
            b.Manager.GoodsGoodsList(1, 10, categories.Single(c => c.name == "VIP").categoryId, b.Replies);
            var good = b.Replies.Next<EvvetiaGoodsGoodsListResponseTable>("OnGoodsGoodsListResult").fields.goods.Single(g => g.monthFromTag == 12);
            Assert.Contains("ALIPAY", good.payPlatform);

            // Orders with no coupons and no extra items. The sale price comes back as the string
            // "288.00".
            b.Manager.Order(me.userId, me.token, root, false, 0, good.goodsId, good.categoryId, new List<long>(), new List<Dictionary<string, object>>(), "ALIPAY", b.Replies);
            var order = b.Replies.Next<EvvetiaOrderResponseTable>("OnOrderResult");
            Assert.Equal(1, order.status);
            Assert.Equal("288.00", order.fields.salePrice);
            b.Manager.PayOrder(me.userId, me.token, order.fields.orderCode, order.fields.orderId, good.name, "ALIPAY", b.Replies);
            var pay = b.Replies.Next<EvvetiaPayOrderResponseTable>("OnPayOrderResult");
            // LastDetail holds the item text sent with the payment, which is the good's name
            // followed by "*1".
            Assert.Equal(good.name + "*1", b.Replies.LastDetail);
            Assert.False(string.IsNullOrEmpty(pay.fields.payData.codeUrl));
            // Verifying with STRIPE and a null value must not report success.
            b.Manager.PayVerify(me.userId, me.token, order.fields.orderId.ToString(), order.fields.orderCode, "STRIPE", null, good.name, order.fields.salePrice, "CNY", "buyer@mail.test", b.Replies);
            Assert.NotEqual(1, b.Replies.Next<EvvetiaPayVerifyResponseTable>("OnPayVerifyResult").status);
            b.Manager.GoodsOrderDetail(me.userId, me.token, order.fields.orderId, b.Replies);
            var detail = b.Replies.Next<EvvetiaGoodsOrderDetailResponseTable>("OnGoodsOrderDetailResult");
            Assert.Equal(1, detail.status);
            // The order detail itself succeeds, but its inner status stays 0, the unpaid state
            // this test expects.
            Assert.Equal(0, detail.fields.status);

            b.Manager.Refresh(me.userId.ToString(), me.token, b.Replies, true, false);
            Assert.False(b.Replies.Next<EvvetiaLoginResponseTable>("OnRefreshResultMayCloseVipChargeWindow").fields.isVip);
            string authority = null;
            // GetAuthority answers through a callback. WaitFor waits until the JSON string
            // arrives. The authKey inside is decoded and parsed, and its orderId must be an empty
            // string.
            b.Manager.GetAuthority(me.userId, me.token, result => authority = result);
            Backend.WaitFor(() => authority != null);
            var authKey = JsonConvert.DeserializeObject<EvvetiaAuthorityResultTable>(authority).fields.authKey;
            Assert.Equal("", JsonConvert.DeserializeObject<Dictionary<string, object>>(Test2LoginKeyDecode.decode(authKey))["orderId"]);

            b.Manager.QueryCreditCardExtra(b.Replies);
            // The credit-card extra call returns exactly three metadata entries.
            Assert.Equal(3, b.Replies.Next<EvvetiaPayExtraResponseTable>("OnExtraResult").fields.payMetadata.Count);
            b.Manager.QueryPayResource(me.userId, me.token, b.Replies);
            Assert.False(string.IsNullOrEmpty(b.Replies.Next<EvvetiaPayResourceResponseTable>("OnResourceResult").fields.publishKey));
        }

        /// <summary>
        /// The monthly price that VipProductItem splits at its point reads the plan's price the
        /// same under a culture whose decimal mark is a comma.
        /// </summary>
        [Fact]
        public void MonthlyPriceIsTheSameInACommaCulture()
        {
            var culture = CultureInfo.CurrentCulture;
            try
            {
                // de-DE writes the decimal mark as a comma. Reading "10.5" by that culture's rules
                // would give a different number.
                CultureInfo.CurrentCulture = new CultureInfo("de-DE");
                var good = new EvvetiaGoodsGoodsListResponseTable.Good { originalPrice = "10.5", monthFromTag = 4 };
                // 10.5 spread over 4 months is 2.625, and the test expects 2.6.
                Assert.Equal(2.6, good.GetOneMonthCost());
            }
            finally
            {
                // Puts the culture back so later tests on this thread see the original one.
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void UpdateCheckFindsTheNewerClient()
        {
            using var b = new Backend();
            var checker = new UpdateChecker();
            var done = new ManualResetEventSlim();
            checker.CheckUpdateCompleted += (sender, e) => done.Set();
            // With no ignored versions, any newer version the server reports counts as found.
            Backend.Config.evvetia_ingnoredUpdates = null;
            // CheckUpdate finishes in the background. The completion event sets the reset event,
            // and Wait gives up after 15 seconds.
            checker.CheckUpdate(Backend.Config, 0);
            Assert.True(done.Wait(15000));
            Assert.True(checker.NewVersionFound);
            Assert.False(checker.ForceUpdate);
            Assert.True(File.Exists(checker.LatestVersionLocalName));

            // Once the found version is on the ignore list, the same check reports nothing new.
            // Reset clears the first signal so that Wait really waits for the second check.
            Backend.Config.evvetia_ingnoredUpdates = new List<string> { checker.LatestVersionNumber };
            done.Reset();
            checker.CheckUpdate(Backend.Config, 0);
            Assert.True(done.Wait(15000));
            Assert.False(checker.NewVersionFound);
            // The shared configuration is cleared again so other tests do not inherit the ignore
            // list.
            Backend.Config.evvetia_ingnoredUpdates = null;

            var modules = new ClientConfigChecker();
            modules.CheckClientConfig();
            // The client config check also runs in the background, so the test polls until the
            // "coupon" module is listed as open.
            Backend.WaitFor(() => modules.OpenModules.Contains("coupon"));
        }

        /// <summary>
        /// AdvertiseManager shows ads through WPF images, so the test stops at the last piece
        /// below it: AdvertiseQuery's request body, sent and decoded as it does.
        /// </summary>
        [Fact]
        public void AdsAreFetchedAndDecoded()
        {
            using var b = new Backend();
            // Reflection calls AdvertiseQuery's private GetQueryObject with three position
            // strings. The result is serialized and encoded the same way AdvertiseQuery sends it.
            var query = typeof(AdvertiseQuery).GetMethod("GetQueryObject", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(new AdvertiseQuery(), new object[] { new List<string> { "1900", "1700", "900" } });
            var body = new StringContent(TotalEvvetiaLineServerConfig.encode(JsonConvert.SerializeObject(query, Formatting.None)), Encoding.UTF8, "application/json");
            using var http = new HttpClient();
            string reply = http.PostAsync(TotalEvvetiaLineServerConfig.getAdvertiseAddress(), body).Result.Content.ReadAsStringAsync().Result;
            var ads = JsonConvert.DeserializeObject<AdDetailFeedbackTable>(TotalEvvetiaLineServerConfig.decode(reply));

            // The ads come back in the order the positions were asked for, and the third position
            // has no entries.
            Assert.Equal(new[] { "1900", "1700", "900" }, ads.fields.ad.Select(a => a.position));
            Assert.Empty(ads.fields.ad[2].info);
            var home = ads.fields.ad[0].info.Single();
            Assert.Equal(2, home.imgUrls.Count);
            byte[] image = http.GetByteArrayAsync(home.imgUrls[0]).Result;
            // The first home image is downloaded, and its first four bytes must match a fixed
            // header.
            Assert.Equal(new byte[] { 137, 80, 78, 71 }, image.Take(4).ToArray());
        }
    }
}
