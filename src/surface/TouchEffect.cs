/*
 * Holds one touch effect. Each Draw call advances its frame, even when nothing is drawn, and IsEnd
 * turns true once the frame count reaches life_, so whoever calls Draw decides when to drop it.
 */
using bririlin.unity.surface;
using bririlin.unity.ui;

namespace surface {
	/// <summary>
	/// タッチエフェクト. ID_BUTTON: arg_ = { Image, float[]{ 描画幅, 描画高さ, u, v, w, h } } のボタンが広がって消える.
	/// </summary>
	public class TouchEffect {

		public const int ID_BUTTON = 0;
		public const int LIFE = 10;

		public SurfaceBase owner_;
		public int id_;
		public int x_;
		public int y_;
		public int life_;
		public int frame_;
		public TouchComponent component_;
		public object[] arg_;

		public TouchEffect(SurfaceBase owner, int id, int x, int y, int life, TouchComponent c, object[] arg) {
			owner_ = owner;
			id_ = id;
			x_ = x;
			y_ = y;
			// A life of zero or less falls back to LIFE, which also keeps the divisions by life_
			// in Draw from dividing by zero.
			life_ = life > 0 ? life : LIFE;
			component_ = c;
			arg_ = arg;
		}

		public bool IsEnd() {
			return frame_ >= life_;
		}

		/// <summary>x, y: 描画先サーフェス上の位置.</summary>
		public void Draw(Graphics g, float x, float y, float scale) {
			frame_++;
			if (id_ != ID_BUTTON || arg_ == null || arg_.Length < 2) {
				return;
			}
			Image img = arg_[0] as Image;
			float[] a = arg_[1] as float[];
			if (img == null || a == null || a.Length < 6) {
				return;
			}
			// With life 10, frame 5 draws the image at 1.2 times its size with alpha 255 - 127 =
			// 128 (integer division), and frame 10 draws it at 1.4 times with alpha 0.
			float rate = 1.0f + 0.4f * frame_ / life_;
			float w = a[0] * scale * rate, h = a[1] * scale * rate;
			float cx = x + a[0] * scale / 2, cy = y + a[1] * scale / 2;
			g.SetRenderMode(1, 255 - 255 * frame_ / life_);
			g.DrawScaledImage(img, cx - w / 2, cy - h / 2, w, h, (int)a[2], (int)a[3], (int)a[4], (int)a[5]);
			g.SetRenderMode();
		}
	}
}
