/*
 * Holds AppData's game-wide queries and setting changes, most of which read or write numbered
 * slots in the save_ and sysSave_ records. Menu unlocks and new marks are bit masks in
 * sysSave_.lngs[10] and lngs[11], indexed by menu number. IsSubMenuNew adds a scan of the data
 * tables, and GetSubMenuNewNum and IsMainMenuNew roll those marks up to main menus through
 * SubForm.SUB_MENU. The name input panels check text against a ban-word list before writing it.
 * Other methods derive seasons, play time, coin prices, ground/underground affinity codes and
 * filtered lists from map, platform, car model and save data.
 */
using bririlin.unity.native;
using bririlin.unity.io;
using bririlin.unity.util;
using bririlin.unity.ui;
using bririlin.common.cfg;
using java.util;
using data;
using form;
using game;
using kfw.panel;
using ext.util;
using system.billing;
using System.Linq;

namespace main {
	/// <summary>
	/// セーブ、グローバル変数、システムデータを保持し、アプリケーション系の処理
	/// をおこなう。
	/// </summary>
	public partial class AppData : SaveRecorder {

		/// <summary>
		/// Walks every ranking entry and keeps the last one whose score (100 minus id_) is at least
		/// rank, so the result depends on table order and is null when none passes. Example: ids
		/// 10, 30 and 50 score 90, 70 and 50; with rank 60 the first two pass and the id-30 entry
		/// is returned.
		/// </summary>
		public RankingData GetRankingData(int rank) {
			RankingData data = null;
			int difficulty = map_.GetMapData().rankingDifficulty_;
			foreach (RankingData rd in rankingData_) {
				int point = 100 - rd.id_;
				if (point >= rank) {
					data = rd;
				}
			}
			return data;
		}

		/// <summary>
		/// Station names are kept in strs[0] of the system property for the map data id.
		/// </summary>
		public string GetStationName(int mapDataId) {
			return GetSysGame(mapDataId).strs[0];
		}

		public string GetCurrentStationName() {
			MapData mapData = map_.GetMapData();
			return GetStationName(mapData.id_);
		}

		/// <summary>
		/// Ignores a null name. Otherwise writes the name into the loaded save's name slot, when a
		/// save exists, and into the system property, so both stay in step.
		/// </summary>
		public void SetStationName(int mapDataId, string name) {
			if (name == null) {
				return;
			}
			if (save_ != null) {
				save_.strs[SAVES_NAME] = name;
			}
			GetSysGame(mapDataId).strs[0] = name;

		}

		public Property GetSysGame(int mapDataId) {
			return sysSave_.pros[mapDataId];
		}

		public void ShowStationNameInputPanel(int mapDataId) {
			MainPanel panel = new MainPanel(
					LT("駅の名前")
					+ LT("(全角<0>文字)", Language.Japanese() ? 5 : 10),
					apdat_.GetStationName(mapDataId), 10,
					2, null);
			// The callback returns without writing on a null result or an unchanged name. A banned
			// word shows a dialog and also leaves the name as it was, so only a new, allowed name
			// reaches SetStationName.
			panel.Show(canvas_, delegate(string name) {
				if (name == null) {
					return;
				}
				StreamingData data = StreamingData.GetInstance();
				if (data.CheckIfHaveBanWord(name)) {
					PushMessageDialog("不可使用禁用词，请重试");
					return;
				}
				if (GetStationName(mapDataId).Equals(name)) {
					return;
				}
				SetStationName(mapDataId, name);
			});
		}

		public void ShowTrainSetNameInputPanel(TrainSet trainSet) {
			MainPanel panel = new MainPanel(
					LT("編成の名前")
					+ LT("(全角<0>文字)", Language.Japanese() ? 5 : 10),
					LT(trainSet.name_), 10,
					2, null);
			// Same checks as the station panel, but the name is written straight to
			// trainSet.name_. The unchanged test compares against the raw name_, not the
			// LT-translated text the panel was filled with.
			panel.Show(canvas_, delegate(string name) {
				if (name == null) {
					return;
				}
				StreamingData data = StreamingData.GetInstance();
				if (data.CheckIfHaveBanWord(name)) {
					PushMessageDialog("不可使用禁用词，请重试");
					return;
				}
				if (trainSet.name_.Equals(name)) {
					return;
				}
				trainSet.name_ = name;
			});
		}

