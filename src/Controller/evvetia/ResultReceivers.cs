/*
 * Declares the callback interfaces through which request managers hand back server replies. A
 * caller passes an object implementing one of them with each request, and the matching method
 * later gets the raw reply text together with the UserActionData of the request. Extra parameters
 * carry values given with the request back to the handler, as the pending action and coupon type
 * of a coupon list do.
 */
namespace cc.brirazo.evvetia.Controller.evvetia
{
    /// <summary>
    /// Replies of the account calls of UserLoginManager. Every receiver below is called on a
    /// worker thread with the decoded reply text.
    /// </summary>
    public interface UserManagerResultReceiver
    {
        void OnRegisterResult(UserActionData userActionData, string result);

        void OnBindEmailResult(UserActionData userActionData, string result);

        void OnForgetPasswordResult(UserActionData userActionData, string openId, string result);

        void OnVerificationMailResult(UserActionData userActionData, string result);

        void OnForgetUpdatePasswordResult(UserActionData userActionData, string result);

        void OnUpdatePasswordResult(UserActionData userActionData, string result);

        void OnChangeAccountResult(UserActionData userActionData, string result);
    }

    public interface GetAuthorityResultReceiver
    {
        void OnLoginResult(UserActionData userActionData, string result);

        void OnLogoutResult(UserActionData userActionData, string result);

        void OnRefreshResult(UserActionData userActionData, string result, bool bGetLinesAfterRefresh);

        void OnRefreshResultMayCloseVipChargeWindow(UserActionData userActionData, string result, bool bGetLinesAfterRefresh);

        void OnGetAuthorityResult(UserActionData userActionData, string result);
    }

    public interface HttpDnsManagerResultReceiver
    {
        void OnHttpDnsResult(UserActionData userActionData, string strResult);
    }

    public interface LoginBarcodeManagerResultReceiver
    {
        void OnLoginBarcodeResult(UserActionData userActionData, string result);

        void OnBarcodeLoginResult(UserActionData userActionData, string result);
    }

    public interface MessageManagerResultReceiver
    {
        void OnMessageQueryResult(UserActionData userActionData, string result);

        void OnMessageCountUnreadResult(UserActionData userActionData, string result);

        void OnMessageReadResult(UserActionData userActionData, string result);

        void OnMessageUpdateStatusResult(UserActionData userActionData, string result);
    }

    /// <summary>
    /// strResult is the line list text, or null on any failure.
    /// </summary>
    public interface LineResultReceiver
    {
        void OnGetLineResult(string strResult);
    }

    /// <summary>
    /// detail is "0" on success, otherwise the status name or the exception message.
    /// </summary>
    public interface IRuleResultReceiver
    {
        void OnGetRuleResult(string strResult, string detail);
    }

    public interface CouponManagerResultReceiver
    {
        /// <summary>
        /// nPenddingAction and couponType come back as passed to CouponList; CouponManager uses the
        /// pending action to decide whether to load the pay barcode.
        /// </summary>
        void OnCouponListResult(UserActionData userActionData, string result, int nPenddingAction, int couponType);

        void OnCouponConsumeResult(UserActionData userActionData, string result);

        void OnCouponGiftResult(UserActionData userActionData, string result);
    }

    /// <summary>
    /// CouponManager implements this next to the coupon receiver, so one object handles both
    /// promotion-code conversion and coupon replies.
    /// </summary>
    public interface ActivityManagerResultReceiver
    {
        void OnActivityConvertResult(UserActionData userActionData, string result);
    }

    public interface CheckinManagerResultReceiver
    {
        void OnCheckinResult(UserActionData userActionData, string result);

        void OnCheckinHistoryResult(UserActionData userActionData, string result);
    }

    public interface ShareManagerResultReceiver
    {
        void OnShareShareResult(UserActionData userActionData, string result);

        void OnShareShareMsgResult(UserActionData userActionData, string result);
    }

    /// <summary>
    /// ClientConfigChecker and UpdateChecker both implement this, each leaving the other's method
    /// empty because each sends only one of the two checks.
    /// </summary>
    public interface ClientManagerResultReceiver
    {
        void OnClientModuleCheckResult(UserActionData userActionData, string result);

        void OnClientVersionCheckResult(UserActionData userActionData, string result);
    }

    public interface AppflatManagerResultReceiver
    {
        void OnAppflatListResult(UserActionData userActionData, string result);

        void OnAppflatNotifySelfResult(UserActionData userActionData, string result);

        void OnAppflatNotifyCallbackResult(UserActionData userActionData, string result);
    }

    public interface GoodsManagerResultReceiver
    {
        void OnRootCategory(UserActionData userActionData, string result);

        void OnGoodsCategoryResult(UserActionData userActionData, string result);

        void OnGoodsGoodsListResult(UserActionData userActionData, string result);

        void OnGoodsBuyResult(UserActionData userActionData, string result);

        void OnGoodsOrderListResult(UserActionData userActionData, string result);

        void OnGoodsOrderDetailResult(UserActionData userActionData, string result);

        void OnGoodsOrderCancelResult(UserActionData userActionData, string result);
    }

    public interface PayManagerResultReceiver
    {
        void OnOrderResult(UserActionData userActionData, string result, string targetPayPlatform);

        void OnPayOrderResult(UserActionData userActionData, string result, string subject, string payPlatform, string orderCode);

        void OnPayVerifyResult(UserActionData userActionData, string result, string orderId, string desc, string salePrice, string currencyName, string orderCode);
    }

    public interface CreditCardManagerResultReceiver
    {
        void OnExtraResult(UserActionData userActionData, string result);

        void OnResourceResult(UserActionData userActionData, string result);
    }
}
