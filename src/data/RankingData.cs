namespace data
{
	/// <summary>A ranking reward step: rank 100 - id_ or better (GetRankingData takes the last such row) gets coin_, prize_ money, point_ lamps and items_ (item ids, -1 none).</summary>
	public class RankingData : BaseData
	{
		public int coin_;
		public int prize_;
		public int point_;
		public int[] items_;

		public override void Load(StringArrayStream s)
		{
			id_ = s.ReadInt();
			name_ = s.ReadString();
			coin_ = s.ReadInt();
			prize_ = s.ReadInt();
			point_ = s.ReadInt();
			items_ = s.ReadInts();
		}
	}
}
