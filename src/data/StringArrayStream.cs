namespace data
{
	/// <summary>
	/// One row of a data table: fields separated by tabs, read in order. Int arrays are
	/// comma separated, arrays of int arrays use '/' between the inner arrays, string arrays
	/// use '|'. "\n" in a text field is a line break. A row with too few fields fails.
	/// </summary>
	public class StringArrayStream
	{
		private string[] fields_;
		private int pos_;

		public StringArrayStream(string row)
		{
			fields_ = row.Split('\t');
		}

		public string ReadString()
		{
			if (pos_ >= fields_.Length) {
				throw new System.FormatException("field " + pos_ + " missing");
			}
			string s = fields_[pos_];
			pos_++;
			return s.Replace("\\n", "\n");
		}

		public int ReadInt()
		{
			string s = ReadString().Trim();
			return s.Length == 0 ? 0 : int.Parse(s);
		}

		public bool ReadBool()
		{
			return ReadInt() != 0;
		}

		public int[] ReadInts()
		{
			return ToInts(ReadString().Trim());
		}

		public int[][] ReadIntss()
		{
			string s = ReadString().Trim();
			if (s.Length == 0) {
				return new int[0][];
			}
			string[] a = s.Split('/');
			int[][] r = new int[a.Length][];
			for (int i = 0; i < a.Length; i++) {
				r[i] = ToInts(a[i].Trim());
			}
			return r;
		}

		public string[] ReadStrings()
		{
			return ReadString().Split('|');
		}

		private static int[] ToInts(string s)
		{
			if (s.Length == 0) {
				return new int[0];
			}
			string[] a = s.Split(',');
			int[] r = new int[a.Length];
			for (int i = 0; i < a.Length; i++) {
				r[i] = int.Parse(a[i].Trim());
			}
			return r;
		}
	}
}
