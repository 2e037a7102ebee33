using main;

namespace data
{
	/// <summary>
	/// Affinity of a building of chipModel1_ with a chipModel2_ near it: effectType_ is the
	/// param raised (index of ChipModel.PARAM_NAMES), values_[category] the percent per category
	/// (0 same floor, 1 next to it), negative for a bad match.
	/// </summary>
	public class AffinityData : BaseData
	{
		public int chipModel1_;
		public int chipModel2_;
		public int effectType_;
		public int[] values_;

		public override void Load(StringArrayStream s)
		{
			id_ = s.ReadInt();
			chipModel1_ = s.ReadInt();
			chipModel2_ = s.ReadInt();
			effectType_ = s.ReadInt();
			values_ = s.ReadInts();
		}

		public static int GetValue(AffinityData ad, int category)
		{
			return ad.values_[System.Math.Min(category, ad.values_.Length - 1)];
		}

		public static string GetValueStr(AffinityData ad, int category)
		{
			int v = GetValue(ad, category);
			return (v >= 0 ? "+" : string.Empty) + v + "%";
		}

		public static string GetMark(AffinityData ad)
		{
			return GetValue(ad, 1) >= 0 ? "○" : "×";
		}

		public static string GetModelName(AffinityData ad)
		{
			return AppData.GetInstance().chipModels_[ad.chipModel2_].name_;
		}

		public static string GetEffect(AffinityData ad)
		{
			return ChipModel.PARAM_NAMES[ad.effectType_];
		}
	}
}
