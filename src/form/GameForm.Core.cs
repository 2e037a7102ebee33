/*
 * Runs the main map screen of the game form. A state value set by ChangeState decides whether
 * cursor input selects buildings, places or moves them, removes them, applies an item, expands an
 * area or takes a screenshot. Per-frame logic such as UpdateMain, MoveCursor and CheckFpsBoost
 * reads key state from canvas_. Touch events are turned into the same cursor moves plus a
 * synthetic confirm-key click, so taps and keys share one confirmation path. The cursor position
 * lives in save_.ints[1] and [2], and every chip lookup goes through GetChipAt, which honours the
 * visibleFloor_ flags. Map changes call UpdateStaticRender so StaticRender rebuilds the cached
 * layer, while DynamicRender and DrawCursor add the moving parts each frame.
 */
using System;

using bririlin.unity;
using bririlin.unity.graphics;
using bririlin.unity.surface;
using bririlin.unity.ui;

using data;
using game;
using main;
using surface;

namespace form
{
	// true を返すと一覧から外れる
	public delegate bool UpdateMethod();
	/// <summary>
	/// Signature of the overlay drawers held in drawMethods_; IsMonthlyReportShow finds one of them
	/// by delegate equality.
	/// </summary>
	public delegate void DrawMethod(Graphics g);

	public partial class GameForm : MyFormBase
	{
		/// <summary>
		/// Bounds for scale_ in percent, where 100 draws one map pixel per screen pixel; PinchScale
		/// lets the scale go 40 above SCALE_MAX until the fingers lift.
		/// </summary>
		private const int SCALE_MIN = 50;
		private const int SCALE_MAX = 150;
		/// <summary>
		/// Cursor step per frame at scale 100; MoveCursor divides it by the scale, so at scale 50
		/// the step is 16 map pixels and the on-screen speed stays the same.
		/// </summary>
		private const int CURSOR_SPEED = 8;
		/// <summary>
		/// Height of the building info panel, also returned negated by GetBuildingInfoOffsetY.
		/// </summary>
		private const int BUILDING_INFO_HEIGHT = 48;
		// 建設中の向きを変えるボタン (GameForm.cs が読むキー 1<<30)
		private const int KEYID_CHANGE_DIRECTION_BUTTON = 30;
		// 月報告の駅ごとの利益の詳細ボタン (キー 1<<29)
		private const int KEYID_STATION_PROFITS_BUTTON = 29;

		// 静的な描画を次の描画で作り直す
		public bool shouldDraw_;
		/// <summary>
		/// Screen position of the first finger; -1 means no finger is down, which TouchMap checks
		/// before it starts a drag, and PinchDistance measures from it.
		/// </summary>
		private int touchX_ = -1;
		private int touchY_ = -1;
		// ピンチ: 二本目の指の位置、始めの指の間隔と拡大率
		private int pinchX_;
		private int pinchY_;
		/// <summary>
		/// Zero when no pinch is active; PinchMap stores at least 1 on touch down, so PinchScale
		/// never divides by zero.
		/// </summary>
		private int pinchDist_;
		private int pinchStartScale_;

		//----------------------------------
		// 状態
		//----------------------------------
		public void ChangeState(int state)
		{
			// Every state change resets the soft labels from the softLabels_ row of the new state,
			// cancels any road start point and build effect, and requests a static redraw;
			// returning to main also clears infinite popups and the held item.
			state_ = state;
			SetSoftLabel(softLabels_[state][0], softLabels_[state][1], -1, -1);
			buildRoadStartX_ = -1;
			buildEffectWait_ = 0;
			if (state == STATE_MAIN) {
				PopupSystem.GetInstance().RemoveAllInfinityPopups();
				item_ = null;
			}
			UpdateStaticRender();
		}

		public void BuildMode(int modelId)
		{
			buildNo_ = modelId;
			// The starting direction is 1 when the model has bit 1<<22, else 0; BuildFrame later
			// turns it into a sprite frame.
			buildDir_ = apdat_.chipModels_[modelId].Check(1 << 22) ? 1 : 0;
			// Clearing replaceBuilding_ stops a pending move from carrying over into a new build.
			replaceBuilding_ = null;
			// Models of type 7 go to STATE_BUILD_ROAD, where BuildRoad places a run of cells;
			// every other model is placed as one footprint.
			ChangeState(apdat_.chipModels_[modelId].type_ == 7 ? STATE_BUILD_ROAD : STATE_BUILD);
			PopupSystem.GetInstance().CreatePopup(Popup.Type.Assist, 28, "建てる場所を選んでください", true, string.Empty);
		}

		public void DestructMode()
		{
			ChangeState(STATE_DESTRUCT);
			PopupSystem.GetInstance().CreatePopup(Popup.Type.Assist, 28, "撤去する施設を選んでください", true, string.Empty);
		}

		public void ExpandMode(int mode)
		{
			// Stores which kind of expansion the expand state handles, then switches to that
			// state.
			expandMode_ = mode;
			ChangeState(STATE_EXPAND);
		}

		public void CaptureMode()
		{
			ChangeState(STATE_CAPTURE);
			captured_ = false;
			// These backups are what FinishCapture restores, so CaptureMode must run before
			// Capture or FinishCapture.
			qualityBackup_ = apdat_.save_.ints[51];
			drawWallBackup_ = apdat_.save_.ints[47];
			adBackup_ = GameDefines.ADMOB_ENABLE ? 1 : 0;
			// 撮影中は最高画質・壁あり・広告なし
			apdat_.save_.ints[51] = 0;
			apdat_.save_.ints[47] = 0;
			GameDefines.ADMOB_ENABLE = false;
			// ChangeResolution applies the changed settings at once rather than on a later frame.
			apdat_.ChangeResolution();
			PopupSystem.GetInstance().CreatePopup(Popup.Type.Assist, 28, "撮影する場所を選んでください", true, string.Empty);
		}

