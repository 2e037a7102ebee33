namespace data
{
	/// <summary>A season's bonus: buildings of attribute_ get value_ quality in season_ (0 spring .. 3 winter).</summary>
	public class SeasonBonusData : BaseData
	{
		public int season_;
		public int attribute_;
		public int value_;

		public override void Load(StringArrayStream s)
		{
			id_ = s.ReadInt();
			name_ = s.ReadString();
			season_ = s.ReadInt();
			attribute_ = s.ReadInt();
			value_ = s.ReadInt();
		}
	}
}
