namespace data
{
	/// <summary>A news article; &lt;0&gt; in text_ is replaced by the argument.</summary>
	public class News : BaseData
	{
		public string title_ = string.Empty;
		public string text_ = string.Empty;

		public override void Load(StringArrayStream s)
		{
			id_ = s.ReadInt();
			title_ = s.ReadString();
			text_ = s.ReadString();
			name_ = title_;
		}
	}
}
