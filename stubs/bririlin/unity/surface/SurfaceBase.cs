// Replacement for the maker's framework (bririlin.unity.surface): a rectangle of the canvas that draws itself, registers touch areas while drawing and receives their touch events.
using System;
using System.Collections.Generic;
using bririlin.unity.form;
using bririlin.unity.ui;

namespace bririlin.unity.surface
{
	public class SurfaceBase
	{
		private int x_;
		private int y_;
		private int width_;
		private int height_;
		private float scaleRatio_ = 100.0f;
		// Areas of the last drawn frame (hit-tested) and of the frame being drawn.
		private List<TouchComponent> components_ = new List<TouchComponent>();
		private List<TouchComponent> pending_;
		internal int firstTouchId_ = -1;
		private int scrollStartY_;
		private int scrollStartLine_;

		public virtual bool IsGameSurface()
		{
			return false;
		}

		public virtual void Draw(Graphics g)
		{
		}

		protected virtual void OnTouchEvent(TouchEvent evt)
		{
		}

		public virtual void RotateClear()
		{
		}

		// ---- geometry: canvas pixels; ScaleRatio is pixels per 100 design units.

		public void SetBounds(int x, int y, int width, int height)
		{
			x_ = x;
			y_ = y;
			width_ = width;
			height_ = height;
		}

		public int GetX() { return x_; }
		public int GetY() { return y_; }
		public int GetWidth() { return width_; }
		public int GetHeight() { return height_; }

		public void SetScaleRatio(float percent)
		{
			scaleRatio_ = percent;
		}

		public float GetScaleRatio()
		{
			return scaleRatio_;
		}

		internal int ToCanvasX(float x) { return x_ + (int)Math.Round(x * scaleRatio_ / 100.0f); }
		internal int ToCanvasY(float y) { return y_ + (int)Math.Round(y * scaleRatio_ / 100.0f); }
		internal float ToSurfaceX(int px) { return (px - x_) * 100.0f / scaleRatio_; }
		internal float ToSurfaceY(int py) { return (py - y_) * 100.0f / scaleRatio_; }

		// ---- touch areas

		// Coordinates in design units, the Graphics origin already added.
		public TouchComponent AddTouchComponent(int id, int x, int y, int w, int h, int value, TouchOption option)
		{
			TouchComponent c = new TouchComponent(id, x, y, w, h, value, option);
			(pending_ ?? components_).Add(c);
			return c;
		}

		public void ClearTouchComponent()
		{
			components_.Clear();
			if (pending_ != null) {
				pending_.Clear();
			}
		}

		// True while the finger that went down on component id is still down.
		public bool CheckFirstTouch(int id)
		{
			return firstTouchId_ == id;
		}

		internal List<TouchComponent> GetTouchComponents()
		{
			return components_;
		}

		internal void BeginTouchFrame()
		{
			pending_ = new List<TouchComponent>();
		}

		internal void EndTouchFrame()
		{
			components_ = pending_;
			pending_ = null;
		}

		// The topmost list area (option flag 512) under the canvas point, under any items on it.
		internal TouchComponent HitScrollArea(int px, int py)
		{
			for (int i = components_.Count - 1; i >= 0; i--) {
				if ((components_[i].option.flag & 512) != 0 && components_[i].Contains(ToSurfaceX(px), ToSurfaceY(py))) {
					return components_[i];
				}
			}
			return null;
		}

		// The topmost (last registered) area under the canvas point.
		internal TouchComponent HitTest(int px, int py)
		{
			float sx = ToSurfaceX(px);
			float sy = ToSurfaceY(py);
			for (int i = components_.Count - 1; i >= 0; i--) {
				if (components_[i].Contains(sx, sy)) {
					return components_[i];
				}
			}
			return null;
		}

		// The surface's own handler, then for the game surface the top form's; unless the form
		// declines, the values are applied: a click sends the value, its extra values and keys;
		// a press or slide on a drag or scroll area sets the value from the finger's position
		// (a click there sends only the extra values and keys).
		internal void Dispatch(TouchEvent e)
		{
			OnTouchEvent(e);
			if (!IsGameSurface()) {
				return;
			}
			FormBase form = FormManagerBase.instance_ != null ? FormManagerBase.instance_.GetTopForm() : null;
			if (form == null || !form.OnTouchEvent(e) || e.pointer != 0) {
				return;
			}
			TouchComponent c = e.component;
			TouchOption o = c.option;
			if (e.type == TouchEvent.TOUCH_CLICK) {
				// A drag area's value was set from the finger's position.
				if (o.drag == null) {
					ApplyValue(form, c.value);
				}
				foreach (int v in o.extendValues) {
					ApplyValue(form, v);
				}
				if (o.keys != 0) {
					Canvas.GetInstance().KeyClick(o.keys);
				}
				return;
			}
			if (e.type == TouchEvent.TOUCH_UP || e.type == TouchEvent.TOUCH_JOINT_UP || c.value == 0) {
				return;
			}
			if (o.drag != null && o.drag.Length >= 6) {
				int[] d = o.drag;
				int pos = d[4] > 0 ? Step(e.x - d[0], d[2], d[4]) : Step(e.y - d[1], d[3], d[5]);
				form.SetTouchValue(c.value, pos);
			} else if (o.args != null && o.args.Length == 3 && (o.flag & 512) != 0) {
				// A list's area: the list follows the finger, a line per row's height.
				if (e.type == TouchEvent.TOUCH_DOWN) {
					scrollStartY_ = e.y;
					scrollStartLine_ = form.GetTouchValue(c.value, 0);
				} else {
					int line = scrollStartLine_ + (scrollStartY_ - e.y) * Math.Max(1, o.args[1]) / Math.Max(1, c.h);
					form.SetTouchValue(c.value, Math.Max(0, Math.Min(o.args[0] - 1, line)));
				}
			} else if (o.args != null && o.args.Length == 3 && (o.flag & 2) != 0) {
				form.SetTouchValue(c.value, Step(e.y - c.y, c.h, Math.Max(1, o.args[0] - o.args[1] + 1)));
			}
		}

		private static int Step(int offset, int length, int steps)
		{
			if (length <= 0 || steps <= 0) {
				return 0;
			}
			return Math.Max(0, Math.Min(steps - 1, offset * steps / length));
		}

		// 65536|n presses key bit 1<<n; any other non-zero value goes to the form with its low
		// 16 bits as the value.
		private static void ApplyValue(FormBase form, int value)
		{
			if (value == 0) {
				return;
			}
			if ((value & unchecked((int)0xffff0000)) == 0x10000 && (value & 0xffff) < 32) {
				Canvas.GetInstance().KeyClick(1 << (value & 0xffff));
			} else {
				form.SetTouchValue(value, value & 0xffff);
			}
		}
	}
}
