// Replacement for the maker's framework (bririlin.unity.surface): a touch area registered while a frame draws.
namespace bririlin.unity.surface
{
	public class TouchComponent
	{
		public int id;
		public int x;
		public int y;
		public int w;
		public int h;
		public int value;
		public TouchOption option;
		public int paintX = int.MaxValue;
		public int paintY = int.MaxValue;

		public TouchComponent(int id, int x, int y, int w, int h, int value, TouchOption option)
		{
			this.id = id;
			this.x = x;
			this.y = y;
			this.w = w;
			this.h = h;
			this.value = value;
			this.option = option ?? TouchOption.Create();
		}

		public void SetPaint(int px, int py)
		{
			paintX = px;
			paintY = py;
		}

		// Hit test in surface units, margins included.
		internal bool Contains(float px, float py)
		{
			int[] m = option.margin;
			return px >= x - m[0] && px < x + w + m[1] && py >= y - m[2] && py < y + h + m[3];
		}
	}
}
