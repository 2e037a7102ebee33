namespace game {

    /// <summary>
    /// An area of a floor: state_ 0 hidden land, 1 opened land that can be added as a floor or a
    /// platform, 2 added.
    /// </summary>
    public class ExpandableArea : Area {

        public int state_;

        public ExpandableArea(int id, int floor, int xi, int yi, int w, int h) : base(id, floor, xi, yi, w, h) {
        }

        /// <summary>Direction 0..3 (Map.DIRECT) from the area's centre toward a cell inside it, else -1.</summary>
        public int LookUpDirInExpandableRect(int xi, int yi) {
            if (!rect_.Contains(xi, yi)) return -1;
            int dx = xi * 2 - (rect_.x * 2 + rect_.width - 1);
            int dy = yi * 2 - (rect_.y * 2 + rect_.height - 1);
            if (System.Math.Abs(dx) >= System.Math.Abs(dy)) return dx >= 0 ? 1 : 3;
            return dy >= 0 ? 2 : 0;
        }
    }
}
