// Replacement for the maker's framework (bririlin.unity.graph): easing between two values over a number of frames.
namespace bririlin.unity.graph {
    public class Graph {
        /// <summary>
        /// from から to へ、duration フレーム中の frame 時点の値。
        /// curve: 0 = 直線、正 = 減速 (100 で二次)、負 = 加速 (-100 で二次)。
        /// </summary>
        public static int Easing(int from, int to, int duration, int frame, int curve) {
            if (duration <= 0 || frame >= duration) {
                return to;
            }
            if (frame <= 0) {
                return from;
            }
            double r = (double)frame / duration;
            double p = curve / 100.0;
            if (p > 0) {
                r = r * (1 - p) + (1 - (1 - r) * (1 - r)) * p;
            } else if (p < 0) {
                r = r * (1 + p) + r * r * -p;
            }
            return from + (int)System.Math.Round((to - from) * r);
        }
    }
}
