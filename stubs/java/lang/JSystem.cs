// Replacement for the maker's framework (java.lang): clock, garbage collection and array copy.
namespace java.lang {
    public class JSystem {
        public static long CurrentTimeMillis() {
            return System.DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        }

        public static void Gc() {
            System.GC.Collect();
        }

        public static void Arraycopy(System.Array src, int srcPos, System.Array dest, int destPos, int length) {
            System.Array.Copy(src, srcPos, dest, destPos, length);
        }
    }
}
