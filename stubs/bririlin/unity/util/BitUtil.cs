// Replacement for the maker's framework (bririlin.unity.util): bit tests.
namespace bririlin.unity.util {
    public class BitUtil {
        public static bool Check(int value, int mask) {
            return (value & mask) != 0;
        }
    }
}
