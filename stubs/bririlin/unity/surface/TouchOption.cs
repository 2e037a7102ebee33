// Replacement for the maker's framework (bririlin.unity.surface): options of a touch area (margins, flags, extra values and keys, drag areas).
namespace bririlin.unity.surface
{
	public class TouchOption
	{
		public const int OPTION_JOINT_UP = 0x10000;
		public const int OPTION_SCREEN_OVERLAP = 0x20000;

		public int flag;
		public int[] args;
		public int[] margin = new int[4];
		public int keys;
		public int[] extendValues = new int[0];
		// { x, y, w, h, x steps, y steps } in surface units, or { x unit, y unit } for a free drag.
		public int[] drag;

		public static TouchOption Create(params int[] args)
		{
			TouchOption o = new TouchOption();
			o.args = args;
			return o;
		}

		public static TouchOption Drag(params int[] drag)
		{
			TouchOption o = new TouchOption();
			o.drag = drag;
			return o;
		}

		public TouchOption Flag(int f)
		{
			flag = f;
			return this;
		}

		public TouchOption Margin(int left, int right, int top, int bottom)
		{
			margin = new int[] { left, right, top, bottom };
			return this;
		}

		public TouchOption Keys(int mask)
		{
			keys = mask;
			return this;
		}

		public TouchOption ExtendValues(params int[] values)
		{
			extendValues = values;
			return this;
		}
	}
}
