// Replacement for the maker's framework (ext.util): an integer rectangle.
namespace ext.util {
    public class Rect {
        public int x;
        public int y;
        public int width;
        public int height;

        public Rect() {
        }

        public Rect(int x, int y, int width, int height) {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        public bool Contains(int px, int py) {
            return px >= x && px < x + width && py >= y && py < y + height;
        }

        /// <summary>
        /// 左上基準の矩形を、右下のマス (x + width - 1, y + height - 1) を基準にした同じ大きさの矩形にして返す。
        /// </summary>
        public Rect ToDownRightAnchor() {
            return new Rect(x + width - 1, y + height - 1, width, height);
        }
    }
}