		// シャッター: ボタンを隠して画面を撮り、シェアしたら元に戻す
		public void Capture()
		{
			// captured_ keeps DrawCursor from drawing the cursor into the shot. The same done
			// callback is passed for both callback arguments, so either outcome restores the
			// settings and returns to main.
			captured_ = true;
			apdat_.PlaySe(1);
			Action done = delegate {
				FinishCapture();
				ChangeState(STATE_MAIN);
			};
			formMan_.Capture(view_, done, done, false, true);
		}

		public void FinishCapture()
		{
			// Writes back the values CaptureMode saved, to the same save indexes, and applies them
			// with ChangeResolution.
			apdat_.save_.ints[51] = qualityBackup_;
			apdat_.save_.ints[47] = drawWallBackup_;
			GameDefines.ADMOB_ENABLE = adBackup_ != 0;
			apdat_.ChangeResolution();
			captured_ = false;
		}

		// 月報告の数字: 売上, 研究員の月給, 人口の増加
		public void SetMonthlyReport(int sales, int salary, int population)
		{
			// Slot order is fixed: 0 sales, 1 salary, 2 population.
			monthlyReports_[0] = sales;
			monthlyReports_[1] = salary;
			monthlyReports_[2] = population;
		}

		//----------------------------------
		// 階の表示
		//----------------------------------
		public void SetVisibleOnlyOne(int floor)
		{
			// Leaves exactly one floor visible; a floor index outside the array hides every floor.
			for (int i = 0; i < visibleFloor_.Length; i++) {
				visibleFloor_[i] = i == floor;
			}
			UpdateStaticRender();
		}

		public bool IsVisible(int floor)
		{
			// The bounds check lets callers pass any index, including -1, and get false instead of
			// an exception.
			return floor >= 0 && floor < visibleFloor_.Length && visibleFloor_[floor];
		}

		public void ChangeFloorVisible(int floor, bool visible)
		{
			// Unlike IsVisible this indexes the array directly, so floor must be in range.
			visibleFloor_[floor] = visible;
			UpdateStaticRender();
		}

		//----------------------------------
		// 主状態
		//----------------------------------
		private bool UpdateMain(int frameCount)
		{
			// Returns true when it consumed input or the state is not main, and false when nothing
			// was handled.
			UpdateTimeZoneColor();
			// Registered updaters run only when frameCount is 0; looping over a copy lets an
			// updater that returns true be removed during the loop.
			if (frameCount == 0) {
				foreach (UpdateMethod m in updateMethods_.ToArray()) {
					if (m()) {
						updateMethods_.Remove(m);
					}
				}
			}
			// In any other state, only the time colour and the updaters run here.
			if (state_ != STATE_MAIN) {
				return true;
			}
			MoveCursor();
			// The move button only works while the info panel is showing, and moves the selected
			// building.
			if (canvas_.CheckKeyPulse(1 << KEYID_BUILDING_MOVE_BUTTON) && IsBuildingInfoShow()) {
				ReplaceMode(selectedMapChip_);
				return true;
			}
			// Bit 20 is the confirm key; TapMap also sends it through KeyClick.
			if (canvas_.CheckKeyPulse(1 << 20)) {
				MapChip chip = GetCursorChip(true);
				// A chip with view flag 2 opens the speed-up dialog for the first construction
				// area on its floor whose rect_ contains its cell.
				if (chip != null && chip.CheckView(2)) {
					// 工事中の場所: コインですぐに終わらせるか聞く
					foreach (ConstructArea area in apdat_.map_.constructAreas_) {
						if (area.floor_ != chip.floor_ || !area.rect_.Contains(chip.xi_, chip.yi_)) {
							continue;
						}
						// Area type 2 is sent as 1 and priced with expandCostSkipCoinCost_; any
						// other type is sent as 0 and priced with addAreaCostSkipCoinCost_.
						int type = area.type_ == 2 ? 1 : 0;
						MapData md = apdat_.map_.GetMapData();
						dialog_ = SubForm.MakeDialog(LT("工事をすぐに終わらせますか？") + "\n" + LT("コイン<0>枚", type == 0 ? md.addAreaCostSkipCoinCost_ : md.expandCostSkipCoinCost_), "はい\tいいえ", 0, "確認");
						dialog_.dialogId_ = DLGID_EXPAND_SPEED_UP;
						// The dialog result gets type, floor, area id and cell, enough to find the
						// area again.
						dialog_.arg_ = new int[] { type, area.floor_, area.id_, chip.xi_, chip.yi_ };
						Push(dialog_);
						return true;
					}
				}
				if (chip != null && chip.building_ != null) {
					SelectBuilding(chip.building_);
				}
			}
			return false;
		}

		// ゲージにたまった利用料を受け取り、業者の申請が来ているテナント募集中の施設は業者の選択へ、ほかは施設の情報を出す
		private void SelectBuilding(Building building)
		{
			// The reward is collected first, so selecting a building empties its gauge before any
			// panel or form opens.
			if (building.GetRewardValue() > 0) {
				apdat_.CollectReward(building, true);
			}
			if (building.IsWanted() && building.GetAppliedNum() > 0) {
				Push(SubForm.CreateTraderSelect(building));
				return;
			}
			ShowBuildingInfo(building.mapchip_);
		}

