// Replacement for the maker's framework (bririlin.unity.ui): the renderer stand-in; draws no pixels, keeps the state the code reads back and records the frame's strings.
using System;
using System.Collections.Generic;

namespace bririlin.unity.ui
{
	public class Graphics
	{
		public const int LEFT = 1;
		public const int HCENTER = 2;
		public const int RIGHT = 4;
		public const int TOP = 16;
		public const int VCENTER = 32;
		public const int BOTTOM = 64;
		public const int FLIP_NONE = 0;
		public const int FLIP_HORIZONTAL = 1;
		public const int FLIP_VERTICAL = 2;

		private static bool autoTextLayout_;

		private int color_;
		private int originX_;
		private int originY_;
		private float scale_ = 100.0f;
		private int flipMode_;
		private int renderMode_;
		private int renderA_ = 255;
		private int renderB_ = 255;
		private bool glRender_;
		private bool sharpness_;
		private int[] renderRect_;
		private Font font_ = new Font();
		private readonly Stack<Font> fonts_ = new Stack<Font>();
		private readonly Stack<int[]> origins_ = new Stack<int[]>();
		private readonly Stack<float[]> clips_ = new Stack<float[]>();
		private readonly Stack<float[]> imageClips_ = new Stack<float[]>();
		private readonly Stack<Matrix> matrices_ = new Stack<Matrix>();
		private float[] clip_;
		private readonly bool record_;
		// Strings drawn since the last Reset: canvas x, canvas y, text.
		private readonly List<object[]> texts_ = new List<object[]>();

		public Graphics(bool record)
		{
			record_ = record;
		}

		public static int GetColorOfRGB(int r, int g, int b)
		{
			return ((r & 0xff) << 16) | ((g & 0xff) << 8) | (b & 0xff);
		}

		public static int GetColorOfRGB(int r, int g, int b, int a)
		{
			return ((a & 0xff) << 24) | GetColorOfRGB(r, g, b);
		}

		public static void SetAutoTextLayout(bool enable)
		{
			autoTextLayout_ = enable;
		}

		// Starts a new frame: state back to defaults and the string record emptied.
		internal void Reset()
		{
			color_ = 0;
			originX_ = originY_ = 0;
			scale_ = 100.0f;
			flipMode_ = FLIP_NONE;
			SetRenderMode();
			renderRect_ = null;
			clip_ = null;
			font_ = new Font();
			fonts_.Clear();
			origins_.Clear();
			clips_.Clear();
			imageClips_.Clear();
			matrices_.Clear();
			texts_.Clear();
		}

		internal List<object[]> GetTexts()
		{
			return texts_;
		}

		// ---- colour and modes

		public void SetColor(int color)
		{
			color_ = color;
		}

		public void SetColor(int r, int g, int b)
		{
			color_ = GetColorOfRGB(r, g, b);
		}

		public void SetColor(int r, int g, int b, int a)
		{
			color_ = GetColorOfRGB(r, g, b, a);
		}

		public int GetColor()
		{
			return color_;
		}

		public void SetRenderMode()
		{
			SetRenderMode(0, 255, 255);
		}

		public void SetRenderMode(int mode, int a)
		{
			SetRenderMode(mode, a, 255);
		}

		public void SetRenderMode(int mode, int a, int b)
		{
			renderMode_ = mode;
			renderA_ = a;
			renderB_ = b;
		}

		public void SetFlipMode(int mode)
		{
			flipMode_ = mode;
		}

		public void SetSharpnessEnable(bool enable)
		{
			sharpness_ = enable;
		}

		public void SetSharpnessEnable(bool enable, int level, int width, int height)
		{
			sharpness_ = enable;
		}

		public void BeginGLRender(bool clear)
		{
			glRender_ = true;
		}

		public void EndGLRender(bool flush)
		{
			glRender_ = false;
		}

		// ---- origin, scale, render rect

		public int GetOriginX()
		{
			return originX_;
		}

		public int GetOriginY()
		{
			return originY_;
		}

		public void SetOrigin(int x, int y)
		{
			originX_ = x;
			originY_ = y;
		}

		public void PushOrigin(int x, int y)
		{
			PushOrigin(x, y, true);
		}

		// relative adds to the current origin; otherwise the origin is set as given.
		public void PushOrigin(int x, int y, bool relative)
		{
			origins_.Push(new int[] { originX_, originY_ });
			if (relative) {
				x += originX_;
				y += originY_;
			}
			SetOrigin(x, y);
		}

		public void PopOrigin()
		{
			if (origins_.Count > 0) {
				int[] o = origins_.Pop();
				SetOrigin(o[0], o[1]);
			}
		}

		public void Scale(float percent)
		{
			scale_ = percent;
		}

		public float GetScale()
		{
			return scale_;
		}

		public void SetRenderRect(int x, int y, int w, int h)
		{
			renderRect_ = new int[] { x, y, w, h };
		}

		public void ClearRenderRect()
		{
			renderRect_ = null;
		}

		public void PushMatrix(Matrix m)
		{
			matrices_.Push(m);
		}

		public void PopMatrix()
		{
			if (matrices_.Count > 0) {
				matrices_.Pop();
			}
		}

		// ---- clips (kept in origin-translated coordinates)

		public void ClipRect(float x, float y, float w, float h)
		{
			ClipRect(x, y, w, h, false);
		}

