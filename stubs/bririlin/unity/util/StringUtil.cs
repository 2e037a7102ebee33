// Replacement for the maker's framework (bririlin.unity.util): text files from the data archive, padding, splitting and <n> substitution.
using System.Collections.Generic;

namespace bririlin.unity.util {
    public class StringUtil {
        /// <summary>
        /// アーカイブ内のテキストを行の配列で返す (1行1要素、UTF-8)。skipEmpty なら空行を除く。ファイルがなければ null。
        /// </summary>
        public static string[] LoadStringArray(JarInflater jar, string name, bool skipEmpty) {
            byte[] data = jar.GetData(name);
            if (data == null) {
                return null;
            }
            string text = System.Text.Encoding.UTF8.GetString(data).TrimStart('\uFEFF');
            List<string> lines = new List<string>();
            foreach (string line in text.Split('\n')) {
                string s = line.TrimEnd('\r');
                if (skipEmpty && s.Trim().Length == 0) {
                    continue;
                }
                lines.Add(s);
            }
            return lines.ToArray();
        }

        public static string FormatString(string s, int width, char pad) {
            return s.PadLeft(width, pad);
        }

        public static string[] Split(string s, string separator) {
            return s.Split(new string[] { separator }, System.StringSplitOptions.None);
        }

        /// <summary>
        /// "&lt;0&gt;", "&lt;1&gt;"... を args (タブ区切り) の各要素で置き換える。空の text は args そのもの (LT("", n) で n を表示する)。
        /// </summary>
        public static string Replace(string text, string args) {
            if (text == null || args == null) {
                return text;
            }
            if (text.Length == 0) {
                return args;
            }
            string[] a = args.Split('\t');
            for (int i = 0; i < a.Length; i++) {
                text = text.Replace("<" + i + ">", a[i]);
            }
            return text;
        }
    }
}
