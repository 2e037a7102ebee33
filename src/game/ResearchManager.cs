/*
 * Tracks the research slots, the researcher working in each slot, and the progress of research
 * items defined in AppData researchData_. Every roster change calls UpdateSkillValues, which
 * rebuilds per-type skill totals that shorten research time and add open slots.
 * ProgressAllResearches subtracts elapsed game time, may add one delay per research, and finishes
 * items through CompleteResearch. CompleteResearch sends a report mail and reruns
 * UpdateResearchList, so newly met unlock terms make locked items available. Serialize writes the
 * slot count and each slot's researcher, and Deserialize reads them back, falling back to defaults
 * when the stream is empty.
 */
using java.io;
using java.util;
using bririlin.unity.util;
using data;
using ext.util;
using main;

namespace game {
	/// <summary>
	/// 研究. 研究枠 (slot) ごとに研究員が一人、研究を一つ進める. 研究の state_ は 0 ロック, 1 研究可能, 2 完成.
	/// 研究時間はゲーム内の時間で減り、完成すると研究報告のメールが届く (報酬はメールを開いて受け取る).
	/// </summary>
	public class ResearchManager {

		public const int SLOTS_MAX = 10;
		public const int OPEN_SLOTS_INIT = 2;
		/// <summary>
		/// This skill type's total is taken off research time as a percentage.
		/// </summary>
		public const int SKILL_TIME = 0;
		/// <summary>
		/// This skill type adds one open slot per researcher who has it, whatever the skill's
		/// value.
		/// </summary>
		public const int SKILL_SLOT = 13;

		static ResearchManager instance_ = new ResearchManager();

		Researcher[] researchers_ = new Researcher[SLOTS_MAX];
		int openSlots_ = OPEN_SLOTS_INIT;
		int[] skillValues_ = new int[SkillData.EFFECT_TEXTS.Length];

		public static ResearchManager GetInstance() {
			return instance_;
		}

		//---- 研究枠・研究員

		public int GetOpenSlotsNum() {
			// Bought slots plus the slot-skill bonus, capped at SLOTS_MAX; for example, 9 bought
			// slots and a bonus of 2 give 10.
			return System.Math.Min(openSlots_ + skillValues_[SKILL_SLOT], SLOTS_MAX);
		}

		public int GetOpenSlotCoinCost() {
			// The cost rises by 10 coins per slot already bought: 10 while openSlots_ is 2, then
			// 20 for the next slot.
			return 10 * (openSlots_ - OPEN_SLOTS_INIT + 1);
		}

		public void AddSlot() {
			if (openSlots_ < SLOTS_MAX) {
				openSlots_++;
			}
		}

		public Researcher GetResearcher(int slot) {
			return slot >= 0 && slot < SLOTS_MAX ? researchers_[slot] : null;
		}

		public Researcher SearchResearcher(int charaId) {
			foreach (Researcher r in researchers_) {
				if (r != null && r.charaId_ == charaId) {
					return r;
				}
			}
			return null;
		}

		public void AddResearcher(int slot, int charaId) {
			researchers_[slot] = new Researcher(charaId);
			Character chara = researchers_[slot].GetCharacter();
			// The character is put in state 2 while working here; ChangeResearcher and
			// RemoveResearcher set it back to state 1.
			chara.ChangeState(2);
			chara.newEmploy_ = true;
			// Skill totals are rebuilt after every roster change, so research times and slot
			// counts follow the current staff.
			UpdateSkillValues();
		}

		/// <summary>研究員を入れ替える. 研究はそのまま続く.</summary>
		public void ChangeResearcher(int slot, int charaId) {
			Researcher r = researchers_[slot];
			if (r == null) {
				AddResearcher(slot, charaId);
				return;
			}
			// GetCharacter is called both before and after charaId_ changes, so the old character
			// gets state 1 and the new one gets state 2.
			r.GetCharacter().ChangeState(1);
			r.charaId_ = charaId;
			r.GetCharacter().ChangeState(2);
			r.GetCharacter().newEmploy_ = true;
			UpdateSkillValues();
		}

		public void RemoveResearcher(int slot) {
			Researcher r = researchers_[slot];
			if (r == null) {
				return;
			}
			r.GetCharacter().ChangeState(1);
			researchers_[slot] = null;
			UpdateSkillValues();
		}

		public int TotalSalary() {
			int n = 0;
			foreach (Researcher r in researchers_) {
				if (r != null) {
					n += r.GetSalary();
				}
			}
			return n;
		}

		/// <summary>研究員の得意 (スキル) の効果を種類ごとに合計し直す.</summary>
		public void UpdateSkillValues() {
			// A fresh array replaces the old totals, so a removed researcher leaves no value
			// behind.
			skillValues_ = new int[SkillData.EFFECT_TEXTS.Length];
			foreach (Researcher r in researchers_) {
				SkillData skill = r == null ? null : r.GetSkill();
				if (skill != null && skill.type_ >= 0 && skill.type_ < skillValues_.Length) {
					// Each slot skill counts as 1 regardless of its value; every other type adds
					// the researcher's skill value.
					skillValues_[skill.type_] += skill.type_ == SKILL_SLOT ? 1 : r.GetSkillValue();
				}
			}
		}

