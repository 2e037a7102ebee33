/*
 * Runs the main in-game screen. Init restores the cursor and camera, shows only the ground floor,
 * creates the shared offscreen renderer and its blur, and allocates the bookkeeping lists. Update
 * then runs once per frame. It handles auto-save, the wait countdown, queued forms, soft-label
 * buttons and the mini menu. It then calls _update one or more times, depending on high-speed mode
 * and the frame-skip list, and finally rebuilds the dynamic and static chip lists. Each _update
 * first applies the result of a closed dialog, eases the cursor during a catch, advances the game,
 * and then dispatches on state_, which together with dialog_ routes control between these steps.
 */
using game;
using bririlin.unity.m3d4.util3d;
using ext.util;
using bririlin.common.cfg;
using main;
using UnityEngine;
using UnityStandardAssets.ImageEffects;
using bririlin.unity.ui;
using data;
using java.util;
using bririlin.unity.form;
using bririlin.unity;
using bririlin.unity.graph;
namespace form
{
	
	
	public partial class GameForm : MyFormBase
	{
		/// <summary>
		/// Values for state_. Init starts in STATE_MAIN, and Update and _update branch on these
		/// values to pick the per-frame handler.
		/// </summary>
		public const  int STATE_MAIN = 0;
		public const  int STATE_BUILD = 1;
		public const  int STATE_BUILD_ROAD = 2;
		public const  int STATE_DESTRUCT = 3;
		public const  int STATE_CATCH = 4;
		public const  int STATE_EXPAND = 5;
		public const  int STATE_PLATFORM = 6;
		public const  int STATE_REPLACE = 7;
		public const  int STATE_CHIP_SELECT = 8;
		public const  int STATE_CAPTURE = 9;
		/// <summary>
		/// Identifiers written to a pushed SubForm's dialogId_. When that dialog closes, _update
		/// compares its id against these to decide how to apply its result.
		/// </summary>
		private const  int DLGID_TESTLIMIT = 100;
		private const  int DLGID_GET_TIME_FAILED = 99;
		private const  int DLGID_STOCK_DOWN = 98;
		private const  int DLGID_SITE_BANNER = 97;
		private const  int DLGID_ADD_PLATFORM = 96;
		private const  int DLGID_EXPAND_PLATFORM = 95;
		private const  int DLGID_EXPAND_FLOOR_AREA = 94;
		private const  int DLGID_BUILD_COIN = 93;
		private const  int DLGID_EXPAND_SPEED_UP = 92;
		private const  int DLGID_MISSION_SUSPEND = 91;
		public const  int PINCH_SCALE_PADDING = 40;
		/// <summary>
		/// Upper bound for pinchScaleFrame_. Init starts the counter at this value, and Update
		/// counts back up to it whenever no pinch is active.
		/// </summary>
		private const  int PinchScaleHideFrame = 40;
		/// <summary>
		/// Same value as the literal 40 that _update writes to cursorHideWait_ on every frame of
		/// cursor easing.
		/// </summary>
		public const  int CURSOR_HIDE_WAIT = 40;
		/// <summary>
		/// Values for expandMode_. In STATE_EXPAND, EXPAND mode tries platform or floor-area
		/// expansion, while ADD_AREA opens the expand form on an expandable chip.
		/// </summary>
		public const  int EXPAND_MODE_EXPAND = 0;
		public const  int EXPAND_MODE_ADD_AREA = 1;
		private const  int MONTHLY_REPORT_FRAME_LENGTH = 100;
		private const  int MONTHLY_REPORT_STEP_BALANCE = 0;
		private const  int MONTHLY_REPORT_STEP_SEASON = 1;
		private const  int MONTHLY_REPORT_INCOME = 0;
		private const  int MONTHLY_REPORT_EXPENSE = 1;
		private const  int MONTHLY_REPORT_MOVE_NUM = 2;
		private const  int MONTHLY_REPORT_END = 3;
		private const  int BUILDING_INFO_FRAME_LENGTH = 240;
		/// <summary>
		/// Single-bit key masks (1 &lt;&lt; 25, 1 &lt;&lt; 26, 1 &lt;&lt; 27). The KEYID_ values
		/// below are their bit positions.
		/// </summary>
		private const  int KEY_BUILDING_MOVE_BUTTON = 33554432;
		private const  int KEY_BUILDING_INFO_BUTTON = 67108864;
		private const  int KEY_GAME_SPEED_BUTTON = 134217728;
		private const  int KEYID_BUILDING_MOVE_BUTTON = 25;
		private const  int KEYID_BUILDING_INFO_BUTTON = 26;
		public const  int KEYID_GAME_SPEED_BUTTON = 27;
		public const  int TIME_ZONE_COLOR_MAP = 0;
		public const  int TIME_ZONE_COLOR_BG = 1;
		public const  int TIME_ZONE_COLOR_END = 2;
		/// <summary>
		/// Two groups of four RGB triples. The group count equals TIME_ZONE_COLOR_END, and
		/// timeZoneColors_ is allocated with the same length.
		/// </summary>
		private readonly  int[][][] TIME_ZONE_COLORS = new int[][][]{new int[][]{new int[]{255, 240, 230}, new int[]{255, 255, 255}, new int[]{245, 220, 180}, new int[]{45, 75, 120}}, new int[][]{new int[]{140, 235, 255}, new int[]{140, 220, 255}, new int[]{240, 170, 110}, new int[]{45, 45, 85}}};
		public bool skipFrame_ = true;
		/// <summary>
		/// One pair for each of the ten STATE_ values. The numbers match soft-label ids tested with
		/// IsPushSoftLabel, such as 7 and 8 in the main state, 22 and 3 in the build states, and 17
		/// for the direction button.
		/// </summary>
		private static readonly  int[][] softLabels_ = new int[][]{new int[]{7, 8}, new int[]{22, 3}, new int[]{22, 3}, new int[]{0, 3}, new int[2], new int[]{0, 3}, new int[]{0, 3}, new int[]{17, 3}, new int[]{0, 3}, new int[]{0, 3}};
		private const  int VISIBLE_FLOOR_BUTTON_Y = 83;
		private const  int VISIBLE_FLOOR_BUTTON_STEP = 14;
		private const  int MINI_MENU_W = 50;
		private const  int MINI_MENU_FRAME_LENGTH = 5;
		/// <summary>
		/// Selects which branch of _update runs; the code here changes it through ChangeState.
		/// </summary>
		public  int state_;
		private  int buildNo_;
		private  int[][] buildPerFloor_;
		private  bool[][] buildPermissions_;
		private  int[][] buildPerInfo_;
		/// <summary>
		/// Facing of the building being placed. The direction button cycles it 0→1→2→3→0, or
		/// toggles it between 1 and 2 for models with flag bit 22.
		/// </summary>
		private  int buildDir_;
		private  int buildBlinkWait_;
		private  bool[][] buildAreaPermissions_;
		public  int buildEffectX_;
		public  int buildEffectY_;
		public  int buildEffectWait_;
		private  int buildTouchFrame_;
		/// <summary>
		/// Start cell of a road being laid. While buildRoadStartX_ is -1, the next confirm press
		/// records the start cell instead of laying road.
		/// </summary>
		private  int buildRoadStartFloor_;
		private  int buildRoadStartX_;
		private  int buildRoadStartY_;
		private  game.Building replaceBuilding_;
		public  int scale_;
		public  int pinchScaleValue_;
		private  bool isPinch_;
		private  int pinchScaleFrame_;
		/// <summary>
		/// Static, so Init creates it only when it is still null. Creation goes through
		/// RunOnUiThread with DynamicRender, StaticRender and GetLayoutMethod as callbacks.
		/// </summary>
		private static  bririlin.unity.graphics.Offscreen offscreen_;
		private  bool isUpdateStaticRender_;
		public  bool isBuildTrack_;
		public  int buildDownX_;
		public  int buildDownY_;
		public  bool buildLock_;
		public  int touchBuildDragFrame_;
		public  bool touchSkip_;
		public  bool touchCursorRevision_;
		public  int touchOffsetXi_;
		public  int touchOffsetYi_;
		/// <summary>
		/// カーソルを押しているフレーム数を数える
		/// </summary>
		private  int cursorPressCnt_;
		/// <summary>
		/// カーソルを非表示にするまでのフレーム数を数える
		/// </summary>
		public  int cursorHideWait_;
		internal  bririlin.unity.m3d4.util3d.Vector3D touchCameraSpeed_ = new bririlin.unity.m3d4.util3d.Vector3D();
		internal  bririlin.unity.m3d4.util3d.Vector3D touchCameraDecimal_ = new bririlin.unity.m3d4.util3d.Vector3D();
		public  game.Human focus_;
		public  bool trackingFocus_;
		public  bool trackingObjChipFocus_;
		private  int focusWait_;
		private  int focusObjChipWait_;
		internal  java.util.Vector<int[]> touchCameraPoint_ = new java.util.Vector<int[]>();
		/// <summary>
		/// Target of the catch cursor easing. _update uses catchHuman_ when it is set and otherwise
		/// reads catchMapChip_, so one of the two must be non-null before STATE_CATCH or
		/// isBuildTrack_ is entered.
		/// </summary>
		public  game.Human catchHuman_;
		public  game.MapChip catchMapChip_;
		/// <summary>
		/// Frames elapsed in the easing; the catch or track ends once this reaches 6.
		/// </summary>
		private  int catchFrame_;
		private  int catchStartCursorX_;
		private  int catchStartCursorY_;
		public  bool catchHumanEnable_;
		private  int expandMode_;
		private  int platformDir_;
		private  game.Area platformArea_;
		private  bool platformAddFloor_;
		private  data.ItemData item_;
		private  java.util.Vector<object[]> touchQueue_;
		private  int monthlyReportFrame_;
		private  int monthlyReportStep_;
		private  int[] monthlyReports_;
		private  java.util.Vector<data.Character> seasonTargets_;
		private  int buildingInfoFrame_;
		public  int[] timeZoneColors_;
		private  int[] getScaleRange_tmp = {0, 0};
		private  int[] getCurCellLocation_tmp = {0, 0};
		private  int[] getCellLocation_tmp = {0, 0};
		internal  int[][] CHECK = new int[][]{new int[]{0, 1}, new int[]{1, 0}, new int[]{1, 1}};
		private  int camX_;
		private  int camY_;
		/// <summary>
		/// One flag per floor of map 0. UpdateDrawMapChips skips every floor whose flag is false.
		/// </summary>
		public  bool[] visibleFloor_;
		private  bool captured_;
		private  int qualityBackup_;
		private  int drawWallBackup_;
		private  int adBackup_;
		public  bool autoSave_;
		/// <summary>
		/// Advanced modulo int.MaxValue at the end of each full Update. From int.MaxValue - 1 the
		/// sum int.MaxValue wraps to 0, so the counter never overflows.
		/// </summary>
		public  int loopCounter_;
		private  int frame_;
		private  int frame2_;
		/// <summary>
		/// While positive, Update does nothing but count it down.
		/// </summary>
		public  int wait_;
		/// <summary>
		/// Progress markers shown by ToString. Update sets errFunc_ to 1 while stepping and to -1
		/// once the frame finishes.
		/// </summary>
		private  int errFunc_;
		private  int errLine_;
		private  int[] getBuildRoadLastLocation_result = new int[3];
		public  Blur blur_;
		/// <summary>
		/// Forms waiting to be pushed. Update pushes all of them at the start of its next active
		/// frame and then empties the list, so each form is pushed once.
		/// </summary>
		private  java.util.Vector<bririlin.unity.form.FormBase> delayForms_;
		private  ext.util.BarGraph barGraph_;
		
