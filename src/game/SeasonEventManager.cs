using data;
using main;

namespace game {
	/// <summary>
	/// 季節イベント. 予約したイベント (state_ 2) はその月 (month_) になると開かれ、その月のあいだ客が増える.
	/// 費用は街のレベルで上がる.
	/// </summary>
	public class SeasonEventManager {

		public const int STATE_RESERVED = 2;

		static SeasonEventManager instance_ = new SeasonEventManager();

		public static SeasonEventManager GetInstance() {
			return instance_;
		}

		public int GetCost(SeasonEventData data) {
			return data.cost_ * AppData.ClampMin(AppData.GetInstance().GetTownLevel(), 1);
		}

		public void ReserveSeasonEvent(int id) {
			AppData.GetInstance().seasonEventData_[id].state_ = STATE_RESERVED;
		}

		public bool IsReserved(int id) {
			return AppData.GetInstance().seasonEventData_[id].state_ == STATE_RESERVED;
		}

		/// <summary>月が変わったとき: その月の予約を開き、開いたイベントを返す (なければ null).</summary>
		public SeasonEventData StartMonth(int month) {
			SeasonEventData held = null;
			foreach (SeasonEventData d in AppData.GetInstance().seasonEventData_) {
				if (d != null && d.state_ == STATE_RESERVED && d.month_ == month) {
					d.state_ = 1;
					held = d;
				}
			}
			return held;
		}
	}
}
