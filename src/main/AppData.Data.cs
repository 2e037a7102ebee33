using data;
using bririlin.unity.util;

namespace main
{
	/// <summary>
	/// The data tables BootForm loads from the data archive, in the order of scr.inf, and the chip
	/// roles and affinity lists it derives from them.
	/// </summary>
	public partial class AppData
	{
		public ChipModel[] chipModels_;
		public MapData[] mapList_;
		public EventMessage[] eventMsgs_;
		public Talk[] talks_;
		public News[] news_;
		public Manual[] manuals_;
		public ItemData[] itemData_;
		public Character[] characters_;
		public CharaEventData[] charaEventData_;
		public MailData[] mailData_;
		public CarModel[] carModels_;
		public EventData[] eventData_;
		public RouteData[] routeData_;
		public ResearchData[] researchData_;
		public AffinityData[] affinityData_;
		public MapGroup[] mapGroup_;
		public TraderData[] traders_;
		public SkillData[] skillData_;
		public RankingData[] rankingData_;
		public PopEventData[] popEventData_;
		public MissionData[] missionData_;
		public SeasonBonusData[] seasonBonusData_;
		public SeasonEventData[] seasonEventData_;
		public MapTextData[] mapTextData_;
		public TutorialData[] tutorialData_;

		// チップの役割 (モデル id)
		public int hideChip_;
		public int wildChip_;
		public int expandableChip_;
		public int floorChip_;
		public int atriumChip_;
		public int destructChip_;

		/// <summary>For each chipModels_ index, the affinityData_ ids whose chipModel1_ is that chip.</summary>
		public int[][] affinityTable_;

		private static readonly string[] ADJUST_KIND_NAMES = { "チップ", "イベント" };

		/// <summary>
		/// Returns the rows placed at the index of their id_ (kind 0 chips, 1 events), so that the
		/// code can look them up by id; unused ids stay null. The array keeps the element type.
		/// </summary>
		public BaseData[] AdjustDataList(BaseData[] list, int kind)
		{
			int max = -1;
			foreach (BaseData d in list) {
				if (d != null && d.id_ > max) {
					max = d.id_;
				}
			}
			BaseData[] r = (BaseData[])System.Array.CreateInstance(list.GetType().GetElementType(), max + 1);
			foreach (BaseData d in list) {
				if (d == null) {
					continue;
				}
				if (r[d.id_] != null) {
					Log.Println("[AppData.AdjustDataList] " + ADJUST_KIND_NAMES[kind] + "の id が重複しています。 id = " + d.id_);
				}
				r[d.id_] = d;
			}
			return r;
		}
	}
}
