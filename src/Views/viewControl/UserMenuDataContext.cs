using cc.brirazo.evvetia.Localization;

namespace cc.brirazo.evvetia.Views.viewControl
{
    /// <summary>
    /// DataContext of the user menu opened from the user id: coupons, e-mail, password, logout.
    /// </summary>
    public class UserMenuDataContext
    {
        public string MyCouponMenu => evvetiaTranslate.GetString("S_Menu_MyCoupon");
        public string ChangeEmailMenu => evvetiaTranslate.GetString("S_Menu_ChangeEmail");
        public string ChangePasswordMenu => evvetiaTranslate.GetString("S_Menu_ChangePassword");
        public string LogoutMenu => evvetiaTranslate.GetString("S_Menu_Logout");
    }
}
