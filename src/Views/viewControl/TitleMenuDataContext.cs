using cc.brirazo.evvetia.Localization;

namespace cc.brirazo.evvetia.Views.viewControl
{
    /// <summary>
    /// DataContext of the title menu and of the line and app menus. Param is the line or app the
    /// menu was opened for; the items pass it on as their command parameter.
    /// </summary>
    public class TitleMenuDataContext
    {
        public object Param { get; set; }

        public string LanguageMenu => evvetiaTranslate.GetString("S_Label_UILanguage");
        public string AutoStartMenu => evvetiaTranslate.GetString("S_Label_AutoStartOnBoot");
        public string CheckVersionMenu => evvetiaTranslate.GetString("S_Label_CheckNewVersion");
        public string FaqMenu => evvetiaTranslate.GetString("S_Label_Faq");
        public string QQGroupMenu => evvetiaTranslate.GetString("S_Label_QQGroup").Replace("$(QQGROUP)", MainViewController.Instance.GetCustomServiceQQGroup());
        public string AboutUsMenu => evvetiaTranslate.GetString("S_Label_AboutUs");
        public string OnTopMenu => evvetiaTranslate.GetString("S_Label_OnTop");
        public string OffTopMenu => evvetiaTranslate.GetString("S_Label_OffTop");
        public string DeleteAppMenu => evvetiaTranslate.GetString("S_Menu_DeleteApp");

        public bool EnableAutoStart => MyMainViewModel.Instance.EnableAutoStart;
        public bool EnglishChecked => LanguageManager.getActiveLang() == "en";
        public bool ZhCnChecked => LanguageManager.getActiveLang() == "zh-cn";
        public bool ZhTwChecked => LanguageManager.getActiveLang() == "zh-tw";
    }
}
