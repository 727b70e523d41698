// Stand-in for Infralution.Localization.Wpf: only the members evvetia calls. It keeps the UI
// culture and gives it to the UI thread; the program's own evvetiaTranslate does the translating.
using System.Globalization;
using System.Threading;

namespace Infralution.Localization.Wpf
{
    /// <summary>The culture the user interface is shown in.</summary>
    public static class CultureManager
    {
        private static CultureInfo _uiCulture;

        public static CultureInfo UICulture
        {
            get { return _uiCulture ?? Thread.CurrentThread.CurrentUICulture; }
            set
            {
                _uiCulture = value;
                Thread.CurrentThread.CurrentUICulture = value;
            }
        }
    }
}
