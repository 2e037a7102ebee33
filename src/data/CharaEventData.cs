using main;

namespace data
{
	/// <summary>
	/// Events of a customer that come at the levels of EVENT_LEVELS: script_[i] is the event
	/// (an EventData id and its arguments) fired at EVENT_LEVELS[i], empty for none; texts_[i] says what it gives.
	/// </summary>
	public class CharaEventData : BaseData
	{
		public static readonly int[] EVENT_LEVELS = { 5, 10, 20, 30, 50, 99 };

		public int[][] script_;
		public string[] texts_;

		public override void Load(StringArrayStream s)
		{
			id_ = s.ReadInt();
			name_ = s.ReadString();
			script_ = s.ReadIntss();
			texts_ = s.ReadStrings();
		}

		public string GetEventText(int index)
		{
			return index < texts_.Length ? texts_[index] : string.Empty;
		}

		/// <summary>Fires the event of the character event charaEventId (-1 none) for reaching level, if there is one.</summary>
		public static void ExecEvent(int level, int charaEventId, int charaId)
		{
			if (charaEventId < 0) {
				return;
			}
			AppData ad = AppData.GetInstance();
			CharaEventData ced = ad.charaEventData_[charaEventId];
			int i = System.Array.IndexOf(EVENT_LEVELS, level);
			if (i < 0 || i >= ced.script_.Length || ced.script_[i].Length == 0) {
				return;
			}
			ad.ExecuteScript(ced.script_[i], ad.characters_[charaId].name_, charaId);
		}
	}
}
