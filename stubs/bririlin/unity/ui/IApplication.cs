// Replacement for the maker's framework (bririlin.unity.ui): the running application: UI-thread queue, orientation, viewport and scale ratio.
using System;
using System.Collections.Generic;
using System.Threading;

namespace bririlin.unity.ui
{
	public class IApplication
	{
		private static IApplication current_;

		private readonly int uiThread_;
		private readonly Queue<Action> queue_ = new Queue<Action>();
		private int orientation_ = -1;
		private int viewportW_ = 240;
		private int viewportH_ = 360;
		private int resolutionRatio_ = 100;
		private float scaleRatio_ = float.NaN;

		// The thread that creates the application is its UI thread.
		public IApplication()
		{
			uiThread_ = Thread.CurrentThread.ManagedThreadId;
			current_ = this;
		}

		public static IApplication GetCurrentApp()
		{
			if (current_ == null) {
				new IApplication();
			}
			return current_;
		}

		// On the UI thread the action runs at once; otherwise it is queued for the next frame, and
		// with wait the caller blocks until it has run.
		public void RunOnUiThread(Action action, bool wait)
		{
			if (Thread.CurrentThread.ManagedThreadId == uiThread_) {
				action();
				return;
			}
			ManualResetEventSlim done = new ManualResetEventSlim(false);
			lock (queue_) {
				queue_.Enqueue(delegate() {
					try {
						action();
					} finally {
						done.Set();
					}
				});
			}
			if (wait) {
				done.Wait();
			}
		}

		// Called by the host once a frame on the UI thread.
		internal void RunQueued()
		{
			while (true) {
				Action a;
				lock (queue_) {
					if (queue_.Count == 0) {
						return;
					}
					a = queue_.Dequeue();
				}
				a();
			}
		}

		public string GetPackageName()
		{
			return "jp.example.station";
		}

		public void SetOrientation(int orientation)
		{
			orientation_ = orientation;
		}

		// The fixed orientation, or (-1, free) the screen's own: 1 portrait, 2 landscape.
		public int GetOrientation()
		{
			if (orientation_ != -1) {
				return orientation_;
			}
			return UnityEngine.Screen.width < UnityEngine.Screen.height ? 1 : 2;
		}

		public void SetViewport(int width, int height)
		{
			viewportW_ = width;
			viewportH_ = height;
		}

		public void SetResolutionScaleRatio(int percent)
		{
			resolutionRatio_ = percent;
		}

		// Canvas pixels per 100 design units: the set ratio, or (NaN) the canvas width over the
		// viewport's (the height's when fitHeight is false and that is tighter).
		public float GetScaleRatio(bool fitWidth)
		{
			if (!float.IsNaN(scaleRatio_)) {
				return scaleRatio_;
			}
			Canvas cv = Canvas.GetInstance();
			float w = cv.GetWidth() * 100.0f / viewportW_;
			float h = cv.GetHeight() * 100.0f / viewportH_;
			return fitWidth ? w : Math.Min(w, h);
		}

		public void SetScaleRatio(float ratio)
		{
			scaleRatio_ = ratio;
		}
	}
}
