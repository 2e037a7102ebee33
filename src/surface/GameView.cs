/*
 * Singleton surface for the game screen. It converts the surface size into design units and
 * registers touch areas, adding the Graphics origin to each. It also tracks the touched component
 * and clips drawing to the game window. Buttons registered while drawing go into nextButtons_, and
 * Draw swaps them into buttons_. A click is therefore matched against the buttons from the last
 * drawn frame, and it spawns a press effect built from that button's sprite. Every touch event is
 * finally forwarded to Shortcut.
 */
using System.Collections.Generic;
using bririlin.unity.surface;
using bririlin.unity.ui;
using main;

namespace surface {
	/// <summary>
	/// ゲーム画面のサーフェス. フォームはこの上に描かれ、タッチはトップのフォームに渡る.
	/// 座標はデザイン単位 (Graphics の原点を足したもの).
	/// </summary>
	public class GameView : SurfaceBase {

		/// <summary>
		/// Touch value for the select key; full-screen and plain touches use it by default.
		/// </summary>
		public const int VALUE_SELECT = 0x10000 | 20;

		static GameView instance_;

		// AddButton で登録したボタンの絵: 押したときのエフェクトに使う {resId, seb, frame}
		Dictionary<TouchComponent, int[]> buttons_ = new Dictionary<TouchComponent, int[]>();
		/// <summary>
		/// Filled while drawing this frame; Draw moves it into buttons_ and starts a new empty map.
		/// </summary>
		Dictionary<TouchComponent, int[]> nextButtons_ = new Dictionary<TouchComponent, int[]>();
		/// <summary>
		/// The component under the finger since the last down event; CheckMarker compares against
		/// it.
		/// </summary>
		TouchComponent pressed_;
		/// <summary>
		/// Non-null only while BeginWindow's clip is pushed; EndWindow pops it.
		/// </summary>
		Graphics window_;

		public static GameView GetInstance() {
			if (instance_ == null) {
				instance_ = new GameView();
			}
			return instance_;
		}

		public override bool IsGameSurface() {
			return true;
		}

		public int GetGameWidth() {
			// Converts to design units with the scale as a percentage: width 800 at ratio 200
			// gives 400.
			return (int)(GetWidth() * 100 / GetScaleRatio());
		}

		public int GetGameHeight() {
			return (int)(GetHeight() * 100 / GetScaleRatio());
		}

		public static TouchComponent AddTouch(Graphics g, int id, int x, int y, int w, int h, int value) {
			return AddTouch(g, id, x, y, w, h, value, null);
		}

		public static TouchComponent AddTouch(Graphics g, int id, int x, int y, int w, int h, int value, TouchOption option) {
			// A null Graphics means no origin offset.
			int ox = g == null ? 0 : g.GetOriginX();
			int oy = g == null ? 0 : g.GetOriginY();
			return GetInstance().AddTouchComponent(id, ox + x, oy + y, w, h, value, option);
		}

		/// <summary>決定キーになるタッチ.</summary>
		public static TouchComponent AddTouch(Graphics g, int id, int x, int y, int w, int h) {
			return AddTouch(g, id, x, y, w, h, VALUE_SELECT, null);
		}

		/// <summary>seb の frame の絵の範囲のタッチ.</summary>
		public static TouchComponent AddTouch(Graphics g, int id, int x, int y, Seb seb, int frame, int value, TouchOption option) {
			int[] r = AppData.GetInstance().GetBRectSeb(seb, x, y, frame);
			return AddTouch(g, id, r[0], r[1], r[2], r[3], value, option);
		}

		/// <summary>画面全体のタッチ.</summary>
		public static TouchComponent AddTouch(int id, int value) {
			GameView v = GetInstance();
			return v.AddTouchComponent(id, 0, 0, v.GetGameWidth(), v.GetGameHeight(), value, null);
		}

		/// <summary>画面全体のタッチ: 決定キーになる (option にキーがあればそのキーだけ).</summary>
		public static TouchComponent AddTouch(int id, TouchOption option = null) {
			GameView v = GetInstance();
			// When the option names keys, the value is 0, so only those keys fire.
			int value = option != null && option.keys != 0 ? 0 : VALUE_SELECT;
			return v.AddTouchComponent(id, 0, 0, v.GetGameWidth(), v.GetGameHeight(), value, option);
		}

