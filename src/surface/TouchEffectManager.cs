/*
 * Keeps every active touch effect in one shared list. AddEffect appends to the list, and each Draw
 * call both advances the effects and removes the finished ones.
 */
using bririlin.unity.surface;
using bririlin.unity.ui;
using java.util;

namespace surface {
	/// <summary>
	/// タッチエフェクトの管理. どのサーフェスのエフェクトも GameView の描画の最後にまとめて描く.
	/// </summary>
	public class TouchEffectManager {

		static TouchEffectManager instance_ = new TouchEffectManager();

		Vector<TouchEffect> effects_ = new Vector<TouchEffect>();

		public static TouchEffectManager GetInstance() {
			return instance_;
		}

		public TouchEffect AddEffect(SurfaceBase owner, int id, int x, int y, TouchComponent c, object[] param) {
			// A life of -1 makes TouchEffect use its default LIFE.
			return AddEffect(owner, id, x, y, -1, c, param);
		}

		public TouchEffect AddEffect(SurfaceBase owner, int id, int x, int y, int life, TouchComponent c, object[] param) {
			TouchEffect e = new TouchEffect(owner, id, x, y, life, c, param);
			effects_.Add(e);
			return e;
		}

		public void Clear() {
			effects_.RemoveAllElements();
		}

		/// <summary>各エフェクトを持ち主の座標から target の座標に直して描き、終わったものを外す.</summary>
		public void Draw(Graphics g, SurfaceBase target) {
			float tr = target.GetScaleRatio();
			// Walking backwards lets finished effects be removed without skipping the next one.
			for (int i = effects_.Size() - 1; i >= 0; i--) {
				TouchEffect e = effects_.ElementAt(i);
				float r = e.owner_.GetScaleRatio();
				// Take a touch at x 110 on a full-screen pad (x 0, ratio 100), drawn onto a view
				// at x 80 with ratio 75: it lands at (110 - 80) * 100 / 75 = 40, drawn at scale
				// 100 / 75, about 1.33.
				float x = (e.owner_.GetX() + e.x_ * r / 100 - target.GetX()) * 100 / tr;
				float y = (e.owner_.GetY() + e.y_ * r / 100 - target.GetY()) * 100 / tr;
				e.Draw(g, x, y, r / tr);
				if (e.IsEnd()) {
					effects_.RemoveElementAt(i);
				}
			}
		}
	}
}
