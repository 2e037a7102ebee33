// Replacement for the maker's framework (bririlin.unity.ui): a blank placeholder image of its size.
namespace bririlin.unity.ui
{
	public class Image
	{
		public enum Format { Default, RGB24, ARGB32 }
		public enum Filter { Default, Point, Bilinear }

		public const int PLACEHOLDER_SIZE = 32;
		private static int validateFrames_;

		private int width_;
		private int height_;

		private Image(int width, int height)
		{
			width_ = width;
			height_ = height;
		}

		public static Image CreateImage(int width, int height, Format format, Filter filter)
		{
			return new Image(width, height);
		}

		// A PNG gives its header size; any other bytes give a placeholder square.
		public static Image Load(byte[] data, Format format, Filter filter)
		{
			if (data != null && data.Length >= 24 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G') {
				return new Image(ReadInt(data, 16), ReadInt(data, 20));
			}
			return new Image(PLACEHOLDER_SIZE, PLACEHOLDER_SIZE);
		}

		private static int ReadInt(byte[] b, int i)
		{
			return (b[i] << 24) | (b[i + 1] << 16) | (b[i + 2] << 8) | b[i + 3];
		}

		public static void SetSourceImageValidateFrames(int frames)
		{
			validateFrames_ = frames;
		}

		public int GetWidth()
		{
			return width_;
		}

		public int GetHeight()
		{
			return height_;
		}

		// A placeholder holds no pixels, so there is nothing to free.
		public void Dispose()
		{
		}
	}
}