		public int GetSkillValue(int type) {
			return skillValues_[type];
		}

		//---- 研究

		public void StartResearch(int slot, int researchId) {
			ResearchData research = AppData.GetInstance().researchData_[researchId];
			// The time reduction is floored at 10 percent of the base. With skill 30, a research
			// takes 70 percent of its period; with skill 95, 100-95 = 5 is clamped up to 10
			// percent.
			int time = Lib.ConvertHourToTime(research.periodHour_) * AppData.ClampMin(100 - skillValues_[SKILL_TIME], 10) / 100;
			researchers_[slot].Start(research, time);
			// Starting a research clears its new mark, so it no longer counts in
			// GetNumUnlockedResearchOf.
			research.new_ = false;
		}

		public void CompleteResearch(int slot) {
			CompleteResearch(researchers_[slot]);
		}

		public void CompleteResearch(Researcher r) {
			if (r == null || r.research_ == null) {
				return;
			}
			ResearchData research = r.research_;
			// The slot is emptied before the mail and the unlock check, so the finished research
			// no longer counts as in progress.
			r.research_ = null;
			r.remainingTime_ = 0;
			r.delay_ = false;
			research.state_ = 2;
			int mail = SearchMail(1, 2);
			if (mail >= 0) {
				MailManager.AddMail(mail, r.charaId_, research.id_, research.name_);
			}
			// Experience equals the period in hours, with a minimum of 1.
			r.AddExp(AppData.ClampMin(research.periodHour_, 1));
			// A completion can satisfy the unlock terms of other research, so the list is checked
			// again here with popups enabled.
			UpdateResearchList(false);
		}

		/// <summary>研究をゲーム内の hours 時間進める. 半分を過ぎたところでたまに遅れが出る.</summary>
		public void ProgressAllResearches(int hours) {
			foreach (Researcher r in researchers_) {
				if (r == null || r.research_ == null) {
					continue;
				}
				int total = Lib.ConvertHourToTime(r.research_.periodHour_);
				// half is true only when the research had not yet passed its midpoint before this
				// step.
				bool half = r.remainingTime_ > total / 2;
				r.remainingTime_ -= Lib.ConvertHourToTime(hours);
				// A delay can fire only on the step that crosses the midpoint without finishing,
				// only once per research because of delay_, and only when Random(10) returns 0.
				if (half && r.remainingTime_ <= total / 2 && r.remainingTime_ > 0 && !r.delay_ && AppData.Random(10) == 0) {
					r.delay_ = true;
					r.delayTime_ = total / 2;
					// Example: with total time T, a step that lands between 0 and T/2 may add T/2
					// back, which puts the remaining time above the midpoint again.
					r.remainingTime_ += r.delayTime_;
					int mail = SearchMail(1, 1);
					if (mail >= 0) {
						MailManager.AddMail(mail, r.charaId_, r.research_.id_, r.research_.name_);
					}
				}
				if (r.remainingTime_ <= 0) {
					CompleteResearch(r);
				}
			}
		}

		public void RecoverDelay(Researcher r) {
			if (!r.delay_) {
				return;
			}
			// Removes the added delay time without going below zero; a research that reaches zero
			// here still completes only on the next ProgressAllResearches step.
			r.remainingTime_ = AppData.ClampMin(r.remainingTime_ - r.delayTime_, 0);
			r.delay_ = false;
			r.delayTime_ = 0;
		}

		/// <summary>
		/// Returns the id of the first mail definition with the given type and category, or -1 when
		/// there is none; callers send no mail on -1.
		/// </summary>
		static int SearchMail(int type, int category) {
			foreach (MailData m in AppData.GetInstance().mailData_) {
				if (m != null && m.type_ == type && m.category_ == category) {
					return m.id_;
				}
			}
			return -1;
		}

		bool IsResearching(ResearchData research) {
			foreach (Researcher r in researchers_) {
				if (r != null && r.research_ == research) {
					return true;
				}
			}
			return false;
		}

		/// <summary>研究できる (ロック解除済みで研究中でない) type の研究.</summary>
		public Vector GetUnlockedResearchList(int type) {
			Vector v = new Vector();
			foreach (ResearchData d in AppData.GetInstance().researchData_) {
				// Available means state_ 1 with no researcher currently working on it.
				if (d != null && d.type_ == type && d.state_ == 1 && !IsResearching(d)) {
					v.Add(d);
				}
			}
			return v;
		}

		public Vector GetLockedResearchList(int type) {
			Vector v = new Vector();
			foreach (ResearchData d in AppData.GetInstance().researchData_) {
				if (d != null && d.type_ == type && d.state_ == 0) {
					v.Add(d);
				}
			}
			return v;
		}

