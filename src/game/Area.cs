/*
 * Holds a numbered rectangular region on one floor, with xi, yi, width and height forwarding to
 * rect_. Serialize writes six ints in the order id, floor, x, y, width, height, and Deserialize
 * reads them back in that order into the existing rect_.
 */
using ext.util;
using java.io;
using bririlin.unity.util;

namespace game {
    /// <summary>
    /// エリア
    /// </summary>
    public class Area {

        public int id_;
        public int floor_;
        public ext.util.Rect rect_;

        public Area() {
            // rect_ is allocated even here, so the forwarding properties and Deserialize work on a
            // freshly constructed Area.
            this.rect_ = new ext.util.Rect();
        }

        public Area(int id, int floor, int xi, int yi, int width, int height) {
            this.id_ = id;
            this.floor_ = floor;
            this.rect_ = new ext.util.Rect(xi, yi, width, height);
        }

        /// <summary>
        /// These properties have no storage of their own; assigning one changes the shared rect_,
        /// and anyone holding rect_ sees the change.
        /// </summary>
        public int xi {
            get {
                return rect_.x;
            }
            set {
                rect_.x = value;
            }
        }

        public int yi {
            get {
                return rect_.y;
            }
            set {
                rect_.y = value;
            }
        }

        public int width {
            get {
                return rect_.width;
            }
            set {
                rect_.width = value;
            }
        }

        public int height {
            get {
                return rect_.height;
            }
            set {
                rect_.height = value;
            }
        }

        /// <summary>
        /// オブジェクトのシリアライズ
        /// </summary>
        /// <param name="stream"></param>
        public void Serialize(OutputStream stream) {
            // The stream has no field tags, so any change to this order must be made in
            // Deserialize as well.
            StreamUtil.WriteInt(stream, id_);
            StreamUtil.WriteInt(stream, floor_);
            StreamUtil.WriteInt(stream, xi);
            StreamUtil.WriteInt(stream, yi);
            StreamUtil.WriteInt(stream, width);
            StreamUtil.WriteInt(stream, height);
        }

        /// <summary>
        /// オブジェクトのデシリアライズ
        /// </summary>
        /// <param name="stream"></param>
        public void Deserialize(InputStream stream) {
            this.id_ = StreamUtil.ReadInt(stream);
            this.floor_ = StreamUtil.ReadInt(stream);
            xi = StreamUtil.ReadInt(stream);
            yi = StreamUtil.ReadInt(stream);
            width = StreamUtil.ReadInt(stream);
            height = StreamUtil.ReadInt(stream);
        }

    }

}
