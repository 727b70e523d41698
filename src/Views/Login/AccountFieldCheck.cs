using System.Windows;
using cc.brirazo.evvetia.Localization;

namespace cc.brirazo.evvetia.Views.Login
{
    /// <summary>
    /// The check the account windows make before they ask the server: no field empty, and the
    /// password typed twice the same.
    /// </summary>
    internal static class AccountFieldCheck
    {
        /// <summary>
        /// Shows the tip of the first empty field, or the mismatch tip, and says whether the
        /// fields may be sent.
        /// </summary>
        public static bool Passes(string password, string passwordAgain, params (string text, string emptyTipKey)[] fields)
        {
            foreach (var field in fields)
            {
                if (field.text.Length == 0)
                {
                    ShowTip(field.emptyTipKey);
                    return false;
                }
            }
            if (password != passwordAgain)
            {
                ShowTip("S2_Label_NewPasswordsAreDifferent");
                return false;
            }
            return true;
        }

        public static void ShowTip(string key)
        {
            evvetiaMessageBox.Show(evvetiaTranslate.GetString(key), "", MessageBoxButton.OK);
        }
    }
}
