// Replacement for the maker's framework (bririlin.unity.ui): a resource pack of blank placeholder images, sprite sets and silent sounds.
using bririlin.unity.media;

namespace bririlin.unity.ui
{
	public class ResourceManager
	{
		public const int IMAGES = 512;
		public const int SEBS = 512;
		public const int SOUNDS = 256;

		public Image[] img;
		public Seb[] seb;
		public Sound[] sound;
		private readonly string[] files_;

		public ResourceManager(string img, string seb, string snd, string s3, string s4, string s5, string s6)
		{
			files_ = new string[] { img, seb, snd, s3, s4, s5, s6 };
		}

		// Whatever the bytes (even null or empty), the pack holds placeholders for every index.
		public void Load(byte[] data, int option)
		{
			img = new Image[IMAGES];
			for (int i = 0; i < img.Length; i++) {
				img[i] = Image.CreateImage(Image.PLACEHOLDER_SIZE, Image.PLACEHOLDER_SIZE, Image.Format.Default, Image.Filter.Default);
			}
			seb = new Seb[SEBS];
			for (int i = 0; i < seb.Length; i++) {
				seb[i] = new Seb(this, i % IMAGES);
			}
			sound = new Sound[SOUNDS];
			for (int i = 0; i < sound.Length; i++) {
				sound[i] = new Sound();
			}
		}

		public void Load(string file, int option)
		{
			files_[0] = file;
			Load((byte[])null, option);
		}

		public void Dispose()
		{
			img = null;
			seb = null;
			sound = null;
		}

		// Placeholders are always resident, so using or releasing them changes nothing.
		public void UseAllImages()
		{
		}

		public void UnuseAllImages()
		{
		}

		public void DrawSeb(Graphics g, float x, float y, int sebId)
		{
			DrawSeb(g, x, y, sebId, seb[sebId].GetCurFrame(), Graphics.FLIP_NONE);
		}

		public void DrawSeb(Graphics g, float x, float y, int sebId, int frame)
		{
			DrawSeb(g, x, y, sebId, frame, Graphics.FLIP_NONE);
		}

		public void DrawSeb(Graphics g, float x, float y, int sebId, int frame, int flip)
		{
			foreach (int[] s in seb[sebId].GetSprites(frame)) {
				g.SetFlipMode(flip);
				g.DrawImage(img[s[1]], x + s[6], y + s[7], s[2], s[3], s[4], s[5]);
				g.SetFlipMode(Graphics.FLIP_NONE);
			}
		}

		public void DrawSebAnchor(Graphics g, float x, float y, int sebId, int anchor)
		{
			DrawSebAnchor(g, x, y, sebId, seb[sebId].GetCurFrame(), anchor);
		}

		// The anchor places the first layer's box: HCENTER/RIGHT, VCENTER/BOTTOM.
		public void DrawSebAnchor(Graphics g, float x, float y, int sebId, int frame, int anchor)
		{
			int[] s = seb[sebId].GetSprite(frame, 0);
			if ((anchor & Graphics.HCENTER) != 0) {
				x -= s[4] / 2;
			} else if ((anchor & Graphics.RIGHT) != 0) {
				x -= s[4];
			}
			if ((anchor & Graphics.VCENTER) != 0) {
				y -= s[5] / 2;
			} else if ((anchor & Graphics.BOTTOM) != 0) {
				y -= s[5];
			}
			DrawSeb(g, x, y, sebId, frame);
		}

		// Draws image imgId in the place of the seb's sprite.
		public void DrawSebImg(Graphics g, float x, float y, int sebId, int imgId, int frame, int layer)
		{
			int[] s = seb[sebId].GetSprite(frame, 0);
			g.DrawImage(img[imgId], x + s[6], y + s[7], s[2], s[3], s[4], s[5]);
		}

		// Draws the seb's frame at scale percent.
		public void DrawSebScale(Graphics g, float x, float y, int sebId, int frame, int percent)
		{
			float scale = percent / 100.0f;
			foreach (int[] s in seb[sebId].GetSprites(frame)) {
				g.DrawScaledImage(img[s[1]], x + s[6] * scale, y + s[7] * scale, s[4] * scale, s[5] * scale, s[2], s[3], s[4], s[5]);
			}
		}

		// Draws the seb's frame at scale percent with the given flip.
		public void DrawSebScaleLine(Graphics g, float x, float y, int sebId, int frame, int flip, int percent)
		{
			float scale = percent / 100.0f;
			int[] s = seb[sebId].GetSprite(frame, 0);
			g.SetFlipMode(flip);
			g.DrawScaledImage(img[s[1]], x + s[6] * scale, y + s[7] * scale, s[4] * scale, s[5] * scale, s[2], s[3], s[4], s[5]);
			g.SetFlipMode(Graphics.FLIP_NONE);
		}
	}
}
