/*
 * Sets each surface's bounds and scale ratio when Layout runs, reading the flag that SetLayoutMode
 * stores, and keeps the GameView it finds in the static view_, which stays null until Layout has
 * found one.
 */
using bririlin.unity.surface;
using bririlin.unity.ui;

namespace surface {
	/// <summary>
	/// ゲームのサーフェス管理. ゲーム画面 (GameView) とパッド (GamePad) はどちらも画面全体を覆い、
	/// パッドはゲーム画面の上に重ねて描く. レイアウトモードではゲーム画面を 3/4 に縮めて中央に置く.
	/// </summary>
	public class SurfaceManager : SurfaceManagerBase {

		public static SurfaceBase view_;

		bool layoutMode_;

		public SurfaceManager() {
		}

		public void SetLayoutMode(bool layout) {
			layoutMode_ = layout;
			CheckScreenRotation(true);
		}

		public bool GetLayoutMode() {
			return layoutMode_;
		}

		protected override void Layout(int width, int height) {
			foreach (SurfaceBase s in GetSurfaces()) {
				if (s is GameView) {
					view_ = s;
					if (layoutMode_) {
						// On a 640x480 screen this gives bounds 80, 60, 480, 360; integer division
						// drops any remainder.
						s.SetBounds(width / 8, height / 8, width * 3 / 4, height * 3 / 4);
						s.SetScaleRatio(75);
					} else {
						s.SetBounds(0, 0, width, height);
						s.SetScaleRatio(100);
					}
				} else {
					s.SetBounds(0, 0, width, height);
				}
			}
		}
	}
}
