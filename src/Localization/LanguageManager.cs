using System.Globalization;
using cc.brirazo.evvetia.Controller;

namespace cc.brirazo.evvetia.Localization
{
    /// <summary>
    /// The language in use: the one saved in the settings, else the UI culture, brought to one of
    /// the codes of the evvetiaTranslate table ("zh-cn", "zh-tw" or "en").
    /// </summary>
    public static class LanguageManager
    {
        public static string getActiveLang()
        {
            string lang = ShadowsocksController.Instance?.GetCurrentConfiguration()?.evvetia_lang;
            if (string.IsNullOrEmpty(lang))
            {
                lang = CultureInfo.CurrentUICulture.Name;
            }
            lang = lang.ToLower();
            if (lang.StartsWith("zh"))
            {
                if (lang.Contains("tw") || lang.Contains("hk") || lang.Contains("mo") || lang.Contains("hant") || lang.Contains("cht"))
                {
                    return "zh-tw";
                }
                return "zh-cn";
            }
            return "en";
        }

        /// <summary>
        /// The server takes the same codes as the translation table.
        /// </summary>
        public static string getActiveServerLang()
        {
            return getActiveLang();
        }
    }
}
