// Replacement for the maker's framework (java.lang): Java's Math.
namespace java.lang {
    public class JMath {
        public static int Abs(int v) {
            return v < 0 ? -v : v;
        }

        public static long Abs(long v) {
            return v < 0 ? -v : v;
        }
    }
}
