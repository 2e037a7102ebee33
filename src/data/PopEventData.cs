namespace data
{
	/// <summary>A population step (town level id_+1): population_[mapId] is the population the town reaches.</summary>
	public class PopEventData : BaseData
	{
		public int[] population_;
		public string text_ = string.Empty;

		public override void Load(StringArrayStream s)
		{
			id_ = s.ReadInt();
			name_ = s.ReadString();
			population_ = s.ReadInts();
			text_ = s.ReadString();
		}
	}
}