		/// <summary>研究できる研究のうち、まだ見ていない (new) ものの数.</summary>
		public int GetNumUnlockedResearchOf(int type) {
			int n = 0;
			foreach (ResearchData d in GetUnlockedResearchList(type)) {
				if (d.new_) {
					n++;
				}
			}
			return n;
		}

		public void UnlockResearch(ResearchData research) {
			research.state_ = 1;
			research.new_ = true;
		}

		/// <summary>ロック中の研究ごとの解除条件 {名前, 値} の表. GetLockedResearchList と同じ順.</summary>
		public string[][][] MakeTermTexts(int type) {
			AppData apdat = AppData.GetInstance();
			Vector locked = GetLockedResearchList(type);
			string[][][] texts = new string[locked.Size()][][];
			for (int i = 0; i < texts.Length; i++) {
				// A null term script yields an empty row list, which keeps texts aligned with the
				// locked list.
				int[][] terms = ((ResearchData)locked.ElementAt(i)).termScript_ ?? new int[0][];
				Vector<string[]> rows = new Vector<string[]>();
				foreach (int[] t in terms) {
					// Each term is laid out as {script type, values...}; only town level, item
					// type count and item count produce a row, and other types are skipped.
					if (t.Length < 2) {
						continue;
					}
					if (t[0] == (int)Script.Type.TownLevel) {
						rows.Add(new string[] { "街のレベル", form.MyFormBase.LT("Lv<0>", t[1]) });
					} else if (t[0] == (int)Script.Type.ItemTypeNum) {
						rows.Add(new string[] { "アイテムの種類", form.MyFormBase.LT("<0>種類", t[1]) });
					} else if (t[0] == (int)Script.Type.ItemNum && t.Length > 2) {
						rows.Add(new string[] { apdat.itemData_[t[1]].name_, form.MyFormBase.LT("<0>個", t[2]) });
					}
				}
				texts[i] = rows.ToArray();
			}
			return texts;
		}

		bool IsTermsMet(ResearchData d) {
			// A locked research with no terms never unlocks through its terms; only new_ can
			// unlock it.
			if (d.termScript_ == null || d.termScript_.Length == 0) {
				return false;
			}
			foreach (int[] t in d.termScript_) {
				// Every term must pass: a term that is empty, has a type below TownLevel, or fails
				// ExecuteScript blocks the unlock.
				if (t.Length == 0 || t[0] < (int)Script.Type.TownLevel || !AppData.GetInstance().ExecuteScript(t)) {
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// 条件を満たした (または new_ にされた) ロック中の研究を研究可能にする.
		/// init (新しいゲーム) では研究員と枠を最初の状態にし、通知は出さない.
		/// </summary>
		public void UpdateResearchList(bool init) {
			if (init) {
				researchers_ = new Researcher[SLOTS_MAX];
				openSlots_ = OPEN_SLOTS_INIT;
				UpdateSkillValues();
			}
			int found = 0;
			foreach (ResearchData d in AppData.GetInstance().researchData_) {
				// new_ on a locked item works as a forced unlock.
				if (d != null && d.state_ == 0 && (d.new_ || IsTermsMet(d))) {
					d.state_ = 1;
					d.new_ = true;
					found++;
				}
			}
			if (found > 0 && !init) {
				PopupSystem.GetInstance().CreatePopup(Popup.Type.NewFindResearch, 0, "新しい研究が見つかりました", false, string.Empty, found);
			}
		}

		public void Serialize(OutputStream os) {
			StreamUtil.WriteInt(os, openSlots_);
			// The slot count is written so Deserialize knows how many records follow; any beyond
			// SLOTS_MAX are read and then dropped.
			StreamUtil.WriteInt(os, SLOTS_MAX);
			foreach (Researcher r in researchers_) {
				StreamUtil.WriteInt(os, r == null ? 0 : 1);
				if (r != null) {
					r.Serialize(os);
				}
			}
		}

		public void Deserialize(InputStream s) {
			researchers_ = new Researcher[SLOTS_MAX];
			openSlots_ = OPEN_SLOTS_INIT;
			// An empty stream keeps the fresh defaults set above.
			if (s.Available() > 0) {
				openSlots_ = StreamUtil.ReadInt(s);
				int n = StreamUtil.ReadInt(s);
				for (int i = 0; i < n; i++) {
					if (StreamUtil.ReadInt(s) == 0) {
						continue;
					}
					// Researcher.Create runs even for slots past SLOTS_MAX, so the stream stays
					// positioned at the next record.
					Researcher r = Researcher.Create(s);
					if (i < SLOTS_MAX) {
						researchers_[i] = r;
					}
				}
			}
			// Skill totals are not saved, so they are rebuilt from the loaded researchers.
			UpdateSkillValues();
		}
	}
}