		private  java.util.Vector<UpdateMethod> updateMethods_;
		
		private  java.util.Vector<DrawMethod> drawMethods_;
		private  game.MapChip selectedMapChip_;
		private  game.MapChip touchedChip_;
		public  int lightAlpha_;
		private  bool isFrontCut_;
		/// <summary>
		/// UpdateDrawMapChips refills these on every Update; the split rule is documented on that
		/// method.
		/// </summary>
		private  java.util.Vector<game.MapChip> viewMapChips_;
		private  java.util.Vector<game.MapChip> dynamicMapChips_;
		private  java.util.Vector<game.MapChip> staticMapChips_;
		private  int oldWidth_;
		private  int oldHeight_;
		internal  bool touchDragCamera_;
		internal  bool touchBuildDrag_;
		/// <summary>
		/// miniMenuSelect_ is -1 when nothing is chosen. Update acts on any other value once and
		/// then resets it.
		/// </summary>
		private  java.util.Vector miniMenuList_;
		private  int miniMenuSelect_;
		private  int miniMenuFrame_;
		private  int miniMenuOffsetX_;
		private  bool hideMiniMenu_;
		private  long nextTime_;
		private  int fpsCount_;
		private  int skipFps_;
		private  int fpsAveFocus_;
		private  bool frameSkip_;
		private  int aveFps_;
		private  int skipCount_;
		private  int frameSkipCount_;
		private  int[] fpsAve_ = new int[5];
		/// <summary>
		/// Step multipliers for updateNum. Update advances frameSkipCount_ cyclically through this
		/// array, and with the single entry {1} the index stays 0 and the step count is unchanged.
		/// </summary>
		private  int[] frameSkipList_ = new int[]{1};
		public GameForm() : base (2)
		{
		}
		
