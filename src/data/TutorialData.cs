namespace data
{
	/// <summary>A tutorial step: points at menu_ (or -1) of type_ and shows text_; state_ 1 once done (shared between maps).</summary>
	public class TutorialData : BaseData
	{
		public int type_;
		public int menu_;
		public int next_;
		public string text_ = string.Empty;

		public override void Load(StringArrayStream s)
		{
			id_ = s.ReadInt();
			name_ = s.ReadString();
			type_ = s.ReadInt();
			menu_ = s.ReadInt();
			next_ = s.ReadInt();
			text_ = s.ReadString();
		}
	}
}