		// 方向キーでカーソルを動かす (タッチの移動は OnTouchEvent)
		private void MoveCursor()
		{
			// Integer division; at scale 150, 8 * 100 / 150 gives 5 map pixels per frame.
			int speed = CURSOR_SPEED * 100 / scale_;
			int dx = 0;
			int dy = 0;
			// Bits 16 to 19 move left, up, right and down; opposite keys cancel each other.
			if (canvas_.CheckKeyState(1 << 16)) {
				dx -= speed;
			}
			if (canvas_.CheckKeyState(1 << 18)) {
				dx += speed;
			}
			if (canvas_.CheckKeyState(1 << 17)) {
				dy -= speed;
			}
			if (canvas_.CheckKeyState(1 << 19)) {
				dy += speed;
			}
			// cursorPressCnt_ counts consecutive moving frames; cursorHideWait_ restarts on
			// movement and counts down to zero while idle.
			if (dx != 0 || dy != 0) {
				cursorPressCnt_++;
				cursorHideWait_ = CURSOR_HIDE_WAIT;
				SetCursor(apdat_.save_.ints[1] + dx, apdat_.save_.ints[2] + dy);
			} else {
				cursorPressCnt_ = 0;
				if (cursorHideWait_ > 0) {
					cursorHideWait_--;
				}
			}
		}

		// カーソルの下のマス。visibleOnly なら表示中の階だけ、でなければ表示中の階と開いた階の隣の未開放の階を上から探す
		private MapChip GetCursorChip(bool visibleOnly)
		{
			return GetChipAt(apdat_.save_.ints[1], apdat_.save_.ints[2], visibleOnly);
		}

		private MapChip GetChipAt(int x, int y, bool visibleOnly)
		{
			Map map = apdat_.map_;
			// Searches from the top floor down, so the highest non-empty chip at that point wins.
			for (int floor = map.floor_.Length - 1; floor >= 0; floor--) {
				// For example, with floor 2 hidden and in state 1, a call with visibleOnly false
				// still checks floor 2, and a call with true skips it.
				if (!IsVisible(floor) && (visibleOnly || map.GetFloorState(floor) != 1)) {
					continue;
				}
				MapChip chip = map.GetMapChip(floor, x, y);
				if (chip != null && !chip.IsEmptyChip()) {
					return chip;
				}
			}
			return null;
		}

		private bool IsSelectable(MapChip chip)
		{
			// Chips with view flag 1 are rejected even on a visible floor.
			return chip != null && IsVisible(chip.floor_) && !chip.CheckView(1);
		}

		//----------------------------------
		// 建設
		//----------------------------------
		private int[] BuildArea(MapChip chip, ChipModel model)
		{
			// Footprint as x, y, width and height in cells, starting at the chip's cell, in the
			// form IsBuildPossible takes.
			return new int[] { chip.xi_, chip.yi_, model.sizeWidth_, model.sizeHeight_ };
		}

		private int BuildFrame(ChipModel model)
		{
			// Type 6 models use every other frame, so direction 1 selects frame 2; other models
			// use the direction as the frame.
			return model.type_ == 6 ? buildDir_ * 2 : buildDir_;
		}

		// 支払い (pay 1: お金、足りなければコインの確認 / 2: コイン)。払えたら true
		private bool PayBuildCost(int price, int pay)
		{
			// Coin payment first converts the price with GetMoneyProxyCoin.
			if (pay == 2) {
				return apdat_.PayCost(apdat_.GetMoneyProxyCoin(price), 2);
			}
			// When money is short, asks whether to pay with coins and returns false, so nothing is
			// built on this call.
			if (!apdat_.CheckMoney(price)) {
				dialog_ = SubForm.MakeDialog(LT("お金が足りません") + "\n" + LT("コイン<0>枚で建てますか？", apdat_.GetMoneyProxyCoin(price)), "建てる\tやめる", 0, "確認");
				dialog_.dialogId_ = DLGID_BUILD_COIN;
				Push(dialog_);
				return false;
			}
			return apdat_.PayCost(price, 1);
		}

		private bool HasBuildStock(ChipModel model, int num)
		{
			// Infinite models skip the stock check entirely.
			if (model.IsInfinity() || model.GetBuildStock() >= num) {
				return true;
			}
			PopupSystem.GetInstance().CreatePopup(Popup.Type.Assist, 28, "在庫がありません", false, string.Empty);
			return false;
		}

		private void Build(MapChip chip, int pay)
		{
			if (chip == null) {
				return;
			}
			ChipModel model = apdat_.chipModels_[buildNo_];
			// Placement is checked before stock and cost, so no money is taken for an invalid
			// spot.
			if (!IsBuildPossible(buildNo_, chip.floor_, BuildArea(chip, model))) {
				PopupSystem.GetInstance().CreatePopup(Popup.Type.Assist, 28, "ここには建てられません", false, string.Empty);
				return;
			}
			// Because || short-circuits, PayBuildCost never runs when stock is missing.
			if (!HasBuildStock(model, 1) || !PayBuildCost(model.GetPrice(), pay)) {
				return;
			}
			// Stock is taken only after payment succeeds.
			if (!model.IsInfinity()) {
				model.AddBuildStock(-1);
			}
			apdat_.map_.AddBuilding(buildNo_, chip.floor_, chip.xi_, chip.yi_, BuildFrame(model));
			apdat_.AddBuildHistory(buildNo_);
			buildEffectX_ = chip.xi_;
			buildEffectY_ = chip.yi_;
			// Starts a 10-frame build effect at the cell; ChangeState cancels it.
			buildEffectWait_ = 10;
			UpdateStaticRender();
		}

