// Stand-in for the Unity engine: holds the program's Main, the host loop that runs the game's behaviour frame by frame and reads commands from standard input.
using System;
using System.Collections.Generic;
using System.Reflection;
using bririlin.unity.form;
using bririlin.unity.surface;
using bririlin.unity.ui;

namespace UnityEngine
{
	public static class Host
	{
		private const BindingFlags ANY = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
		private const int DRAG_STEPS = 8;

		private static readonly Dictionary<string, int> KEYS = new Dictionary<string, int> {
			{ "select", 1 << 20 }, { "left", 1 << 16 }, { "up", 1 << 17 }, { "right", 1 << 18 }, { "down", 1 << 19 },
			{ "soft1", 1 << 21 }, { "soft2", 1 << 22 }, { "soft3", 1 << 23 }, { "soft4", 1 << 24 },
			{ "star", 0x400 }, { "pound", 0x800 },
		};

		private static object game_;
		private static MethodInfo update_;
		private static bool ended_;
		private static bool touching_;
		private static int touchX_;
		private static int touchY_;

		public static void Main(string[] args)
		{
			for (int i = 0; i <= 9; i++) {
				KEYS[i.ToString()] = 1 << i;
			}
			IApplication.GetCurrentApp();
			Start();
			string line;
			while (!ended_ && (line = Console.In.ReadLine()) != null) {
				int hash = line.IndexOf('#');
				if (hash >= 0) {
					line = line.Substring(0, hash);
				}
				string[] w = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
				if (w.Length > 0) {
					Command(w);
				}
			}
			Console.Out.Flush();
			Environment.Exit(0);
		}

		// The game's start: the one non-abstract MonoBehaviour subclass outside the stand-ins.
		private static void Start()
		{
			foreach (Type t in Assembly.GetExecutingAssembly().GetTypes()) {
				if (t.IsSubclassOf(typeof(MonoBehaviour)) && !t.IsAbstract && !(t.Namespace ?? "").StartsWith("Unity")) {
					// Unity calls Start and Update on every enabled MonoBehaviour attached to an
					// active GameObject, but this host creates only the first matching type in the
					// assembly's type order. It builds that instance with no GameObject and drives
					// only that one.
					game_ = Activator.CreateInstance(t, true);
					update_ = t.GetMethod("Update", ANY, null, Type.EmptyTypes, null);
					MethodInfo start = t.GetMethod("Start", ANY, null, Type.EmptyTypes, null);
					if (start != null) {
						Run(start);
					}
					return;
				}
			}
		}

		// Exceptions are logged and the loop goes on, as in the engine.
		private static void Run(MethodInfo m)
		{
			try {
				m.Invoke(game_, null);
			} catch (TargetInvocationException e) {
				Console.Error.WriteLine(e.InnerException);
			}
		}

		private static void Command(string[] w)
		{
			Canvas cv = Canvas.GetInstance();
			switch (w[0]) {
			case "frames":
				Frames(int.Parse(w[1]));
				break;
			case "key":
				cv.KeyClick(Key(w[1]));
				Frames(1);
				break;
			case "hold":
				cv.KeyDown(Key(w[1]), true);
				Frames(int.Parse(w[2]));
				cv.KeyUp(Key(w[1]));
				break;
			case "tap":
				Press(int.Parse(w[1]), int.Parse(w[2]), 1);
				break;
			case "press":
				Press(int.Parse(w[1]), int.Parse(w[2]), int.Parse(w[3]));
				break;
			case "drag":
				Drag(int.Parse(w[1]), int.Parse(w[2]), int.Parse(w[3]), int.Parse(w[4]));
				break;
			case "pinch":
				Pinch(int.Parse(w[1]), int.Parse(w[2]), int.Parse(w[3]), int.Parse(w[4]));
				break;
			case "screen":
				Screen();
				break;
			case "quit":
				ended_ = true;
				break;
			default:
				Console.Error.WriteLine("unknown command: " + w[0]);
				break;
			}
		}

		private static int Key(string name)
		{
			int bit;
			if (!KEYS.TryGetValue(name, out bit)) {
				throw new ArgumentException("unknown key: " + name);
			}
			return bit;
		}