		/// <summary>
		/// ボタンの登録. 押している間は seb の frame+pressFrame を重ねて描く. key はクリックで押されるキー (-1 でなし、id でフォームが受ける).
		/// margin は {左, 右, 上, 下}.
		/// </summary>
		public static TouchComponent AddButton(Graphics g, int id, int x, int y, int w, int h, int resId, int seb, int frame, int pressFrame, int key, int[] margin = null) {
			GameView v = GetInstance();
			ResourceManager res = AppData.GetInstance().GetResourceManager(resId);
			// The pressed overlay is drawn only while this id holds the first touch and pressFrame
			// is nonzero.
			if (res != null && v.CheckFirstTouch(id) && pressFrame != 0) {
				res.DrawSeb(g, x, y, seb, frame + pressFrame);
			}
			TouchOption op = TouchOption.Create();
			// -1 and 0 both mean no key.
			if (key != -1 && key != 0) {
				op.Keys(key);
			}
			if (margin != null && margin.Length >= 4) {
				op.Margin(margin[0], margin[1], margin[2], margin[3]);
			}
			TouchComponent c = AddTouch(g, id, x, y, w, h, 0, op);
			// Stored for the click effect, which reads it after the next Draw swap.
			v.nextButtons_[c] = new int[] { resId, seb, frame };
			return c;
		}

		/// <summary>指が今 id, value の領域に乗っているか.</summary>
		public static bool CheckMarker(int id, int value) {
			TouchComponent c = GetInstance().pressed_;
			return c != null && c.id == id && c.value == value;
		}

		public TouchEffect AddEffect(int id, int x, int y, int life, object[] arg) {
			return TouchEffectManager.GetInstance().AddEffect(this, id, x, y, life, null, arg);
		}

		/// <summary>ウィンドウ (ゲーム画面) の範囲に描画を絞る. EndWindow で外す.</summary>
		public void BeginWindow(Graphics g) {
			// A nested BeginWindow is ignored, so only one clip is pushed at a time.
			if (window_ != null) {
				return;
			}
			window_ = g;
			g.PushClip(0, 0, GetGameWidth(), GetGameHeight());
		}

		public void EndWindow() {
			if (window_ == null) {
				return;
			}
			window_.PopClip();
			window_ = null;
		}

		public override void Draw(Graphics g) {
			// Closes any open window clip before the swap and before touch effects are drawn.
			EndWindow();
			buttons_ = nextButtons_;
			nextButtons_ = new Dictionary<TouchComponent, int[]>();
			TouchEffectManager.GetInstance().Draw(g, this);
		}

		public override void RotateClear() {
			ClearTouchComponent();
			// Clears the pressed component along with the touch areas.
			pressed_ = null;
		}

		protected override void OnTouchEvent(TouchEvent e) {
			TouchComponent c = e.component;
			if (e.type == TouchEvent.TOUCH_DOWN || e.type == TouchEvent.TOUCH_JOINT_DOWN) {
				pressed_ = c;
			} else if (e.type == TouchEvent.TOUCH_UP || (e.type == TouchEvent.TOUCH_JOINT_UP && pressed_ == c)) {
				pressed_ = null;
			}
			int[] b;
			if (e.type == TouchEvent.TOUCH_CLICK && buttons_.TryGetValue(c, out b)) {
				ResourceManager res = AppData.GetInstance().GetResourceManager(b[0]);
				// The resource, sprite and image index are bounds-checked; the effect gets the
				// image plus the component size and sprite fields 2..5.
				if (res != null && b[1] < res.seb.Length && res.seb[b[1]] != null) {
					int[] sp = res.seb[b[1]].GetSprite(b[2], 0);
					if (sp != null && sp.Length > 5 && sp[1] >= 0 && sp[1] < res.img.Length) {
						AddEffect(TouchEffect.ID_BUTTON, c.x, c.y, -1, new object[] { res.img[sp[1]], new float[] { c.w, c.h, sp[2], sp[3], sp[4], sp[5] } });
					}
				}
			}
			// Every event goes on to Shortcut after local handling.
			Shortcut.OnTouchEvent(e);
		}
	}
}
