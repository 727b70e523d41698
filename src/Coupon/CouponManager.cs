/*
 * Sends coupon list and coupon use requests with the id and token of the current login and turns
 * each reply into a page update. Replies are parsed with Json.NET; an unreadable reply becomes an
 * empty list or a failure instead of an exception. List results are merged into the coupon list of
 * the page chosen by forVip, and the VIP page may then go on to its pay barcode.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using cc.brirazo.evvetia.Controller.evvetia;
using cc.brirazo.evvetia.Controller.evvetia.login;
using cc.brirazo.evvetia.Models;
using cc.brirazo.evvetia.Views;
using Newtonsoft.Json;

namespace cc.brirazo.evvetia.Coupon
{
    /// <summary>
    /// Coupon requests of one page and their replies: the coupon list and using a coupon, plus the
    /// replies of giving a coupon and converting a promotion code. The "My coupons" pages (forVip
    /// false) fill MyMainViewModel.AllCoupons, the VIP charge page (forVip true) fills
    /// MyNewVipViewModel.AllCoupons. Replies reach the pages on the UI thread through
    /// MainViewController.
    /// </summary>
    public class CouponManager : CouponManagerResultReceiver, ActivityManagerResultReceiver
    {
        /// <summary>
        /// With this pending action, the VIP page orders its pay barcode once the coupons are in.
        /// </summary>
        private const int PenddingLoadBarcode = 1;
        /// <summary>
        /// The status filter sent with every list request.
        /// </summary>
        private const int CouponStatusUnused = 0;
        /// <summary>
        /// Each list request is sent once with this size and a 0 after it; nothing here asks again
        /// for more coupons.
        /// </summary>
        private const int CouponPageSize = 100;

        private bool _forVip;
        private UserLoginManager _loginManager = new UserLoginManager();

        public CouponManager(bool forVip)
        {
            _forVip = forVip;
        }

        /// <summary>
        /// Read on each use, so every request carries the login current at the moment it is sent.
        /// </summary>
        private static IneVpnLoginTable LoginTable
        {
            get { return MyMainViewModel.Instance.VpnLoginTable; }
        }

        /// <summary>
        /// couponType 2 asks for discount coupons and 3 for redeem coupons.
        /// </summary>
        public void GetCouponFromServer(int couponType, int nPenddingAction)
        {
            if (!IneVpnLoginTable.isLogin(LoginTable))
            {
                // Without a login the reply path still runs with an empty list, so with forVip
                // true and pending action 1 the pay barcode is still loaded.
                OnCouponsReceived(new List<IneCoupon>(), nPenddingAction);
                return;
            }
            _loginManager.CouponList(LoginTable.userId, LoginTable.evvetiaToken, CouponStatusUnused, couponType, CouponPageSize, 0, nPenddingAction, this);
        }

        public void ConsumeCoupon(int couponId)
        {
            // The reply goes to OnCouponConsumeResult, which reports only success or failure.
            _loginManager.CouponConsume(LoginTable.userId, LoginTable.evvetiaToken, couponId, this);
        }

        public void OnCouponListResult(UserActionData userActionData, string result, int nPenddingAction, int couponType)
        {
            List<IneCoupon> coupons = new List<IneCoupon>();
            try
            {
                EvvetiaCouponListResponseTable table = JsonConvert.DeserializeObject<EvvetiaCouponListResponseTable>(result);
                if (table != null && table.status == 1)
                {
                    // A missing fields part or coupon list gives an empty list, and ToIneCoupons
                    // drops null entries.
                    coupons = ToIneCoupons(table.fields?.coupons);
                }
            }
            catch (Exception)
            {
            }
            // Runs even after a failure, so the page is always updated and any pending action
            // still happens.
            OnCouponsReceived(coupons, nPenddingAction);
        }

        private void OnCouponsReceived(List<IneCoupon> coupons, int nPenddingAction)
        {
            RunOnUi(delegate
            {
                if (_forVip)
                {
                    // Only coupons whose id is not yet listed are added; with ids 1 and 2 listed
                    // and 2 and 3 received, only 3 is added.
                    MyNewVipViewModel.Instance.AllCoupons.AddRange(coupons.FindAll(c => !MyNewVipViewModel.Instance.AllCoupons.Exists(listed => listed.id == c.id)));
                    if (nPenddingAction == PenddingLoadBarcode)
                    {
                        MyNewVipViewModel.Instance.LoadPayBarcode();
                    }
                    else
                    {
                        MainViewController.Instance.UpdateNewVipChargeWindow();
                    }
                }
                else
                {
                    // Here every received coupon is appended without an id check, and the merge
                    // step then gets the same list.
                    MyMainViewModel.Instance.AllCoupons.AddRange(coupons);
                    MainViewController.Instance.UpdateCouponWindow();
                    MainViewController.Instance.CompareAndMergeCoupon(coupons);
                }
            });
        }

        public void OnCouponConsumeResult(UserActionData userActionData, string result)
        {
            // The status is read on the worker thread; only the page call is passed to the UI
            // thread.
            bool succeed = GetStatus(result) == 1;
            RunOnUi(delegate
            {
                if (succeed)
                {
                    MainViewController.Instance.OnUseCouponSucceed();
                }
                else
                {
                    MainViewController.Instance.OnUseCouponError();
                }
            });
        }

        public void OnCouponGiftResult(UserActionData userActionData, string result)
        {
            // Only status 1 counts as success; an unreadable reply reads as 0 and takes the error
            // path.
            if (GetStatus(result) == 1)
            {
                MainViewController.Instance.OnGiveCouponSucceed();
            }
            else
            {
                MainViewController.Instance.OnGiveCouponError();
            }
        }

        public void OnActivityConvertResult(UserActionData userActionData, string result)
        {
            EvvetiaActivityConvertResponseTable table = null;
            try
            {
                table = JsonConvert.DeserializeObject<EvvetiaActivityConvertResponseTable>(result);
            }
            catch (Exception)
            {
            }
            RunOnUi(delegate
            {
                // A parse failure leaves table null, which takes the error branch with a null
                // message.
                if (table != null && table.status == 1)
                {
                    MainViewController.Instance.OnActivityConvertSucceed(table.msg, ToIneCoupons(table.fields?.coupons));
                }
                else
                {
                    MainViewController.Instance.OnActivityConvertError(table?.msg);
                }
            });
        }

        private static List<IneCoupon> ToIneCoupons(List<EvvetiaCouponListResponseTable.Coupon> coupons)
        {
            List<IneCoupon> list = new List<IneCoupon>();
            if (coupons != null)
            {
                foreach (EvvetiaCouponListResponseTable.Coupon coupon in coupons)
                {
                    if (coupon != null)
                    {
                        list.Add(new IneCoupon(coupon));
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// The reply status, or 0 when the reply cannot be read.
        /// </summary>
        private static int GetStatus(string result)
        {
            try
            {
                EvvetiaCommonResponseTable table = JsonConvert.DeserializeObject<EvvetiaCommonResponseTable>(result);
                if (table != null)
                {
                    // Callers treat any status other than 1 as failure.
                    return table.status;
                }
            }
            catch (Exception)
            {
            }
            return 0;
        }

        private static void RunOnUi(Action action)
        {
            // Invoke blocks the worker thread until the action has run; with no current
            // application or dispatcher the action is skipped.
            Application.Current?.Dispatcher?.Invoke(action);
        }
    }
}
