/*
 * Runs the game form's building modes (platform direction, replacing a building, choosing a chip)
 * and the rules that decide whether a chip model may go on the map. A footprint is given as {x, y,
 * width, height} and covers the cells from x-width+1..x and y-height+1..y, so the anchor is its
 * bottom-right corner. IsBuildPossible checks every cell with IsBuildPossibleOn, and CheckMapChips
 * and CheckMapChipsAny scan the same rectangle shape. The monthly report and the building info
 * panel are overlays driven by delegates in updateMethods_ and drawMethods_; each update returns
 * true once it is done.
 */
using System;

using bririlin.unity.ui;
using bririlin.unity.form;
using bririlin.unity.math;
using bririlin.unity.graph;
using bririlin.unity.surface;

using main;
using surface;

using data;
using game;
using ext.util;

using java.util;
using java.io;

namespace form
{
    public partial class GameForm : MyFormBase
    {
        /// <summary>
        /// Moves into platform mode for the area that can be expanded at the given floor, previews
        /// the expansion and asks the player for a direction through an assist popup.
        /// </summary>
        public void PlatformMode(int areaId, int floor, bool addFloor)
        {
            ChangeState(STATE_PLATFORM);
            platformAddFloor_ = addFloor;
            Map map = apdat_.maps_[0];
            int groundFloor = map.GetGroundFloorIndex();
            // Below ground, every floor is hidden first so that only the chosen floor is shown; at
            // or above ground the other floors keep whatever visibility they had.
            if (floor < groundFloor)
            {
                for (int i = map.floor_.Length, j = 0; j < i; j++)
                {
                    visibleFloor_[j] = false;
                }
            }
            visibleFloor_[floor] = true;
            platformArea_ = map.SearchExpandableArea(areaId, floor);
            bool isLastArea = map.IsLastPlatformArea(platformArea_);
            // The last platform area starts at direction 0, matching the popup telling the player
            // to face the station's end backwards; any other area starts at 2.
            platformDir_ = ((!isLastArea) ? 2 : 0);
            if (platformArea_ != null)
            {
                MapChip mapChip = map.floor_[platformArea_.floor_].mapchips_[platformArea_.rect_.y][platformArea_.rect_.x];
                // Puts the cursor above the area's first chip (rect x, y), 60 px right and 73 px
                // up from where that chip is drawn.
                SetCursor(mapChip.drawX_ + 60, mapChip.drawY_ - 15 - 58);
                map.PreviewExpandPlatform(platformArea_.id_, floor, platformDir_);
            }
            PopupSystem instance = PopupSystem.GetInstance();
            if (isLastArea)
            {
                instance.CreatePopup(Popup.Type.Assist, 28, "駅の端は後ろ向きに設定してください。", true, string.Empty, new object[0]);
            }
            else
            {
                instance.CreatePopup(Popup.Type.Assist, 28, "ホームをどちらの向きに設定しますか？", true, string.Empty, new object[0]);
            }
            // Runs after the popup is created, so its direction check sees the popup already open.
            CheckPlatformDir();
        }
		
		/// <summary>
		/// Puts the form into replace mode for the building on this chip; buildNo_ becomes its
		/// model, so the build checks use that model.
		/// </summary>
		public bool ReplaceMode(MapChip chip)
		{
			ChipModel model = chip.GetModel();
			buildNo_ = model.id_;
			replaceBuilding_ = chip.building_;
			ChangeState(STATE_REPLACE);
			buildBlinkWait_ = 0;
			focus_ = null;
			trackingFocus_ = false;
			catchHuman_ = null;
			buildTouchFrame_ = 0;
			isBuildTrack_ = false;
			buildDir_ = chip.GetFrame();
			// Stair frames come in pairs for each direction, so frame / 2 is the direction: frame
			// 5 gives direction 2.
			if (model.type_ == 6)
			{
				buildDir_ = chip.GetFrame() / 2;
			}
			MapChip parent = chip.GetParent();
			// Save slots 1 and 2 get the anchor chip's draw position, moved 30 px right and 15 px
			// down.
			apdat_.save_.ints[1] = parent.drawX_ + 30;
			apdat_.save_.ints[2] = parent.drawY_ + 15;
			return true;
		}

		public void ChipSelectMode(ItemData item)
		{
			// item_ is set before ChangeState, so the new state can already read it.
			item_ = item;
			ChangeState(STATE_CHIP_SELECT);
		}