		private void BuildRoad(MapChip chip, int pay)
		{
			java.util.Vector<int[]> locations = GetBuildRoadLocations(chip);
			// Null or empty locations mean there is no run to place, so nothing is charged.
			if (locations == null || locations.Size() == 0) {
				return;
			}
			int[][] cells = locations.ToArray();
			ChipModel model = apdat_.chipModels_[buildNo_];
			// Stock and price scale with the cell count; for example 5 cells at price 3 cost 15
			// and need a stock of 5.
			if (!HasBuildStock(model, cells.Length) || !PayBuildCost(model.GetPrice() * cells.Length, pay)) {
				return;
			}
			int floor = chip.floor_;
			foreach (int[] cell in cells) {
				apdat_.map_.AddBuilding(buildNo_, floor, cell[0], cell[1], BuildFrame(model));
			}
			if (!model.IsInfinity()) {
				model.AddBuildStock(-cells.Length);
			}
			apdat_.AddBuildHistory(buildNo_);
			// Resets the road start so the next tap begins a new run.
			buildRoadStartX_ = -1;
			PopupSystem.GetInstance().RemoveAllInfinityPopups();
			UpdateStaticRender();
		}

		private void Replace(MapChip chip)
		{
			if (chip == null || replaceBuilding_ == null) {
				return;
			}
			ChipModel model = replaceBuilding_.model_;
			// selectedMapChip_ is set to the old chip first, so a refused move leaves the info
			// panel on the building.
			selectedMapChip_ = replaceBuilding_.mapchip_;
			if (!IsBuildPossible(model.id_, chip.floor_, BuildArea(chip, model))) {
				PopupSystem.GetInstance().CreatePopup(Popup.Type.Assist, 28, "ここには移動できません", false, string.Empty);
				return;
			}
			Map map = apdat_.map_;
			// The old building leaves the map before the new one is added in its new place.
			map.RemoveBuilding(replaceBuilding_);
			Building building = map.AddBuilding(model.id_, chip.floor_, chip.xi_, chip.yi_, BuildFrame(model));
			if (building != null) {
				// 移動は工事なしで終わる
				building.buildWait_ = 0;
				// Trader and equipment slots move to the new building; the slot array is shared by
				// reference, not copied.
				building.trader_ = replaceBuilding_.trader_;
				building.equipmentSlots_ = replaceBuilding_.equipmentSlots_;
			}
			replaceBuilding_ = null;
			selectedMapChip_ = null;
			ChangeState(STATE_MAIN);
		}

		private void Destruct(MapChip chip)
		{
			// Chips with bit 1<<24 are never removed; DrawBuildingInfo also hides the remove
			// button for them.
			if (chip == null || chip.building_ == null || chip.Check(1 << 24)) {
				return;
			}
			Building building = chip.building_;
			apdat_.map_.RemoveBuilding(building);
			// Removal gives back one unit of stock to finite models, the reverse of Build.
			if (!building.model_.IsInfinity()) {
				building.model_.AddBuildStock(1);
			}
			// The selection is dropped when its chip no longer holds a building, as after removing
			// that same building.
			if (selectedMapChip_ != null && selectedMapChip_.building_ == null) {
				selectedMapChip_ = null;
			}
			buildEffectX_ = chip.xi_;
			buildEffectY_ = chip.yi_;
			buildEffectWait_ = 10;
			UpdateStaticRender();
		}

		// アイテムを使う施設を選ぶ
		private void UpdateChipSelect()
		{
			MoveCursor();
			if (!canvas_.CheckKeyPulse(1 << 20)) {
				return;
			}
			MapChip chip = GetCursorChip(true);
			// Only buildings whose model has flag 16 take items; the same flag makes the info
			// panel show quality and stock.
			if (chip == null || chip.building_ == null || !chip.building_.model_.Check(16)) {
				PopupSystem.GetInstance().CreatePopup(Popup.Type.Assist, 28, "この施設には使えません", false, string.Empty);
				return;
			}
			if (!chip.building_.UseItem(item_)) {
				PopupSystem.GetInstance().CreatePopup(Popup.Type.Assist, 28, "この施設には使えません", false, string.Empty);
				return;
			}
			// Item stock drops only after UseItem succeeds.
			item_.SubStock(1);
			ShowBuildingInfo(chip.building_.mapchip_);
			ChangeState(STATE_MAIN);
		}

		//----------------------------------
		// 拡張の確認
		//----------------------------------
		private SubForm MakeExpandPlatformDialog(Platform platform, MapChip chip)
		{
			// Shows the map's current expand cost; the dialog keeps the platform and chip for its
			// result handler.
			SubForm dialog = SubForm.MakeDialog(LT("ホームを拡張します") + "\n" + LT("費用") + " <pic=money>" + YEN("万", chip.map_.GetExpandCost()), "決定", 0, "確認");
			dialog.dialogId_ = DLGID_EXPAND_PLATFORM;
			dialog.platform_ = platform;
			dialog.mapchip_ = chip;
			return dialog;
		}

		private SubForm MakeExpandFloorAreaDialog(ExpandableArea area, MapChip chip)
		{
			SubForm dialog = SubForm.MakeDialog(LT("フロアを拡張します") + "\n" + LT("費用") + " <pic=money>" + YEN("万", chip.map_.GetExpandCost()), "決定", 0, "確認");
			dialog.dialogId_ = DLGID_EXPAND_FLOOR_AREA;
			dialog.expandableArea_ = area;
			dialog.mapchip_ = chip;
			return dialog;
		}

		//----------------------------------
		// 拡大率
		//----------------------------------
		public int GetScaleMin()
		{
			return SCALE_MIN;
		}

