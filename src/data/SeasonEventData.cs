namespace data
{
	/// <summary>A seasonal event the player can hold in month_ (0-based) for cost_ of costType_; state_ 1 once found.</summary>
	public class SeasonEventData : BaseData
	{
		public int month_;
		public int costType_;
		public int cost_;
		public int chara_;
		public int bonus_;
		public string explain_ = string.Empty;

		public override void Load(StringArrayStream s)
		{
			id_ = s.ReadInt();
			name_ = s.ReadString();
			state_ = s.ReadInt();
			month_ = s.ReadInt();
			costType_ = s.ReadInt();
			cost_ = s.ReadInt();
			chara_ = s.ReadInt();
			bonus_ = s.ReadInt();
			explain_ = s.ReadString();
		}
	}
}