		// One frame: a held finger moves, keys latch, UI-thread work runs, the behaviour updates.
		// The program ends once the form stack has emptied.
		private static void Frames(int n)
		{
			for (int i = 0; i < n && !ended_; i++) {
				SurfaceManagerBase sm = Canvas.GetInstance().GetSurfaceManager();
				if (touching_ && sm != null) {
					sm.TouchMove(touchX_, touchY_);
				}
				Canvas.GetInstance().NextFrame();
				IApplication.GetCurrentApp().RunQueued();
				// Unity skips Update while a behaviour's enabled flag is false, but this loop
				// calls it every frame without reading enabled.
				if (update_ != null) {
					Run(update_);
				}
				IApplication.GetCurrentApp().RunQueued();
				if (FormManagerBase.instance_ != null && FormManagerBase.instance_.GetFormsNum() == 0) {
					ended_ = true;
				}
			}
		}

		private static void Down(int x, int y)
		{
			SurfaceManagerBase sm = Canvas.GetInstance().GetSurfaceManager();
			touching_ = true;
			touchX_ = x;
			touchY_ = y;
			if (sm != null) {
				sm.TouchDown(x, y);
			}
		}

		private static void Up()
		{
			SurfaceManagerBase sm = Canvas.GetInstance().GetSurfaceManager();
			touching_ = false;
			if (sm != null) {
				sm.TouchUp(touchX_, touchY_);
			}
			Frames(1);
		}

		// Down, held for n frames, then up (a click when still on the area).
		private static void Press(int x, int y, int n)
		{
			Down(x, y);
			Frames(n);
			Up();
		}

		private static void Drag(int x1, int y1, int x2, int y2)
		{
			Down(x1, y1);
			Frames(1);
			for (int i = 1; i <= DRAG_STEPS; i++) {
				touchX_ = x1 + (x2 - x1) * i / DRAG_STEPS;
				touchY_ = y1 + (y2 - y1) * i / DRAG_STEPS;
				Frames(1);
			}
			Up();
		}

		// Two fingers on a line through (x, y), spread from d1 to d2 apart, then lifted.
		private static void Pinch(int x, int y, int d1, int d2)
		{
			SurfaceManagerBase sm = Canvas.GetInstance().GetSurfaceManager();
			Down(x - d1 / 2, y);
			sm.SecondTouch(TouchEvent.TOUCH_DOWN, x + d1 / 2, y);
			for (int i = 1; i <= DRAG_STEPS; i++) {
				int d = d1 + (d2 - d1) * i / DRAG_STEPS;
				touchX_ = x - d / 2;
				sm.SecondTouch(TouchEvent.TOUCH_SLIDE, x + d / 2, y);
				Frames(1);
			}
			sm.SecondTouch(TouchEvent.TOUCH_UP, x + d2 / 2, y);
			Up();
		}

		// The top form, the strings of the last frame and the touch areas, in canvas pixels.
		private static void Screen()
		{
			FormBase top = FormManagerBase.instance_ != null ? FormManagerBase.instance_.GetTopForm() : null;
			if (top != null) {
				Console.WriteLine("form " + top.GetType().Name + " " + top.GetId());
			}
			foreach (object[] t in Canvas.GetInstance().GetGraphics().GetTexts()) {
				Console.WriteLine("text " + t[0] + "," + t[1] + " " + ((string)t[2]).Replace("\n", "\\n"));
			}
			SurfaceManagerBase sm = Canvas.GetInstance().GetSurfaceManager();
			if (sm != null) {
				foreach (SurfaceBase s in sm.GetSurfaces()) {
					foreach (TouchComponent c in s.GetTouchComponents()) {
						int w = (int)Math.Round(c.w * s.GetScaleRatio() / 100);
						int h = (int)Math.Round(c.h * s.GetScaleRatio() / 100);
						Console.WriteLine("touch " + s.ToCanvasX(c.x) + "," + s.ToCanvasY(c.y) + "," + w + "," + h + " " + c.value);
					}
				}
			}
			Console.Out.Flush();
		}
	}
}