		/// <summary>
		/// Game view rectangle. _update recomputes VIEW_W and VIEW_H from the view's game size on
		/// every step, so the initial 240-based values last only until the first step.
		/// </summary>
		public static int VIEW_X = 0;
		public static int VIEW_Y = 0;
		public static int VIEW_W = 240 - VIEW_X;
		public static int VIEW_H = 240 - VIEW_Y;
		
		private static Vector<int[]> buildRoadLocations_tmp = new Vector<int[]>();
		
		/// <summary>
		/// Reports state_ and the progress markers. For example, "GameForm: 1, 1, 0" means a step
		/// is running in the build state.
		/// </summary>
		public override string ToString()
		{
			return "GameForm: " + state_ + ", " + errFunc_ + ", " + errLine_;
		}
		
		public override bool Init()
		{
			base.Init();
			scale_ = 100;
			pinchScaleValue_ = 120;
			InitOffscreen();
			// Restores the cursor from save slots 1 and 2. SetCursor re-clamps the position and
			// places the camera, so a saved position outside the current view is pulled back
			// inside.
			SetCursor(apdat_.save_.ints[1], apdat_.save_.ints[2]);
			ChangeState(STATE_MAIN);
			// NOWセーブ中はVision的にはロードし直して表示変更は無いので、
			// ここで方向を変えるようにしました。
			app_.SetOrientation(apdat_.sysSave_.ints[9]);
			SetTouchValue(0x060000, GetTouchValue(0x060000, 0));
			isBuildTrack_ = false;
			buildDownX_ = 0;
			buildDownY_ = 0;
			buildLock_ = false;
			touchBuildDragFrame_ = 0;
			touchSkip_ = false;
			touchCursorRevision_ = false;
			focus_ = null;
			trackingFocus_ = false;
			trackingObjChipFocus_ = false;
			focusWait_ = 0;
			focusObjChipWait_ = 0;
			catchFrame_ = 0;
			catchStartCursorX_ = 0;
			catchStartCursorY_ = 0;
			game.Map map = apdat_.maps_[0];
			// Sized from map 0's floors before UpdateDrawMapChips runs, because that method
			// indexes visibleFloor_ by floor; only the ground floor starts visible.
			visibleFloor_ = new bool[map.floor_.Length];
			SetVisibleOnlyOne(map.GetGroundFloorIndex());
			miniMenuSelect_ = -1;
			miniMenuFrame_ = MINI_MENU_FRAME_LENGTH;
			
			// The three chip lists must exist before UpdateDrawMapChips clears and refills them.
			viewMapChips_ = new java.util.Vector<game.MapChip>();
			dynamicMapChips_ = new java.util.Vector<game.MapChip>();
			staticMapChips_ = new java.util.Vector<game.MapChip>();
			UpdateDrawMapChips();
			// Only the first GameForm creates the static offscreen renderer, and the creation runs
			// through the application's UI-thread dispatcher.
			if (offscreen_ == null)
			{
				IApplication.GetCurrentApp().RunOnUiThread(
					delegate() {
					offscreen_ = bririlin.unity.graphics.Offscreen.CreateOffscreen(
						DynamicRender,
						StaticRender,
						GetLayoutMethod,
						0);
				}, true);
			}
			
			pinchScaleFrame_ = PinchScaleHideFrame;
			
			// Offscreenより先に生成されたCameraではBlurが掛からない…?
			if (blur_ == null)
			{
				// The blur is attached to the offscreen camera, so offscreen_ must already exist
				// at this point. It starts disabled, with spread 1 and one iteration.
				var offCamera = offscreen_.gameObject.GetComponent<Camera>();
				blur_ = offCamera.gameObject.AddComponent<Blur> ();
				blur_.blurShader = Shader.Find ("Hidden/BlurEffectConeTap");
				blur_.blurSpread = 1.0f;
				blur_.iterations = 1;
				blur_.enabled = false;
			}
			
			touchQueue_ = new Vector<object[]>();
			
			delayForms_ = new Vector<bririlin.unity.form.FormBase>();
			
			// Allocated before UpdateTimeZoneColor is called, with one entry per colour group.
			timeZoneColors_ = new int[2];
			UpdateTimeZoneColor();
			
			barGraph_ = new BarGraph();
			// Twelve initial values; highlight index 11 marks the last one.
			barGraph_.ChangeValues(new int[] {
				1000,
				2000,
				3000,
				4000,
				2000,
				500,
				-300,
				100,
				6000,
				2000,
				-500,
				-3000
			});
			barGraph_.SetHighlightValueIndex(11);
			
			updateMethods_ = new java.util.Vector<UpdateMethod>();
			drawMethods_ = new java.util.Vector<DrawMethod>();
			
			monthlyReports_ = new int[3];
			
			seasonTargets_ = new java.util.Vector<data.Character>();
			
			// Records the current time in sysSave_.lngs[7] each time the form initialises.
			apdat_.sysSave_.lngs[7] = AppData.GetTimeMillis();
			
			InitFpsBoost();
			return true;
		}
		
