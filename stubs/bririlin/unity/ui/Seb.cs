// Replacement for the maker's framework (bririlin.unity.ui): a sprite set of placeholder frames whose current frame advances with Frame().
namespace bririlin.unity.ui
{
	public class Seb
	{
		public const int FRAMES = 8;

		// Seb 2 (the build-mode shortcut buttons of the game pack) has one frame a button, of the
		// sizes Shortcut.Textures gives them.
		private static readonly int[][] SIZES_2 = { new int[] { 90, 90 }, new int[] { 132, 90 }, new int[] { 90, 90 } };

		private readonly ResourceManager manager_;
		private readonly int image_;
		private int curFrame_;

		public Seb(ResourceManager manager, int image)
		{
			manager_ = manager;
			image_ = image;
		}

		public ResourceManager GetManager()
		{
			return manager_;
		}

		public int GetMaxFrame()
		{
			return image_ == 2 ? SIZES_2.Length : FRAMES;
		}

		public int GetLayersNum()
		{
			return 1;
		}

		public int GetCurFrame()
		{
			return curFrame_;
		}

		public void SetCurFrame(int frame)
		{
			curFrame_ = frame;
		}

		// Advances one frame, looping; true when the loop wraps.
		public bool Frame()
		{
			curFrame_ = (curFrame_ + 1) % FRAMES;
			return curFrame_ == 0;
		}

		// { flags, image, source x, source y, width, height, offset x, offset y }
		public int[] GetSprite(int frame, int layer)
		{
			int s = Image.PLACEHOLDER_SIZE;
			if (image_ == 2 && frame < SIZES_2.Length) {
				return new int[] { 0, image_, 0, 0, SIZES_2[frame][0], SIZES_2[frame][1], 0, 0 };
			}
			return new int[] { 0, image_, 0, 0, s, s, 0, 0 };
		}

		public object[] GetSprites(int frame)
		{
			object[] r = new object[GetLayersNum()];
			for (int i = 0; i < r.Length; i++) {
				r[i] = GetSprite(frame, i);
			}
			return r;
		}
	}
}
