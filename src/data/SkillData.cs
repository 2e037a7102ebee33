namespace data
{
	/// <summary>A researcher's skill: value_ + valueUp_ per level above 1, up to levelMax_. type_ picks the effect text.</summary>
	public class SkillData : BaseData
	{
		public static readonly string[] EFFECT_TEXTS = {
			"研究時間を<0>%短縮", "研究費を<0>%削減", "お客さんの満足度を<0>%アップ", "施設の品質を<0>%アップ",
			"施設の在庫を<0>%アップ", "料金収入を<0>%アップ", "賃料収入を<0>%アップ", "列車の速度を<0>%アップ",
			"列車の定員を<0>%アップ", "路線ポイントを<0>%アップ", "経験値を<0>%アップ", "集客を<0>%アップ",
			"人口の伸びを<0>%アップ", "研究枠を<0>つ追加" };

		public int type_;
		public int levelMax_;
		public int value_;
		public int valueUp_;
		public string explain_ = string.Empty;

		public override void Load(StringArrayStream s)
		{
			id_ = s.ReadInt();
			name_ = s.ReadString();
			type_ = s.ReadInt();
			levelMax_ = s.ReadInt();
			value_ = s.ReadInt();
			valueUp_ = s.ReadInt();
			explain_ = s.ReadString();
		}

		public int GetValue(int level)
		{
			return value_ + valueUp_ * (System.Math.Min(System.Math.Max(level, 1), levelMax_) - 1);
		}

		public static string GetEffectText(SkillData skill)
		{
			return EFFECT_TEXTS[skill.type_ % EFFECT_TEXTS.Length];
		}

		public static string GetEffectChangeText(SkillData skill, int prevValue, int newValue)
		{
			return form.MyFormBase.LT(GetEffectText(skill), prevValue) + " → " + form.MyFormBase.LT(GetEffectText(skill), newValue);
		}
	}
}
