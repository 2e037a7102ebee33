/*
 * Maintains the shared stack of on-screen notifications. CreatePopup appends entries, Update ages
 * and expires them each tick, and Draw stacks them upward from a baseline with the newest at the
 * bottom. At most MAX entries are kept, with the oldest dropped first, and a persistent entry is
 * never duplicated for the same text.
 */
using bririlin.unity.ui;
using java.util;
using form;
using main;

namespace game {
	/// <summary>ゲーム画面の通知の列. 新しいものほど下に出て、古いものから消える.</summary>
	public class PopupSystem {

		public const int MAX = 8;
		public const int HEIGHT = 24;

		static PopupSystem instance_ = new PopupSystem();

		Vector<Popup> popups_ = new Vector<Popup>();

		public static PopupSystem GetInstance() {
			return instance_;
		}

		public Popup CreatePopup(Popup.Type type, int icon, string text, bool infinity = false, string arg = "", params object[] args) {
			// 同じ文の常駐通知は重ねない
			foreach (Popup p in popups_) {
				if (p.infinity_ && p.text_ == text) {
					return p;
				}
			}
			// A research-found popup with empty text falls back to the default message.
			if (type == Popup.Type.NewFindResearch && string.IsNullOrEmpty(text)) {
				text = "新しい研究が見つかりました";
			}
			Popup popup = new Popup(type, icon, text, infinity, arg, args);
			popups_.Add(popup);
			// Trimming from index 0 drops the oldest entries first, and persistent ones are
			// removed here as well.
			while (popups_.Size() > MAX) {
				popups_.RemoveElementAt(0);
			}
			return popup;
		}

		public void RemovePopup(string text) {
			for (int i = popups_.Size() - 1; i >= 0; i--) {
				if (popups_.ElementAt(i).text_ == text) {
					popups_.RemoveElementAt(i);
				}
			}
		}

		public void RemoveAllInfinityPopups() {
			for (int i = popups_.Size() - 1; i >= 0; i--) {
				if (popups_.ElementAt(i).infinity_) {
					popups_.RemoveElementAt(i);
				}
			}
		}

		public void RemoveAllPopups() {
			popups_.RemoveAllElements();
		}

		public int GetPopupsNum() {
			return popups_.Size();
		}

		public void Update() {
			for (int i = popups_.Size() - 1; i >= 0; i--) {
				Popup p = popups_.ElementAt(i);
				p.frame_++;
				if (p.IsEnd()) {
					popups_.RemoveElementAt(i);
				}
			}
		}

		/// <summary>y: 一番下の通知の下端.</summary>
		public void Draw(Graphics g, int y) {
			AppData apdat = AppData.GetInstance();
			// Centers a 240-wide band on the game width; the panel starts 4 pixels into it and is
			// 232 wide.
			int x = (surface.GameView.GetInstance().GetGameWidth() - 240) / 2 + 4;
			g.PushFont(10);
			for (int i = popups_.Size() - 1, n = 0; i >= 0; i--, n++) {
				Popup p = popups_.ElementAt(i);
				int py = y - (n + 1) * HEIGHT;
				// Alpha stays at 200 until the last 20 frames of life, then falls by 10 per frame;
				// at frame 175 it is 50.
				int alpha = p.infinity_ ? 200 : System.Math.Min(200, (Popup.LIFE - p.frame_) * 10);
				g.SetColor(MyFormBase.Color(37, 35, 54, alpha));
				g.FillRect(x, py, 232, HEIGHT - 2);
				int tx = x + 6;
				// A character portrait is drawn only for mail popups whose icon is a valid
				// character index, and it shifts the text 18 pixels to the right.
				if (p.type_ == Popup.Type.Mail && p.icon_ >= 0 && p.icon_ < apdat.characters_.Length) {
					g.ClipRect(x + 1, py + 1, 20, HEIGHT - 4, true);
					apdat.DrawHuman(g, x + 11, py + 26, 1, p.frame_, apdat.characters_[p.icon_], 100, -1);
					g.PopClip();
					tx += 18;
				}
				g.SetColor(AppData.ColorWhite);
				g.DrawString(MyFormBase.LT(p.text_, p.arg_), tx, py + (HEIGHT - 2) / 2, Graphics.VCENTER);
			}
			g.PopFont();
		}
	}
}
