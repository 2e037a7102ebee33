/*
 * Holds one character's fixed data, read column by column from a string table, and its progress:
 * level, experience, level lock and extra property. Level-based stats (salary, money, HP,
 * experience per satisfaction) are worked out on each call and never stored. LevelUp is refused at
 * the level cap or at the current lock level, and UnlockLevel moves the lock up by ten. Progress
 * is written the same way to the full save and to the share stream through one private pair of
 * methods, so both keep the same field order.
 */
using java.io;
using bririlin.unity.util;
using main;

namespace data
{
	/// <summary>
	/// A character. type_: 0 townsperson, 1 named customer (listed, levels up), 2 researcher.
	/// A customer whose researcherCharaId_ is not -1 brings that researcher to recruit once recruit_ (found).
	/// talks_ are ids into Talk (0 greeting, 1 recruited, 2 researcher).
	/// </summary>
	public class Character : BaseData
	{
		public static readonly string[] GENERATION_STRS = { "子供", "学生", "大人", "シニア" };
		public const int LEVEL_MAX = 99;
		public const int LOCK_LEVEL_STEP = 10;

		public int type_;
		public int imgId_;
		public int gender_;
		public int generation_;
		public int attribute_;
		public int season_;
		public bool isResidents_;
		public int charaEvent_;
		public int researcherCharaId_;
		public int recruitCost_;
		public int skill_;
		public int salaryMin_;
		public int money_;
		public int hp_;
		public int property_;
		public int satisfactionToExp_;
		public int[] talks_;
		public string text_ = string.Empty;
		public int level_ = 1;
		public int exp_;
		public int lockLevel_ = LOCK_LEVEL_STEP;
		public int getDownNumYearly_;
		public int extraProperty_;
		public bool newEmploy_;
		public bool recruit_;

		/// <summary>
		/// Each read takes the next column, so this order must match the table exactly. recruit_
		/// comes between researcherCharaId_ and recruitCost_, and talks_ reads a whole int list in
		/// one call.
		/// </summary>
		public override void Load(StringArrayStream s)
		{
			id_ = s.ReadInt();
			name_ = s.ReadString();
			type_ = s.ReadInt();
			state_ = s.ReadInt();
			imgId_ = s.ReadInt();
			gender_ = s.ReadInt();
			generation_ = s.ReadInt();
			attribute_ = s.ReadInt();
			season_ = s.ReadInt();
			isResidents_ = s.ReadBool();
			charaEvent_ = s.ReadInt();
			researcherCharaId_ = s.ReadInt();
			recruit_ = s.ReadBool();
			recruitCost_ = s.ReadInt();
			skill_ = s.ReadInt();
			salaryMin_ = s.ReadInt();
			money_ = s.ReadInt();
			hp_ = s.ReadInt();
			property_ = s.ReadInt();
			satisfactionToExp_ = s.ReadInt();
			talks_ = s.ReadInts();
			text_ = s.ReadString();
		}

		/// <summary>
		/// The cost steps up every ten levels: level 9 gives (0+1)*5 = 5, and level 25 gives
		/// (2+1)*5 = 15.
		/// </summary>
		public static int GetLevelUnlockCost(int level)
		{
			return (level / LOCK_LEVEL_STEP + 1) * 5;
		}

		public int GetLevelExp()
		{
			// Grows by 10 per level: level 1 needs 20 and level 3 needs 40.
			return 10 + level_ * 10;
		}

		public int GetExpRate()
		{
			// Integer percent that rounds down: exp 30 at level 3 gives 30*100/40 = 75.
			return exp_ * 100 / GetLevelExp();
		}

		public SkillData GetSkill()
		{
			return skill_ < 0 ? null : AppData.GetInstance().skillData_[skill_];
		}

		public bool IsMaxLevel()
		{
			// Only a researcher (type 2) with a skill takes the skill's levelMax_ as its cap;
			// every other character stops at LEVEL_MAX.
			SkillData skill = type_ == 2 ? GetSkill() : null;
			return level_ >= (skill != null ? skill.levelMax_ : LEVEL_MAX);
		}

