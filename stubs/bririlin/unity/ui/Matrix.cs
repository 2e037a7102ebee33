// Replacement for the maker's framework (bririlin.unity.ui): a 2D transform (rotation about a point) for Graphics.PushMatrix.
namespace bririlin.unity.ui
{
	public class Matrix
	{
		public float degree_;
		public float centerX_;
		public float centerY_;

		public void SetRotate(float degree, float cx, float cy)
		{
			degree_ = degree;
			centerX_ = cx;
			centerY_ = cy;
		}
	}
}