		public int GetScaleMax()
		{
			return SCALE_MAX;
		}

		public void SetScale(int scale)
		{
			// Calls SetCursor with the unchanged cursor so it is worked out again under the new
			// scale.
			scale_ = scale;
			pinchScaleFrame_ = 0;
			SetCursor(apdat_.save_.ints[1], apdat_.save_.ints[2]);
		}

		// 見えているマップの幅・高さ (マップの画素)
		public int GetGameWidth()
		{
			// For example, at scale 50 the view shows VIEW_W * 2 map pixels across.
			return VIEW_W * 100 / scale_;
		}

		public int GetGameHeight()
		{
			return VIEW_H * 100 / scale_;
		}

		//----------------------------------
		// 処理落ち対策 (足りないフレームを論理の回数で補う)
		//----------------------------------
		private void InitFpsBoost()
		{
			// The first measurement comes one second from now; the history starts full of the
			// target rate, so skipping cannot turn on at startup.
			nextTime_ = AppData.GetTimeMillis() + 1000;
			fpsCount_ = 0;
			fpsAveFocus_ = 0;
			aveFps_ = formMan_.GetTargetFps();
			for (int i = 0; i < fpsAve_.Length; i++) {
				fpsAve_[i] = aveFps_;
			}
			frameSkip_ = false;
			frameSkipCount_ = 0;
			// A single entry of 1 means every frame runs the logic once.
			frameSkipList_ = new int[] { 1 };
		}

		private void CheckFpsBoost()
		{
			// Counts frames; once per second it stores the count in the ring buffer fpsAve_ and
			// averages the buffer.
			fpsCount_++;
			long now = AppData.GetTimeMillis();
			if (now < nextTime_) {
				return;
			}
			nextTime_ = now + 1000;
			fpsAve_[fpsAveFocus_] = fpsCount_;
			fpsAveFocus_ = (fpsAveFocus_ + 1) % fpsAve_.Length;
			fpsCount_ = 0;
			int sum = 0;
			foreach (int f in fpsAve_) {
				sum += f;
			}
			// Kept at least 1 so the list length below stays positive.
			aveFps_ = Math.Max(1, sum / fpsAve_.Length);
			int target = formMan_.GetTargetFps();
			// Skipping turns on only when skipFrame_ is set and the average is below three
			// quarters of the target; at target 30, an average of 22 gives 88 < 90 and skips,
			// while 23 gives 92 and does not.
			frameSkip_ = skipFrame_ && aveFps_ * 4 < target * 3;
			if (!frameSkip_) {
				frameSkipList_ = new int[] { 1 };
				return;
			}
			// 1 秒に足りない回数を、2 回動くフレームに割り振る
			skipFps_ = aveFps_;
			// The extra runs are capped at aveFps_ because a frame runs at most twice; at target
			// 30 and average 20, 10 of 20 entries are 2, for 30 runs a second.
			skipCount_ = Math.Min(target - aveFps_, aveFps_);
			frameSkipList_ = new int[aveFps_];
			for (int i = 0; i < frameSkipList_.Length; i++) {
				frameSkipList_[i] = i < skipCount_ ? 2 : 1;
			}
			frameSkipCount_ = 0;
		}

		//----------------------------------
		// タッチ
		//----------------------------------
		// 描画中に登録するタッチ。画面の座標に直して Draw の最後に登録する
		private void AddTouch(Graphics g, int id, int x, int y, int w, int h, int value, TouchOption option)
		{
			// Scales about the view origin; with scale 50 and VIEW_X 0, x 100 lands at screen x
			// 50.
			int sx = VIEW_X + (x - VIEW_X) * scale_ / 100;
			int sy = VIEW_Y + (y - VIEW_Y) * scale_ / 100;
			// Entry layout: null, id, screen x, screen y, scaled width, scaled height, value,
			// option.
			touchQueue_.Add(new object[] { null, id, sx, sy, w * scale_ / 100, h * scale_ / 100, value, option });
		}

		public override int GetTouchValue(int type, int index)
		{
			// Types that map to a config row read SubForm's config; all others fall back to the
			// base form.
			int row = SubForm.ConfigRowOf(type);
			return row >= 0 ? SubForm.GetConfig(row) : base.GetTouchValue(type, index);
		}

		public override void SetTouchValue(int type, int value)
		{
			// Only the upper 16 bits of type are compared: 0x17 toggles the floor given by value,
			// 0x18 hides the mini menu when value is 0, and 0x19 selects a mini menu entry.
			switch (type & unchecked((int)0xffff0000)) {
			case 0x170000:
				ChangeFloorVisible(value, !IsVisible(value));
				return;
			case 0x180000:
				hideMiniMenu_ = value == 0;
				miniMenuFrame_ = 0;
				return;
			case 0x190000:
				miniMenuSelect_ = value;
				return;
			}
			int row = SubForm.ConfigRowOf(type);
			if (row >= 0) {
				// 0xffff is stored as -1.
				SubForm.SetConfig(row, value == 0xffff ? -1 : value);
			} else {
				base.SetTouchValue(type, value);
			}
		}

