// Replacement for the maker's framework (java.lang): Java's String.valueOf and string helpers.
namespace java.lang {
    public class JString {
        public static string ValueOf(object value) {
            return value == null ? "null" : value.ToString();
        }

        public static string ValueOf(long value) {
            return value.ToString();
        }
    }

    public static class StringEx {
        public static int Length(string s) {
            // A null string gives 0 here, whereas Java's length() on null throws
            // NullPointerException.
            return s == null ? 0 : s.Length;
        }

        public static bool EqualsIgnoreCase(string a, string b) {
            return string.Equals(a, b, System.StringComparison.OrdinalIgnoreCase);
        }

        public static char CharAt(this string s, int index) {
            return s[index];
        }
    }
}
