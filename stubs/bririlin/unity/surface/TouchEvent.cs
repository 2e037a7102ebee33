// Replacement for the maker's framework (bririlin.unity.surface): a touch event on a component, with the finger's position in surface units.
namespace bririlin.unity.surface
{
	public class TouchEvent
	{
		public const int TOUCH_DOWN = 0;
		public const int TOUCH_UP = 1;
		public const int TOUCH_JOINT_DOWN = 2;
		public const int TOUCH_JOINT_UP = 3;
		public const int TOUCH_SLIDE = 4;
		public const int TOUCH_CLICK = 5;

		public TouchComponent component;
		public int type;
		public int x;
		public int y;
		// 0 the first finger, 1 a second finger on the same area (a pinch).
		public int pointer;

		public TouchEvent(TouchComponent component, int type, int x, int y)
		{
			this.component = component;
			this.type = type;
			this.x = x;
			this.y = y;
		}
	}
}
