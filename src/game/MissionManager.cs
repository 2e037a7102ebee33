/*
 * Runs a short daily mission chain keyed to the real month and day, where each new day resets the
 * chain and missions rotate through AppData missionData_ from a date-based offset. Callers start a
 * mission, may suspend and resume it, and call Update each tick, which measures progress and pays
 * the reward once the target is reached. All state lives in one shared instance, and every public
 * query first goes through CheckDay, so crossing into a new day drops an unfinished mission.
 */
using bririlin.unity.ui;
using data;
using form;
using main;

namespace game {
	/// <summary>
	/// 今日のミッション. 実際の日付ごとに MISSIONS_PER_DAY 個を順に挑戦する. 種類: 0 乗客数, 1 施設の数, 2 売上 (万).
	/// 挑戦を始めた時の値からの増えた分 (施設は数そのもの) が目標に届くと報酬が入る.
	/// </summary>
	public class MissionManager {

		public const int MISSIONS_PER_DAY = 3;

		public static bool targetValueToOne_;

		static MissionManager instance_ = new MissionManager();

		int day_ = -1;
		int index_;
		bool challenging_;
		bool suspended_;
		long startValue_;
		long progress_;

		public static MissionManager GetInstance() {
			return instance_;
		}

		void CheckDay() {
			AppData apdat = AppData.GetInstance();
			// Month and day become one number, for example March 5 becomes 305; any different
			// number counts as a new day.
			int day = apdat.GetRealMonth() * 100 + apdat.GetRealDay();
			if (day != day_) {
				day_ = day;
				index_ = 0;
				challenging_ = false;
				suspended_ = false;
				progress_ = 0;
			}
		}

		public MissionData GetTodayMission() {
			CheckDay();
			MissionData[] list = AppData.GetInstance().missionData_;
			if (list == null || list.Length == 0 || IsCompleted()) {
				return null;
			}
			// Example: day_ 305, index_ 1 and 10 missions select entry 306 % 10 = 6, so
			// consecutive missions and consecutive days step through the list in order.
			return list[(day_ + index_) % list.Length];
		}

		public bool IsCompleted() {
			CheckDay();
			return index_ >= MISSIONS_PER_DAY;
		}

		public int GetTodayRemainingMissionNum() {
			CheckDay();
			return MISSIONS_PER_DAY - index_;
		}

		public int GetTarget() {
			MissionData m = GetTodayMission();
			// While targetValueToOne_ is set, every target becomes 1.
			return m == null ? 0 : targetValueToOne_ ? 1 : m.target_;
		}

		public int GetReward() {
			MissionData m = GetTodayMission();
			return m == null ? 0 : m.reward_;
		}

		long GetValue(MissionData m) {
			AppData apdat = AppData.GetInstance();
			if (m.type_ == 0) {
				return apdat.game_.customersTotal_;
			} else if (m.type_ == 1) {
				return apdat.map_ == null ? 0 : apdat.map_.facilities_.Size();
			}
			return apdat.game_.salesTotal_;
		}

		public void StartMission() {
			MissionData m = GetTodayMission();
			if (m == null) {
				return;
			}
			challenging_ = true;
			suspended_ = false;
			progress_ = 0;
			startValue_ = GetValue(m);
		}

		public void SuspendMission() {
			if (!challenging_) {
				return;
			}
			challenging_ = false;
			suspended_ = true;
		}

		public void ResumeMission() {
			MissionData m = GetTodayMission();
			if (m == null) {
				return;
			}
			challenging_ = true;
			suspended_ = false;
			// Moving startValue_ back by the stored progress keeps what was already earned, while
			// gains made during the suspension are not counted.
			startValue_ = GetValue(m) - progress_;
		}

		public bool IsChallenging() {
			CheckDay();
			return challenging_;
		}

		public bool IsSuspended() {
			CheckDay();
			return suspended_;
		}

		public int GetProgressRate() {
			int target = GetTarget();
			return target <= 0 ? 0 : AppData.Clamp((int)(progress_ * 100 / target), 0, 100);
		}

		/// <summary>毎ティック: 達成したら報酬を渡して次のミッションへ.</summary>
		public void Update() {
			if (!IsChallenging()) {
				return;
			}
			MissionData m = GetTodayMission();
			if (m == null) {
				challenging_ = false;
				return;
			}
			long v = GetValue(m);
			// Facility missions (type 1) measure the current count itself, so facilities built
			// before the start also count; the other types measure growth since startValue_.
			progress_ = m.type_ == 1 ? v : v - startValue_;
			if (progress_ < GetTarget()) {
				return;
			}
			AppData apdat = AppData.GetInstance();
			if (m.rewardType_ == 0) {
				apdat.AddMoney(m.reward_, false);
			} else if (m.rewardType_ == 1) {
				apdat.AddPoint(m.reward_, true);
			} else {
				apdat.AddCoin(m.reward_);
			}
			m.clearNum_++;
			// The modulo keeps the reward text index inside REWARD_TEXTS when rewardType_ exceeds
			// the table length.
			PopupSystem.GetInstance().CreatePopup(Popup.Type.Info, 0, MyFormBase.LT("ミッション達成！ <0>", MyFormBase.LT(MissionData.REWARD_TEXTS[m.rewardType_ % MissionData.REWARD_TEXTS.Length], m.reward_)));
			index_++;
			challenging_ = false;
			progress_ = 0;
		}

		public string MakeTodayMissionTermText() {
			MissionData m = GetTodayMission();
			return m == null ? string.Empty : MyFormBase.LT(m.text_, GetTarget());
		}

		public void DrawProgressGauge(Graphics g, int x, int y) {
			int rate = GetProgressRate();
			g.SetColor(AppData.ColorDarkGray);
			g.FillRect(x, y, 196, 8);
			g.SetColor(AppData.ColorYellow);
			// The bar fills up to 194 of the 196 pixels inside a one-pixel border; rate 50 draws
			// 97 pixels.
			g.FillRect(x + 1, y + 1, 194 * rate / 100, 6);
			g.SetColor(AppData.ColorWhite);
			g.DrawString(MyFormBase.LT("<0>/<1>", progress_ + "\t" + GetTarget()), x + 196, y + 4, Graphics.RIGHT | Graphics.VCENTER);
		}
	}
}
