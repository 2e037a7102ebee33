using java.io;
using bririlin.unity.util;
using data;
using ext.util;
using main;

namespace game {
	/// <summary>研究枠で働く研究員 (キャラ). 研究中は残り時間 (ゲーム内の秒) が減っていく.</summary>
	public class Researcher {

		public int charaId_;
		public ResearchData research_;
		public int remainingTime_;
		public bool delay_;
		public int delayTime_;

		public Researcher(int charaId) {
			charaId_ = charaId;
		}

		public Character GetCharacter() {
			return AppData.GetInstance().characters_[charaId_];
		}

		public int GetLevel() {
			return GetCharacter().level_;
		}

		public int GetLevelMax() {
			SkillData skill = GetSkill();
			return skill != null ? skill.levelMax_ : Character.LEVEL_MAX;
		}

		public bool IsLevelMax() {
			return GetCharacter().IsMaxLevel();
		}

		public SkillData GetSkill() {
			return GetCharacter().GetSkill();
		}

		public int GetSkillValue() {
			SkillData skill = GetSkill();
			return skill == null ? 0 : skill.GetValue(GetLevel());
		}

		public int GetSalary() {
			return GetCharacter().GetSalaryMin();
		}

		public int GetExpRate() {
			return GetExpRate(GetCharacter());
		}

		public static int GetExpRate(Character chara) {
			return chara.IsMaxLevel() ? 100 : AppData.Clamp(chara.GetExpRate(), 0, 100);
		}

		/// <summary>経験値を足す. レベルが上がったら true.</summary>
		public bool AddExp(int exp) {
			Character chara = GetCharacter();
			if (chara.IsMaxLevel() || chara.IsLevelLocked()) {
				return false;
			}
			chara.exp_ += exp;
			bool up = false;
			while (chara.exp_ >= chara.GetLevelExp()) {
				chara.exp_ -= chara.GetLevelExp();
				if (!chara.LevelUp(true, true)) {
					chara.exp_ = chara.GetLevelExp();
					break;
				}
				up = true;
			}
			if (up) {
				ResearchManager.GetInstance().UpdateSkillValues();
			}
			return up;
		}

		public ResearchData GetResearch() {
			return research_;
		}

		public bool IsRunning() {
			return research_ != null;
		}

		public bool IsDelay() {
			return delay_;
		}

		public int GetRemainingTime() {
			return remainingTime_;
		}

		public void Start(ResearchData research, int time) {
			research_ = research;
			remainingTime_ = time;
			delay_ = false;
			delayTime_ = 0;
		}

		public void Serialize(OutputStream os) {
			StreamUtil.WriteInt(os, charaId_);
			StreamUtil.WriteInt(os, research_ == null ? -1 : research_.id_);
			StreamUtil.WriteInt(os, remainingTime_);
			StreamUtil.WriteInt(os, delay_ ? delayTime_ : -1);
		}

		public static Researcher Create(InputStream s) {
			Researcher r = new Researcher(StreamUtil.ReadInt(s));
			int research = StreamUtil.ReadInt(s);
			r.research_ = research < 0 ? null : AppData.GetInstance().researchData_[research];
			r.remainingTime_ = StreamUtil.ReadInt(s);
			int delay = StreamUtil.ReadInt(s);
			r.delay_ = delay >= 0;
			r.delayTime_ = System.Math.Max(delay, 0);
			return r;
		}
	}
}
