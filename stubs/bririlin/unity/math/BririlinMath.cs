// Replacement for the maker's framework (bririlin.unity.math): integer power and point-in-rectangle test.
namespace bririlin.unity.math {
    public class BririlinMath {
        public static int Pow(int value, int exp) {
            int r = 1;
            for (int i = 0; i < exp; i++) {
                r *= value;
            }
            return r;
        }

        public static bool CheckHitPointRect(int px, int py, int x, int y, int w, int h) {
            return px >= x && px < x + w && py >= y && py < y + h;
        }
    }
}
