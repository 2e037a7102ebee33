// Replacement for the maker's framework (bririlin.unity.util): the real clock in milliseconds.
namespace bririlin.unity.util {
    public class ClockTime {
        public static long GetTime() {
            return System.DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        }
    }
}