		/// <summary>
		/// True when a neighbouring stair chip faces this chip, so nothing may be built where it
		/// would block a stair's entry.
		/// </summary>
		private bool IsOverlapStairFront(MapChip chip)
		{
			for (int i = 0; i < 4; i++)
			{
				MapChip neighborChip = chip.map_.GetNeighborChip(chip, i);
				if (neighborChip != null)
				{
					if (neighborChip.GetModelType() == 6)
					{
						// The direction is read from the stair building's anchor chip, because
						// that chip's frame is the one that encodes the direction.
						neighborChip = neighborChip.building_.mapchip_;
						int frame = neighborChip.GetFrame();
						int stairDir = frame / 2;
						if (frame % 2 == 0)
						{
							// For even frames the neighbour must lie opposite the stair direction,
							// that is (i + 2) % 4 == stairDir: a neighbour at index 0 blocks when
							// stairDir is 2; for odd frames the indices must match.
							if ((i == 0 && stairDir == 2) || (i == 1 && stairDir == 3) || (i == 2 && stairDir == 0) || (i == 3 && stairDir == 1))
							{
								return true;
							}
						}
						else if (i == stairDir)
						{
							return true;
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Returns {this floor allowed, floor above allowed}. It starts with both true, strikes
		/// each one out rule by rule, and then lets existing elevators of the same direction turn
		/// an entry back on.
		/// </summary>
		private bool[] IsBuildElevatorPossible(int floor, int[] area)
		{
			bool[] array = new bool[2]
			{
				true,
				true
			};
			Map map = apdat_.maps_[0];
			// There is no floor above the top floor, so the upper entry is false. The later checks
			// on floor+1 agree with this, because CheckMapChips returns false for a missing floor.
			if (floor + 1 >= map.GetFloorsNum())
			{
				array[1] = false;
			}
			int x = area[0];
			int y = area[1];
			int width = area[2];
			int height = area[3];
			// A floor fails when any cell of the footprint would block a stair's front.
			if (!CheckMapChips(floor, x, y, width, height, (MapChip c) => !IsOverlapStairFront(c)))
			{
				array[0] = false;
			}
			if (!CheckMapChips(floor + 1, x, y, width, height, (MapChip c) => !IsOverlapStairFront(c)))
			{
				array[1] = false;
			}
			// Platform cells with a frame other than 0 block either floor.
			if (CheckMapChipsAny(floor, x, y, width, height, (MapChip c) => c.GetModelType(false) == 2 && c.GetFrame(false) != 0))
			{
				array[0] = false;
			}
			if (CheckMapChipsAny(floor + 1, x, y, width, height, (MapChip c) => c.GetModelType(false) == 2 && c.GetFrame(false) != 0))
			{
				array[1] = false;
			}
			// Every cell must carry flag 4096 on the floor being checked.
			if (!CheckMapChips(floor, x, y, width, height, (MapChip c) => c.Check(4096)))
			{
				array[0] = false;
			}
			if (!CheckMapChips(floor + 1, x, y, width, height, (MapChip c) => c.Check(4096)))
			{
				array[1] = false;
			}
			// If the whole footprint is already elevator on both floors, there is nothing to add,
			// so both entries are false.
			if (CheckMapChips(floor, x, y, width, height, (MapChip c) => c.GetModelType() == 8) && CheckMapChips(floor + 1, x, y, width, height, (MapChip c) => c.GetModelType() == 8))
			{
				array[0] = false;
				array[1] = false;
			}
			// This block runs last on purpose, so it can override the results above at the anchor
			// cell.
			if (floor + 1 < map.floor_.Length)
			{
				MapChip mapChip = map.floor_[floor].mapchips_[y][x];
				MapChip mapChip2 = map.floor_[floor + 1].mapchips_[y][x];
				Building building = mapChip.building_;
				Building building2 = mapChip2.building_;
				ChipModel chipModel = (building != null) ? building.model_ : null;
				ChipModel chipModel2 = (building2 != null) ? building2.model_ : null;
				if (chipModel != null && chipModel.type_ == 8)
				{
					// An elevator of the same direction here can be extended upward when the
					// parent of this cell is that elevator's anchor and the floor above is all
					// flag 4096.
					if (mapChip.GetFrame() == buildDir_)
					{
						MapChip parent = mapChip.GetParent();
						if (building != null && building.mapchip_ == parent && CheckMapChips(floor + 1, x, y, width, height, (MapChip c) => c.Check(4096)))
						{
							array[0] = true;
						}
					}
					else
					{
						// An elevator facing another direction always blocks this floor.
						array[0] = false;
					}
				}
				if (chipModel2 != null && chipModel2.type_ == 8)
				{
					if (mapChip2.GetFrame() == buildDir_)
					{
						// Here the upper cell itself has to be its building's anchor, and this
						// floor must be all flag 4096.
						if (building2 != null && building2.mapchip_ == mapChip2 && CheckMapChips(floor, x, y, width, height, (MapChip c) => c.Check(4096)))
						{
							array[1] = true;
						}
					}
					else
					{
						array[1] = false;
					}
				}
			}
			return array;
		}

		/// <summary>
		/// Returns false at the first cell that is outside the lot or fails the per-chip rules; all
		/// cells use the form's current buildDir_.
		/// </summary>
		private bool IsBuildPossible(int modelId, int floor, int[] area, bool isUpperFloor = false)
		{
			ChipModel chipModel = apdat_.chipModels_[modelId];
			Map map = apdat_.maps_[0];
			int x = area[0];
			int y = area[1];
			int width = area[2];
			int height = area[3];
			for (int i = 0; i < height; i++)
			{
				for (int j = 0; j < width; j++)
				{
					// The footprint grows left and up from the anchor: a 2x2 model at (10, 7)
					// checks (10,7), (9,7), (10,6) and (9,6).
					int xi = x - j;
					int yi = y - i;
					if (!map.CheckLot(floor, xi, yi))
					{
						return false;
					}
					MapChip mapChipAt = map.GetMapChipAt(floor, xi, yi);
					if (!IsBuildPossibleOn(mapChipAt, modelId, area, buildDir_, isUpperFloor))
					{
						return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Applies the per-chip rules in a fixed order; each failure returns false at once, and the
		/// replace case returns true before the later rules run.
		/// </summary>
		private bool IsBuildPossibleOn(MapChip chip, int buildModelId, int[] area = null, int buildDir = -1, bool isUpperFloor = false)
		{
			if (chip == null)
			{
				return false;
			}
			ChipModel chipModel = apdat_.chipModels_[buildModelId];
			// On an occupied chip, only an elevator may go over another elevator; any other model
			// is allowed only when it replaces the building that is currently selected.
			if (chip.building_ != null)
			{
				if (chipModel.type_ == 8)
				{
					if (chip.GetModelType() != 8)
					{
						return false;
					}
				}
				else
				{
					if (state_ == STATE_REPLACE && this.selectedMapChip_ != null && selectedMapChip_.building_ == chip.building_)
					{
						return true;
					}
					return false;
				}
			}
			// A platform cell with a nonzero frame never accepts a build.
			if (chip.GetModelType(false) == 2 && chip.GetFrame(false) != 0)
			{
				return false;
			}
			if (!Lib.CheckLength(apdat_.chipModels_, buildModelId))
			{
				return false;
			}
			Map map = chip.map_;
			// With a footprint, an elevator needs the whole rectangle to be either all elevator or
			// all flag 4096; without one, the single chip must have flag 4096.
			if (chipModel.type_ == 8)
			{
				if (area != null)
				{
					int floor = chip.floor_;
					int xi = area[0];
					int yi = area[1];
					int width = area[2];
					int height = area[3];
					if (!CheckMapChips(floor, xi, yi, width, height, (MapChip c) => c.GetModelType() == 8) && !CheckMapChips(floor, xi, yi, width, height, (MapChip c) => c.Check(4096)))
					{
						return false;
					}
				}
				else if (!chip.Check(4096))
				{
					return false;
				}
			}
			else if (buildModelId == 51)
			{
				// Model 51 needs flag 16384 or a chip that is already of type 7.
				if (!chip.Check(16384) && chip.GetModelType(false) != 7)
				{
					return false;
				}
			}
			else if (!chip.Check(4096) && (!chip.Check(16384) || chipModel.type_ != 7))
			{
				// Other models need flag 4096; flag 16384 is accepted instead only when the model
				// is a floor (type 7).
				return false;
			}
			// A floor cannot be put over a floor or a platform.
			if (chip.GetModelType() == 7 || chip.GetModelType() == 2)
			{
				if (chipModel.type_ == 7)
				{
					return false;
				}
			}
			if (this.IsOverlapStairFront(chip))
			{
				return false;
			}
			// Only stairs placed with a known direction check the chip two steps behind: for
			// buildDir 1 the back direction is 3.
			if (chipModel.type_ == 6 && buildDir != -1)
			{
				int backDir = (buildDir + 2) % 4;
				int[] backOffset = Map.DIRECT[backDir];
				MapChip neighborChip = map.GetNeighborChip(chip, backOffset[0] * 2, backOffset[1] * 2);
				if (neighborChip != null && neighborChip.GetModelType() == 6)
				{
					int frame = neighborChip.GetFrame();
					// An even-framed stair there facing the back direction blocks the build,
					// except when building on the upper floor.
					if (frame % 2 == 0 && !isUpperFloor)
					{
						int stairDir = frame / 2;
						if (stairDir == backDir)
						{
							return false;
						}
					}
				}
			}
			// Models with flag 16384 must sit on a floor chip or on model 51, and only above the
			// ground floor.
			if (chipModel.Check(16384))
			{
				if (chip.GetModelType() != 7 && chip.GetModelId(false) != 51)
				{
					return false;
				}
				if (chip.floor_ <= apdat_.maps_[0].GetGroundFloorIndex())
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// True only when every cell of the rectangle passes. A floor index out of range gives
		/// false, so callers that negate the result treat a missing floor as a failure. Only the
		/// floor index is range-checked, so the rectangle has to lie inside the floor.
		/// </summary>
		private bool CheckMapChips(int floor, int xi, int yi, int width, int height, Func<MapChip, bool> predicate)
		{
			Floor[] floors = apdat_.map_.floor_;
			if (floor < 0 || floor >= floors.Length)
			{
				return false;
			}
			MapChip[][] mapchips = floors[floor].mapchips_;
			for (int i = 0; i < height; i++)
			{
				for (int j = 0; j < width; j++)
				{
					if (!predicate(mapchips[yi - i][xi - j]))
					{
						return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// True as soon as one cell passes; a floor index out of range gives false, so a missing
		/// floor never counts as a match.
		/// </summary>
		private bool CheckMapChipsAny(int floor, int xi, int yi, int width, int height, Func<MapChip, bool> predicate)
		{
			Floor[] floors = apdat_.map_.floor_;
			if (floor < 0 || floor >= floors.Length)
			{
				return false;
			}
			MapChip[][] mapchips = floors[floor].mapchips_;
			for (int i = 0; i < height; i++)
			{
				for (int j = 0; j < width; j++)
				{
					if (predicate(mapchips[yi - i][xi - j]))
					{
						return true;
					}
				}
			}
			return false;
		}

		public int GetViewOffsetX()
		{
			return VIEW_X - camX_;
		}

		public int GetViewOffsetY()
		{
			return VIEW_Y - camY_;
		}

		/// <summary>
		/// The last cell of a road drag is the chip under the cursor.
		/// </summary>
		public MapChip GetBuildRoadLast()
		{
			return GetCursorChip(true);
		}

		/// <summary>
		/// Returns one (x, y, floor) triple per cell of the selected model's footprint at the
		/// cursor, or null when there is no cursor chip.
		/// </summary>
		public int[][] GetBuildRoadLastLocation()
		{
			MapChip buildRoadLast = GetBuildRoadLast();
			if (buildRoadLast != null)
			{
				ChipModel chipModel = apdat_.chipModels_[buildNo_];
				int width = chipModel.sizeWidth_;
				int height = chipModel.sizeHeight_;
				int[][] locations = new int[width * height][];
				for (int i = 0; i < height; i++)
				{
					for (int j = 0; j < width; j++)
					{
						// Cells are stored row by row: for width 2, index 3 is j 1, i 1, that is
						// (x-1, y-1).
						int index = j + i * width;
						locations[index] = new int[3];
						locations[index][0] = buildRoadLast.xi_ - j;
						locations[index][1] = buildRoadLast.yi_ - i;
						locations[index][2] = buildRoadLast.floor_;
					}
				}
				return locations;
			}
			return null;
		}

		/// <summary>
		/// Returns null unless a drag has started (buildRoadStartX_ is not -1) and the cursor is on
		/// the same floor as the start.
		/// </summary>
		private Vector<int[]> GetBuildRoadLocations(MapChip selChip)
		{
			if (selChip == null)
			{
				return null;
			}
			if (buildRoadStartX_ == -1)
			{
				return null;
			}
			if (buildRoadStartFloor_ != selChip.floor_)
			{
				return null;
			}
			int dx = Math.Abs(selChip.xi_ - buildRoadStartX_);
			int dy = Math.Abs(selChip.yi_ - buildRoadStartY_);
			// Snaps the drag to a straight line along the longer axis: start (5,5) and cursor
			// (9,6) give dx 4, dy 1, and an end of (9,5); when dx equals dy, both ends stay at the
			// start and only one cell is checked.
			int xi = (dx > dy) ? selChip.xi_ : buildRoadStartX_;
			int yi = (dy > dx) ? selChip.yi_ : buildRoadStartY_;
			return GetBuildRoadLocations(selChip.floor_, buildRoadStartX_, buildRoadStartY_, xi, yi, buildNo_);
		}

		private Vector<int[]> GetBuildRoadLocations(int floor, int startX, int startY, int endX, int endY, int chipModelId)
		{
			// The shared vector is cleared and refilled on each call, so a returned result only
			// holds until the next call.
			buildRoadLocations_tmp.RemoveAllElements();
			int minX = Lib.Min(startX, endX);
			int minY = Lib.Min(startY, endY);
			int maxX = Lib.Max(startX, endX);
			int maxY = Lib.Max(startY, endY);
			for (int i = minY; i <= maxY; i++)
			{
				for (int j = minX; j <= maxX; j++)
				{
					MapChip mapChipAt = apdat_.map_.GetMapChipAt(floor, j, i);
					// Cells are checked one by one with no footprint and no direction; cells that
					// fail are skipped, so gaps can appear in the line.
					if (IsBuildPossibleOn(mapChipAt, chipModelId))
					{
						buildRoadLocations_tmp.Add(new int[2]
						{
							mapChipAt.xi_,
							mapChipAt.yi_
						});
					}
				}
			}
			return buildRoadLocations_tmp;
		}

		/// <summary>
		/// Hit-tests a touch against one cell in top-view space, with extra height so that thin
		/// cells are easier to hit.
		/// </summary>
		private bool CheckTouchCell(int floor, int xi, int yi, int tx, int ty)
		{
			int[] array = apdat_.TransformTopView(tx, ty);
			tx = array[0];
			ty = array[1];
			// The margin shrinks as the zoom grows: scale_ 100 gives 20, scale_ 200 gives 10.
			int margin = 2000 / scale_;
			array = apdat_.GetIsometric(xi, yi);
			// Moves to the cell's position on its floor: 30 px right, and up by the floor's
			// height.
			array[0] += 30;
			array[1] -= Map.GetFloorHeight(floor);
			int[] array2 = apdat_.TransformTopView(array[0], array[1] - margin);
			int left = array2[0];
			int top = array2[1];
			array2 = apdat_.TransformTopView(array[0], array[1] + 30 + margin);
			int right = array2[0];
			int bottom = array2[1];
			return BririlinMath.CheckHitPointRect(tx, ty, left, top, right - left, bottom - top);
		}

		/// <summary>
		/// The slide takes 5 frames and the counter stays at 5 once there; the menu slides from 0
		/// to -50 when hiding and from -50 to 0 when showing.
		/// </summary>
		private void UpdateMiniMenu()
		{
			apdat_.resCom_.seb[65].Frame();
			miniMenuFrame_ = miniMenuFrame_ + 1;
			if (miniMenuFrame_ > 5)
			{
				miniMenuFrame_ = 5;
			}
			// The list is only dropped once the hide slide has fully finished.
			if (hideMiniMenu_)
			{
				miniMenuOffsetX_ = Graph.Easing(0, -50, 5, miniMenuFrame_, 80);
				if (miniMenuFrame_ >= 5)
				{
					miniMenuList_ = null;
				}
				return;
			}
			miniMenuOffsetX_ = Graph.Easing(-50, 0, 5, miniMenuFrame_, 80);
		}
		
		/// <summary>
		/// Drawn only when this form is on top and in the main state. The toggle tab is always
		/// drawn, the menu items only while they are shown or still sliding out.
		/// </summary>
		private void DrawMiniMenu(Graphics g)
		{
			if (!apdat_.IsTopForm(this))
			{
				return;
			}
			if (state_ != STATE_MAIN)
			{
				return;
			}
			Seb seb = apdat_.resCom_.seb[13];
			int originX = g.GetOriginX();
			int originY = g.GetOriginY();
			int offsetY = apdat_.IsPortrait() ? 12 : 0;
			int areaHeight = view_.GetGameHeight() - (apdat_.IsPortrait() ? MINI_MENU_W : 0);
			int[] array = main.AppData.SetOffsetPos(g, 0, 204, offsetY, areaHeight, Lib.ANCHOR_HEIGHT_CENTER);
			int[] sprite = seb.GetSprite(0, 0);
			int num3 = sprite[4];
			int num4 = sprite[5];
			// Touches are registered only while CheckFirstTouch(19) is false.
			bool touchable = !view_.CheckFirstTouch(19);
			// Portrait uses full scale and landscape 80%, so 177*80/100 = 141 puts the toggle 141
			// px down.
			int scale = apdat_.IsPortrait() ? 100 : 80;
			int toggleX = 0;
			int top = 0;
			int toggleY = top + 177 * scale / 100;
			Extensions.DrawSebScale(apdat_.resCom_, g, toggleX, toggleY + 12, 13, 4, scale / 2);
			if (touchable)
			{
				int w = 8 * scale / 100;
				int h = 28 * scale / 100;
				// The toggle's touch code carries 1 in its low bit while the menu is hidden, so
				// the handler can tell which way to toggle.
				GameView.AddTouch(g, 5, toggleX, toggleY + 12, w, h, 1572864 | (hideMiniMenu_ ? 1 : 0), TouchOption.Create(8).Margin(0, 25, 10, 10));
			}
			// Once fully hidden, the items are skipped, but the origin moved by SetOffsetPos is
			// still restored.
			if (hideMiniMenu_ && miniMenuFrame_ >= 5)
			{
				g.SetOrigin(originX, originY);
				return;
			}
			int itemHeight = 48 * scale / 100;
			for (int i = 0; i < SubForm.MAIN_MENU.Length; i++)
			{
				int x = miniMenuOffsetX_;
				int y = i * itemHeight;
				Extensions.DrawSebScale(apdat_.resCom_, g, x, y, 13, i, scale / 2);
				int subMenuNewNum = apdat_.GetSubMenuNewNum(i);
				if (subMenuNewNum > 0)
				{
					apdat_.DrawNumberCircle(g, x, y - 4, subMenuNewNum, scale);
				}
				if (apdat_.IsMainMenuNew(i))
				{
					Extensions.DrawSebScale(apdat_.resCom_, g, x, y + 24, 65, scale);
				}
				TutorialManager instance = TutorialManager.GetInstance();
				if (instance.IsTutoring() && i == apdat_.GetMainMenu(instance.GetTargetMenu()))
				{
					// The tutorial pointer moves by 1 px every 10 frames, alternating with
					// loopCounter_.
					Extensions.DrawSebScale(apdat_.resCom_, g, x + 18 + loopCounter_ / 10 % 2, y + 6, 139, scale);
				}
				if (touchable && !hideMiniMenu_)
				{
					// Items cannot be touched while the menu is hiding, even during the slide.
					GameView.AddTouch(g, 5, x, y - 10, 25, itemHeight, 1638400 | i, TouchOption.Create(8).Margin(0, 10, 0, 0));
				}
			}
			g.SetOrigin(originX, originY);
		}
		
		private void DrawMailIcon(Graphics g)
		{
			if (!apdat_.IsTopForm(this))
			{
				return;
			}
			if (state_ != STATE_MAIN)
			{
				return;
			}
			apdat_.DrawMailIcon(g, false);
		}
		
		/// <summary>
		/// Sets up the end-of-month overlay: profit bars for months 0..month (month 3 gives four
		/// bars, with the last one highlighted) and the target customers whose favourite season is
		/// the current one.
		/// </summary>
		public void StartMonthlyReport(int month)
		{
			BalanceRecordManager instance = BalanceRecordManager.GetInstance();
			int[] profits = new int[month + 1];
			for (int i = 0; i < profits.Length; i++)
			{
				profits[i] = instance.GetProfit(i);
			}
			barGraph_.ChangeValues(profits);
			barGraph_.SetHighlightValueIndex(month);
			barGraph_.ResetFrame();
			monthlyReportFrame_ = 0;
			monthlyReportStep_ = 0;
			int season = apdat_.save_.ints[9];
			seasonTargets_.RemoveAllElements();
			// Six target slots are checked; -1 marks an empty slot.
			for (int j = 0; j < 6; j++)
			{
				int targetCustomerId = apdat_.GetTargetCustomerId(j);
				if (targetCustomerId != -1)
				{
					Character character = apdat_.characters_[targetCustomerId];
					if (character.season_ == season)
					{
						seasonTargets_.Add(character);
					}
				}
			}
			// The update and draw delegates are added together; UpdateMonthlyReport removes the
			// draw delegate when it ends.
			updateMethods_.Add(UpdateMonthlyReport);
			drawMethods_.Add(DrawMonthlyReport);
		}
		
		/// <summary>
		/// Step 0 plays the money report, and step 1 is a season page shown only when the season
		/// changes. It returns true when the whole report is over.
		/// </summary>
		private bool UpdateMonthlyReport()
		{
			// Outside the main state it returns false without advancing, so the report waits.
			if (state_ != STATE_MAIN)
			{
				return false;
			}
			if (monthlyReportStep_ == 0)
			{
				if (canvas_.CheckKeyPulse(1 << KEYID_STATION_PROFITS_BUTTON))
				{
					Push(new SubForm(SubForm.TYPE_STATION_PROFITS));
				}
				// The first skip jumps to frame 120, where the result is shown; a second skip
				// jumps to 160, which ends this step on the same update.
				if (canvas_.CheckKeyPulse(1048576))
				{
					if (monthlyReportFrame_ < 120)
					{
						monthlyReportFrame_ = 120;
						barGraph_.Flush();
					}
					else
					{
						monthlyReportFrame_ = 160;
						barGraph_.Flush();
					}
				}
				// The bars only start growing after frame 50, once the rows have faded in.
				if (monthlyReportFrame_ > 50)
				{
					barGraph_.Update();
				}
				monthlyReportFrame_++;
				if (monthlyReportFrame_ > 160)
				{
					apdat_.LevelTownUp();
					int month = apdat_.save_.ints[10];
					// The previous month wraps around: month 0 gives 11, and the seasons of months
					// 1 and 12 are compared.
					int prevMonth = (apdat_.save_.ints[10] - 1 + 12) % 12;
					int season = apdat_.GetSeason(month + 1);
					int prevSeason = apdat_.GetSeason(prevMonth + 1);
					// A change of season moves on to the season page instead of ending.
					if (season != prevSeason)
					{
						monthlyReportFrame_ = 0;
						monthlyReportStep_ = 1;
					}
					else
					{
						drawMethods_.Remove(DrawMonthlyReport);
						return true;
					}
				}
			}
			else if (monthlyReportStep_ == 1)
			{
				apdat_.resCom_.seb[107].Frame();
				// A skip sets the frame to 160, which is already past 100, so the page closes on
				// this update.
				if (canvas_.CheckKeyPulse(1048576))
				{
					monthlyReportFrame_ = 160;
				}
				monthlyReportFrame_++;
				if (monthlyReportFrame_ > 100)
				{
					monthlyReportFrame_ = 0;
					drawMethods_.Remove(DrawMonthlyReport);
					return true;
				}
			}
			return false;
		}
		
		/// <summary>
		/// Draws the report box, whose contents depend on monthlyReportStep_ and change over time
		/// with monthlyReportFrame_.
		/// </summary>
		private void DrawMonthlyReport(Graphics g)
		{
			if (state_ != STATE_MAIN)
			{
				return;
			}
			int left = 0;
			int top = 0;
			int[] anchorPos = Lib.GetAnchorPos(190, 117);
			g.PushOrigin(anchorPos[0], anchorPos[1]);
			apdat_.resGame2_.DrawSeb(g, left, top, 16);
			if (monthlyReportStep_ == 0)
			{
				g.SetColor(AppData.ColorWhite);
				int month = apdat_.save_.ints[10];
				// Month 0 is shown as 12.
				month = ((month != 0) ? month : 12);
				g.DrawString(LT("<0>月の報告", month), left + 95, top - 9, 2);
				int sales = monthlyReports_[0];
				int salary = monthlyReports_[1];
				int population = monthlyReports_[2];
				// The three rows start 10 frames apart (frames 10, 20, 30). Each slides down 5 px
				// and fades in over 5 frames, and its number counts up from 0 over 10 frames,
				// starting 5 frames after the row.
				int frame = monthlyReportFrame_ - 10;
				int slideY = Graph.Easing(-5, 0, 5, frame, 80);
				int alpha = Graph.Easing(0, 255, 5, frame, 80);
				int value = Graph.Easing(0, sales, 10, frame - 5, 80);
				g.SetRenderMode(1, alpha);
				g.SetColor(AppData.ColorBlue);
				g.DrawString("売上", left + 11, top + 9 + slideY);
				g.SetColor(AppData.ColorBlack);
				g.DrawString("<pic=money>" + YEN("万", value), left + 181, top + 9 + slideY, 4);
				g.SetRenderMode();
				frame = monthlyReportFrame_ - 20;
				slideY = Graph.Easing(-5, 0, 5, frame, 80);
				alpha = Graph.Easing(0, 255, 5, frame, 80);
				value = Graph.Easing(0, salary, 10, frame - 5, 80);
				g.SetRenderMode(1, alpha);
				g.SetColor(AppData.ColorBlue);
				g.DrawString("研究員月給", left + 11, top + 25 + slideY);
				g.SetColor(AppData.ColorBlack);
				g.DrawString("<pic=money>" + YEN("万", value), left + 181, top + 25 + slideY, 4);
				g.SetRenderMode();
				frame = monthlyReportFrame_ - 30;
				slideY = Graph.Easing(-5, 0, 5, frame, 80);
				alpha = Graph.Easing(0, 255, 5, frame, 80);
				value = Graph.Easing(0, population, 10, frame - 5, 80);
				g.SetRenderMode(1, alpha);
				g.SetColor(AppData.ColorBlue);
				g.DrawString("街の人口", left + 11, top + 41);
				apdat_.DrawHorizontalMeter(g, apdat_.resGame_, 50, left + 74, top + 43 + slideY, apdat_.GetPopulationRate());
				int populationWidth = apdat_.DrawNumImage(g, LT("<0>人", Comma(apdat_.save_.ints[18])), 26, left + 76, top + 41, 1, false);
				apdat_.DrawNumImage(g, "+" + value, 99, left + 76 + populationWidth + 3, top + 44, 1, false);
				g.SetRenderMode();
				DrawBalanceGraph(g, left + 3, top + 55);
				// A month with sales equal to salaries still counts as surplus.
				bool isSurplus = sales - salary >= 0;
				int motion = 41;
				// After frame 120 the character's motion and the text switch to the surplus or
				// deficit result.
				if (monthlyReportFrame_ > 120)
				{
					motion = (isSurplus ? 43 : 91);
				}
				// The clip keeps the character drawing inside a 17x17 portrait box.
				g.PushClip(left + 39, top + 98, 17, 17);
				apdat_.DrawChara(g, left + 47, top + 123, motion, 0, 28, 100);
				g.PopClip();
				g.PushFont(10);
				g.SetColor(AppData.ColorBlack);
				string text = "今月は…";
				if (monthlyReportFrame_ > 120)
				{
					text = LT("今月は<0>でした。", isSurplus ? "黒字" : "赤字");
				}
				g.DrawString(text, left + 58, top + 104);
				g.PopFont();
				DrawStationProfitsBox(g, left, top + 117 + 1);
			}
			else if (monthlyReportStep_ == 1)
			{
				g.SetColor(AppData.ColorWhite);
				int nextMonth = apdat_.save_.ints[10] + 1;
				g.DrawString("季節", left + 95, top - 9, 2);
				int x = left + 4;
				int y = top + 7;
				Lib.FillBox(g, x, y, 182, 107, new int[2]
				{
					Color(139, 183, 151, 255),
					Color(255, 241, 223, 255)
				});
				int season = apdat_.save_.ints[9];
				apdat_.resGame2_.DrawSeb(g, x + 2, y + 2, 17, season);
				int targetCount = seasonTargets_.Size();
				if (targetCount > 0)
				{
					g.ClipRect(x + 2, y + 76, 98f, 29f);
					// Characters are placed 16 px apart and centred: with 3 characters, rowWidth
					// is 32 and the offsets are -16, 0 and +16.
					int rowWidth = targetCount * 16 - 16;
					int centerX = x + 51;
					int bottomY = y + 112;
					for (int i = 0; i < targetCount; i++)
					{
						int cx = centerX - rowWidth / 2 + i * 16;
						int cy = bottomY;
						Character chara = seasonTargets_.ElementAt(i);
						apdat_.DrawHuman(g, cx, cy, 1, loopCounter_, chara, 100);
					}
					g.PopClip();
					SubForm.DrawFukidashi(g, "好きな季節", centerX, y + 87 + loopCounter_ / 10 % 2, Color(0, 78, 255, 255));
				}
				int saleX = x + 101;
				int saleY = y + 73;
				Lib.FillBox(g, saleX, saleY, 79, 32, new int[2]
				{
					Color(234, 192, 135, 255),
					Color(237, 255, 120, 255)
				});
				apdat_.resCom_.DrawSeb(g, saleX, saleY, 107);
				// The season picks which cost type the page shows as half price.
				int costType = main.Game.SALE_SEASON_COST_TYPES[season];
				g.PushFont(10);
				g.SetColor(107, 100, 89);
				g.DrawString(main.Game.COST_NAMES[costType], saleX + 42, saleY + 18, 4);
				g.DrawString(LT("50%OFF"), saleX + 77, saleY + 18, 4);
				g.PopFont();
			}
			g.PopOrigin();
		}
		
		/// <summary>
		/// Draws the box with other stations' profits and its details button; nothing is drawn when
		/// the total is 0 or less.
		/// </summary>
		private void DrawStationProfitsBox(Graphics g, int x, int y)
		{
			int profits = apdat_.TotalOtherMapLastProfits(40);
			if (profits <= 0)
			{
				return;
			}
			Lib.FillBox(g, x, y, 191, 45, new int[3]
			{
				Color(152, 168, 239, 255),
				AppData.ColorWhite,
				Color(48, 97, 199, 255)
			});
			g.PushFont(10);
			string[] lines = LT("駅ごとの利益<pic=monster>", 4).Split('\n');
			int lineCount = lines.Length;
			g.SetColor(AppData.ColorWhite);
			for (int i = 0; i < lineCount; i++)
			{
				// Lines are stacked upward so that the last line always sits at y+12.
				g.DrawStringBold(lines[i], x + 6, y + 12 - (lineCount - 1) * 12 + i * 12, AppData.ColorBlack, 32);
			}
			Lib.DrawButtonBox(g, "詳細", x + 160, y + 3, 28, 18, AppData.ColorWhite, 1, new int[2]
			{
				Color(11, 164, 172, 255),
				Color(42, 213, 222, 255)
			});
			GameView.AddTouch(g, 6, x + 160, y + 3, 28, 18, 0x10000 | KEYID_STATION_PROFITS_BUTTON);
			g.PopFont();
			string text = YEN("万", profits);
			// The 16 px width is for the money icon; the number and the icon are centred together
			// around x+95.
			int width = 16 + apdat_.GetNumImageWidth(text, 26);
			apdat_.DrawNumImage(g, text, 26, x + 95 + width / 2, y + 26, 2, false);
			apdat_.resCom_.DrawSeb(g, x + 95 - width / 2, y + 25, 34);
		}
		
		/// <summary>
		/// Selects the chip and restarts the panel timer. The delegate is removed before it is
		/// added, so a panel that is already open is never registered twice.
		/// </summary>
		private void ShowBuildingInfo(MapChip chip)
		{
			selectedMapChip_ = chip;
			buildingInfoFrame_ = 0;
			updateMethods_.Remove(UpdateBuildingInfo);
			updateMethods_.Add(UpdateBuildingInfo);
		}
		
		/// <summary>
		/// Restarts the panel for whichever chip is already selected.
		/// </summary>
		public void ShowBuildingInfo()
		{
			buildingInfoFrame_ = 0;
			updateMethods_.Remove(UpdateBuildingInfo);
			updateMethods_.Add(UpdateBuildingInfo);
		}
		
		/// <summary>
		/// Keeps the building info panel open and handles its destroy and details keys; it returns
		/// true when the panel closes.
		/// </summary>
		private bool UpdateBuildingInfo()
		{
			// With no building selected, the panel closes, unless the form is in a build, road or
			// replace state.
			if ((this.selectedMapChip_ == null || this.selectedMapChip_.building_ == null) && state_ != STATE_BUILD && state_ != STATE_BUILD_ROAD && state_ != STATE_REPLACE)
			{
				drawMethods_.Remove(DrawBuildingInfo);
				return true;
			}
			if (state_ != STATE_BUILD && state_ != STATE_BUILD_ROAD && state_ != STATE_REPLACE)
			{
				// Destroy is refused for chips with flag 16777216, and the details key only works
				// on chips with flag 2048.
				if (canvas_.CheckKeyPulse(268435456) && !selectedMapChip_.Check(16777216))
				{
					Destruct(selectedMapChip_);
					selectedMapChip_ = null;
					return true;
				}
				if (canvas_.CheckKeyPulse(67108864) && selectedMapChip_.Check(2048))
				{
					Push(SubForm.CreateBuildInfo(selectedMapChip_));
					drawMethods_.Remove(DrawBuildingInfo);
					selectedMapChip_ = null;
					return true;
				}
			}
			buildingInfoFrame_++;
			// The timer stops at 240. Outside the build and replace states the panel closes at
			// that point, which includes road building; in the build and replace states it stays
			// open.
			if (buildingInfoFrame_ >= 240)
			{
				buildingInfoFrame_ = 240;
				if (state_ != STATE_BUILD && state_ != STATE_REPLACE)
				{
					drawMethods_.Remove(DrawBuildingInfo);
					selectedMapChip_ = null;
					return true;
				}
			}
			return false;
		}
    }
}