		internal bool PushMessageDialog(string text) {
			return Push(SubForm.MakeDialog(text,
					"了解", 0, "メッセージ"));
		}

		/// <summary>
		/// Opens, without a new mark, each of the first 26 menus whose MENU_STATES entry is 0.
		/// </summary>
		private void InitMenuState() {
			for (int t = 0; t < 26; t++) {
				if (SubForm.MENU_STATES[t] == 0) {
					OpenMenu(t, false);
				}
			}
		}

		/// <summary>
		/// Sets the menu's bit in the unlock mask lngs[10] and, unless newMark is false, in the new
		/// mask lngs[11]. The menu &amp; 63 keeps the shift inside 64 bits; for example, menu 3
		/// sets the value 8.
		/// </summary>
		public void OpenMenu(int menu, bool newMark = true) {
			sysSave_.lngs[10] |= 1L << (menu & 63);
			if (newMark) {
				sysSave_.lngs[11] |= 1L << (menu & 63);
			}
		}

		public bool IsMenuOpen(int menu) {
			return (sysSave_.lngs[10] & (1L << menu)) != 0;
		}

		/// <summary>
		/// Clears only the new mark; the unlock bit in lngs[10] is kept.
		/// </summary>
		public void DeleteSubMenuNew(int menu) {
			sysSave_.lngs[11] &= ~(1L << (menu & 63));
		}

		/// <summary>
		/// Counts the sub-menus listed for the main menu that are both open and marked new.
		/// </summary>
		public int GetSubMenuNewNum(int mainMenu) {
			int cnt = 0;
			int[] subMenus = SubForm.SUB_MENU[mainMenu];
			foreach (int subMenu in subMenus) {
				if (IsMenuOpen(subMenu) && IsSubMenuNew(subMenu)) {
					cnt += 1;
				}
			}
			return cnt;
		}

		public bool IsMainMenuNew(int menu) {
			return GetSubMenuNewNum(menu) > 0;
		}

