/*
 * Runs the VIP purchase flow as a chain of server requests, whose answers come back to the
 * On...Result methods because each request passes this object as the receiver. Plans load in three
 * steps: the root category, then its categories, then one goods query per category, and each
 * non-empty goods list goes to MainViewController. An order takes two steps, PlaceOrder and then
 * PayOrder, and the order fields they store are read later by PayPendingOrder for cards or by the
 * barcode poll for wallets. The poll timer, the order id it watches and its start time are shared
 * with thread-pool callbacks under one lock. UI changes go through RunOnUi before
 * MainViewController is asked to redraw.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Windows;
using System.Windows.Media.Imaging;
using cc.brirazo.evvetia.Controller;
using cc.brirazo.evvetia.Controller.evvetia;
using cc.brirazo.evvetia.Controller.evvetia.login;
using cc.brirazo.evvetia.Localization;
using cc.brirazo.evvetia.Util;
using cc.brirazo.evvetia.Views;
using Newtonsoft.Json;

namespace cc.brirazo.evvetia.Models
{
    /// <summary>
    /// State of the VIP purchase pages: the plans on sale, the chosen plan, coupon and pay method,
    /// and the order being paid. A barcode order (WeChat or Alipay) is polled until the server
    /// reports it paid; a credit card order is verified by the server. The pages show what
    /// the server answers; nothing here grants VIP by itself.
    /// </summary>
    public class MyNewVipViewModel : GoodsManagerResultReceiver, PayManagerResultReceiver, CreditCardManagerResultReceiver
    {
        /// <summary>
        /// The root category is looked up by this fixed name; its id becomes _rootCategoryId, which
        /// every order carries.
        /// </summary>
        private const string RootCategoryName = "BrirazoVIP";
        /// <summary>
        /// These codes are sent to the server as they are, and the answer handlers compare against
        /// the card code to pick the page that gets the result, so any other code is handled as
        /// barcode.
        /// </summary>
        private const string PayPlatformStripe = "STRIPE";
        private const string PayPlatformWeixin = "WEIXIN";
        private const string PayPlatformAlipay = "ALIPAY";
        /// <summary>
        /// Passed as the size of the category and goods list queries; no later page is requested.
        /// </summary>
        private const int QueryPageSize = 50;

        /// <summary>
        /// Order status in /v4/mall/order/detail.do that means the order is paid.
        /// </summary>
        private const int OrderStatusPaid = 1;
        /// <summary>
        /// The first query runs 3 s after StartCheckingBarcodePayStatus, then one runs every 3 s.
        /// </summary>
        private static readonly TimeSpan PayStatusInterval = TimeSpan.FromSeconds(3);
        /// <summary>
        /// A tick that finds more than 30 minutes since _checkingSince ends the watch; at one query
        /// per 3 s that is about 600 queries for one order.
        /// </summary>
        private static readonly TimeSpan PayStatusTimeout = TimeSpan.FromMinutes(30);

        private static MyNewVipViewModel _instance;
        /// <summary>
        /// Created on first access; the one instance serves every page, so its selection and order
        /// state carry over between them.
        /// </summary>
        public static MyNewVipViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MyNewVipViewModel();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Sends every server request of this class; each call passes this as the receiver, so the
        /// answers arrive in the On... methods below.
        /// </summary>
        private UserLoginManager _loginManager = new UserLoginManager();
        /// <summary>
        /// Set by OnRootCategory and sent with each order; it stays 0 if the plans were never
        /// loaded.
        /// </summary>
        private long _rootCategoryId;
        /// <summary>
        /// Keyed by lower-cased category name; reads and writes both lock the dictionary itself.
        /// </summary>
        private Dictionary<string, BitmapImage> _localBanners = new Dictionary<string, BitmapImage>();
        /// <summary>
        /// Keyed by upper-cased platform code and filled by OnExtraResult, so lookups ignore case.
        /// </summary>
        private Dictionary<string, EvvetiaPayExtraResponseTable.MetaData> _payMetadata = new Dictionary<string, EvvetiaPayExtraResponseTable.MetaData>();

        /// <summary>
        /// Order state shared along the chain: PlaceOrder sets the subject and clears the prices,
        /// OnOrderResult sets id, code, sale price and preferential, and OnPayOrderResult sets the
        /// currency and may replace the sale price. PayPendingOrder and OnGoodsOrderDetailResult
        /// read these later.
        /// </summary>
        private long _orderId;
        private string _orderCode;
        private string _orderSubject;
        private string _orderSalePrice;
        private string _orderPreferential;
        private string _orderCurrencyName;

        /// <summary>
        /// Guards the timer, the watched id and the start time; timer callbacks run on thread-pool
        /// threads, so start, stop, each tick and each detail answer take this lock.
        /// </summary>
        private readonly object _payStatusLock = new object();
        private Timer _payStatusTimer;
        /// <summary>
        /// 0 means no order is watched: a tick that reads 0 stops the timer, and a detail answer
        /// for any other id is dropped.
        /// </summary>
        private long _checkingOrderId;
        /// <summary>
        /// The start of the current watch, compared with PayStatusTimeout on each tick.
        /// </summary>
        private DateTime _checkingSince;

        #region Plans
        public List<EvvetiaGoodsGoodsListResponseTable.Good> TypeList { get; } = new List<EvvetiaGoodsGoodsListResponseTable.Good>();
        public List<EvvetiaGoodsGoodsListResponseTable.Good> STypeList { get; } = new List<EvvetiaGoodsGoodsListResponseTable.Good>();

        /// <summary>
        /// PlaceOrder reads this once when ordering; if it is null, LoadPayBarcode reports a
        /// failure and PayByCreditCard shows a no-plan message.
        /// </summary>
        public EvvetiaGoodsGoodsListResponseTable.Good SelectedType { get; set; }

        /// <summary>
        /// 0 shows the VIP plans, 1 the SVIP plans.
        /// </summary>
        public int ProductTabIndex { get; set; }

        /// <summary>
        /// Each plan carries its own category id into the order, so nothing here keeps the ids.
        /// </summary>
        public void AddVipCategoryId(int categoryId)
        {
        }

        public void AddSvipCategoryId(int categoryId)
        {
        }

        /// <summary>
        /// Root category, then its categories, then the goods of each. Each goods list reaches
        /// MainViewController.UpdateVipTypes; the category images become the local banners.
        /// </summary>
        public void LoadVipProducts()
        {
            // Starts the chain OnRootCategory, then OnGoodsCategoryResult, then one
            // OnGoodsGoodsListResult per category; a failure at any step calls
            // UIOnVipProductFailed.
            _loginManager.RootCategory(RootCategoryName, this);
        }

        public void OnRootCategory(UserActionData userActionData, string result)
        {
            // Read returns null for a body it can't parse, so a bad body takes the same failure
            // path as a status other than 1.
            EvvetiaRootCategoryResponseTable table = Read<EvvetiaRootCategoryResponseTable>(result);
            if (table == null || table.status != 1 || table.fields == null)
            {
                MainViewController.Instance.UIOnVipProductFailed();
                return;
            }
            _rootCategoryId = table.fields.rootCategoryId;
            _loginManager.GoodsCategory(1, QueryPageSize, table.fields.rootCategoryId, this);
        }

        public void OnGoodsCategoryResult(UserActionData userActionData, string result)
        {
            EvvetiaGoodsCategoryResponseTable table = Read<EvvetiaGoodsCategoryResponseTable>(result);
            // An empty category list also counts as a failure: no goods query would follow, so the
            // page would never hear of success.
            if (table == null || table.status != 1 || table.fields == null || table.fields.categorys == null || table.fields.categorys.Count == 0)
            {
                MainViewController.Instance.UIOnVipProductFailed();
                return;
            }
            // One goods query is sent for each category without waiting, so the answers may come
            // in any order. Each success calls UIOnVipProductSucceed, so with 3 categories it can
            // be called up to 3 times.
            foreach (EvvetiaGoodsCategoryResponseTable.Category category in table.fields.categorys)
            {
                // A banner is keyed by its lower-cased name, so categories named "VIP" and "vip"
                // share one slot and the later download wins.
                LoadBanner(category.name, category.imageUrl);
                _loginManager.GoodsGoodsList(1, QueryPageSize, category.categoryId, this);
            }
        }

        /// <summary>
        /// Runs once for each category queried.
        /// </summary>
        public void OnGoodsGoodsListResult(UserActionData userActionData, string result)
        {
            EvvetiaGoodsGoodsListResponseTable table = Read<EvvetiaGoodsGoodsListResponseTable>(result);
            // A failed goods list reports failure even if another category already succeeded, so
            // the page may get both calls.
            if (table == null || table.status != 1)
            {
                MainViewController.Instance.UIOnVipProductFailed();
                return;
            }
            List<EvvetiaGoodsGoodsListResponseTable.Good> goods = table.fields?.goods;
            // An empty or missing goods list still counts as success; it just adds nothing to the
            // page.
            if (goods != null && goods.Count > 0)
            {
                // The goods list is passed on the UI thread; the success call after it is made on
                // the calling thread.
                RunOnUi(delegate
                {
                    MainViewController.Instance.UpdateVipTypes(goods);
                });
            }
            MainViewController.Instance.UIOnVipProductSucceed();
        }

        public void OnGoodsBuyResult(UserActionData userActionData, string result)
        {
        }

        public void OnGoodsOrderListResult(UserActionData userActionData, string result)
        {
        }

        public void OnGoodsOrderCancelResult(UserActionData userActionData, string result)
        {
        }
        #endregion

        #region Banners
        /// <summary>
        /// The image of the server category of that name, or null while none is loaded.
        /// </summary>
        public BitmapImage GetLocalBanner(string key)
        {
            // A missing key gives null rather than throwing.
            lock (_localBanners)
            {
                BitmapImage image;
                return _localBanners.TryGetValue(key, out image) ? image : null;
            }
        }

        private void LoadBanner(string name, string imageUrl)
        {
            // Without a name or a URL, nothing is downloaded and no banner is added.
            if (StringEx.IsNullOrEmpty(name) || StringEx.IsNullOrEmpty(imageUrl))
            {
                return;
            }
            // The lower-cased name travels as the download state and becomes the key, so a
            // category named "VIP" is found only as GetLocalBanner("vip").
            Utils.LoadWebContent(imageUrl, name.ToLower(), (data, state) =>
            {
                // A failed download leaves any earlier image for that name in place and causes no
                // refresh.
                if (data == null)
                {
                    return;
                }
                RunOnUi(delegate
                {
                    BitmapImage image = Utils.CreateBitmapImage(data);
                    lock (_localBanners)
                    {
                        _localBanners[(string)state] = image;
                    }
                    // The advertisement is redrawn once for each finished banner.
                    MainViewController.Instance.UpdateVipAdvertisement();
                });
            });
        }
        #endregion

        #region Coupons
        public List<IneCoupon> AllCoupons { get; } = new List<IneCoupon>();

        /// <summary>
        /// The price coupons of AllCoupons that can be used now.
        /// </summary>
        public List<IneCoupon> ValidCoupons
        {
            get
            {
                // Now is read once, so every coupon is checked against the same moment; a coupon
                // is valid from startTime, inclusive, up to expireTime, exclusive. Each read
                // builds a new list, so a coupon that expires between reads shifts the later
                // indexes down by one.
                DateTime now = DateTime.Now;
                return AllCoupons.FindAll(c => c.couponType == IneCoupon.COUPON_TYPE_REDUCE_PRICE && c.startTime <= now && now < c.expireTime);
            }
        }

        /// <summary>
        /// An index of ValidCoupons; ValidCoupons.Count stands for "don't use a coupon".
        /// </summary>
        public int SelectedCouponIndex { get; set; }

        public IneCoupon SelectedCoupon
        {
            get
            {
                // The list is read once so the bounds check and the lookup see the same list. With
                // 2 valid coupons, index 2 (the "no coupon" value) or any negative index gives
                // null.
                List<IneCoupon> coupons = ValidCoupons;
                if (SelectedCouponIndex >= 0 && SelectedCouponIndex < coupons.Count)
                {
                    return coupons[SelectedCouponIndex];
                }
                return null;
            }
        }

        public bool ShowAllCoupons { get; set; }

        public void ClearCoupons()
        {
            AllCoupons.Clear();
            // Index 0 selects the first valid coupon if one appears later; while there are none, 0
            // equals ValidCoupons.Count and means no coupon.
            SelectedCouponIndex = 0;
        }
        #endregion

        #region Prices
        public string OriginalPrice
        {
            // The plan's listed price, not the amount charged; the charged amount comes from the
            // order, through GetFinalPrice.
            get { return SelectedType?.originalPrice; }
        }

        public string DiscountPrice
        {
            // The reduction the server set on the last order: null until OnOrderResult, and
            // cleared by each new PlaceOrder.
            get { return _orderPreferential; }
        }

        public bool ShowDiscountPrice
        {
            get
            {
                // Needs a chosen coupon, a placed order and a preferential above 0. ParseDouble
                // turns null or non-numeric text into 0, so "0", "abc" and null all hide the line.
                return SelectedCoupon != null && (BarcodePayOrderDone || CreditCardPayOrderDone) && ParseDouble(_orderPreferential) > 0;
            }
        }

        /// <summary>
        /// The price the server set on the barcode order.
        /// </summary>
        public string GetFinalPrice(string payKey)
        {
            // Null until an order answer arrives, then the order's sale price, replaced by the
            // pay-order price when that one is not empty; while none is set it gives "".
            return _orderSalePrice ?? "";
        }

        /// <summary>
        /// The note the server gives for the pay platform named by payKey.
        /// </summary>
        public string GetFinalPriceExtraText(string payKey)
        {
            lock (_payMetadata)
            {
                EvvetiaPayExtraResponseTable.MetaData metaData;
                // The key is upper-cased to match OnExtraResult, so "alipay" finds the "ALIPAY"
                // entry; a null key, a missing entry or a null note all give "".
                if (payKey != null && _payMetadata.TryGetValue(payKey.ToUpper(), out metaData) && metaData.note != null)
                {
                    return metaData.note;
                }
            }
            return "";
        }
        #endregion

        #region Pay tabs and barcode pay
        /// <summary>
        /// 0 barcode, 1 credit card, 2 more ways.
        /// </summary>
        public int SelectedPayTab { get; set; }

        /// <summary>
        /// -1 none, 0 WeChat, 1 Alipay.
        /// </summary>
        public int SelectedBarcodePayIndex { get; set; } = -1;

        public bool OrderFailed { get; set; }
        public bool ShowLoadingBarcode { get; set; }
        public bool ShowPayBarcode { get; set; }
        public bool BarcodePayOrderDone { get; set; }
        public BitmapImage PayBarcode { get; set; }
        public string BarcodePayDesc { get; set; }
        public bool BarcodePayFeedbackVisible { get; set; }
        public string BarcodePayFeedbackText { get; set; }
        public bool ShowBarcodePaySuccessMask { get; set; }

        /// <summary>
        /// Orders the chosen plan for the chosen wallet, with the chosen coupon. The pay barcode
        /// comes back through MainViewController.OnVipBarcodeUrl.
        /// </summary>
        public void LoadPayBarcode()
        {
            // Any watch on an earlier order stops first, so a late paid answer for that order is
            // ignored.
            StopCheckingBarcodePayStatus();
            // -1 means no wallet is chosen: the loading state is cleared and nothing is ordered.
            if (SelectedBarcodePayIndex < 0)
            {
                ShowLoadingBarcode = false;
                MainViewController.Instance.UpdateNewVipChargeWindow();
                return;
            }
            // When not logged in or no plan is chosen, this is reported as a barcode failure with
            // no message, so the feedback text becomes "".
            if (!IneVpnLoginTable.isLogin(MyMainViewModel.Instance.VpnLoginTable) || SelectedType == null)
            {
                OnPayFailed(false, null);
                return;
            }
            // Index 0 orders through WeChat; any other non-negative index orders through Alipay.
            PlaceOrder(SelectedBarcodePayIndex == 0 ? PayPlatformWeixin : PayPlatformAlipay);
        }

        public void ClearPayBarcode()
        {
            // Polling stops here, so a barcode that has been cleared can no longer report a
            // payment.
            StopCheckingBarcodePayStatus();
            PayBarcode = null;
            ShowPayBarcode = false;
            BarcodePayOrderDone = false;
        }

        /// <summary>
        /// Asks for the order every few seconds until the server reports it paid, another order
        /// starts, or half an hour has passed.
        /// </summary>
        public void StartCheckingBarcodePayStatus(string orderId)
        {
            long id;
            // A non-numeric id starts nothing and leaves any current watch running, because it
            // returns before the lock.
            if (!long.TryParse(orderId, out id))
            {
                return;
            }
            lock (_payStatusLock)
            {
                // Replacing the timer ends the old watch, so only one order is watched at a time.
                _payStatusTimer?.Dispose();
                _checkingOrderId = id;
                _checkingSince = DateTime.Now;
                // The callback only sends a query; its answer arrives in OnGoodsOrderDetailResult.
                _payStatusTimer = new Timer(state => QueryBarcodePayStatus(), null, PayStatusInterval, PayStatusInterval);
            }
        }

        private void StopCheckingBarcodePayStatus()
        {
            lock (_payStatusLock)
            {
                _payStatusTimer?.Dispose();
                _payStatusTimer = null;
                // Resetting the id makes any detail answer still in flight fail the id check. A
                // tick that read the id before this stop may still send one more query, and its
                // answer is dropped the same way.
                _checkingOrderId = 0;
            }
        }

        private void QueryBarcodePayStatus()
        {
            long orderId;
            lock (_payStatusLock)
            {
                // The id and the timeout are read under the lock, and the request is sent outside
                // it, so the lock is never held during a server call.
                orderId = _checkingOrderId;
                // The test is strictly greater: a tick exactly 30 minutes after the start still
                // queries, while one 30 minutes and 2 seconds after it ends the watch.
                if (orderId != 0 && DateTime.Now - _checkingSince > PayStatusTimeout)
                {
                    orderId = 0;
                }
            }
            IneVpnLoginTable t = MyMainViewModel.Instance.VpnLoginTable;
            // Logging out during a watch also ends it.
            if (orderId == 0 || !IneVpnLoginTable.isLogin(t))
            {
                StopCheckingBarcodePayStatus();
                return;
            }
            _loginManager.GoodsOrderDetail(t.userId, t.evvetiaToken, orderId, this);
        }

        public void OnGoodsOrderDetailResult(UserActionData userActionData, string result)
        {
            EvvetiaGoodsOrderDetailResponseTable table = Read<EvvetiaGoodsOrderDetailResponseTable>(result);
            // Unpaid, failed or unreadable answers are ignored, and the next tick asks again.
            if (table == null || table.status != 1 || table.fields == null || table.fields.status != OrderStatusPaid)
            {
                return;
            }
            lock (_payStatusLock)
            {
                // An answer for an order that is no longer watched, after a new order, a stop or a
                // timeout, is dropped.
                if (table.fields.orderId != _checkingOrderId)
                {
                    return;
                }
            }
            // Polling stops first, so no further queries go out for the paid order.
            StopCheckingBarcodePayStatus();
            // The paid price comes from the detail answer; the currency comes from the last
            // pay-order answer.
            OnPaid(false, table.fields.salePrice, table.fields.orderId.ToString(), _orderCurrencyName);
        }
        #endregion

        #region Credit card pay
        public bool CreditCardPayOrderDone { get; set; }
        public bool CreditCardPayFeedbackVisible { get; set; }
        public string CreditCardPayFeedbackText { get; set; }
        public bool ShowCreditCardPaySuccessMask { get; set; }
        public string CreditCardPayLocalSalePrice { get; private set; }
        public string CreditCardPayLocalBrokagePrice { get; private set; }

        /// <summary>
        /// Orders the chosen plan for card payment; PayPendingOrder pays it once the user has seen
        /// the price in the card's currency.
        /// </summary>
        public void PayByCreditCard(string cardNumber, string expireYear, string expireMonth, string cvv)
        {
            // Without a plan, the card page shows a message and no order is placed.
            if (SelectedType == null)
            {
                ShowCreditCardFeedback(evvetiaTranslate.GetString("S_Label_NoValidVipType"));
                return;
            }
            // The answer goes through OnOrderResult to OnPayOrderResult, which fills
            // CreditCardPayLocalSalePrice; PayPendingOrder sends that value back.
            PlaceOrder(PayPlatformStripe);
        }

        /// <summary>
        /// Asks the server to verify the card order. No card token is at hand, so the verdict is
        /// the server's and the page shows it.
        /// </summary>
        public void PayPendingOrder()
        {
            // Depends on an earlier card order: _orderId, _orderCode and
            // CreditCardPayLocalSalePrice come from it, and before any order they are 0, null and
            // null.
            IneVpnLoginTable t = MyMainViewModel.Instance.VpnLoginTable;
            _loginManager.PayVerify(t.userId, t.evvetiaToken, _orderId.ToString(), _orderCode, PayPlatformStripe, null, _orderSubject, CreditCardPayLocalSalePrice, _orderCurrencyName, t.openId, this);
        }

        public void OnPayVerifyResult(UserActionData userActionData, string result, string orderId, string desc, string salePrice, string currencyName, string orderCode)
        {
            EvvetiaPayVerifyResponseTable table = Read<EvvetiaPayVerifyResponseTable>(result);
            // On success, the price, id and currency passed in with the answer are used, not the
            // stored order fields.
            if (table != null && table.status == 1)
            {
                OnPaid(true, salePrice, orderId, currencyName);
                return;
            }
            // A message from the server wins; an empty or unreadable answer shows the localized
            // validation-failed text.
            string msg = StringEx.IsNullOrEmpty(table?.msg) ? evvetiaTranslate.GetString("S_Label_CreditCardValidationFailed") : table.msg;
            RunOnUi(() => ShowCreditCardFeedback(msg));
        }

        private void ShowCreditCardFeedback(string text)
        {
            // Does not switch threads itself; the answer handlers wrap it in RunOnUi.
            CreditCardPayFeedbackText = text;
            CreditCardPayFeedbackVisible = true;
            MainViewController.Instance.UpdateNewVipChargeWindow();
        }
        #endregion

        #region Orders
        private void PlaceOrder(string payPlatform)
        {
            // Expects SelectedType to be non-null; both callers check it before calling.
            IneVpnLoginTable t = MyMainViewModel.Instance.VpnLoginTable;
            EvvetiaGoodsGoodsListResponseTable.Good good = SelectedType;
            // The plan and the coupon are read once, so the order uses one consistent choice even
            // if the page changes them before the answer.
            IneCoupon coupon = SelectedCoupon;
            _orderSubject = good.name;
            // Prices from the earlier order are cleared, so none of them shows while this order is
            // pending.
            _orderSalePrice = null;
            _orderPreferential = null;

            // Each property is sent twice, in the plan's order: its id in propertyIds, and a
            // dictionary of id, type, name and value in properties. A plan with no properties
            // sends two empty lists.
            List<long> propertyIds = new List<long>();
            List<Dictionary<string, object>> properties = new List<Dictionary<string, object>>();
            if (good.properties != null)
            {
                foreach (EvvetiaGoodsGoodsListResponseTable.GoodProperty property in good.properties)
                {
                    propertyIds.Add(property.id);
                    properties.Add(new Dictionary<string, object>
                    {
                        { "id", property.id },
                        { "propertyType", property.propertyType },
                        { "propertyName", property.propertyName },
                        { "propertyValue", property.propertyValue }
                    });
                }
            }
            // Without a coupon, the flag is false and the coupon id is 0.
            _loginManager.Order(t.userId, t.evvetiaToken, _rootCategoryId, coupon != null, coupon != null ? coupon.id : 0,
                good.goodsId, good.categoryId, propertyIds, properties, payPlatform, this);
        }

        public void OnOrderResult(UserActionData userActionData, string result, string targetPayPlatform)
        {
            // The platform comes back with the answer, so a failure goes to the page that asked
            // for it.
            bool byCard = targetPayPlatform == PayPlatformStripe;
            EvvetiaOrderResponseTable table = Read<EvvetiaOrderResponseTable>(result);
            if (table == null || table.status != 1 || table.fields == null)
            {
                OnPayFailed(byCard, table?.msg);
                return;
            }
            // Kept for the pay step and for the later verification or polling.
            _orderId = table.fields.orderId;
            _orderCode = table.fields.orderCode;
            _orderSalePrice = table.fields.salePrice;
            _orderPreferential = table.fields.preferential;
            IneVpnLoginTable t = MyMainViewModel.Instance.VpnLoginTable;
            // A second request turns the order into payment data for the platform; its answer
            // arrives in OnPayOrderResult.
            _loginManager.PayOrder(t.userId, t.evvetiaToken, _orderCode, _orderId, _orderSubject, targetPayPlatform, this);
        }

        public void OnPayOrderResult(UserActionData userActionData, string result, string subject, string payPlatform, string orderCode)
        {
            bool byCard = payPlatform == PayPlatformStripe;
            EvvetiaPayOrderResponseTable table = Read<EvvetiaPayOrderResponseTable>(result);
            // A barcode answer without a code URL is a failure, since there would be nothing to
            // show; a card answer needs no URL.
            if (table == null || table.status != 1 || table.fields == null
                || (!byCard && StringEx.IsNullOrEmpty(table.fields.payData?.codeUrl)))
            {
                OnPayFailed(byCard, table?.msg);
                return;
            }
            EvvetiaPayOrderResponseTable.Fields fields = table.fields;
            // The currency is kept for OnPaid and PayPendingOrder; an empty sale price here keeps
            // the one from the order answer.
            _orderCurrencyName = fields.currencyName;
            if (!StringEx.IsNullOrEmpty(fields.salePrice))
            {
                _orderSalePrice = fields.salePrice;
            }
            RunOnUi(delegate
            {
                if (byCard)
                {
                    // These become the amounts the card page shows, and PayPendingOrder sends the
                    // sale price back.
                    CreditCardPayLocalSalePrice = fields.salePrice;
                    CreditCardPayLocalBrokagePrice = fields.brokage;
                    CreditCardPayOrderDone = true;
                    CreditCardPayFeedbackVisible = false;
                    MainViewController.Instance.UpdateNewVipChargeWindow();
                }
                else
                {
                    BarcodePayOrderDone = true;
                    // The pay answer's order id is preferred; when it is empty, the order answer's
                    // numeric id is used as text.
                    string orderId = StringEx.IsNullOrEmpty(fields.orderId) ? _orderId.ToString() : fields.orderId;
                    // The page gets the code URL, the id and the price; polling starts only when
                    // StartCheckingBarcodePayStatus is called with an id.
                    MainViewController.Instance.OnVipBarcodeUrl(fields.payData.codeUrl, orderId, payPlatform, fields.currencyName, _orderSalePrice, subject);
                }
            });
        }

        private void OnPayFailed(bool byCard, string msg)
        {
            RunOnUi(delegate
            {
                if (byCard)
                {
                    // A card failure keeps the card page state and shows the server message, or
                    // the localized system-busy text when there is none.
                    ShowCreditCardFeedback(StringEx.IsNullOrEmpty(msg) ? evvetiaTranslate.GetString("S_Label_CreditCardSystemBusy") : msg);
                    return;
                }
                // A barcode failure hides both the loading view and the barcode; a null message
                // becomes "".
                OrderFailed = true;
                ShowLoadingBarcode = false;
                ShowPayBarcode = false;
                BarcodePayFeedbackText = msg ?? "";
                MainViewController.Instance.UpdateNewVipChargeWindow();
            });
        }

        /// <summary>
        /// The server reports the order paid: show it, report the sale and fetch the new account
        /// state.
        /// </summary>
        private void OnPaid(bool byCard, string salePrice, string orderId, string currencyName)
        {
            // The login and the plan are read before switching threads; goodsId is null if the
            // plan has been cleared.
            IneVpnLoginTable t = MyMainViewModel.Instance.VpnLoginTable;
            string goodsId = SelectedType?.goodsId.ToString();
            RunOnUi(delegate
            {
                if (byCard)
                {
                    ShowCreditCardPaySuccessMask = true;
                    CreditCardPayFeedbackVisible = false;
                    // Marks the card order as no longer pending.
                    CreditCardPayOrderDone = false;
                }
                else
                {
                    ShowBarcodePaySuccessMask = true;
                    BarcodePayFeedbackVisible = false;
                }
                // t?.userId passes null when logged out.
                MainViewController.Instance.trackPay(salePrice, orderId, goodsId, t?.userId.ToString(), UpdateChecker.Version, currencyName);
                MainViewController.Instance.RefreshUserLogin(false, true);
                MainViewController.Instance.UpdateNewVipChargeWindow();
            });
        }
        #endregion

        #region Pay extras
        /// <summary>
        /// Fetches the pay platforms' rates and notes, and the Stripe key of this account.
        /// </summary>
        public void UpdatePayExtraAndResource()
        {
            // Rates are fetched even when logged out; the key query needs a login.
            _loginManager.QueryCreditCardExtra(this);
            IneVpnLoginTable t = MyMainViewModel.Instance.VpnLoginTable;
            if (IneVpnLoginTable.isLogin(t))
            {
                _loginManager.QueryPayResource(t.userId, t.evvetiaToken, this);
            }
        }

        public void OnExtraResult(UserActionData userActionData, string result)
        {
            EvvetiaPayExtraResponseTable table = Read<EvvetiaPayExtraResponseTable>(result);
            if (table == null || table.status != 1 || table.fields == null || table.fields.payMetadata == null)
            {
                return;
            }
            foreach (EvvetiaPayExtraResponseTable.MetaData metaData in table.fields.payMetadata)
            {
                // Entries without a platform are skipped, and a later entry for the same platform
                // replaces an earlier one.
                if (metaData == null || metaData.payPlatform == null)
                {
                    continue;
                }
                lock (_payMetadata)
                {
                    _payMetadata[metaData.payPlatform.ToUpper()] = metaData;
                }
                // For the card platform, the ratio and the extra are also pushed to
                // MainViewController as numbers; text that doesn't parse becomes 0.
                if (metaData.payPlatform.ToUpper() == PayPlatformStripe)
                {
                    MainViewController.Instance.PayStripeRatio = ParseDouble(metaData.ratio);
                    MainViewController.Instance.PayStripeExtra = ParseDouble(metaData.extra);
                    MainViewController.Instance.PayStripeExtraNote = metaData.note;
                }
            }
        }

        public void OnResourceResult(UserActionData userActionData, string result)
        {
            EvvetiaPayResourceResponseTable table = Read<EvvetiaPayResourceResponseTable>(result);
            if (table != null && table.status == 1 && table.fields != null)
            {
                // Only a successful answer changes the key; a failure keeps the previous one.
                MainViewController.Instance.PayStripePublishKey = table.fields.publishKey;
            }
        }
        #endregion

        private static T Read<T>(string result) where T : class
        {
            try
            {
                // Any exception from the JSON parse becomes null, so callers test one value for
                // bad input.
                return JsonConvert.DeserializeObject<T>(result);
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static double ParseDouble(string s)
        {
            double value;
            // Uses the invariant culture, so "1.5" parses as 1.5 whatever the machine's locale;
            // "1,5" doesn't parse under Float style and gives 0.
            return double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : 0;
        }

        private static void RunOnUi(Action action)
        {
            // Invoke blocks the caller until the action has run on the UI thread; with no
            // application or no dispatcher, the action is skipped.
            Application.Current?.Dispatcher?.Invoke(action);
        }
    }
}