		public bool IsLevelLocked()
		{
			// A character at its cap is never counted as locked, so IsMaxLevel decides first.
			return !IsMaxLevel() && level_ >= lockLevel_;
		}

		public int GetNextLockLevel()
		{
			// The lock moves up ten levels at a time and is capped at 99: a lock at 90 goes to 99,
			// not 100.
			return System.Math.Min(lockLevel_ + LOCK_LEVEL_STEP, LEVEL_MAX);
		}

		public void UnlockLevel()
		{
			lockLevel_ = GetNextLockLevel();
		}

		/// <summary>One level up, unless locked or at the top; runs the level's character event when execEvent.</summary>
		public bool LevelUp(bool execEvent, bool keepExp)
		{
			// A refused level-up returns false and leaves the level, experience and events
			// unchanged.
			if (IsMaxLevel() || IsLevelLocked()) {
				return false;
			}
			level_++;
			if (!keepExp) {
				exp_ = 0;
			}
			if (execEvent) {
				// The event is run with the new level, so it fires for the level just reached.
				CharaEventData.ExecEvent(level_, charaEvent_, id_);
			}
			return true;
		}

		public bool IsRecruit()
		{
			// Needs both a linked researcher (not -1) and the recruit_ flag.
			return researcherCharaId_ != -1 && recruit_;
		}

		/// <summary>The researcher this customer knows has been found: the customer can now be recruited.</summary>
		public void FindResearcher()
		{
			recruit_ = true;
		}

		public int GetSalaryMin()
		{
			return salaryMin_ * level_;
		}

		public int GetMoney()
		{
			// Grows by a tenth per level: money_ 50 at level 5 gives 50*15/10 = 75.
			return money_ * (10 + level_) / 10;
		}

		public int GetHp()
		{
			return hp_ + level_;
		}

		public int GetProperty()
		{
			return property_ + extraProperty_;
		}

		public int GetSatisfactionToExp()
		{
			// Adds one for every five whole levels: level 12 adds 2.
			return satisfactionToExp_ + level_ / 5;
		}

		public void AddExtraProperty(int value)
		{
			extraProperty_ += value;
		}

		public override void Serialize(OutputStream os)
		{
			base.Serialize(os);
			// The full save writes the shared progress first and its own two fields after it, so
			// Deserialize has to read them back in that same order.
			SerializeProgress(os);
			StreamUtil.WriteInt(os, getDownNumYearly_);
			StreamUtil.WriteByte(os, newEmploy_ ? 1 : 0);
		}

		public override void Deserialize(InputStream s)
		{
			base.Deserialize(s);
			DeserializeProgress(s);
			getDownNumYearly_ = StreamUtil.ReadInt(s);
			newEmploy_ = StreamUtil.ReadByte(s) != 0;
		}

		public override void SerializeShare(OutputStream os)
		{
			// The share stream carries only the progress block, without the yearly count or
			// newEmploy_.
			base.SerializeShare(os);
			SerializeProgress(os);
		}

		public override void DeserializeShare(InputStream s)
		{
			base.DeserializeShare(s);
			DeserializeProgress(s);
		}

		private void SerializeProgress(OutputStream os)
		{
			StreamUtil.WriteInt(os, level_);
			StreamUtil.WriteInt(os, exp_);
			StreamUtil.WriteInt(os, lockLevel_);
			StreamUtil.WriteInt(os, extraProperty_);
			StreamUtil.WriteByte(os, recruit_ ? 1 : 0);
		}

		private void DeserializeProgress(InputStream s)
		{
			level_ = StreamUtil.ReadInt(s);
			exp_ = StreamUtil.ReadInt(s);
			lockLevel_ = StreamUtil.ReadInt(s);
			extraProperty_ = StreamUtil.ReadInt(s);
			recruit_ = StreamUtil.ReadByte(s) != 0;
		}
	}
}