		/// <summary>
		/// An explicit new bit returns true at once. Otherwise menus 4, 9, 11, 15 and 16 report new
		/// when any matching data entry has new_ set and state_ 1. Chip models must also pass flag
		/// 2048, and characters must be type 1. Every other menu returns false.
		/// </summary>
		public bool IsSubMenuNew(int menu) {
			if ((sysSave_.lngs[11] & (1 << menu)) != 0) {
				return true;
			}
			if (menu == 4) {
				foreach (ChipModel model in chipModels_) {
					if (model == null) {
						continue;
					}
					if (model.new_ && model.state_ == 1
							&& model.Check(2048)) {
						return true;
					}
				}
			} else if (menu == 9) {
				foreach (RouteData route in routeData_) {
					if (route.new_ && route.state_ == 1) {
						return true;
					}
				}
			} else if (menu == 11) {
				foreach (ItemData item in itemData_) {
					if (item.new_ && item.state_ == 1) {
						return true;
					}
				}
			} else if (menu == 15) {
				foreach (Character character in characters_) {
					if (character.new_ && character.type_ == 1
							&& character.state_ == 1) {
						return true;
					}
				}
			} else if (menu == 16) {
				foreach (CarModel model in carModels_) {
					if (model.new_ && model.state_ == 1) {
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Maps the cost type to its sale season through Game.SALE_SEASON_COST_TYPES, then asks
		/// whether that season is active.
		/// </summary>
		public bool IsCostSale(int costType) {
			return IsSeason(Game.SALE_SEASON_COST_TYPES[costType]);
		}

		/// <summary>
		/// Menu 4 follows cost type 0, menu 12 follows cost types 1 or 3, and menu 8 follows cost
		/// type 2.
		/// </summary>
		public bool IsSubMenuSale(int menu) {
			if (menu == 4) {
				return IsCostSale(0);
			} else if (menu == 12) {
				return IsCostSale(1)
						|| IsCostSale(3);
			} else if (menu == 8) {
				return IsCostSale(2);
			}
			return false;
		}

		/// <summary>
		/// The map returns pairs of lower and upper stage numbers, and each pair gets a fare-up
		/// popup. A null result means there is nothing to show.
		/// </summary>
		public void UpdateFareRange() {
			Vector<int[]> rets = map_.UpdateFareRange();
			if (rets == null) {
				return;
			}
			foreach (int[] distPair in rets) {
				int lowerStageNo = distPair[0];
				int upperStageNo = distPair[1];
				AddFareUpPopup(lowerStageNo, upperStageNo);
			}
		}

		public int GetSeason() {
			// save_.ints[10] is read as a zero-based month, so 1 is added before the month is
			// mapped.
			return GetSeason(save_.ints[10] + 1);
		}

		/// <summary>
		/// December to February gives 3, March to May 0, June to August 1, and September to
		/// November 2. For example, month 7 returns 1.
		/// </summary>
		public int GetSeason(int month) {
			if (month >= 12 || month <= 2) {
				return 3;
			} else if (month >= 3 && month <= 5) {
				return 0;
			} else if (month >= 6 && month <= 8) {
				return 1;
			} else if (month >= 9 && month <= 11) {
				return 2;
			}
			return 1;
		}

		public void DeleteNew(BaseData[] data) {
			foreach (BaseData d in data) {
				// Only entries flagged deleteNew_ lose their new mark, and null entries are
				// skipped.
				if (d != null && d.deleteNew_) {
					d.new_ = false;
				}
			}
		}

		public bool IsSubscriptionHighspeedMode() {
			// Subscription counts only when billing item 1 exists and its CheckProvision check
			// passes.
			MyBilling billing = MyBilling.GetInstance();
			BillingItem item = billing.GetItem(1);
			if (item == null) {
				return false;
			}
			return item.CheckProvision();
		}

		public bool IsBoughtHighspeedMode() {
			return sysSave_.ints[39] == 0;
		}

		/// <summary>
		/// Any one of rental, subscription or purchase unlocks the mode.
		/// </summary>
		public bool IsHighspeedModeOpen() {
			return IsRentalHighspeedMode() || IsSubscriptionHighspeedMode()
					|| IsBoughtHighspeedMode();
		}

		public bool IsRentalHighspeedMode() {
			return sysSave_.ints[7] == 1;
		}

		/// <summary>
		/// Sets the rental flag, then fires event 121.
		/// </summary>
		public void RentHighspeedMode() {
			sysSave_.ints[7] = 1;
			apdat_.ExecEvent(121, null, string.Empty, -1);
		}

		public void ReturnHighspeedMode() {
			sysSave_.ints[7] = 0;
			// sysSave_.ints[23] is reset only when neither a subscription nor a purchase keeps the
			// mode open.
			if (IsSubscriptionHighspeedMode() == false && IsBoughtHighspeedMode() == false) {
				sysSave_.ints[23] = 0;
			}
		}

		public bool IsAdEnabled() {
			// Returns false when no system save is loaded; otherwise ads are enabled while
			// ints[20] is 0.
			if (sysSave_ == null) {
				return false;
			}
			return sysSave_.ints[20] == 0;
		}

		/// <summary>
		/// Measures play time since the mark stored in lngs[6].
		/// </summary>
		public long GetAdElapsedTimeMillis() {
			return GetPlayTime() - sysSave_.lngs[6];
		}

		public bool IsReviewed() {
			return sysSave_.ints[18] == 0;
		}

		public bool HasReviewedCoinGotten() {
			return sysSave_.ints[19] == 0;
		}

		public static long GetTimeMillis() {
			return ClockTime.GetTime();
		}

		/// <summary>
		/// Play time is the total stored in lngs[8] plus the wall-clock time since the start mark
		/// in lngs[7]. For example, 5000 stored and a start 1000 ms ago give 6000.
		/// </summary>
		public long GetPlayTime() {
			return sysSave_.lngs[8] + (GetTimeMillis() - sysSave_.lngs[7]);
		}

		/// <summary>
		/// affinityTable_ lists the affinity data ids for the first model, and they are searched in
		/// order for the second model's id. The order of the arguments matters.
		/// </summary>
		public AffinityData SearchChipModelAffinity(int modelId1, int modelId2) {
			int[] dataIds = affinityTable_[modelId1];
			foreach (int dataId in dataIds) {
				AffinityData data = affinityData_[dataId];
				if (data.chipModel2_ == modelId2) {
					return data;
				}
			}
			return null;
		}

		public bool CheckChipModelAffinity(int modelId1, int modelId2) {
			return SearchChipModelAffinity(modelId1, modelId2) != null;
		}

		public int GetYear() {
			return sysSave_.ints[21];
		}

		public void AddYear(int year) {
			sysSave_.ints[21] += year;
		}

		public void SubYear(int year) {
			// Clamps the year at 0, so subtracting more than is stored gives 0.
			sysSave_.ints[21] = ClampMin(sysSave_.ints[21] - year, 0);
		}

		/// <summary>
		/// Returns 0 when no platform serves the route. It returns 1 for a route with flag 2 on or
		/// above the ground floor index, 2 for a route without the flag below it, and 0 otherwise.
		/// </summary>
		public int GetGroundUnderAffinity(RouteData route) {
			TrainManager trainMgr = TrainManager.GetInstance();
			int platformNo = trainMgr.SearchPlatformNoOfRoute(route.id_);
			if (platformNo == -1) {
				return 0;
			}
			Platform platform = apdat_.map_.GetPlatform(platformNo);
			if (route.Check(2)) {
				if (platform.floor_ >= apdat_.map_.GetGroundFloorIndex()) {
					return 1;
				}
			} else {
				if (platform.floor_ < apdat_.map_.GetGroundFloorIndex()) {
					return 2;
				}
			}
			return 0;
		}

		/// <summary>
		/// Dummy models return 0. A type 2 car returns 1 when a checked condition finds a non-metro
		/// route or a non-underground floor; any other car returns 2 when a checked condition finds
		/// a metro route or an underground floor. Each condition counts only when its check flag is
		/// true. Example: a type 2 car with checkRoute true on a non-metro route returns 1.
		/// </summary>
		public int GetGroundUnderAffinity(int carModelId, bool isMetroRoute, bool isUnderground, bool checkRoute, bool checkFloor) {
			CarModel carModel = carModels_[carModelId];
			if (carModel.Check(CarModel.FLAG_DUMMY)) {
				return 0;
			}

			if (carModel.type_ == 2) {
				if (checkRoute && !isMetroRoute || checkFloor && !isUnderground) {
					return 1;
				}
			} else {
				if (checkRoute && isMetroRoute || checkFloor && isUnderground) {
					return 2;
				}
			}
			return 0;
		}

		public int GetGroundUnderAffinity(int carModelId, int platformNo) {
			CarModel carModel = carModels_[carModelId];
			if (carModel.Check(CarModel.FLAG_DUMMY)) {
				return 0;
			}

			// A missing platform or a platform with no route (Route -1) gives 0. Otherwise both
			// the route and the floor checks are applied.
			Platform platform = map_.GetPlatform(platformNo);
			if (platform == null || platform.Route == -1) {
				return 0;
			}
			RouteData route = apdat_.routeData_[platform.Route];
			bool isMetroRoute = route.Check(2);
			bool isUnderground = platform.floor_ < map_.GetGroundFloorIndex();
			return GetGroundUnderAffinity(carModelId, isMetroRoute, isUnderground, true, true);
		}

		public int[] GetGroundUnderAffinities(int[] carModelIds, int platformNo, bool checkRoute, bool checkFloor) {
			// The array is sized by carModels_.Length. Entry n matches position n in carModelIds,
			// and entries past that position stay 0, as all entries do when the platform has no
			// route.
			int[] affinities = new int[carModels_.Length];
			Lib.InitArray(affinities, 0);

			Platform platform = map_.GetPlatform(platformNo);
			if (platform == null || platform.Route == -1) {
				return affinities;
			}
			RouteData route = apdat_.routeData_[platform.Route];
			bool isMetroRoute = route.Check(2);
			bool isUnderground = platform.floor_ < map_.GetGroundFloorIndex();
			for (int n = 0; n < carModelIds.Length; n++) {
				affinities[n] = GetGroundUnderAffinity(carModelIds[n], isMetroRoute, isUnderground, checkRoute, checkFloor);
			}
			return affinities;
		}

		public Image GetImage(Seb seb, int frame) {
			int[] spr = seb.GetSprite(frame, 0);
			// Element 1 of the sprite is the image id; -1 means the frame has no image, and null
			// is returned.
			int imageId = spr[1];
			if (imageId == -1) {
				return null;
			}
			return seb.GetManager().img[imageId];
		}

		public int GetTownLevel() {
			return save_.ints[22];
		}

		/// <summary>
		/// Returns the first main menu whose list contains subMenu. If it is not listed, sub-menu
		/// 24 falls back to main menu 2 and any other value gives -1.
		/// </summary>
		public int GetMainMenu(int subMenu) {
			for (int t = 0; t < SubForm.SUB_MENU.Length; t++) {
				int[] subMenus = SubForm.SUB_MENU[t];
				foreach (int sm in subMenus) {
					if (sm == subMenu) {
						return t;
					}
				}
			}
			if (subMenu == 24) {
				return 2;
			}
			return -1;
		}

		/// <summary>
		/// Keeps items whose state_ is not 0 and whose category_ is 0, and only type_ 0 items when
		/// equipmentOnly is set. It returns in-stock items first and out-of-stock items after, each
		/// group in table order.
		/// </summary>
		public Vector MakeItemList(bool equipmentOnly) {
			Vector<ItemData> opens = new Vector<ItemData>();
			Vector<ItemData> outs = new Vector<ItemData>();
			foreach (ItemData item in itemData_) {
				if (item.state_ == 0) {
					continue;
				}
				if (item.category_ != 0) {
					continue;
				}
				if (equipmentOnly && item.type_ != 0) {
					continue;
				}
				if (item.GetStock() > 0) {
					opens.Add(item);
				} else {
					outs.Add(item);
				}
			}
			Vector dest = new Vector();
			foreach (object o in opens) {
				dest.Add(o);
			}
			foreach (object o in outs) {
				dest.Add(o);
			}
			return dest;
		}

		/// <summary>
		/// Finds the first text whose termYears_ is at least termYear, then adds it and every later
		/// text whose termYears_ is at most termYear. For example, terms 3, 5, 2, 8 with termYear 4
		/// give the texts for 5 and 2. If nothing qualifies, only the last listed text is returned.
		/// </summary>
		public Vector<MapTextData> MakeMapTextVector(int[] mapTexts, int termYear) {
			Vector<MapTextData> v = new Vector<MapTextData>();
			for (int t = 0; t < mapTexts.Length; t++) {
				int mapTextDataId = mapTexts[t];
				MapTextData data = mapTextData_[mapTextDataId];
				if (data.termYears_ >= termYear) {
					v.Add(data);
					for (int n = t + 1; n < mapTexts.Length; n++) {
						int nextMapTextDataId = mapTexts[n];
						MapTextData nextData = mapTextData_[nextMapTextDataId];
						if (nextData.termYears_ <= termYear) {
							v.Add(nextData);
						}
					}
					break;
				}
			}
			if (v.IsEmpty()) {
				int t = mapTexts.Length - 1;
				int mapTextDataId = mapTexts[t];
				v.Add(mapTextData_[mapTextDataId]);
			}
			return v;
		}

		public bool CheckWall(MapChip chip, MapChip neighborChip, int dir) {
			// No neighbour passes at once, and a neighbour of model type 7 or 2 fails at once.
			if (neighborChip == null) {
				return true;
			}
			int neighborChipModelType = neighborChip.GetModelType(false);
			if (neighborChipModelType == 7) {
				return false;
			}
			if (neighborChipModelType == 2) {
				return false;
			}
			int neighborMountModelType = neighborChip.GetModelType(true);
			if (neighborMountModelType == 6) {
				int neighborRampFrame = neighborChip.GetFrame();
				// Ramp frames come in pairs per direction, so frame / 2 gives the direction; for
				// example, frame 5 means direction 2.
				int neighborRampDir = neighborRampFrame / 2;
				if (neighborRampDir == dir) {
					return false;
				}
			}

			// For a type 2 chip, frame 1 or 2 beside a type 1 neighbour fails. A neighbour in a
			// different xi_ column that is not a type 6 mount also fails.
			if (chip.GetModelType(false) == 2) {
				if (chip.GetFrame(false) == 1 && neighborChipModelType == 1
						|| chip.GetFrame(false) == 2 && neighborChipModelType == 1) {
					return false;
				}
				if (neighborChip.xi_ != chip.xi_ && neighborMountModelType != 6) {
					return false;
				}
			}

			if (neighborChip.GetModel(false).Check(32)) {
				return false;
			}

			return true;
		}

		public void ChangeResolution() {
			// Resolution types 0, 1 and 2 set the scale to 100, 75 and 50 percent. Any other value
			// leaves the scale unchanged.
			int resolutionType = save_.ints[51];
			IApplication app = IApplication.GetCurrentApp();
			if (resolutionType == 0) {
				app.SetResolutionScaleRatio(100);
			} else if (resolutionType == 1) {
				app.SetResolutionScaleRatio(75);
			} else if (resolutionType == 2) {
				app.SetResolutionScaleRatio(50);
			}
		}

		public bool SupportsResolutionChange() {
			return true;
		}

		public void ChangeHumanDrawCut() {
			// Level 0 gives a ratio of 100, level 1 gives 50, and any other level gives 30. Each
			// human is passed to Lib.Hits with that ratio on every call: a hit shows it and a miss
			// hides it.
			int humanDrawCutLevel = sysSave_.ints[33];
			int humanDrawCutRatio;
			if (humanDrawCutLevel == 0) {
				humanDrawCutRatio = 100;
			} else if (humanDrawCutLevel == 1) {
				humanDrawCutRatio = 50;
			} else {
				humanDrawCutRatio = 30;
			}
			foreach (Human human in map_.allHumans_) {
				if (Lib.Hits(humanDrawCutRatio)) {
					human.BitOff(Human.FLAG_HIDE);
				} else {
					human.BitOn(Human.FLAG_HIDE);
				}
			}
		}

		/// <summary>
		/// Keeps traders of the building's trader type whose town level is at most save_.ints[22]
		/// and whose chip quality is at most the building's quality.
		/// </summary>
		public Vector<int> MakeAppliedTraderIds(Building building) {
			Vector<int> ids = new Vector<int>();
			foreach (TraderData data in apdat_.traders_) {
				if (data.type_ != building.model_.traderType_) {
					continue;
				}
				if (data.townLevel_ > save_.ints[22]) {
					continue;
				}
				if (data.chipQuality_ > building.GetQuality(false)) {
					continue;
				}
				ids.Add(data.id_);
			}
			return ids;
		}

		private void InitBuildHistory() {
			// Ten slots, with -1 marking an empty slot.
			buildHistory_ = Lib.CreateIntArray(10, -1);
		}

		/// <summary>
		/// An id already in the history is ignored. Otherwise entries shift left, the oldest at
		/// index 0 is dropped, and the new id goes last; for example, [..., 7, 9] plus 4 gives
		/// [..., 9, 4].
		/// </summary>
		public void AddBuildHistory(int chipModelId) {
			if (Lib.Search(buildHistory_, chipModelId) != -1) {
				return;
			}
			for (int t = 0; t < buildHistory_.Length - 1; t++) {
				buildHistory_[t] = buildHistory_[t + 1];
			}
			buildHistory_[buildHistory_.Length - 1] = chipModelId;
		}

		public bool IsEventCut() {
			return sysSave_.ints[41] == 1;
		}

		public Vector MakeLevelUnlockableCharacters(Character[] characters) {
			// Takes level-locked characters in level order and keeps them while the points left
			// after paying each cost stay above zero. The lambda lowers point as a running total.
			// Example: 100 points and costs 40, 50 and 30 keep the first two (60, then 10), and
			// the third stops the list at -20. A cost that leaves exactly 0 is excluded.
			int point = apdat_.GetPoint();
			return characters.Where(c => c.IsLevelLocked()).OrderBy(c => c.level_)
					.TakeWhile(c => (point -= Character.GetLevelUnlockCost(c.level_)) > 0).ToVector();
		}

		public void ChangeMapChipResource(int season) {
			// Season 3 falls back to 2 unless the map has flag 1.
			if (season == 3 && !map_.GetMapData().Check(1)) {
				season = 2;
			}

			// The old chip resource is disposed and collected before the new one is loaded from
			// record 1 for the season.
			if (resChip_ != null) {
				resChip_.Dispose();
				resChip_ = null;
				Lib.GC();
			}
			resChip_ = new ResourceManager(
					null,
					null,
					null,
					null, null, null, null);
			resChip_.Load(RecordStore.ReadRecord(1,
					SEASON_CHIPS[season]), 3);
		}

		public void ConfigForWeakDrawDevice() {
			// Does nothing unless both saves are loaded and the device is flagged as weak. It then
			// sets resolution type 2 (50 percent in ChangeResolution) and human draw cut level 1
			// (ratio 50 in ChangeHumanDrawCut), among other slots.
			if (save_ == null || sysSave_ == null) {
				return;
			}
			if (BririlinPlugin.IsWeakDrawDevice() == false) {
				return;
			}
			save_.ints[3] = 1;
			save_.ints[51] = 2;
			save_.ints[47] = 1;
			save_.ints[48] = 1;
			save_.ints[49] = 1;
			sysSave_.ints[33] = 1;
			sysSave_.ints[35] = 1;
		}

		public bool IsPortrait() {
			return UnityEngine.Screen.width < UnityEngine.Screen.height;
		}

		public bool IsLandscape() {
			return !IsPortrait();
		}

		/// <summary>
		/// Portrait means the screen width is less than its height; the viewport height is 360 in
		/// portrait and 280 otherwise.
		/// </summary>
		public void ChangeViewport() {
			if (IsPortrait()) {
				IApplication.GetCurrentApp().SetViewport(240, 360);
			} else {
				IApplication.GetCurrentApp().SetViewport(240, 280);
			}
		}

		public void Update24Ad() {
			// Once play time since the lngs[6] mark reaches AD_TIME_MILLIS, ads are turned off
			// globally and ints[20] is saved right away, so IsAdEnabled stays false after a
			// restart.
			if (sysSave_ == null || IsAdEnabled() == false) {
				return;
			}
			if (GetAdElapsedTimeMillis() >= AD_TIME_MILLIS) {
				GameDefines.ADMOB_ENABLE = false;
				sysSave_.ints[20] = 1;
				SaveSystem();
			}
		}

		public int GetHighspeedModeRentalPrice() {
			// App type 3 gives 30; every other type gives 20.
			if (Config.APPLI_TYPE == 2) {
				return 20;
			} else if (Config.APPLI_TYPE == 3) {
				return 30;
			} else {
				return 20;
			}
		}

		public static int GetBuildCoinPrice(long moneyPrice) {
			// The price is a tenth of the money price, never below 1; for example, 250 gives 25
			// and 5 gives 1.
			return ClampMin((int)moneyPrice / 10, 1);
		}

		public int GetCoinPrice() {
			// 60 plus 30 per year plus a fifth of sysSave_.ints[40]. For example, year 2 with
			// ints[40] at 12 gives 60 + 60 + 2 = 122.
			return 60 + GetYear() * 30 + sysSave_.ints[40] / 5;
		}

		public int GetCoinPrice(int num) {
			// The unit price times num is scaled by the percent rate costRates_[3]. Season 3
			// halves the rate, and the rate is never below 1. For example, 122 × 2 = 244 at rate
			// 100 halved to 50 gives 122.
			int ret = GetCoinPrice() * num;
			int rate = game_.costRates_[3];
			if (IsSeason(3)) {
				rate = rate * 50 / 100;
			}
			rate = ClampMin(rate, 1);
			return ret * rate / 100;
		}

		public int GetMoneyProxyCoin(int money) {
			// A tenth of the money, never below 1.
			return ClampMin(money / 10, 1);
		}

		public int GetPointProxyCoin(int point) {
			return point;
		}
	}
}
