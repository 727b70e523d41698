/*
 * Looks up localized text in a static table that maps each key to a flat list of alternating
 * language codes and texts, returning the text paired with the requested or active language. Any
 * lookup that finds no match yields "INVALID".
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace cc.brirazo.evvetia.Localization
{
    public partial class evvetiaTranslate
    {
        private static Dictionary<String, List<String>> _table;

        /// <summary>
        /// Reads a 32-bit length prefix, then decodes exactly that many following bytes as UTF-8.
        /// </summary>
        private static String ReadUtf8String(BinaryReader br)
        {
            int length = br.ReadInt32();
            byte[] strBytes = br.ReadBytes(length);
            return System.Text.Encoding.UTF8.GetString(strBytes);
        }

        public static void LoadFromResource()
        {
        }

        private static String InterTranslate(String inString)
        {
            if (inString.IsNullOrEmpty())
            {
                return inString;
            }

            return inString;
        }


        public static String GetString(List<String> list, String lang)
        {
            if (list == null)
            {
                return "INVALID";
            }
            int len = list.Count;
            // Stepping by two keeps i on a language entry and i+1 on its text; for
            // ["en","Hi","fr"] with lang "fr", i=2 has no text after it and returns "INVALID".
            for (int i=0;i<len;i=i+2)
            {
                if (i+1>=len)
                {
                    return "INVALID";
                }
                if (list[i] == lang)
                {
                    return InterTranslate(list[i + 1]);
                }
            }
            return "INVALID";
        }

        public static String GetString(String key, String lang)
        {
            {
                // A key absent from _table makes the Dictionary indexer throw KeyNotFoundException
                // instead of returning "INVALID".
                return GetString(_table[key], lang);
            }
        }

        public static String GetString(String key)
        {
            String lang = LanguageManager.getActiveLang();
            return GetString(key, lang);
        }

        public static String GetString(List<String> list){
            String lang = LanguageManager.getActiveLang();
            return GetString(list,lang);
        }
    }
}
