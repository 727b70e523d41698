using cc.brirazo.evvetia.Localization;

namespace cc.brirazo.evvetia.Views.common
{
    /// <summary>
    /// Translated texts shared by several views.
    /// </summary>
    public static class CommonStrings
    {
        /// <summary>
        /// The label of the current proxy mode, with the same texts as the mode selection items.
        /// </summary>
        public static string GetVpnModeLabel()
        {
            switch (MainViewController.Instance.GetVpnMode())
            {
                case VpnMode.RunApp:
                    return evvetiaTranslate.GetString("S_Label_WfpRunAppMode");
                case VpnMode.BrowserSmart:
                    return evvetiaTranslate.GetString("S_Label_WfpBrowserSmartMode");
                case VpnMode.Sockscap:
                    return evvetiaTranslate.GetString("S_Label_WfpSockscapMode");
                default:
                    return evvetiaTranslate.GetString("S_Label_WfpBrowserGlobalMode");
            }
        }

        /// <summary>
        /// A smart-mode help tip with the customer service QQ and QQ group filled in; tip 9 is the
        /// customer service contact.
        /// </summary>
        public static string GetSmartModeHelpTip(int index)
        {
            return evvetiaTranslate.GetString("S_Label_SmartMode_Help_Tip_" + index)
                .Replace("$(QQ)", MainViewController.Instance.GetCustomServiceQQ())
                .Replace("$(QQGROUP)", MainViewController.Instance.GetCustomServiceQQGroup());
        }
    }
}
