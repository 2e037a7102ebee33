/*
 * Keeps a shared list of confetti particles: Emit adds them, and Draw both moves and renders them
 * each frame, so particles advance only while Draw is being called.
 */
using bririlin.unity.ui;
using java.util;
using main;

namespace game {
	/// <summary>画面上の紙吹雪. 座標はゲーム画面のデザイン単位 (100 倍の固定小数で持つ).</summary>
	public class ParticleSystem {

		static ParticleSystem instance_ = new ParticleSystem();

		// {x, y, vx, vy, color, life}
		Vector<int[]> particles_ = new Vector<int[]>();

		public static ParticleSystem GetInstance() {
			return instance_;
		}

		public void Emit(int x, int y, int num) {
			for (int i = 0; i < num; i++) {
				int color = Graphics.GetColorOfRGB(AppData.Random(256), AppData.Random(256), AppData.Random(256));
				// Each particle stores its position scaled by 100, a random velocity, a random
				// color and a random life in frames.
				particles_.Add(new int[] { x * 100, y * 100, AppData.Random(400) - 200, -AppData.Random(400) - 100, color, 60 + AppData.Random(60) });
			}
		}

		public void Clear() {
			particles_.RemoveAllElements();
		}

		public int GetParticlesNum() {
			return particles_.Size();
		}

		/// <summary>動かしてから描く. 寿命の尽きたものは消える.</summary>
		public void Draw(Graphics g) {
			// Iterating backwards lets RemoveElementAt drop expired particles without skipping the
			// next one.
			for (int i = particles_.Size() - 1; i >= 0; i--) {
				int[] p = particles_.ElementAt(i);
				p[0] += p[2];
				p[1] += p[3];
				// Gravity adds 10 to vy every frame, which is 0.1 pixel per frame per frame in
				// screen units.
				p[3] += 10;
				if (--p[5] <= 0) {
					particles_.RemoveElementAt(i);
					continue;
				}
				g.SetColor(p[4]);
				g.FillRect(p[0] / 100, p[1] / 100, 3, 3);
			}
		}
	}
}
