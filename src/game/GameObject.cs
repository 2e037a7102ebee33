/*
 * Holds only public fields; it has no methods or behaviour.
 */
namespace game {
	/// <summary>演出用の動く物. 位置と速度は 4096 倍の固定小数.</summary>
	public class GameObject {
		public int x_;
		public int y_;
		public int speed_;
		public int sebLine_;
		public int sebFrame_;
	}
}
