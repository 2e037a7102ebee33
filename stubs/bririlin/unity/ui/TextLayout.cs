// Replacement for the maker's framework (bririlin.unity.ui): wrapped text shown progressively (Frame/IsEnd/Reset), with registered pictographs.
using System.Collections.Generic;

namespace bririlin.unity.ui
{
	public class TextLayout
	{
		private static readonly Dictionary<string, object[]> pictographs_ = new Dictionary<string, object[]>();
		private static bool renderRectVisible_;

		private string text_ = "";
		private int anchor_ = Graphics.LEFT | Graphics.TOP;
		private int width_ = 240;
		private int height_ = 320;
		private int fontSize_ = 12;
		private int lineSpace_;
		private int speed_ = 100;
		private int color_;
		private float graphicsScale_ = 100.0f;
		// Characters shown so far, in hundredths.
		private int shown_;
		private readonly bool progressive_;

		public TextLayout() : this(true, true)
		{
		}

		public TextLayout(bool progressive, bool pictograph)
		{
			progressive_ = progressive;
		}

		public static void AddPictograph(string key, Seb seb, int frame, int a, int b, int c, int d)
		{
			pictographs_[key] = new object[] { seb, frame, a, b, c, d };
		}

		public static void SetRenderRectVisible(bool visible)
		{
			renderRectVisible_ = visible;
		}

		public static bool GetRenderRectVisible()
		{
			return renderRectVisible_;
		}

		public static void Draw(Graphics g, string text, float x, float y, float w, float h, int color, int lineSpace, int anchor)
		{
			TextLayout t = new TextLayout(false, true);
			t.SetSize((int)w, (int)h);
			t.SetFontSize(g.GetFont(null).GetSize());
			t.SetLineSpace(lineSpace);
			t.SetColor(color);
			t.SetAnchor(anchor);
			t.SetText(text);
			t.Draw(g, x, y);
		}

		public void SetAnchor(int anchor) { anchor_ = anchor; }
		public void SetSize(int w, int h) { width_ = w; height_ = h; }
		public void SetFontSize(int size) { fontSize_ = size; }
		public void SetLineSpace(int space) { lineSpace_ = space; }
		public void SetSpeed(int speed) { speed_ = speed; }
		public void SetColor(int color) { color_ = color; }
		public void SetGraphicsScale(float scale) { graphicsScale_ = scale; }

		public void SetText(string text)
		{
			text_ = text ?? "";
			Reset();
		}

		public void Reset()
		{
			shown_ = progressive_ ? 0 : text_.Length * 100;
		}

		// SetSpeed(400) shows four characters a frame.
		public void Frame()
		{
			if (!IsEnd()) {
				shown_ += speed_;
			}
		}

		public void Flush()
		{
			shown_ = text_.Length * 100;
		}

		public bool IsEnd()
		{
			return shown_ >= text_.Length * 100;
		}

		public int GetHeight()
		{
			return Lines(text_).Count * (fontSize_ + lineSpace_);
		}

		public void Draw(Graphics g, float x, float y)
		{
			Draw(g, x, y, 0);
		}

		// scrollY shifts the text up; lines outside the box are not drawn.
		public void Draw(Graphics g, float x, float y, int scrollY)
		{
			int n = System.Math.Min(text_.Length, shown_ / 100);
			List<string> lines = Lines(text_.Substring(0, n));
			int step = fontSize_ + lineSpace_;
			float top = y;
			if ((anchor_ & Graphics.VCENTER) != 0) {
				top = y + (height_ - lines.Count * step) / 2;
			}
			g.PushFont(fontSize_);
			int old = g.GetColor();
			g.SetColor(color_);
			for (int i = 0; i < lines.Count; i++) {
				float ly = top + i * step - scrollY;
				if (ly < y - step || ly > y + height_) {
					continue;
				}
				float lx = x;
				if ((anchor_ & Graphics.HCENTER) != 0) {
					lx = x + width_ / 2;
				}
				g.DrawString(lines[i], lx, ly, (anchor_ & Graphics.HCENTER) | Graphics.TOP);
			}
			g.SetColor(old);
			g.PopFont();
		}

		// Splits at newlines and wraps at the box width.
		private List<string> Lines(string text)
		{
			List<string> lines = new List<string>();
			Font f = new Font();
			f.SetSize(fontSize_, true);
			foreach (string para in text.Split('\n')) {
				string cur = "";
				foreach (char c in para) {
					if (cur.Length > 0 && f.StringWidth(cur + c) > width_) {
						lines.Add(cur);
						cur = "";
					}
					cur += c;
				}
				lines.Add(cur);
			}
			return lines;
		}
	}
}
