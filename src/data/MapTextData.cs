namespace data
{
	/// <summary>A line a townsperson says about a map; offered while the station's term in years is within termYears_.</summary>
	public class MapTextData : BaseData
	{
		public int charaImg_;
		public int termYears_;
		public string text_ = string.Empty;

		public override void Load(StringArrayStream s)
		{
			id_ = s.ReadInt();
			name_ = s.ReadString();
			charaImg_ = s.ReadInt();
			termYears_ = s.ReadInt();
			text_ = s.ReadString();
		}
	}
}
