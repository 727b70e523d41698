/*
 * Shows the signed-in user's remaining VIP time and the moment it ends, both read from vipEndTime
 * on the main view model's login table. When nobody is logged in, or the account is not in VIP,
 * the banner is Hidden rather than Collapsed, so its layout space stays reserved. The remaining
 * time is computed against DateTime.Now only when UpdateBindings refreshes the targets, so the
 * countdown does not tick by itself.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using cc.brirazo.evvetia.Localization;
using cc.brirazo.evvetia.Models;

namespace cc.brirazo.evvetia.Views.NewVipCharge
{
    /// <summary>
    /// Interaction logic for NewVipCharge_VipBanner.xaml
    /// </summary>
    public partial class NewVipCharge_VipBanner : UserControl
    {
        public Visibility MyVisibility
        {
            get
            {
                if (!IneVpnLoginTable.isLogin(MyMainViewModel.Instance.VpnLoginTable))
                    return Visibility.Hidden;

                return MyMainViewModel.Instance.IsInVip ? Visibility.Visible : Visibility.Hidden;
            }
        }

        public string VipDurationTipText => evvetiaTranslate.GetString("S_Label_VipDurationTip");

        public string VipDurationValueText
        {
            get
            {
                var day = evvetiaTranslate.GetString("S_Label_UnitDay");
                var hour = evvetiaTranslate.GetString("S_Label_UnitHour");
                var minute = evvetiaTranslate.GetString("S_Label_UnitMinute");
                var second = evvetiaTranslate.GetString("S_Label_UnitSecond");

                if (MyMainViewModel.Instance.VpnLoginTable == null)
                    return "";

                string strValue = "";
                // Remaining time shows the two largest units. For example, 27h20m gives Days 1 and
                // Hours 3, 2h05m falls to the hour branch and shows 2 hours 5 minutes, and 45m30s
                // shows 45 minutes 30 seconds. An end time in the past makes the span negative,
                // which lands in the last branch and shows zero minutes zero seconds.
                var subtraction = MyMainViewModel.Instance.VpnLoginTable.vipEndTime.Subtract(DateTime.Now);

                if (subtraction.TotalHours >= 24)
                    strValue = string.Format("{0}{1}{2}{3}", subtraction.Days, day, subtraction.Hours, hour);
                else if (subtraction.TotalMinutes >= 60)
                    strValue = string.Format("{0}{1}{2}{3}", subtraction.Hours, hour, subtraction.Minutes, minute);
                else if (subtraction.TotalSeconds >= 1)
                    strValue = string.Format("{0}{1}{2}{3}", subtraction.Minutes, minute, subtraction.Seconds, second);
                else
                    strValue = string.Format("0{0}0{1}", minute, second);
                return strValue;
            }
        }

        public string VipExpireTipText => evvetiaTranslate.GetString("S_Label_VipExpireTip");

        public string VipExpireValueText
        {
            get
            {
                if (MyMainViewModel.Instance.VpnLoginTable == null)
                    return "";

                var vpnLoginTable = MyMainViewModel.Instance.VpnLoginTable;
                // Components are printed without zero padding, so hour 9 with minute 5 renders as
                // 9:5. The order is year/month/day whatever the culture.
                return string.Format("{0}/{1}/{2} {3}:{4}",
                    vpnLoginTable.vipEndTime.Year, vpnLoginTable.vipEndTime.Month, vpnLoginTable.vipEndTime.Day,
                    vpnLoginTable.vipEndTime.Hour, vpnLoginTable.vipEndTime.Minute);
            }
        }

        public NewVipCharge_VipBanner()
        {
            InitializeComponent();
            DataContext = this;
        }

        public void UpdateBindings()
        {
            // Refreshes the banner's own Visibility binding first, so a login or VIP change shows
            // or hides the whole control.
            GetBindingExpression(VisibilityProperty)?.UpdateTarget();
            Label_VipDurationTip.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
            Label_VipDurationValue.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
            Label_VipExpireTip.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
            Label_VipExpireValue.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
        }
    }
}