		public override bool Update()
		{
			// Deferred auto-save. It runs only when sysSave_.ints[36] is 0, the same check the
			// build-state exit uses, and clearing autoSave_ first keeps it from running twice.
			if (autoSave_ && apdat_.sysSave_.ints[36] == 0)
			{
				autoSave_ = false;
				apdat_.OnSaveGame(true);
			}
			base.Update();
			
			// Shortcutのチェック漏れ対応
			// NowPrinting中に、
			// Shortcutコンポーネントが乱立したままになることがあった。
			// その関連。
			Shortcut.removeAllShortcuts ();
			
			// wait_ = 3 skips three whole frames: the counter reaches 0 on the third, and the
			// fourth frame runs normally.
			if (wait_ > 0)
			{
				wait_--;
				if (wait_ <= 0)
				{
					wait_ = 0;
				}
				return true;
			}
			
			result_ = 0;
			
			// Forms queued earlier are pushed here, and the queue is emptied so none is pushed
			// again.
			foreach (bririlin.unity.form.FormBase delayForm in delayForms_)
			{
				Push(delayForm);
			}
			delayForms_.RemoveAllElements();
			
			if ((Config.DEBUG_CMD && canvas_.CheckKeyPulse((1 << 0))))
			{
				return formMan_.Push(new DebugForm());
			}
			PlayBgm();
			// Game steps this frame: 1 normally, or 3 when high-speed mode is open and selected in
			// sysSave_.ints[23]. In debug builds, holding key bit 4 or 6 gives 5 or 50 steps.
			int updateNum = 1;
			if (apdat_.IsHighspeedModeOpen() && apdat_.sysSave_.ints[23] == 1)
			{
				updateNum = 3;
			}
			// ↓デバッグ用倍速テスト
			if ((Config.DEBUG))
			{
				if (canvas_.CheckKeyState((1 << 4)) || canvas_.CheckKeyState((1 << 6)))
				{
					updateNum = (Config.PTW) ? 5 : 50;
				}
			}
			errFunc_ = 1;
			errLine_ = 0;
			// Soft labels take priority over gameplay. Label 8 opens SubForm 2 and label 7 opens
			// SubForm 6. Label 3 returns to STATE_MAIN, first reopening a form with id 4 from the
			// temp stack when in the build state, or finishing the capture when in the capture
			// state.
			if (apdat_.IsPushSoftLabel(8))
			{
				return Push(new SubForm(2));
			}
			else if (apdat_.IsPushSoftLabel(7))
			{
				return Push(new SubForm(6));
			}
			else if (apdat_.IsPushSoftLabel(3))
			{
				if (state_ == STATE_BUILD)
				{
					//カタログから来ている場合はカタログに戻る
					bririlin.unity.form.FormBase form = formMan_.PopTmpStack();
					if (form != null && form.GetId() == 4)
					{
						Push(form);
					}
				}
				else if (state_ == STATE_CAPTURE)
				{
					FinishCapture();
				}
				ChangeState(STATE_MAIN);
				return true;
			}
			
			UpdateMiniMenu();
			// Selections below 4 open SubForm 2 on that entry, and any higher selection opens
			// SubForm 31. Resetting to -1 makes each selection fire once.
			if (miniMenuSelect_ != -1)
			{
				if (miniMenuSelect_ < 4)
				{
					var form = new SubForm(2);
					form.select_ = miniMenuSelect_;
					Push(form);
				}
				else
				{
					Push(new SubForm(31));
				}
				miniMenuSelect_ = -1;
				return true;
			}
			
			// Only the 1-step and 3-step counts are multiplied, so the debug counts are left as
			// they are. For example, a list entry of 2 in high-speed mode gives 3 × 2 = 6 steps.
			if ((updateNum == 1 || updateNum == 3))
			{
				CheckFpsBoost();
				frameSkipCount_ = (frameSkipCount_ + 1) % frameSkipList_.Length;
				updateNum *= frameSkipList_[frameSkipCount_];
			}
			// Steps stop early when another form becomes top or _update returns false, for example
			// right after the add-platform dialog is pushed.
			for (int i = 0; i < updateNum; i++)
			{
				if (!apdat_.IsTopForm(this))
				{
					break;
				}
				if (!_update(i))
				{
					break;
				}
			}
			// Runs once after all steps, so the chip lists reflect the final map state of the
			// frame.
			UpdateDrawMapChips();
			
			// 押した瞬間に0になるのでピンチズーム時は除く
			if (!isPinch_)
			{
				if (pinchScaleFrame_ < PinchScaleHideFrame)
				{
					pinchScaleFrame_++;
				}
			}
			errFunc_ = - 1;
			loopCounter_ = (loopCounter_ + 1) % int.MaxValue;
			return true;
		}
		
