// Replacement for the maker's framework (bririlin.unity.ui): the list of texture atlases built so far (none: packs are placeholders).
using System.Collections.Generic;

namespace bririlin.unity.ui
{
	public class ImageAtlasManager
	{
		private static ImageAtlasManager instance_;
		private readonly List<ImageAtlas> atlases_ = new List<ImageAtlas>();

		public static ImageAtlasManager GetInstance()
		{
			if (instance_ == null) {
				instance_ = new ImageAtlasManager();
			}
			return instance_;
		}

		public int GetAtlasCount()
		{
			return atlases_.Count;
		}

		public ImageAtlas GetAtlas(int index)
		{
			return atlases_[index];
		}
	}
}
