namespace game {

    /// <summary>Land under construction after an addition (type_ 0 platform, 1 floor area, 2 expansion).</summary>
    public class ConstructArea : Area {

        public int type_;
        public int wait_;
        public int maxWait_;

        public ConstructArea(int type, int id, int floor, ext.util.Rect r, int wait) : base(id, floor, r.x, r.y, r.width, r.height) {
            type_ = type;
            wait_ = wait;
            maxWait_ = wait;
        }
    }
}