		public override bool OnTouchEvent(TouchEvent e)
		{
			TouchComponent c = e.component;
			// Touches are ignored unless this form is on top.
			if (c == null || !apdat_.IsTopForm(this)) {
				return true;
			}
			// Component 19 is the map; pointer 1, the second finger, drives the pinch, and any
			// other pointer pans and taps.
			if (c.id == 19 && e.pointer == 1) {
				return PinchMap(e);
			}
			if (c.id == 19) {
				return TouchMap(e);
			}
			// Apart from the map, only clicks on components whose value is 0x1C0000 or 0 are
			// handled.
			if (e.type != TouchEvent.TOUCH_CLICK || c.value != 0x1C0000 && c.value != 0) {
				return true;
			}
			if (c.value == 0x1C0000) {
				int[] a = c.option.args;
				// The option args give the chip position passed to GetMapChipAt.
				MapChip chip = apdat_.map_.GetMapChipAt(a[0], a[1], a[2]);
				if (chip != null && chip.building_ != null && chip.building_.present_ != -1) {
					int itemId = chip.building_.present_;
					// present_ is reset to -1 before the get form is pushed, so each present is
					// handed out once.
					chip.building_.present_ = -1;
					Push(SubForm.MakeGetEvent(5, itemId, 1, false));
				}
			} else if (c.id == 0) {
				dialog_ = SubForm.MakeDialog(LT("今日のミッションを中断しますか？"), "中断する\tやめる", 1, "確認");
				dialog_.dialogId_ = DLGID_MISSION_SUSPEND;
				Push(dialog_);
			} else if (c.id == 2) {
				// 全階を表示する / 地上階だけにする
				bool all = true;
				// all ends true when every floor with state 2 is already visible; for example,
				// states 2, 2, 1 with visibility true, false, false give false, so floors 0 and 1
				// become visible and floor 2 is hidden.
				for (int i = 0; i < visibleFloor_.Length; i++) {
					all &= visibleFloor_[i] || apdat_.map_.GetFloorState(i) != 2;
				}
				if (all) {
					SetVisibleOnlyOne(apdat_.map_.GetGroundFloorIndex());
				} else {
					for (int i = 0; i < visibleFloor_.Length; i++) {
						visibleFloor_[i] = apdat_.map_.GetFloorState(i) == 2;
					}
					UpdateStaticRender();
				}
			} else if (c.id == 3 && state_ == STATE_MAIN) {
				// Catching the VIP works only in main state and only when SearchVip finds one.
				Human vip = apdat_.map_.SearchVip();
				if (vip != null) {
					catchHuman_ = vip;
					catchMapChip_ = null;
					StartCatch();
				}
			} else if (c.id == 4) {
				isFrontCut_ = !isFrontCut_;
				UpdateStaticRender();
			}
			return true;
		}

		private void StartCatch()
		{
			// Remembers where the cursor was when the catch starts and restarts the catch frame
			// count.
			catchStartCursorX_ = apdat_.save_.ints[1];
			catchStartCursorY_ = apdat_.save_.ints[2];
			catchFrame_ = 0;
			ChangeState(STATE_CATCH);
		}

		private Human SearchHumanAt(int x, int y)
		{
			Human found = null;
			int best = 30;
			foreach (Human h in apdat_.map_.allHumans_.ToArray()) {
				// Distance is |dx| + |dy| to the middle of the body, y minus half the height; only
				// people on visible floors within 30 count, the nearest wins, and ties keep the
				// first.
				int d = (int)(Math.Abs(h.x_ - x) + Math.Abs(h.y_ - h.GetHeight() / 2 - y));
				if (IsVisible(h.floor_) && d < best) {
					best = d;
					found = h;
				}
			}
			return found;
		}

		// 画面の座標をマップの画素に直す
		private int ToMapX(int x)
		{
			// Inverse of AddTouch's scaling, offset by the camera; with camX_ 200 and scale 200, a
			// touch 40 pixels right of VIEW_X maps to 220.
			return camX_ + (x - VIEW_X) * 100 / scale_;
		}

		private int ToMapY(int y)
		{
			return camY_ + (y - VIEW_Y) * 100 / scale_;
		}

		// マップのドラッグでカメラを動かし、タップでマスを選ぶ
		private bool TouchMap(TouchEvent e)
		{
			switch (e.type) {
			case TouchEvent.TOUCH_DOWN:
				// Touch down only records the start; a drag is not decided until the finger moves.
				touchX_ = e.x;
				touchY_ = e.y;
				touchDragCamera_ = false;
				break;
			case TouchEvent.TOUCH_SLIDE:
				// While a pinch is active, moving the first finger changes the scale instead of
				// panning.
				if (pinchDist_ > 0) {
					touchX_ = e.x;
					touchY_ = e.y;
					PinchScale();
				} else if (touchX_ >= 0 && (touchDragCamera_ || Math.Abs(e.x - touchX_) + Math.Abs(e.y - touchY_) > 4)) {
					touchDragCamera_ = true;
					SetCursor(apdat_.save_.ints[1] - (e.x - touchX_) * 100 / scale_, apdat_.save_.ints[2] - (e.y - touchY_) * 100 / scale_);
					touchX_ = e.x;
					touchY_ = e.y;
				}
				break;
			case TouchEvent.TOUCH_UP:
				touchX_ = -1;
				break;
			case TouchEvent.TOUCH_CLICK:
				// A click that ends a drag is not treated as a tap.
				if (!touchDragCamera_) {
					TapMap(ToMapX(e.x), ToMapY(e.y));
				}
				touchDragCamera_ = false;
				break;
			}
			return true;
		}

		// 二本の指の間隔で拡大率を変える。最大を 40 まで越えられ、指を離すと最大に戻る
		private bool PinchMap(TouchEvent e)
		{
			pinchX_ = e.x;
			pinchY_ = e.y;
			if (e.type == TouchEvent.TOUCH_DOWN) {
				// touchDragCamera_ is set so the click after a pinch is not treated as a tap.
				pinchDist_ = Math.Max(1, PinchDistance());
				pinchStartScale_ = scale_;
				touchDragCamera_ = true;
			} else if (e.type == TouchEvent.TOUCH_UP) {
				pinchDist_ = 0;
				// On release, a scale above the maximum is pulled back; a scale at or below it
				// stays.
				SetScale(Math.Min(scale_, GetScaleMax()));
			} else if (pinchDist_ > 0) {
				PinchScale();
			}
			return true;
		}

