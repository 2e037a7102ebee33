namespace data
{
	/// <summary>A group of maps (a region) shown together on the map select; maps_ are map ids.</summary>
	public class MapGroup : BaseData
	{
		public int[] maps_;

		public override void Load(StringArrayStream s)
		{
			id_ = s.ReadInt();
			name_ = s.ReadString();
			maps_ = s.ReadInts();
		}
	}
}
