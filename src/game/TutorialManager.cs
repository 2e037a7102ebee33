using bririlin.unity.ui;
using data;
using form;
using main;

namespace game {
	/// <summary>
	/// チュートリアル. state_ 0 のものを順に出す. メニューを指すものは始まるとそのメニューに new を付け、見る (new が消える) と終わり、
	/// メニューを指さないものは SHOW_FRAMES 表示すると終わる.
	/// </summary>
	public class TutorialManager {

		public const int SHOW_FRAMES = 600;

		static TutorialManager instance_ = new TutorialManager();

		int frame_;

		public static TutorialManager GetInstance() {
			return instance_;
		}

		public TutorialData GetCurrent() {
			AppData apdat = AppData.GetInstance();
			if (apdat.tutorialData_ == null || apdat.save_ == null) {
				return null;
			}
			foreach (TutorialData t in apdat.tutorialData_) {
				if (t == null || t.state_ != 0) {
					continue;
				}
				if (t.menu_ >= 0) {
					if (!apdat.IsMenuOpen(t.menu_)) {
						return null;
					}
					if (!t.new_) {
						// 始まった手順 (new_) はメニューに new を付けて案内する
						t.new_ = true;
						apdat.OpenMenu(t.menu_, true);
					} else if (!apdat.IsSubMenuNew(t.menu_)) {
						t.state_ = 1;
						continue;
					}
				} else if (frame_ >= SHOW_FRAMES) {
					t.state_ = 1;
					frame_ = 0;
					continue;
				}
				return t;
			}
			return null;
		}

		public bool IsTutoring() {
			return GetCurrent() != null;
		}

		public int GetTargetMenu() {
			TutorialData t = GetCurrent();
			return t == null ? -1 : t.menu_;
		}

		public int GetTargetType() {
			TutorialData t = GetCurrent();
			return t == null ? -1 : t.type_;
		}

		public void Draw(Graphics g, int x, int y) {
			TutorialData t = GetCurrent();
			if (t == null) {
				return;
			}
			if (t.menu_ < 0) {
				frame_++;
			}
			Draw(g, t, x, y);
		}

		public static void Draw(Graphics g, TutorialData t, int x, int y) {
			g.SetColor(MyFormBase.Color(255, 255, 255, 230));
			g.FillRect(x, y, 220, 40);
			g.SetColor(AppData.ColorBlue);
			g.DrawRect(x, y, 220, 40);
			g.PushFont(10);
			g.SetColor(AppData.ColorBlack);
			g.DrawText(MyFormBase.LT(t.text_), x + 110, y + 20, 210, Graphics.HCENTER | Graphics.VCENTER);
			g.PopFont();
		}
	}
}
