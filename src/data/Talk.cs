namespace data
{
	/// <summary>A conversation: texts_[i] is said by the character charas_[i] (-1: the character the talk is played for).</summary>
	public class Talk : BaseData
	{
		public int[] charas_;
		public string[] texts_;

		public override void Load(StringArrayStream s)
		{
			id_ = s.ReadInt();
			name_ = s.ReadString();
			charas_ = s.ReadInts();
			texts_ = s.ReadStrings();
		}
	}
}
