using ext.util;

namespace game {

    /// <summary>
    /// A platform: platform chips over rect_ (top-left based), facing dir_ (0 or 2), on the area
    /// areaId_ of floor_, serving the route Route (-1 none).
    /// </summary>
    public class Platform {

        public const int EXPAND_LENGTH = 4;

        public int platformNo_;
        public int floor_;
        public int areaId_;
        public int dir_;
        public Rect rect_;
        public int Route = -1;

        public Platform(int no, int floor, int areaId, int xi, int yi, int w, int h, int dir) {
            platformNo_ = no;
            floor_ = floor;
            areaId_ = areaId;
            dir_ = dir;
            rect_ = new Rect(xi, yi, w, h);
        }

        public Rect RectLeftUpBase {
            get { return rect_; }
        }

        /// <summary>The strip of EXPAND_LENGTH cells beyond the platform's end on side dir (1 right, 3 left).</summary>
        public Rect GetExpandableRect(int dir) {
            int x = dir == 1 ? rect_.x + rect_.width : rect_.x - EXPAND_LENGTH;
            return new Rect(x, rect_.y, EXPAND_LENGTH, rect_.height);
        }

        /// <summary>The side (1 or 3) whose expandable strip holds the cell, else -1.</summary>
        public int LookUpDirInExpandableRect(int xi, int yi) {
            if (GetExpandableRect(1).Contains(xi, yi)) return 1;
            if (GetExpandableRect(3).Contains(xi, yi)) return 3;
            return -1;
        }
    }
}
