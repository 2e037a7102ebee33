namespace data
{
	/// <summary>A page of the help: texts_[0] its title, texts_[1] its body.</summary>
	public class Manual : BaseData
	{
		public string[] texts_;

		public override void Load(StringArrayStream s)
		{
			id_ = s.ReadInt();
			texts_ = new string[] { s.ReadString(), s.ReadString() };
			name_ = texts_[0];
		}
	}
}
