/*
 * Holds four public static string fields that any code can read or reassign.
 */
namespace cc.brirazo.evvetia.Views {
    public class Aab {
        public static string image = "EAbXqlo";
        public static string width = "zjgm";
        public static string height = "jv";
        public static string i = "x";
    }
}
