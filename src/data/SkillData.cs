/*
 * Defines a researcher skill, loaded from a string table, with helpers that turn its type and
 * level into an effect label and a value.
 */
namespace data
{
	/// <summary>A researcher's skill: value_ + valueUp_ per level above 1, up to levelMax_. type_ picks the effect text.</summary>
	public class SkillData : BaseData
	{
		public static readonly string[] EFFECT_TEXTS = {
			"研究時間短縮", "研究費削減", "満足度アップ", "施設の品質アップ",
			"施設の在庫アップ", "料金収入アップ", "賃料収入アップ", "列車の速度アップ",
			"列車の定員アップ", "路線ポイントアップ", "経験値アップ", "集客アップ",
			"人口の伸びアップ", "研究枠追加" };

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
			// The level is clamped to 1..levelMax_: value 5, increase 2, level 3 gives 9; level 0
			// gives 5; a level above the cap gives the cap's value.
			return value_ + valueUp_ * (System.Math.Min(System.Math.Max(level, 1), levelMax_) - 1);
		}

		public static string GetEffectText(SkillData skill)
		{
			// The modulo keeps any type_ inside the table: type 15 maps to entry 1.
			return EFFECT_TEXTS[skill.type_ % EFFECT_TEXTS.Length];
		}

		public static string GetEffectChangeText(SkillData skill, int prevValue, int newValue)
		{
			// Type 13, the last effect text, is a count and gets no % sign; every other type reads
			// as, for example, "10% → 12%".
			string unit = skill.type_ == 13 ? string.Empty : "%";
			return prevValue + unit + " → " + newValue + unit;
		}
	}
}
