// Replacement for the maker's framework (bririlin.unity.ui): a font size with string widths computed from character count and size.
using System.Collections.Generic;

namespace bririlin.unity.ui
{
	public class Font
	{
		private static readonly Stack<bool> localize_ = new Stack<bool>();
		private int size_ = 12;

		public static void PushLocalizeSetting(bool localize)
		{
			localize_.Push(localize);
		}

		public static void PopLocalizeSetting()
		{
			if (localize_.Count > 0) {
				localize_.Pop();
			}
		}

		public void SetSize(int size, bool pixel)
		{
			size_ = size;
		}

		public int GetSize()
		{
			return size_;
		}

		public int GetHeight()
		{
			return size_;
		}

		// Half width for ASCII and half-width kana, full width for the rest.
		public int StringWidth(string s)
		{
			if (s == null) {
				return 0;
			}
			int w = 0;
			foreach (char c in s) {
				if (c == '\n') {
					continue;
				}
				w += (c < 0x80 || (c >= 0xff61 && c <= 0xff9f)) ? size_ / 2 : size_;
			}
			return w;
		}
	}
}