		private int PinchDistance()
		{
			// Distance between the second finger (pinch) and the first finger (touch), in screen
			// pixels.
			return (int)Math.Sqrt((pinchX_ - touchX_) * (pinchX_ - touchX_) + (pinchY_ - touchY_) * (pinchY_ - touchY_));
		}

		private void PinchScale()
		{
			isPinch_ = true;
			// Scales by the ratio of the current to the starting distance; from 100 with the
			// distance doubled this gives 200, clamped to 190.
			SetScale(AppData.Clamp(pinchStartScale_ * PinchDistance() / pinchDist_, GetScaleMin(), GetScaleMax() + 40));
		}

		private void TapMap(int x, int y)
		{
			// In expand state, hidden floors in state 1 can be picked too.
			MapChip chip = GetChipAt(x, y, state_ != STATE_EXPAND);
			touchedChip_ = chip;
			// 捕捉: 近くの人、いなければマスにカーソルを寄せる
			if (state_ == STATE_MAIN && catchHumanEnable_) {
				catchHuman_ = SearchHumanAt(x, y);
				catchMapChip_ = chip;
				if (catchHuman_ != null || chip != null) {
					StartCatch();
				}
				return;
			}
			if (chip == null) {
				return;
			}
			if (state_ == STATE_MAIN) {
				if (chip.building_ != null) {
					SelectBuilding(chip.building_);
				}
				return;
			}
			if (state_ == STATE_CATCH || state_ == STATE_PLATFORM) {
				return;
			}
			// 他の状態ではカーソルをそのマスに合わせ、もう一度のタップで決定する
			MapChip cur = GetCursorChip(state_ != STATE_EXPAND);
			// The cursor is placed 30 and 15 pixels from the chip's draw position.
			SetCursor(chip.drawX_ + 30, chip.drawY_ + 15);
			// cur was read before the cursor moved, so the first tap on a chip only moves the
			// cursor and a second tap sends the confirm key.
			if (cur == chip) {
				canvas_.KeyClick(1 << 20);
			}
		}

		//----------------------------------
		// 描画
		//----------------------------------
		private void InitOffscreen()
		{
			// Clears the stored size and requests a static redraw.
			oldWidth_ = 0;
			oldHeight_ = 0;
			UpdateStaticRender();
		}

		private bool StaticRender(Graphics g, Offscreen offscreen)
		{
			// The static layer is rebuilt only when UpdateStaticRender or shouldDraw_ asks for it;
			// both flags are cleared before drawing.
			if (!isUpdateStaticRender_ && !shouldDraw_) {
				return false;
			}
			isUpdateStaticRender_ = false;
			shouldDraw_ = false;
			g.SetColor(timeZoneColors_ != null ? timeZoneColors_[TIME_ZONE_COLOR_BG] : AppData.ColorBlack);
			g.FillRect(0, 0, offscreen.Image.GetWidth(), offscreen.Image.GetHeight());
			// Shifts the origin by the camera so map coordinates draw in place, then resets it.
			g.SetOrigin(VIEW_X - camX_, VIEW_Y - camY_);
			RenderMap(g, false);
			g.SetOrigin(0, 0);
			return true;
		}

		private bool DynamicRender(Graphics g, Offscreen offscreen)
		{
			RenderMap(g, true);
			DrawCursor();
			apdat_.DrawZSortObjects(g);
			return true;
		}

		private void RenderMap(Graphics g, bool dynamic)
		{
			if (apdat_.map_ == null || visibleFloor_ == null || viewMapChips_ == null) {
				return;
			}
			MakeZMapChips(g, apdat_.map_, dynamic);
			// The static pass draws under a shifted origin, so only the dynamic pass adds the
			// camera offset itself.
			int dx = dynamic ? VIEW_X - camX_ : 0;
			int dy = dynamic ? VIEW_Y - camY_ : 0;
			foreach (MapChip chip in viewMapChips_.ToArray()) {
				// Child chips are skipped so a building covering several cells draws its info
				// once.
				if (chip.building_ != null && !chip.CheckChild()) {
					DrawBuildingChipInfo(g, chip, dx + chip.drawX_, dy + chip.drawY_ - chip.GetModel(false).height_, chip.GetFrame(), chip.depth_ + 2);
				}
			}
			// The static pass flushes z-sorted objects here; the dynamic pass flushes them in
			// DynamicRender after DrawCursor has added its own.
			if (!dynamic) {
				apdat_.DrawZSortObjects(g);
			}
		}

		// 建設の下書きとカーソル
		private void DrawCursor()
		{
			// No cursor or placement preview in main or catch state, or during a capture.
			if (state_ == STATE_MAIN || state_ == STATE_CATCH || captured_) {
				return;
			}
			MapChip chip = GetCursorChip(state_ != STATE_EXPAND);
			if (chip == null) {
				return;
			}
			int x = VIEW_X - camX_ + chip.drawX_;
			int y = VIEW_Y - camY_ + chip.drawY_;
			if (state_ == STATE_BUILD || state_ == STATE_REPLACE) {
				ChipModel model = apdat_.chipModels_[buildNo_];
				bool ok = IsBuildPossible(buildNo_, chip.floor_, BuildArea(chip, model));
				// The preview is tinted red when placement fails and drawn with -1 otherwise.
				int color = ok ? -1 : Color(255, 80, 80, 255);
				apdat_.InsertZSortObject(chip.landId_, 4, chip.depth_ + 997, model.seb_, BuildFrame(model), x, y - chip.GetModel(false).height_, 0, 192, color);
			}
			// The cursor sprite switches frame every 10 loops.
			apdat_.InsertZSortObject(chip.landId_, 3, chip.depth_ + 998, 0, loopCounter_ / 10 % 2, x, y, 0);
		}

