// Replacement for the maker's framework (bririlin.unity.surface): the canvas's surfaces: their layout, drawing each frame, and the touches the host feeds (down, held, slide, up, click).
using System.Collections.Generic;
using bririlin.unity.form;
using bririlin.unity.ui;

namespace bririlin.unity.surface
{
	public class SurfaceManagerBase
	{
		private readonly List<SurfaceBase> surfaces_ = new List<SurfaceBase>();
		private int width_ = -1;
		private int height_ = -1;
		// The finger: the surface and area it went down on, the area it is over now.
		private bool touching_;
		private SurfaceBase downSurface_;
		private TouchComponent down_;
		private SurfaceBase overSurface_;
		private TouchComponent over_;
		// A list area under the finger's first point: a slide past SCROLL_SLOP pixels scrolls it.
		private const int SCROLL_SLOP = 8;
		private TouchComponent scrollArea_;
		private int downY_;
		// A finger held still on the game surface this many frames is the long press, key bit 25.
		private const int LONG_PRESS_FRAMES = 30;
		private const int KEY_LONG_PRESS = 1 << 25;
		private int heldFrames_;

		// A new manager becomes the canvas's.
		public SurfaceManagerBase()
		{
			Canvas.GetInstance().SetSurfaceManager(this);
		}

		public void AddSurface(SurfaceBase surface)
		{
			surfaces_.Add(surface);
			Layout(Canvas.GetInstance().GetWidth(), Canvas.GetInstance().GetHeight());
		}

		public List<SurfaceBase> GetSurfaces()
		{
			return surfaces_;
		}

		public void CheckScreenRotation()
		{
			CheckScreenRotation(false);
		}

		// Lays the surfaces out again when the canvas size changed (or always with force).
		public virtual void CheckScreenRotation(bool force)
		{
			Canvas cv = Canvas.GetInstance();
			if (force || cv.GetWidth() != width_ || cv.GetHeight() != height_) {
				width_ = cv.GetWidth();
				height_ = cv.GetHeight();
				foreach (SurfaceBase s in surfaces_) {
					s.RotateClear();
				}
				Layout(width_, height_);
			}
		}

		// Every surface covers the whole canvas unless a subclass lays them out otherwise.
		protected virtual void Layout(int width, int height)
		{
			foreach (SurfaceBase s in surfaces_) {
				s.SetBounds(0, 0, width, height);
			}
		}

		// Each surface registers its touch areas anew; the game surface shows the forms first.
		internal void Draw(Graphics g, FormManagerBase forms)
		{
			foreach (SurfaceBase s in surfaces_) {
				s.BeginTouchFrame();
				try {
					if (s.IsGameSurface()) {
						g.SetRenderRect(s.GetX(), s.GetY(), s.GetWidth(), s.GetHeight());
						g.Scale(s.GetScaleRatio());
						g.SetOrigin(0, 0);
						forms.DrawForms(g, s);
					}
					g.Scale(100);
					g.ClearRenderRect();
					g.SetOrigin(0, 0);
					s.Draw(g);
				} finally {
					s.EndTouchFrame();
					g.Scale(100);
					g.ClearRenderRect();
					g.SetOrigin(0, 0);
				}
			}
		}

		private SurfaceBase HitTest(int px, int py, out TouchComponent c)
		{
			for (int i = surfaces_.Count - 1; i >= 0; i--) {
				c = surfaces_[i].HitTest(px, py);
				if (c != null) {
					return surfaces_[i];
				}
			}
			c = null;
			return null;
		}

		private static void Send(SurfaceBase s, TouchComponent c, int type, int px, int py, int pointer = 0)
		{
			TouchEvent e = new TouchEvent(c, type, (int)s.ToSurfaceX(px), (int)s.ToSurfaceY(py));
			e.pointer = pointer;
			s.Dispatch(e);
		}

		// ---- touches in canvas pixels, fed by the host

		public void TouchDown(int px, int py)
		{
			touching_ = true;
			downSurface_ = HitTest(px, py, out down_);
			overSurface_ = downSurface_;
			over_ = down_;
			downY_ = py;
			heldFrames_ = 0;
			scrollArea_ = downSurface_ != null && down_.option.drag == null ? downSurface_.HitScrollArea(px, py) : null;
			if (down_ != null) {
				downSurface_.firstTouchId_ = down_.id;
				Send(downSurface_, down_, TouchEvent.TOUCH_DOWN, px, py);
			}
		}

		// Called each frame the finger stays down: a drag area gets a slide; otherwise the area
		// under the finger gets a joint-down, and one it slid off a joint-up.
		public void TouchMove(int px, int py)
		{
			if (!touching_) {
				return;
			}
			TouchComponent c;
			SurfaceBase s = HitTest(px, py, out c);
			if (scrollArea_ != null && down_ != scrollArea_ && System.Math.Abs(py - downY_) >= SCROLL_SLOP) {
				if (over_ != null) {
					Send(overSurface_, over_, TouchEvent.TOUCH_JOINT_UP, px, py);
				}
				down_ = scrollArea_;
				over_ = null;
				Send(downSurface_, down_, TouchEvent.TOUCH_DOWN, px, downY_);
			}
			if (down_ != null && (down_.option.drag != null || down_ == scrollArea_)) {
				Send(downSurface_, down_, TouchEvent.TOUCH_SLIDE, px, py);
				return;
			}
			if (over_ != null && (c == null || s != overSurface_ || c.id != over_.id)) {
				Send(overSurface_, over_, TouchEvent.TOUCH_JOINT_UP, px, py);
			}
			overSurface_ = s;
			over_ = c;
			if (c != null) {
				Send(s, c, TouchEvent.TOUCH_JOINT_DOWN, px, py);
			}
			if (c != null && down_ != null && c.id == down_.id && s.IsGameSurface() && ++heldFrames_ == LONG_PRESS_FRAMES) {
				Canvas.GetInstance().KeyDown(KEY_LONG_PRESS, false);
			}
		}

		// Up goes to the area touched first; a click follows when the finger is still on it.
		public void TouchUp(int px, int py)
		{
			if (!touching_) {
				return;
			}
			touching_ = false;
			if (down_ == null) {
				return;
			}
			TouchComponent c;
			SurfaceBase s = HitTest(px, py, out c);
			downSurface_.firstTouchId_ = -1;
			Send(downSurface_, down_, TouchEvent.TOUCH_UP, px, py);
			if (heldFrames_ >= LONG_PRESS_FRAMES) {
				Canvas.GetInstance().KeyUp(KEY_LONG_PRESS);
			} else if (c != null && s == downSurface_ && c.id == down_.id) {
				Send(s, c, TouchEvent.TOUCH_CLICK, px, py);
			}
			down_ = null;
			over_ = null;
		}

		// A second finger while the first is down on a drag area: its down, slides and up go to
		// that area with pointer 1, and are not applied as values.
		public void SecondTouch(int type, int px, int py)
		{
			if (touching_ && down_ != null && down_.option.drag != null) {
				Send(downSurface_, down_, type, px, py, 1);
			}
		}
	}
}
