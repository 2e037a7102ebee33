namespace data
{
	/// <summary>
	/// A trader that applies to run a building whose ChipModel.traderType_ is type_, once the
	/// town level reaches townLevel_ and the building's quality chipQuality_; params_ are the
	/// percent it adds to each ChipModel param. chara_ is its face.
	/// </summary>
	public class TraderData : BaseData
	{
		public static readonly string[] TYPE_NAMES = { "飲食業者", "物販業者", "サービス業者" };

		public int type_;
		public int rank_;
		public int chara_;
		public int townLevel_;
		public int chipQuality_;
		public int[] params_;

		public override void Load(StringArrayStream s)
		{
			id_ = s.ReadInt();
			name_ = s.ReadString();
			type_ = s.ReadInt();
			rank_ = s.ReadInt();
			chara_ = s.ReadInt();
			townLevel_ = s.ReadInt();
			chipQuality_ = s.ReadInt();
			params_ = s.ReadInts();
		}
	}
}
