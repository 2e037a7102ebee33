// Replacement for the maker's framework (bririlin.unity.ui): a packed texture atlas and its usage figures.
namespace bririlin.unity.ui
{
	public class ImageAtlas
	{
		private readonly Image image_;
		private readonly string hint_;
		// Sprites asked for, sprites placed, and pixels they fill.
		internal int spriteNum_;
		internal int spriteCount_;
		internal int pixelNum_;

		public ImageAtlas(Image image, string hint)
		{
			image_ = image;
			hint_ = hint;
		}

		public Image GetImage()
		{
			return image_;
		}

		public string GetHint()
		{
			return hint_;
		}

		public void GetAtlasInfo(out int pixelMax, out int pixelNum, out int pixelOther, out int spriteNum, out int spriteCount)
		{
			pixelMax = image_.GetWidth() * image_.GetHeight();
			pixelNum = pixelNum_;
			pixelOther = pixelMax - pixelNum_;
			spriteNum = spriteNum_;
			spriteCount = spriteCount_;
		}
	}
}