		/// <summary>
		/// Clears both lists and rescans every cell of each visible floor of apdat_.map_, skipping
		/// empty chips. A chip is dynamic when sysSave_.ints[35] is 0, when its drawDynamic_ is
		/// set, or when it has flag bit 16 while IsBackColorChangeTimeZone is true; otherwise it is
		/// static. With ints[35] at 0, every non-empty visible chip is therefore dynamic.
		/// </summary>
		private void UpdateDrawMapChips()
		{
			dynamicMapChips_.RemoveAllElements();
			staticMapChips_.RemoveAllElements();
			game.Map map = apdat_.map_;
			int floorNum = map.floor_.Length;
			bool changeTimeZone = IsBackColorChangeTimeZone();
			for (int i = 0; i < floorNum; i++)
			{
				if (!visibleFloor_[i])
				{
					continue;
				}
				int widthNum = map.GetWidthNum(i);
				int heightNum = map.GetHeightNum(i);
				game.MapChip[][] mapChips = map.GetMapChips(i);
				for (int yi = 0; yi < heightNum; yi++)
				{
					for (int xi = 0; xi < widthNum; xi++)
					{
						// The chip grid is indexed by row first, then column.
						game.MapChip mapChip = mapChips[yi][xi];
						if (mapChip.IsEmptyChip())
						{
							continue;
						}
						if (apdat_.sysSave_.ints[35] == 0
							|| mapChip.drawDynamic_
							|| (mapChip.Check((1 << 16)) && changeTimeZone))
						{
							dynamicMapChips_.Add(mapChip);
						}
						else
						{
							staticMapChips_.Add(mapChip);
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Keeps the cursor at least 6 units inside the right and bottom edges of map 0's view,
		/// stores it in save slots 1 and 2, and centres the camera on it. Example: with viewX_ 0,
		/// viewW_ 300, game width 100 and x 298, the cursor becomes 294 and the camera 294 - 50 =
		/// 244, which is clamped to 300 - 100 = 200.
		/// </summary>
		public void SetCursor(int x, int y)
		{
			game.Map map = apdat_.maps_[0];
			int viewRightX = map.viewX_ + map.viewW_;
			int viewBottomY = map.viewY_ + map.viewH_;
			apdat_.save_.ints[1] = AppData.Clamp(x, map.viewX_, viewRightX - 6);
			apdat_.save_.ints[2] = AppData.Clamp(y, map.viewY_, viewBottomY - 6);
			camX_ = AppData.Clamp(apdat_.save_.ints[1] - GetGameWidth() / 2, map.viewX_, viewRightX - GetGameWidth());
			
			// Y is limited in two steps, the lower bound first and the upper bound last.
			camY_ = AppData.ClampMin(apdat_.save_.ints[2] - GetGameHeight() / 2, map.viewY_);
			camY_ = AppData.ClampMax(camY_, viewBottomY - GetGameHeight());
			UpdateStaticRender();
		}
		
		/// <summary>
		/// Runs one game step; frameCount is this step's index within the frame. Returning false
		/// tells Update to run no further steps this frame.
		/// </summary>
		private bool _update(int frameCount)
		{
			VIEW_W = view_.GetGameWidth() - VIEW_X;
			VIEW_H = view_.GetGameHeight() - VIEW_Y;
			// A closed dialog is handled only on a frame's first step. dialog_ is cleared before
			// its result is used, so the result is applied once.
			if (dialog_ != null)
			{
				if (frameCount > 0)
				{
					return true;
				}
				SubForm dlg = dialog_;
				dialog_ = null;
				// For both expansion dialogs, result 0 is the confirm choice. The expansion, the
				// increment of save slot 23 and the return to STATE_MAIN all happen inside the
				// callback given to PayCost.
				if (dlg.dialogId_ == DLGID_EXPAND_PLATFORM)
				{
					if (dlg.result_ == 0)
					{
						game.MapChip chip = dlg.mapchip_;
						game.Map map = chip.map_;
						apdat_.PayCost(map.GetExpandCost(), 1, delegate(bool paid) {
							game.Platform platform = dlg.platform_;
							// The expansion direction comes from where the chip's cell lies within
							// the expandable rectangle.
							int expandDir = platform.LookUpDirInExpandableRect(chip.xi_, chip.yi_);
							chip.map_.ExpandArea(platform, expandDir);
							apdat_.save_.ints[23]++;
							ChangeState(STATE_MAIN);
						});
						return true;
					}
				}
				else if (dlg.dialogId_ == DLGID_EXPAND_FLOOR_AREA)
				{
					if (dlg.result_ == 0)
					{
						game.MapChip chip = dlg.mapchip_;
						game.Map map = chip.map_;
						apdat_.PayCost(map.GetExpandCost(), 1, delegate(bool paid) {
							game.ExpandableArea expandableArea = dlg.expandableArea_;
							int expandDir = expandableArea.LookUpDirInExpandableRect(chip.xi_, chip.yi_);
							chip.map_.ExpandArea(expandableArea, expandDir);
							apdat_.save_.ints[23]++;
							ChangeState(STATE_MAIN);
						});
						return true;
					}
				}
				else if (dlg.dialogId_ == DLGID_ADD_PLATFORM)
				{
					game.Map map = apdat_.maps_[0];
					if (dlg.result_ == 0)
					{
						// Price is the add-area cost, plus the add-floor cost when a new floor is
						// opened too. Inside the callback, the floor is opened first so the
						// platform can be placed on it.
						int payMoney = map.GetAddAreaCost();
						if (platformAddFloor_)
						{
							payMoney += map.GetAddFloorCost();
						}
						apdat_.PayCost(payMoney, 1, delegate(bool paid) {
							if (platformAddFloor_)
							{
								apdat_.OpenFloor(platformArea_.floor_);
							}
							ext.util.Rect platformRect = platformArea_.rect_;
							int px = platformRect.x;
							int py = platformRect.y;
							int pw = platformRect.width;
							// The platform uses the area's rectangle one row shorter, and for
							// direction 2 it is shifted up one row.
							int ph = platformRect.height - 1;
							if (platformDir_ == 2)
							{
								py--;
							}
							// Same-size rectangle whose bottom-right cell is the area's top-left
							// cell. For example, an area at (10,5) of size 4×3 gives (7,3), and
							// view flag 1 is cleared over it.
							ext.util.Rect extendRectHome = new ext.util.Rect(
								platformRect.x - platformRect.width + 1,
								platformRect.y - platformRect.height + 1,
								platformRect.width, platformRect.height);
							map.ViewFlagOff(platformArea_.floor_, extendRectHome, 1);
							
							// ホーム追加によってAreaの形状が変わるのでプレビューしている拡張Areaは使わない
							game.ConstructArea constructArea
								= map.AddPlatform(platformArea_.id_, platformArea_.floor_,
								                  px, py, pw, ph, platformDir_);
							// Makes the new platform's floor visible so its chips are drawn.
							visibleFloor_[platformArea_.floor_] = true;
							apdat_.save_.ints[24]++;
							// When a floor was added, floor mails are removed and the camera pans
							// to the new area's centre before event 3 runs; otherwise event 104
							// runs at once.
							if (platformAddFloor_)
							{
								MailManager.RemoveMailCategoryOf(0);
								int[] centerChipLocation = map.GetAreaCenter(
									constructArea.floor_, constructArea.rect_.ToDownRightAnchor());
								apdat_.Push(SubForm.CreateCameraMove(
									centerChipLocation, delegate() {
									apdat_.ExecEvent(3, null, string.Empty, -1);
								}));
							}
							else
							{
								apdat_.ExecEvent(104, null, string.Empty, -1);
							}
							ChangeState(STATE_MAIN);
						});
						return true;
					}
				}
				else if (dlg.dialogId_ == DLGID_BUILD_COIN)
				{
					// Confirming repeats the build or road placement at the cursor chip with mode
					// 2, where the normal confirm key uses mode 1.
					if (dlg.result_ == 0)
					{
						game.MapChip mapChip = GetCursorChip(true);
						if (state_ == STATE_BUILD)
						{
							Build(mapChip, 2);
						}
						else if (state_ == STATE_BUILD_ROAD)
						{
							BuildRoad(mapChip, 2);
						}
					}
				}
				else if (dlg.dialogId_ == DLGID_EXPAND_SPEED_UP)
				{
					if (dlg.result_ == 0)
					{
						// arg_ holds {type, floor, area id, x, y}. Type 0 uses the add-area skip
						// cost and any other type the expand skip cost. The cost is charged with
						// type 2, and on success the construction completes immediately.
						int[] args = dlg.arg_ as int[];
						int expandType = args[0];
						int coinCost;
						if (expandType == 0)
						{
							coinCost = apdat_.map_.GetMapData().addAreaCostSkipCoinCost_;
						}
						else
						{
							coinCost = apdat_.map_.GetMapData().expandCostSkipCoinCost_;
						}
						if (apdat_.PayCost(coinCost, 2))
						{
							int floor = args[1];
							int expandableAreaId = args[2];
							int ax = args[3];
							int ay = args[4];
							// フィーバー演出不要
							(apdat_.map_).CompleteExpandConstruct(floor, expandableAreaId, ax, ay);
						}
					}
				}
				else if (dlg.dialogId_ == DLGID_MISSION_SUSPEND)
				{
					if (dlg.result_ == 0)
					{
						MissionManager.GetInstance().SuspendMission();
					}
				}
				
			}
			// A dialog pushed from a callback above keeps this step from continuing.
			if (dialog_ != null)
			{
				return true;
			}
			
			// Extra steps end once another form is on top, while the first step still runs.
			if ((frameCount > 0 && formMan_.GetTopForm() != (bririlin.unity.form.FormBase)this))
			{
				return false;
			}
			
			// Eases the cursor from its start point toward the caught human (10 above its head) or
			// chip (offset 30,15). On the sixth step STATE_CATCH returns to main, or build
			// tracking ends. cursorHideWait_ is held at 40 throughout.
			if (state_ == STATE_CATCH || isBuildTrack_)
			{
				int x;
				int y;
				if (catchHuman_ != null)
				{
					x = (int)catchHuman_.x_;
					y = (int)catchHuman_.y_ - catchHuman_.GetHeight() - 10;
				}
				else
				{
					x = catchMapChip_.drawX_ + 30;
					y = catchMapChip_.drawY_ + 15;
				}
				x = bririlin.unity.graph.Graph.Easing(catchStartCursorX_, x, 5, catchFrame_, 0);
				y = bririlin.unity.graph.Graph.Easing(catchStartCursorY_, y, 5, catchFrame_, 0);
				SetCursor(x, y);
				cursorHideWait_ = 40;
				if (((++catchFrame_)) >= 6)
				{
					if (state_ == STATE_CATCH)
					{
						ChangeState(STATE_MAIN);
					}
					else
					{
						isBuildTrack_ = false;
					}
				}
			}
			
			// During build tracking the game itself is not advanced.
			if (isBuildTrack_)
			{
				return true;
			}
			
			apdat_.game_.Update();
			if (state_ == STATE_MAIN)
			{
				if (UpdateMain(frameCount))
				{
					return true;
				}
			}
			else if (state_ == STATE_BUILD || state_ == STATE_BUILD_ROAD || state_ == STATE_REPLACE)
			{
				if (buildEffectWait_ > 0)
				{
					buildEffectWait_--;
				}
				UpdateBuildingInfo();
				MoveCursor();
				//↓"方向"ボタンが押された時の処理
				if (apdat_.IsPushSoftLabel(17, (1 << 30)/*CHANGE_DIRECTION_BUTTON*/))
				{
					ChipModel model = apdat_.chipModels_[buildNo_];
					if (!model.Check((1 << 13)))
					{
						// 両挽き建物の方向を変える(一番左と上が消えたのでエラー対応)
						if (model.Check((1 << 22)))
						{
							if (buildDir_ == 1)
							{
								buildDir_ = 2;
							}
							else
							{
								buildDir_ = 1;
							}
						}
						else
						{
							buildDir_ = (buildDir_ + 1) % 4;
						}
						UpdateStaticRender();
					}
				}
				else if (apdat_.IsPushSoftLabel(22))
				{
					ChangeState(STATE_MAIN);
					if (apdat_.sysSave_.ints[36] == 0)
					{
						apdat_.OnSaveGame(true);
					}
					return true;
				}
				if (canvas_.CheckKeyPulse((1 << 1)))
				{
					return Push(SubForm.CreateBuildInfo(apdat_.chipModels_[buildNo_]));
				}
				else if (canvas_.CheckKeyPulse((1 << 2)))
				{
					return Push(SubForm.CreateAffinityList(apdat_.chipModels_[buildNo_]));
				}
				////マップのセルを取る
				game.MapChip targetChip = GetCursorChip(true);
				if (targetChip == null
					|| ((buildEffectWait_ > 0)
					         && (targetChip.xi_ != buildEffectX_)
					         || (targetChip.yi_ != buildEffectY_)))
				{
					buildEffectWait_ = 0;
				}
				// In road mode the first press records the start cell and shows a prompt, and the
				// second press lays road to the current chip.
				if (canvas_.CheckKeyPulse((1 << 20)))
				{
					if (state_ == STATE_BUILD)
					{
						Build(targetChip, 1);
					}
					else if (state_ == STATE_BUILD_ROAD)
					{
						if (buildRoadStartX_ == -1)
						{
							if (targetChip == null)
							{
								return true;
							}
							buildRoadStartFloor_ = targetChip.floor_;
							buildRoadStartX_ = targetChip.xi_;
							buildRoadStartY_ = targetChip.yi_;
							game.PopupSystem popupSyste = PopupSystem.GetInstance();
							popupSyste.RemoveAllInfinityPopups();
							popupSyste.CreatePopup(Popup.Type.Assist, 28, "どこまで敷きますか?", true, string.Empty);
						}
						else
						{
							BuildRoad(targetChip, 1);
						}
					}
					else if (state_ == STATE_REPLACE)
					{
						Replace(targetChip);
					}
				}
			}
			else if (state_ == STATE_DESTRUCT)
			{
				MoveCursor();
				game.MapChip targetChip = GetCursorChip(true);
				// The info and affinity keys work only over a selectable chip that has a building
				// and lacks flag bit 24.
				if (targetChip != null && (targetChip.building_ != null)
					&& IsSelectable(targetChip) && (!targetChip.Check((1 << 24))))
				{
					if (canvas_.CheckKeyPulse((1 << 1)))
					{
						return Push(SubForm.CreateBuildInfo(targetChip.building_.model_));
					}
					else if (canvas_.CheckKeyPulse((1 << 2)))
					{
						return Push(SubForm.CreateAffinityList(targetChip.building_.model_));
					}
				}
				if (targetChip == null
					|| ((buildEffectWait_ > 0)
					         && (targetChip.xi_ != buildEffectX_)
					         || (targetChip.yi_ != buildEffectY_)))
				{
					buildEffectWait_ = 0;
				}
				if (canvas_.CheckKeyPulse((1 << 20)))
				{
					Destruct(targetChip);
				}
			}
			else if (state_ == STATE_EXPAND)
			{
				MoveCursor();
				apdat_.resGame2_.seb[5].Frame();
				if (canvas_.CheckKeyPulse((1 << 20)))
				{
					// Acts only on chips in an expandable area whose floor state is not 0. In
					// EXPAND mode, a hidden chip or model 54 tries a platform first and then a
					// floor area. In ADD_AREA mode, an expandable chip opens the expand form only
					// when its area id is below the floor's opened area count.
					game.MapChip chip = GetCursorChip(false);
					if (chip == null)
					{
						return true;
					}
					int modelId = chip.GetModelId(false);
					game.Map map = chip.map_;
					if (map.IsExpandableArea(chip.expandableAreaId_, chip.floor_)
						&& (map.GetFloorState(chip.floor_) != 0))
					{
						if (expandMode_ == EXPAND_MODE_EXPAND && ext.util.Extensions.IsAny(modelId, new int[] { apdat_.hideChip_, 54 }))
						{
							// ホーム拡張
							Platform platform = map.LookUpPlatformInExpandableRect(chip);
							if (platform != null)
							{
								dialog_ = MakeExpandPlatformDialog(platform, chip);
								return Push(dialog_);
							}
						// フロア拡張
							ExpandableArea expandableArea = map.LookUpFloorAreaInExpandableRect(chip);
							if (expandableArea != null)
							{
								dialog_ = MakeExpandFloorAreaDialog(expandableArea, chip);
								return Push(dialog_);
							}
						}
						else if (expandMode_ == EXPAND_MODE_ADD_AREA
							&& modelId == apdat_.expandableChip_
							&& (chip.expandableAreaId_ < map.floor_[chip.floor_].openedAreasNum_))
						{
							return Push(SubForm.CreateExpand(chip));
						}
					}
				}
			}
			else if (state_ == STATE_PLATFORM)
			{
				// Key bit 18 or 16 flips platformDir_, mapping 2 to 0 and any other value to 2.
				// This is skipped for the last platform area, and the preview and warning are
				// refreshed after each flip.
				if (canvas_.CheckKeyRepeat((1 << 18))
					|| canvas_.CheckKeyRepeat((1 << 16)))
				{
					game.Map map = apdat_.maps_[0];
					if (!map.IsLastPlatformArea(platformArea_))
					{
						platformDir_ = platformDir_ == 2 ? 0 : 2;
						int floor = platformArea_.floor_;
						map.PreviewExpandPlatform(platformArea_.id_, floor, platformDir_);
						CheckPlatformDir();
					}
					// 上下で切り替え
				}
				else if (canvas_.CheckKeyPulse(0x00100000))
				{
					// 中央ボタンで拡張
					game.Map map = apdat_.maps_[0];
					// Confirm opens the cost dialog. Returning false stops the remaining steps of
					// this frame.
					dialog_ = SubForm.MakeDialog(LT("ホームを追加します") + "\n" + LT("費用") + " <pic=money>" + YEN("万", map.GetAddAreaCost()), "決定", 0, "確認");
					dialog_.dialogId_ = DLGID_ADD_PLATFORM;
					Push(dialog_);
					return false;
				}
			}
			else if (state_ == STATE_CHIP_SELECT)
			{
				UpdateChipSelect();
			}
			else if (state_ == STATE_CAPTURE)
			{
				// After a capture has been taken, steps do nothing until the state changes.
				if (captured_)
				{
					return true;
				}
				MoveCursor();
				if (canvas_.CheckKeyPulse((1 << 20)))
				{
					Capture();
					return true;
				}
			}
			
			// Popups and the fever gauge pause during capture, and fever itself advances only in
			// the main state.
			if (state_ != STATE_CAPTURE)
			{
				PopupSystem.GetInstance().Update();
				apdat_.game_.UpdateFeverGauge();
			}
			if (state_ == STATE_MAIN)
			{
				apdat_.game_.UpdateFever();
			}
			
			{
				// Both frame counters wrap to 0 instead of overflowing.
				frame_ = (frame_ + 1) % int.MaxValue;
			}
			frame2_ = (frame2_ + 1) % int.MaxValue;
			return true;
		}
		
		/// <summary>
		/// Acts only on the first or last area. On floors directly above or below ground, it warns
		/// when the ground-floor platform with the same id faces another way. When there is no such
		/// platform, or it faces the same way, it warns if a construct area exists on the ground
		/// floor and the direction is 2. Otherwise it removes the popup, matched by its message
		/// text.
		/// </summary>
		private void CheckPlatformDir()
		{
			game.Map map = apdat_.map_;
			if (map.IsFirstArea(platformArea_) || map.IsLastArea(platformArea_))
			{
				bool toTX = false;
				int floor = platformArea_.floor_;
				int groundFloor = map.GetGroundFloorIndex();
				if (floor == groundFloor + 1 || floor == groundFloor - 1)
				{
					Platform platform = map.GetPlatform(platformArea_.id_, groundFloor);
					if (platform != null && platform.dir_ != platformDir_)
					{
						toTX = true;
					}
					else
					{
						ConstructArea constructArea = map.SearchConstructArea(0, groundFloor, platformArea_.id_, 0);
						if (constructArea != null && platformDir_ == 2)
						{
							toTX = true;
						}
					}
				}
				string msg = "この向きは1Fと階段がつながりません…";
				game.PopupSystem popupSystem = PopupSystem.GetInstance();
				if (toTX)
				{
					popupSystem.CreatePopup(Popup.Type.Assist, 28, msg, false, string.Empty);
				}
				else
				{
					popupSystem.RemovePopup(msg);
				}
			}
		}
	}
}
