// Stand-in for Infralution.Localization.Wpf: only the members evvetia calls. The UI culture is the
// UI thread's; the program's own evvetiaTranslate does the translating.
using System.Globalization;
using System.Threading;

namespace Infralution.Localization.Wpf
{
    /// <summary>The culture the user interface is shown in.</summary>
    public static class CultureManager
    {
        public static CultureInfo UICulture
        {
            get { return Thread.CurrentThread.CurrentUICulture; }
            set { Thread.CurrentThread.CurrentUICulture = value; }
        }
    }
}
