// Replacement for the maker's framework (ext.util): a bar graph of signed values whose bars grow over some frames.
using bririlin.unity.graph;
using bririlin.unity.ui;

namespace ext.util {
    public class BarGraph {
        public const int WIDTH = 120;
        public const int HEIGHT = 40;
        public const int GROW_FRAMES = 30;

        int[] values_ = new int[0];
        int highlight_ = -1;
        int frame_;

        public void ChangeValues(int[] values) {
            values_ = (int[])values.Clone();
        }

        public void SetHighlightValueIndex(int index) {
            highlight_ = index;
        }

        public void ResetFrame() {
            frame_ = 0;
        }

        /// 伸びきった状態にする
        public void Flush() {
            frame_ = GROW_FRAMES;
        }

        public void Update() {
            if (frame_ < GROW_FRAMES) {
                frame_++;
            }
        }

        /// <summary>
        /// (x, y) から WIDTH x HEIGHT に、中央を 0 の線として棒を並べる。強調する棒は黄色。
        /// </summary>
        public void Draw(Graphics g, int x, int y) {
            int max = 1;
            foreach (int v in values_) {
                max = System.Math.Max(max, System.Math.Abs(v));
            }
            int n = System.Math.Max(12, values_.Length);
            int pitch = WIDTH / n;
            int zero = y + HEIGHT / 2;
            g.SetColor(Graphics.GetColorOfRGB(128, 128, 128));
            g.DrawLine(x, zero, x + WIDTH, zero, 1);
            for (int i = 0; i < values_.Length; i++) {
                int h = Graph.Easing(0, (int)((long)values_[i] * (HEIGHT / 2) / max), GROW_FRAMES, frame_, 80);
                if (i == highlight_) {
                    g.SetColor(Graphics.GetColorOfRGB(255, 200, 0));
                } else {
                    g.SetColor(h >= 0 ? Graphics.GetColorOfRGB(60, 120, 230) : Graphics.GetColorOfRGB(230, 60, 60));
                }
                g.FillRect(x + i * pitch + 1, h >= 0 ? zero - h : zero, pitch - 2, System.Math.Abs(h));
            }
        }
    }
}