		private void DrawItemLabel(MapChip chip, int x, int y)
		{
			int[] slots = chip.building_.equipmentSlots_;
			// The label is drawn only when at least one slot is not -1.
			if (slots == null || Array.Exists(slots, s => s != -1) == false) {
				return;
			}
			apdat_.InsertZSortObject(0, 3, chip.depth_ + 997, 123, 0, x + 44, y - 20);
		}

		private void DrawRewardGauge(MapChip chip, int x, int y)
		{
			Building building = chip.building_;
			// Max is at least 1 to avoid division by zero; for example a value of 30 out of 120
			// gives rate 25.
			int max = Math.Max(1, building.GetRewardMax());
			int rate = AppData.Clamp(building.GetRewardValue() * 100 / max, 0, 100);
			// The gauge rises 13 pixels for each extra cell of model height.
			int ty = y - 30 - 13 * (building.model_.sizeHeight_ - 1);
			apdat_.InsertZSortGauge(0, 9, chip.depth_ + 998, 50, x + 10, ty, rate, true);
		}

		// ホームの柵は隣がホームでないときに付ける
		private bool CheckPlatformFence(MapChip chip)
		{
			// A null neighbour counts as non-platform, so a platform at the edge gets a fence.
			return chip == null || chip.GetModelType(false) != 2;
		}

		private void DrawBalanceGraph(Graphics g, int x, int y)
		{
			barGraph_.Draw(g, x, y);
		}

		public bool IsMonthlyReportShow()
		{
			// The report counts as showing exactly while its drawer is registered.
			return drawMethods_.Contains(DrawMonthlyReport);
		}

		public bool IsBuildingInfoShow()
		{
			// The panel shows while buildingInfoFrame_ is below BUILDING_INFO_FRAME_LENGTH.
			return selectedMapChip_ != null && selectedMapChip_.building_ != null && buildingInfoFrame_ < BUILDING_INFO_FRAME_LENGTH;
		}

		public int GetBuildingInfoOffsetY()
		{
			return -BUILDING_INFO_HEIGHT;
		}

		private void DrawBuildingInfo(Graphics g)
		{
			// The direction button appears while building or moving, when this form is on top and
			// the model lacks bit 1<<13.
			if ((state_ == STATE_BUILD || state_ == STATE_BUILD_ROAD || state_ == STATE_REPLACE) && apdat_.IsTopForm(this) && !apdat_.chipModels_[buildNo_].Check(1 << 13)) {
				SubForm.DrawButton(g, "方向", VIEW_W - 54, 50, 50, 5, 0x10000 | KEYID_CHANGE_DIRECTION_BUTTON, TouchOption.Create().Margin(2, 2, 2, 2));
			}
			if (!IsBuildingInfoShow() || !apdat_.IsTopForm(this)) {
				return;
			}
			Building building = selectedMapChip_.building_;
			int w = 236;
			int x = (view_.GetGameWidth() - w) / 2;
			// In portrait the panel sits 35 pixels higher.
			int y = view_.GetGameHeight() - BUILDING_INFO_HEIGHT - (apdat_.IsPortrait() ? 35 : 0);
			ext.util.Lib.FillBox(g, x, y, w, BUILDING_INFO_HEIGHT - 2, new int[] { Color(90, 90, 110, 255), Color(255, 255, 255, 255) });
			g.PushFont(10);
			g.SetColor(AppData.ColorBlack);
			g.DrawString(building.model_.name_, x + 6, y + 10, 32);
			if (building.IsConstructing()) {
				g.DrawString(LT("工事中"), x + 6, y + 26, 32);
			} else if (building.model_.Check(16)) {
				g.DrawString(LT("品質") + " " + building.GetQuality(false) + "  " + LT("在庫") + " " + building.GetStock() + "/" + building.GetStockMax(), x + 6, y + 26, 32);
			}
			g.PopFont();
			// The detail button appears only for chips with flag 2048.
			if (selectedMapChip_.Check(2048)) {
				SubForm.DrawButton(g, "詳細", x + w - 98, y + 2, 94, 5, 0x10000 | KEYID_BUILDING_INFO_BUTTON, TouchOption.Create().Margin(2, 2, 2, 2));
			}
			// The remove button is hidden for chips with bit 1<<24, matching the check in
			// Destruct.
			if (!selectedMapChip_.Check(1 << 24) && state_ == STATE_MAIN) {
				SubForm.DrawButton(g, "撤去", x + w - 98, y + 22, 94, 5, 0x10000 | 28, TouchOption.Create().Margin(2, 2, 2, 2));
			}
			// 移動 sits left of 詳細, clear of the name; 撤去 keeps the lower row
			if (state_ == STATE_MAIN) {
				SubForm.DrawButton(g, "移動", x + w - 146, y + 2, 46, 5, 0x10000 | KEYID_BUILDING_MOVE_BUTTON, TouchOption.Create().Margin(2, 2, 2, 2));
			}
		}

		private void DrawDebugInfo(Graphics g)
		{
			// Draws the pinch scale and the last touched position for debugging.
			DrawPinchScaleForDebug(g);
			DrawTouchedPosForDebug(g);
		}
	}
}
