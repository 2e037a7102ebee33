// Replacement for the maker's framework (bririlin.unity.ui): the screen canvas; key state fed by the host, soft labels, the surface manager, and device stand-ins.
using System;
using bririlin.unity.surface;

namespace bririlin.unity.ui
{
	public class Canvas
	{
		private static Canvas instance_;

		private int held_;
		private int clicks_;
		private int prev_;
		private int state_;
		private int pulse_;
		private int repeat_;
		private readonly int[] heldFrames_ = new int[32];
		private int repeatInterval_ = 10;
		private int doubleInterval_ = 4;
		private readonly string[] labels_ = new string[4];
		private readonly string[] shownLabels_ = new string[4];
		private bool linearFilter_;
		private SurfaceManagerBase surfaceManager_;
		private readonly Graphics graphics_ = new Graphics(true);

		public static Canvas GetInstance()
		{
			if (instance_ == null) {
				instance_ = new Canvas();
			}
			return instance_;
		}

		// ---- device stand-ins

		public static void Vibrator(int ms)
		{
			Console.WriteLine("vibrate " + ms);
		}

		public static void OpenBrowser(string url)
		{
			Console.WriteLine("browser " + url);
		}

		// ---- keys: KeyDown/KeyUp hold, KeyClick presses for one frame; NextFrame latches them.

		public void KeyDown(int mask, bool repeat)
		{
			held_ |= mask;
		}

		public void KeyUp(int mask)
		{
			held_ &= ~mask;
		}

		public void KeyClick(int mask)
		{
			clicks_ |= mask;
		}

		public void SetKeyRepeatInterval(int frames)
		{
			repeatInterval_ = frames;
		}

		public void SetKeyDoubleInterval(int frames)
		{
			doubleInterval_ = frames;
		}

		// A key repeats on the frame it is pressed, then after repeatInterval_ frames held, then
		// every doubleInterval_ frames.
		internal void NextFrame()
		{
			int cur = held_ | clicks_;
			pulse_ = (cur & ~prev_) | clicks_;
			repeat_ = 0;
			for (int i = 0; i < 32; i++) {
				int bit = 1 << i;
				if ((cur & bit) == 0) {
					heldFrames_[i] = 0;
					continue;
				}
				heldFrames_[i] = (pulse_ & bit) != 0 ? 1 : heldFrames_[i] + 1;
				int over = heldFrames_[i] - 1 - repeatInterval_;
				if (heldFrames_[i] == 1 || (over >= 0 && over % Math.Max(1, doubleInterval_) == 0)) {
					repeat_ |= bit;
				}
			}
			state_ = cur;
			prev_ = cur;
			clicks_ = 0;
		}

		public bool CheckKeyPulse(int mask)
		{
			return (pulse_ & mask) != 0;
		}

		public bool CheckKeyState(int mask)
		{
			return (state_ & mask) != 0;
		}

		public bool CheckKeyRepeat(int mask)
		{
			return (repeat_ & mask) != 0;
		}

		public int GetKeypadState()
		{
			return state_;
		}

		// ---- soft labels: null = no key, "" = key shown disabled. Set ones show after UpdateSoftLabel.

		public void SetSoftLabel(string left, string right, string third, string fourth)
		{
			labels_[0] = left;
			labels_[1] = right;
			labels_[2] = third;
			labels_[3] = fourth;
		}

		public void UpdateSoftLabel()
		{
			Array.Copy(labels_, shownLabels_, labels_.Length);
		}

		public string GetSoftLabel(int index)
		{
			return shownLabels_[index];
		}

		public string GetSoftLabelL()
		{
			return shownLabels_[0];
		}

		public string GetSoftLabelR()
		{
			return shownLabels_[1];
		}

		// ---- screen

		public int GetWidth()
		{
			return UnityEngine.Screen.width;
		}

		public int GetHeight()
		{
			return UnityEngine.Screen.height;
		}

		public Graphics GetGraphics()
		{
			return graphics_;
		}

		public bool IsLinearFilterEnable()
		{
			return linearFilter_;
		}

		public void SetLinearFilterEnable(bool enable)
		{
			linearFilter_ = enable;
		}

		public SurfaceManagerBase GetSurfaceManager()
		{
			return surfaceManager_;
		}

		public void SetSurfaceManager(SurfaceManagerBase manager)
		{
			surfaceManager_ = manager;
		}
	}
}