		public void ClipRect(float x, float y, float w, float h, bool intersect)
		{
			float[] c = new float[] { x + originX_, y + originY_, w, h };
			if (intersect && clip_ != null) {
				float x0 = Math.Max(c[0], clip_[0]);
				float y0 = Math.Max(c[1], clip_[1]);
				float x1 = Math.Min(c[0] + c[2], clip_[0] + clip_[2]);
				float y1 = Math.Min(c[1] + c[3], clip_[1] + clip_[3]);
				c = new float[] { x0, y0, Math.Max(0, x1 - x0), Math.Max(0, y1 - y0) };
			}
			clip_ = c;
		}

		public void PushClip(float x, float y, float w, float h)
		{
			clips_.Push(clip_);
			ClipRect(x, y, w, h, true);
		}

		public void PopClip()
		{
			clip_ = clips_.Count > 0 ? clips_.Pop() : null;
		}

		public void ClearClip()
		{
			clip_ = null;
		}

		public void PushImageClip(float x, float y, float w, float h)
		{
			imageClips_.Push(new float[] { x + originX_, y + originY_, w, h });
		}

		public void PopImageClip()
		{
			if (imageClips_.Count > 0) {
				imageClips_.Pop();
			}
		}

		// ---- fonts

		public Font GetFont(string name = null)
		{
			return font_;
		}

		public void SetFont(Font font)
		{
			if (font != null) {
				font_ = font;
			}
		}

		public void PushFont(Font font)
		{
			fonts_.Push(font_);
			SetFont(font);
		}

		public void PushFont(int size)
		{
			Font f = new Font();
			f.SetSize(size, true);
			PushFont(f);
		}

		public void PopFont()
		{
			if (fonts_.Count > 0) {
				font_ = fonts_.Pop();
			}
		}

		// ---- shapes and images (no pixels)

		public void FillRect(float x, float y, float w, float h)
		{
		}

		public void DrawRect(float x, float y, float w, float h)
		{
		}

		public void DrawRect2(float x, float y, float w, float h)
		{
		}

		public void DrawLine(float x1, float y1, float x2, float y2, float width)
		{
		}

		public void DrawImage(Image img, float x, float y)
		{
		}

		public void DrawImage(Image img, float x, float y, int sx, int sy, int w, int h)
		{
		}

		public void DrawScaledImage(Image img, float x, float y, float w, float h, int sx, int sy, int sw, int sh)
		{
		}

		// ---- strings

		public void DrawString(string text, float x, float y)
		{
			DrawString(text, x, y, LEFT | TOP);
		}

		public void DrawString(string text, float x, float y, int anchor)
		{
			Record(text, x, y);
		}

		public void DrawString(long value, float x, float y, int anchor)
		{
			Record(value.ToString(), x, y);
		}

		// spec is a font layout "size, dx, dy[, ...]": an empty field keeps the current value.
		public void DrawString(string spec, string text, float x, float y, int anchor)
		{
			int[] s = ParseSpec(spec);
			if (s[0] > 0) {
				PushFont(s[0]);
			}
			DrawString(text, x + s[1], y + s[2], anchor);
			if (s[0] > 0) {
				PopFont();
			}
		}

		public void DrawString(string spec, string text, float x, float y)
		{
			DrawString(spec, text, x, y, LEFT | TOP);
		}

		public void DrawString2(string text, float x, float y, int anchor)
		{
			DrawString(text, x, y, anchor);
		}

		public void DrawString2(string spec, string text, float x, float y, int anchor)
		{
			DrawString(spec, text, x, y, anchor);
		}

		public void DrawStringBold(string text, float x, float y, int color)
		{
			DrawStringBold(text, x, y, color, LEFT | TOP);
		}

		public void DrawStringBold(string text, float x, float y, int color, int anchor)
		{
			int old = color_;
			color_ = color;
			DrawString(text, x, y, anchor);
			color_ = old;
		}

		public void DrawStringBold(string spec, string text, float x, float y, int color)
		{
			DrawStringBold(spec, text, x, y, color, LEFT | TOP);
		}

		public void DrawStringBold(string spec, string text, float x, float y, int color, int anchor)
		{
			int old = color_;
			color_ = color;
			DrawString(spec, text, x, y, anchor);
			color_ = old;
		}

		public void DrawStringBoldStartsWithPictgraph(string text, float x, float y, int color, int anchor)
		{
			DrawStringBold(text, x, y, color, anchor);
		}

		public void DrawText(string text, float x, float y, float width, int anchor)
		{
			if ((anchor & HCENTER) != 0) {
				x += width / 2;
			} else if ((anchor & RIGHT) != 0) {
				x += width;
			}
			DrawString(text, x, y, anchor);
		}

		private static int[] ParseSpec(string spec)
		{
			int[] r = new int[3];
			string[] parts = (spec ?? "").Split(',');
			for (int i = 0; i < parts.Length && i < 3; i++) {
				int v;
				if (int.TryParse(parts[i].Trim(), out v)) {
					r[i] = v;
				}
			}
			return r;
		}

		// Stand-in only: text drawn as images (number images) noted for `screen`.
		public void RecordString(string text, float x, float y)
		{
			Record(text, x, y);
		}

		// Canvas position of a point: origin, then scale, then the render rect.
		private void Record(string text, float x, float y)
		{
			if (!record_ || text == null) {
				return;
			}
			float cx = (x + originX_) * scale_ / 100.0f;
			float cy = (y + originY_) * scale_ / 100.0f;
			if (renderRect_ != null) {
				cx += renderRect_[0];
				cy += renderRect_[1];
			}
			texts_.Add(new object[] { (int)Math.Round(cx), (int)Math.Round(cy), text });
		}
	}
}
