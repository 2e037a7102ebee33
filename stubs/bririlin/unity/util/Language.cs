// Replacement for the maker's framework (bririlin.unity.util): the game language (Japanese, the text's own language).
namespace bririlin.unity.util {
    public class Language {
        public const string CODE = "ja";

        public static bool Japanese() {
            return GetLanguageCode() == "ja";
        }

        public static string GetLanguageCode() {
            return CODE;
        }

        /// <summary>
        /// 文字列の翻訳。日本語ではそのまま返す。
        /// </summary>
        public static string TranslateText(string text, bool useCache) {
            return text;
        }

        public static string TranslateSoftLabel(string label) {
            return TranslateText(label, true);
        }
    }
}
