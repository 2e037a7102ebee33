// Replacement for the maker's framework (bririlin.unity.m3d4.util3d): sine and cosine of whole degrees from a table.
namespace bririlin.unity.m3d4.util3d {
    public class FastMath {
        static readonly float[] SIN = MakeTable();

        static float[] MakeTable() {
            float[] t = new float[360];
            for (int i = 0; i < 360; i++) {
                t[i] = (float)System.Math.Sin(i * System.Math.PI / 180);
            }
            return t;
        }

        public static float Sin(int deg) {
            return SIN[((deg % 360) + 360) % 360];
        }

        public static float Cos(int deg) {
            return Sin(deg + 90);
        }
    }
}
