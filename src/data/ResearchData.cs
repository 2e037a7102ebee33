namespace data
{
	/// <summary>
	/// A research (investment). type_ 0 gives car model dataId_, 1 chip model dataId_, 2 town
	/// development (bonusValues_: 0 property per character, 2 research to unlock or -1, 3 route
	/// points, 6 population). chara_ is the character who proposes it; termScript_ are the
	/// conditions to unlock it (Script.Type, values). cost_ in currency_, periodHour_ game hours.
	/// state_ 0 locked, 1 open, 2 done. coin_ are the coins its report mail adds, results_ the texts of its results.
	/// </summary>
	public class ResearchData : BaseData
	{
		public int type_;
		public int dataId_;
		public int number_;
		public int chara_;
		public int cost_;
		public int currency_;
		public int periodHour_;
		public int unlockCost_;
		public int[][] termScript_;
		public int[] bonusValues_;
		public int coin_;
		public string[] results_;
		public string text_ = string.Empty;

		public override void Load(StringArrayStream s)
		{
			id_ = s.ReadInt();
			name_ = s.ReadString();
			type_ = s.ReadInt();
			state_ = s.ReadInt();
			dataId_ = s.ReadInt();
			number_ = s.ReadInt();
			chara_ = s.ReadInt();
			cost_ = s.ReadInt();
			currency_ = s.ReadInt();
			periodHour_ = s.ReadInt();
			unlockCost_ = s.ReadInt();
			termScript_ = s.ReadIntss();
			int[] b = s.ReadInts();
			bonusValues_ = new int[System.Math.Max(b.Length, 7)];
			System.Array.Copy(b, bonusValues_, b.Length);
			coin_ = s.ReadInt();
			results_ = s.ReadStrings();
			text_ = s.ReadString();
		}

		public int GetNumAdditionalCoin()
		{
			return coin_;
		}
	}
}
