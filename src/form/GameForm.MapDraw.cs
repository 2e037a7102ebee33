/*
 * Turns map chips and their buildings into sprite requests in a depth-sorted draw queue held by
 * apdat_. MakeZMapChips works in two passes over the shared field viewMapChips_. The first pass
 * clears it and fills it with chips whose sprite bounds overlap the screen. It then adds stair
 * chips that span two floors and, while placing certain models, chips of the floor above the
 * cursor (through DrawUpperFloorBackChips and IsInScreen). The second pass picks each chip's
 * sprite, frame, alpha and tint, then queues walls, fences, edges and building layers at depths
 * offset from chip.depth_. The smaller private helpers each queue one kind of overlay for a single
 * building chip, and DrawBuildingChipInfo calls them in a fixed order.
 */
using System;
using cfg;
using data;
using ext.util;
using game;
using bririlin.common;
using bririlin.common.cfg;
using bririlin.unity;
using bririlin.unity.m3d4.util3d;
using bririlin.unity.surface;
using bririlin.unity.ui;
using bririlin.unity.util;
using main;


using java.util;
namespace form
{
    public partial class GameForm : MyFormBase
    {
        /// <summary>
        /// The dynamic flag picks both the chip source (dynamicMapChips_ or staticMapChips_) and
        /// whether queued positions include the camera offset. Everything is pushed through
        /// apdat_.InsertZSortObject, so the Graphics argument is not drawn on here. viewMapChips_
        /// is rebuilt on every call.
        /// </summary>
        public void MakeZMapChips(Graphics g, Map map, bool dynamic)
        {
            // Draw offsets are zero for the static pass, so static chips are queued at their raw
            // drawX_/drawY_ positions. Culling below always uses offsetX/offsetY, because
            // visibility must be judged in screen coordinates whichever pass this is.
            int dx = dynamic ? VIEW_X - camX_ : 0;
            int dy = dynamic ? VIEW_Y - camY_ : 0;
            int offsetX = VIEW_X - camX_;
            int offsetY = VIEW_Y - camY_;
            int x1 = 0;
            int y1 = 0;
            // The visible area runs from (0,0) to the game width and height, with both edges
            // inclusive in the overlap test below.
            int x2 = x1 + GetGameWidth();
            int y2 = y1 + GetGameHeight();
            Vector<MapChip> chips = dynamic ? dynamicMapChips_ : staticMapChips_;
            // Clearing first matters because the second loop draws exactly what this list holds.
            // DrawUpperFloorBackChips also appends to the same list.
            viewMapChips_.RemoveAllElements();
            int[] rect;
            int size = chips.Size();
            for (int i = 0; i < size; i++)
            {
                MapChip chip = chips.ElementAt(i);
                // Chips carrying flag 16384 are left out entirely in the main, catch, platform and
                // capture states.
                if (chip.Check(16384) && (state_ == STATE_MAIN || state_ == STATE_CATCH || state_ == STATE_PLATFORM || state_ == STATE_CAPTURE)) continue;
                // While building or replacing, chips off the ground floor are dropped if their
                // model type is 1 or their model id is 58.
                if (chip.floor_ != map.GetGroundFloorIndex() && (chip.GetModelType() == 1 || chip.GetModelId() == 58) && (state_ == STATE_BUILD || state_ == STATE_REPLACE)) continue;
                ChipModel m;
                Seb s;
                int cx = offsetX + chip.drawX_;
                int cy = offsetY + chip.drawY_;
                int x, y, w, h;
                // Both branches compute the same bounding rect from the chip's own sprite and
                // frame. A building chip with a ground model (groundModel_ not -1) also adds that
                // ground sprite's height, so its culling box covers both layers.
                if (chip.building_ == null)
                {
                    m = chip.GetModel();
                    s = apdat_.resChip_.seb[m.seb_];
                    rect = apdat_.GetBRectSeb(s, cx, cy, chip.GetFrame());
                    x = rect[0];
                    y = rect[1];
                    w = rect[2];
                    h = rect[3];
                }
                else
                {
                    m = chip.GetModel();
                    s = apdat_.resChip_.seb[m.seb_];
                    rect = apdat_.GetBRectSeb(s, cx, cy, chip.GetFrame());
                    x = rect[0];
                    y = rect[1];
                    w = rect[2];
                    h = rect[3];
                    if (chip.groundModel_ != -1)
                    {
                        m = apdat_.chipModels_[chip.groundModel_];
                        s = apdat_.resChip_.seb[m.seb_];
                        rect = apdat_.GetBRectSeb(s, cx, cy, chip.groundFrame_);
                        h += rect[3];
                    }
                }
                // Both this line and the next stretch the box 44 pixels upward and keep its bottom
                // fixed. For example, y=100 and h=30 become y=56 and h=74, and the bottom stays at
                // 130. IsInScreen applies the same adjustment, so the two must be changed
                // together.
                y -= 44;
                h += 44;
                // This is an inclusive overlap test. A chip whose right edge lands exactly on x=0
                // (x+w == 0) still counts as visible.
                if (x <= x2 && x + w >= x1 && y <= y2 && y + h >= y1)
                {
                    viewMapChips_.Add(chip);
                }
            }
            // Only stairs whose model type is 6 take part. For each one, the chip at the stair's
            // own position and a chip at its lower end are added whenever either of their floors
            // is visible. This happens even if they failed the screen test, so a stair is not cut
            // off halfway.
            foreach (Stair stair in map.stairs_)
            {
                ChipModel m = stair.GetModel();
                if (stair.GetModel().type_ != 6) continue;
                // Stairs whose model has flag 262144 are handled only in the dynamic pass.
                if (m.Check(262144) && !dynamic) continue;
                MapChip upChip = map.GetMapChipAt(stair.floor_, stair.xi_, stair.yi_);
                if (upChip == null) continue;
                MapChip chip;
                // The lower-end chip depends on dir_ and the 262144 flag. Flagged stairs use
                // downStairEndChip_ itself for dirs 0 and 1, its (1,0) neighbour for dir 2 and its
                // (0,1) neighbour for dir 3. Unflagged stairs use downStairEndChip_ for dir 0, the
                // single-direction neighbour GetNeighborChip(end, 1) for dir 1, (1,1) for dir 2
                // and (0,1) for dir 3. Any other dir skips the stair.
                if (m.Check(262144))
                {
                    if (stair.dir_ == 0) chip = stair.downStairEndChip_;
                    else if (stair.dir_ == 1) chip = stair.downStairEndChip_;
                    else if (stair.dir_ == 2) chip = map.GetNeighborChip(stair.downStairEndChip_, 1, 0);
                    else if (stair.dir_ == 3) chip = map.GetNeighborChip(stair.downStairEndChip_, 0, 1);
                    else continue;
                }
                else
                {
                    if (stair.dir_ == 0) chip = stair.downStairEndChip_;
                    else if (stair.dir_ == 1) chip = map.GetNeighborChip(stair.downStairEndChip_, stair.dir_);
                    else if (stair.dir_ == 2) chip = map.GetNeighborChip(stair.downStairEndChip_, 1, 1);
                    else if (stair.dir_ == 3) chip = map.GetNeighborChip(stair.downStairEndChip_, 0, 1);
                    else continue;
                }
                if (chip == null) continue;
                int upFloor = upChip.floor_;
                int downFloor = chip.floor_;
                // visibleFloor_ is indexed by floor number. The Contains checks stop a chip that
                // already passed culling from being queued twice.
                if (visibleFloor_[upFloor] || visibleFloor_[downFloor])
                {
                    if (!viewMapChips_.Contains(upChip)) viewMapChips_.Add(upChip);
                    if (!viewMapChips_.Contains(chip)) viewMapChips_.Add(chip);
                }
            }
            // When the model being placed (buildNo_) is type 6 or 8, chips of the floor above the
            // cursor are added as well, so that the upper area is drawn.
            if (state_ == STATE_BUILD || state_ == STATE_REPLACE)
            {
                ChipModel m = apdat_.chipModels_[buildNo_];
                if (m.type_ == 6 || m.type_ == 8)
                {
                    DrawUpperFloorBackChips(GetCursorChip(true), viewMapChips_);
                }
            }
            // The size is read again because the stair and upper-floor steps may have grown the
            // list after the first loop.
            size = viewMapChips_.Size();
            for (int i = 0; i < size; i++)
            {
                MapChip chip = viewMapChips_.ElementAt(i);
                int drawX = dx + chip.drawX_;
                int drawY = dy + chip.drawY_;
                int alpha = 255;
                // m here is the chip's model read with GetModel(false). The building branch
                // further down reads the building model separately as bm, and still uses m.height_
                // to lift building sprites.
                ChipModel m = chip.GetModel(false);
                bool underground = map.IsUnderground(chip.floor_);
                // A color of -1 means no tint. Later steps override it in order: grey for hidden
                // floors in build states, then timeZoneColors_[0] for chips flagged 65536 above
                // ground when priority is 0, and finally a nonzero chip.color_, which wins over
                // both.
                int color = -1;
                // Alpha drops to 128 when the selected model cannot be built on this chip in a
                // build state, or when a main-state chip has view flag 2.
                if (((state_ == STATE_BUILD || state_ == STATE_BUILD_ROAD || state_ == STATE_REPLACE) && !IsBuildPossibleOn(chip, buildNo_, null, -1, false)) || (state_ == STATE_MAIN && chip.CheckView(2)))
                {
                    alpha = 128;
                }
                if (state_ == STATE_BUILD || state_ == STATE_BUILD_ROAD || state_ == STATE_REPLACE)
                {
                    if (!IsVisible(chip.floor_))
                    {
                        color = Lib.GetColorOfRGB(160, 160, 160);
                    }
                }
                if (apdat_.GetPriority() == 0)
                {
                    if (state_ == STATE_MAIN || state_ == STATE_CAPTURE)
                    {
                        if (m.Check(65536) && !underground)
                        {
                            color = timeZoneColors_[0];
                        }
                    }
                }
                if (chip.color_ != 0)
                {
                    color = chip.color_;
                }
                // Empty chips, and type-6 chips on floors that are not visible, skip the ground
                // layers only. The building block further down sits outside this if, so it still
                // runs for them.
                bool isVisible = !m.IsEmptyChip();
                if (!IsVisible(chip.floor_) && chip.GetModelType() == 6)
                {
                    isVisible = false;
                }
                if (isVisible)
                {
                    int floor = chip.floor_;
                    int seb = m.seb_;
                    int frame = chip.GetFrame(false);
                    bool showLight = true;
                    bool hidden = false;
                    // In expand state, a chip with view flag 1 is drawn as the hide chip at frame
                    // 0 when it matches the current mode. In mode 1 it must be the expandable
                    // chip. In mode 0 it must be the hide chip or model id 54 or 59. Marking it
                    // hidden skips the substitutions just below.
                    if (state_ == STATE_EXPAND && chip.CheckView(1))
                    {
                        if (expandMode_ == 1 && m.id_ == apdat_.expandableChip_
                            || expandMode_ == 0 && (m.id_ == apdat_.hideChip_ || m.id_ == 54 || m.id_ == 59))
                        {
                            ChipModel hideChipModel = apdat_.chipModels_[apdat_.hideChip_];
                            seb = hideChipModel.seb_;
                            frame = 0;
                            hidden = true;
                        }
                    }
                    // Hide and expandable chips that were not just hidden are swapped for another
                    // sprite by floor. On the ground floor they use the wild chip with frame
                    // (xi_+yi_)%3, so xi_=4 and yi_=7 give frame 2. Below ground they use model
                    // 10's sprite and keep their frame. Above ground the continue drops the chip
                    // entirely, including any building part.
                    if (!hidden && (m.id_ == apdat_.hideChip_ || m.id_ == apdat_.expandableChip_))
                    {
                        if (floor == map.GetGroundFloorIndex())
                        {
                            ChipModel wildChipModel = apdat_.chipModels_[apdat_.wildChip_];
                            seb = wildChipModel.seb_;
                            frame = (chip.xi_ + chip.yi_) % 3;
                        }
                        else if (floor < map.GetGroundFloorIndex())
                        {
                            ChipModel hideChipModel = apdat_.chipModels_[10];
                            seb = hideChipModel.seb_;
                        }
                        else
                        {
                            continue;
                        }
                    }
                    else if (!hidden && m.id_ == 54)
                    {
                        if (!map.IsExpandedArea(chip.expandableAreaId_, floor))
                        {
                            ChipModel wildChipModel = apdat_.chipModels_[apdat_.wildChip_];
                            seb = wildChipModel.seb_;
                            frame = (chip.xi_ + chip.yi_) % 3;
                            showLight = false;
                        }
                    }
                    // A chip with flag 0x400 and no building animates from the global frame_
                    // counter. The modulo uses the max frame of the sprite chosen above, so a
                    // substituted sprite wraps at its own frame count.
                    if (chip.Check(0x400) && chip.building_ == null)
                    {
                        frame = frame_ % apdat_.resChip_.seb[seb].GetMaxFrame();
                    }
                    // In debug builds an extra marker sprite is queued with landId_ passed as its
                    // frame, and chips with bit 2 of flag_ get a red tint.
                    if (Config.DEBUG && MyConfig.DEBUG_GAME_FORM)
                    {
                        apdat_.InsertZSortObject(chip.landId_, 3, chip.depth_ + 1, 77, chip.landId_, drawX + 30, drawY - 15, 0, alpha, color);
                        if (BitUtil.Check(chip.flag_, 2))
                        {
                            color = Color(255, 0, 0, 255);
                        }
                    }
                    // This is the base ground layer. Every other chip layer is placed at a depth
                    // relative to chip.depth_.
                    apdat_.InsertZSortObject(chip.landId_, 4, chip.depth_, seb, frame, drawX, drawY, 0, alpha, color);
                    // The light overlay is queued only at priority 0, while lightAlpha_ is
                    // positive and the model defines sebLight_. Its alpha argument carries
                    // lightAlpha_ offset by 1000, the same as for building lights.
                    if (apdat_.GetPriority() == 0 && showLight
                        && m.sebLight_ != -1 && lightAlpha_ > 0)
                    {
                        apdat_.InsertZSortObject(chip.landId_, 4, chip.depth_ + 1, m.sebLight_, frame, drawX, drawY, 0, lightAlpha_ + 1000);
                    }
                    // Walls, fences and edges are all skipped unless save slot 47 is zero.
                    if (apdat_.save_.ints[47] == 0)
                    {
                        if (m.type_.IsAny(7, 2))
                        {
                            // The wall sprite set is 300 above ground and 301 underground.
                            int seb2 = 300 + (underground ? 1 : 0);
                            // Neighbours are checked in the order above (y-1), left (x-1), below
                            // (y+1) and right (x+1), passing direction codes 0, 3, 2 and 1 to
                            // CheckWall. Back walls (above and left) sit at depth+1. Front walls
                            // (below and right) sit at depth+999, well past the chip's other
                            // layers.
                            MapChip a = map.GetMapChipAt(floor, chip.xi_, chip.yi_ - 1);
                            if (apdat_.CheckWall(chip, a, 0))
                            {
                                apdat_.InsertZSortObject(chip.landId_, 4, chip.depth_ + 1, seb2, 0, drawX, drawY, 0, 255, color);
                            }
                            else if (a.GetModelId(false) == 0 && a.GetModelType() == 6)
                            {
                                int depth = chip.depth_;
                                // A child chip borrows its parent's depth, so every tile of a
                                // multi-tile piece sorts against one shared base.
                                if (chip.CheckChild())
                                {
                                    depth = chip.GetParent().depth_;
                                }
                                if (a.GetParent().xi_ - 1 == chip.xi_)
                                {
                                    apdat_.InsertZSortObject(chip.landId_, 4, depth + 1, seb2, 8, drawX, drawY, 0, 255, color);
                                }
                                else
                                {
                                    apdat_.InsertZSortObject(chip.landId_, 4, depth + 1, seb2, 9, drawX, drawY, 0, 255, color);
                                }
                            }
                            a = map.GetMapChipAt(floor, chip.xi_ - 1, chip.yi_);
                            if (apdat_.CheckWall(chip, a, 3))
                            {
                                int wallFrame = 1;
                                // A neighbour of type 15 switches the left wall to frame 16. The
                                // right wall does the same, switching from frame 3 to 16.
                                if (a.GetModelType() == 15) wallFrame = 16;
                                apdat_.InsertZSortObject(chip.landId_, 4, chip.depth_ + 1, seb2, wallFrame, drawX, drawY, 0, 255, color);
                            }
                            else if (a.GetModelId(false) == 0 && a.GetModelType() == 6)
                            {
                                int depth = chip.depth_;
                                if (chip.CheckChild())
                                {
                                    depth = chip.GetParent().depth_;
                                }
                                // A stair neighbour on the left picks frame 10 when its parent is
                                // on this chip's row and frame 11 otherwise.
                                if (a.GetParent().yi_ == chip.yi_)
                                {
                                    apdat_.InsertZSortObject(chip.landId_, 4, depth + 1, seb2, 10, drawX, drawY, 0, 255, color);
                                }
                                else
                                {
                                    apdat_.InsertZSortObject(chip.landId_, 4, depth + 1, seb2, 11, drawX, drawY, 0, 255, color);
                                }
                            }
                            a = map.GetMapChipAt(floor, chip.xi_, chip.yi_ + 1);
                            if (apdat_.CheckWall(chip, a, 2))
                            {
                                int depth = chip.depth_;
                                if (chip.CheckChild())
                                {
                                    depth = chip.GetParent().depth_;
                                }
                                // The lower front wall and its stair variants (frames 12 and 13)
                                // use depth+999 from the parent-aware depth.
                                apdat_.InsertZSortObject(chip.landId_, 4, depth + 999, seb2, 2, drawX, drawY, 0, 255, color);
                            }
                            else if (a.GetModelId(false) == 0 && a.GetModelType() == 6)
                            {
                                int depth = chip.depth_;
                                if (chip.CheckChild())
                                {
                                    depth = chip.GetParent().depth_;
                                }
                                if (a.GetParent().xi_ - 1 == chip.xi_)
                                {
                                    apdat_.InsertZSortObject(chip.landId_, 4, depth + 999, seb2, 12, drawX, drawY, 0, 255, color);
                                }
                                else
                                {
                                    apdat_.InsertZSortObject(chip.landId_, 4, depth + 999, seb2, 13, drawX, drawY, 0, 255, color);
                                }
                            }
                            a = map.GetMapChipAt(floor, chip.xi_ + 1, chip.yi_);
                            if (apdat_.CheckWall(chip, a, 1))
                            {
                                int depth = chip.depth_;
                                if (chip.CheckChild())
                                {
                                    depth = chip.GetParent().depth_;
                                }
                                int dir = 3;
                                if (a.GetModelType() == 15) dir = 16;
                                apdat_.InsertZSortObject(chip.landId_, 4, depth + 999, seb2, dir, drawX, drawY, 0, 255, color);
                            }
                            else if (a.GetModelId(false) == 0 && a.GetModelType() == 6)
                            {
                                int depth = chip.depth_;
                                if (chip.CheckChild())
                                {
                                    depth = chip.GetParent().depth_;
                                }
                                // A stair neighbour on the right picks frame 14 or 15 by comparing
                                // rows, the same way as on the left side.
                                if (a.GetParent().yi_ == chip.yi_)
                                {
                                    apdat_.InsertZSortObject(chip.landId_, 4, depth + 999, seb2, 14, drawX, drawY, 0, 255, color);
                                }
                                else
                                {
                                    apdat_.InsertZSortObject(chip.landId_, 4, depth + 999, seb2, 15, drawX, drawY, 0, 255, color);
                                }
                            }
                        }
                        // Type-2 chips get fence sprite 302, or 304 underground, toward any side
                        // neighbour that CheckPlatformFence accepts. The right fence goes at
                        // depth+998 and the left one at depth+1.
                        if (m.type_ == 2)
                        {
                            MapChip a = map.GetMapChipAt(floor, chip.xi_ + 1, chip.yi_);
                            if (CheckPlatformFence(a))
                            {
                                int depth = chip.depth_;
                                if (chip.CheckChild())
                                {
                                    depth = chip.GetParent().depth_;
                                }
                                int fenceSeb = 302 + (underground ? 2 : 0);
                                apdat_.InsertZSortObject(chip.landId_, 4, depth + 998, fenceSeb, 1, drawX, drawY, 0, 255, color);
                            }
                            a = map.GetMapChipAt(floor, chip.xi_ - 1, chip.yi_);
                            if (CheckPlatformFence(a))
                            {
                                int fenceSeb = 302 + (underground ? 2 : 0);
                                apdat_.InsertZSortObject(chip.landId_, 4, chip.depth_ + 1, fenceSeb, 3, drawX, drawY, 0, 255, color);
                            }
                        }
                        // Chips with both model flags 0x0004 and 0x0020 get edge sprites (25, or
                        // 306 when the chip frame is 1) on each side whose neighbour lacks flag
                        // 0x0020. For sides a and c, a neighbour of type 7 also counts as joined.
                        // If the a side and the b side are both open, the a-side frame is 4
                        // instead of 0. Likewise, open c and d sides give 6 instead of 2.
                        if (m.Check(0x0004) && m.Check(0x0020))
                        {
                            int edgeSeb = 25;
                            if (frame == 1)
                            {
                                edgeSeb = 306;
                            }
                            MapChip a = map.GetNeighborChip(chip, 0);
                            MapChip b = map.GetNeighborChip(chip, 1);
                            MapChip c = map.GetNeighborChip(chip, 2);
                            MapChip d = map.GetNeighborChip(chip, 3);
                            if (a == null || (!a.GetModel(false).Check(0x0020) && a.GetModelType(false) != 7))
                            {
                                int dir = 0;
                                if (b == null || !b.GetModel(false).Check(0x0020)) dir = 4;
                                apdat_.InsertZSortObject(chip.landId_, 4, chip.depth_ + 1, edgeSeb, dir, drawX, drawY);
                            }
                            if (b == null || !b.GetModel(false).Check(0x0020))
                            {
                                int depth = chip.depth_;
                                if (chip.CheckChild())
                                {
                                    depth = chip.GetParent().depth_;
                                }
                                // Edge depths differ by side: a at depth+1, b at parent depth+998,
                                // c at parent depth+997 and d at depth+2.
                                apdat_.InsertZSortObject(chip.landId_, 4, depth + 998, edgeSeb, 1, drawX, drawY);
                            }
                            if (c == null || (!c.GetModel(false).Check(0x0020) && c.GetModelType(false) != 7))
                            {
                                int depth = chip.depth_;
                                if (chip.CheckChild())
                                {
                                    depth = chip.GetParent().depth_;
                                }
                                int dir = 2;
                                if (d == null || !d.GetModel(false).Check(0x0020)) dir = 6;
                                apdat_.InsertZSortObject(chip.landId_, 4, depth + 997, edgeSeb, dir, drawX, drawY);
                            }
                            if (d == null || !d.GetModel(false).Check(0x0020))
                            {
                                apdat_.InsertZSortObject(chip.landId_, 4, chip.depth_ + 2, edgeSeb, 3, drawX, drawY);
                            }
                        }
                    }
                }
                // Building layers are queued only from the non-child chip, so each building is
                // drawn once and not once per footprint tile.
                if (!chip.CheckChild() && chip.building_ != null)
                {
                    ChipModel bm = chip.GetModel();
                    // With isFrontCut_ set in build, road, replace or destruct state, a building
                    // on the cursor's floor is skipped when its first chip (mapchips_[0][0]) lies
                    // right of or below the cursor. This keeps the cursor area unobstructed.
                    if (isFrontCut_)
                    {
                        if (state_ == STATE_BUILD || state_ == STATE_BUILD_ROAD || state_ == STATE_REPLACE || state_ == STATE_DESTRUCT)
                        {
                            MapChip c = GetCursorChip(true);
                            if (c != null)
                            {
                                MapChip c2 = chip.building_.mapchips_[0][0];
                                if (c.floor_ == chip.floor_ && (c2.xi_ > c.xi_ || c2.yi_ > c.yi_)) continue;
                            }
                        }
                    }
                    // A building under construction draws layers 0, 1 and 2 of sprite 400 on every
                    // footprint tile. The anchor chip is the bottom-right tile, so a 2x2 building
                    // at xi_=10, yi_=5 covers rows 4 to 5 and columns 9 to 10. The tile at loop
                    // indices y=1, x=1 gets depths depth_+12, +13 and +14.
                    if (chip.IsConstructing())
                    {
                        int bframe = chip.GetBuildFrame();
                        for (int y = 0; y < bm.sizeHeight_; y++)
                        {
                            for (int x = 0; x < bm.sizeWidth_; x++)
                            {
                                MapChip c = chip.map_.floor_[chip.floor_].mapchips_[chip.yi_ - (bm.sizeHeight_ - 1) + y][chip.xi_ - (bm.sizeWidth_ - 1) + x];
                                int bx = c.drawX_ + dx;
                                int by = c.drawY_ + dy - m.height_;
                                apdat_.InsertZSortObject(chip.landId_, 4, chip.depth_ + y * 10 + x + 2 - 1, 400, bframe, bx, by, 0);
                                apdat_.InsertZSortObject(chip.landId_, 4, chip.depth_ + y * 10 + x + 2, 400, bframe, bx, by, 1);
                                apdat_.InsertZSortObject(chip.landId_, 4, chip.depth_ + y * 10 + x + 2 + 1, 400, bframe, bx, by, 2);
                            }
                        }
                    }
                    else if (chip.IsWanted())
                    {
                        if (bm.sizeWidth_ == 2)
                        {
                            bm = apdat_.chipModels_[401];
                        }
                        else if (bm.sizeWidth_ == 4)
                        {
                            bm = apdat_.chipModels_[402];
                        }
                        else
                        {
                            continue;
                        }
                        apdat_.InsertZSortObject(chip.landId_, 4, chip.depth_ + 1, bm.seb_, 0, drawX, drawY, 0, alpha, color);
                    }
                    else
                    {
                        // A finished building is lifted by the ground model's height and starts
                        // two depth steps above the chip.
                        drawY -= m.height_;
                        int depth = chip.depth_ + 2;
                        int seb = bm.seb_;
                        int frame = chip.GetFrame();
                        bool showLight = true;
                        // In expand mode 0, a building chip with view flag 1 is replaced by the
                        // hide chip at frame 0 with no light. A model-59 building outside an
                        // expanded area shows the wild chip instead.
                        if (state_ == STATE_EXPAND && expandMode_ == 0 && chip.CheckView(1))
                        {
                            ChipModel hideChipModel = apdat_.chipModels_[apdat_.hideChip_];
                            seb = hideChipModel.seb_;
                            frame = 0;
                            showLight = false;
                        }
                        else if (bm.id_ == 59)
                        {
                            if (!map.IsExpandedArea(chip.expandableAreaId_, chip.floor_))
                            {
                                ChipModel wildChipModel = apdat_.chipModels_[apdat_.wildChip_];
                                seb = wildChipModel.seb_;
                                frame = (chip.xi_ + chip.yi_) % 3;
                                showLight = false;
                            }
                        }
                        // Buildings of types other than 10, 9 and 6, and with id not 120, jump 990
                        // depth steps when their frame is 0 or 3.
                        if (!bm.type_.IsAny(10, 9, 6) && bm.id_ != 120)
                        {
                            if (frame == 0 || frame == 3)
                            {
                                depth += 990;
                            }
                        }
                        // The 0x0400 animation runs first, and a building's sebFrame_, when not
                        // -1, then overrides even the animated frame.
                        if (chip.Check(0x0400))
                        {
                            frame = frame_ % apdat_.resChip_.seb[seb].GetMaxFrame();
                        }
                        Building building = chip.building_;
                        if (building.sebFrame_ != -1)
                        {
                            frame = building.sebFrame_;
                        }
                        // Models flagged 0x0010 with a positive stock maximum but no stock left
                        // are tinted grey.
                        if (bm.Check(0x0010) && building.GetStockMax() > 0 && building.GetStock() <= 0)
                        {
                            color = Color(128, 128, 128, 255);
                        }
                        if (state_ == STATE_BUILD || state_ == STATE_DESTRUCT || state_ == STATE_REPLACE)
                        {
                            if (bm.type_ == 6)
                            {
                                // Type-6 buildings get an alpha argument of 1064 in build,
                                // destruct and replace states.
                                alpha = 1064;
                            }
                        }
                        int bframe = 0;
                        // Flag 262144 animates bframe from frame_: frame_/2%4 counts 0 to 3, and
                        // runs reversed as 3 minus that value when frame/2 is 2 (frame 4 or 5).
                        // For example, frame_=10 gives 1, or 2 when reversed. Layers 4 and 5 are
                        // also queued at depth+500 and depth+996, and bframe is then passed as the
                        // layer argument of the main sprite or the elevator car.
                        if (bm.Check(262144))
                        {
                            int tframe = frame / 2;
                            if (tframe == 2)
                            {
                                bframe = 3 - frame_ / 2 % 4;
                            }
                            else
                            {
                                bframe = frame_ / 2 % 4;
                            }
                            apdat_.InsertZSortObject(chip.landId_, 4, depth + 500, seb, frame, drawX, drawY, 4, alpha, color);
                            apdat_.InsertZSortObject(chip.landId_, 4, depth + 996, seb, frame, drawX, drawY, 5, alpha, color);
                        }
                        // Type 8 queues layer 0 at depth d, then steps the depth by two. The car
                        // goes at d+2, layer 2 at d+3 and layer 3 at d+4. With no car sprite,
                        // layer 2 goes at d+2 and layer 3 at d+3.
                        if (bm.type_ == 8)
                        {
                            apdat_.InsertZSortObject(chip.landId_, 4, depth++, seb, frame, drawX, drawY, 0, alpha, color);
                            depth++;
                            int dir = frame;
                            int elevatorFrame = 0;
                            // The car sprite is 352+frame*2, or 353+frame*2 in elevator state 2,
                            // and none in state 1. Frame 1 therefore gives 354 or 355. Without an
                            // elevator object the default sprite is used at frame 0.
                            int elevatorSeb = 352 + dir * 2;
                            Elevator elevator = building.elevator_;
                            if (elevator != null)
                            {
                                elevatorFrame = elevator.GetFrame();
                                if (elevator.GetState() == 0)
                                {
                                    elevatorSeb = 352 + dir * 2;
                                }
                                else if (elevator.GetState() == 1)
                                {
                                    elevatorSeb = -1;
                                }
                                else if (elevator.GetState() == 2)
                                {
                                    elevatorSeb = 353 + dir * 2;
                                }
                            }
                            if (elevatorSeb != -1)
                            {
                                apdat_.InsertZSortObject(chip.landId_, 4, depth++, elevatorSeb, elevatorFrame, drawX, drawY, bframe, alpha, color);
                            }
                            apdat_.InsertZSortObject(chip.landId_, 4, depth++, seb, frame, drawX, drawY, 2, alpha, color);
                            apdat_.InsertZSortObject(chip.landId_, 4, depth, seb, frame, drawX, drawY, 3, alpha, color);
                        }
                        else
                        {
                            apdat_.InsertZSortObject(chip.landId_, 4, depth, seb, frame, drawX, drawY, bframe, alpha, color);
                        }
                        // Type-14 buildings at frames 0 or 3 add sprite 303 four depth steps above
                        // the building.
                        if (bm.type_ == 14)
                        {
                            if (frame == 0 || frame == 3)
                            {
                                apdat_.InsertZSortObject(chip.landId_, 4, depth + 4, 303, frame, drawX, drawY, 0, alpha, color);
                            }
                        }
                        // A model-60 building shows a label whose frame is the platform number
                        // plus one. The label is taken from the first platform on the same floor
                        // whose RectLeftUpBase contains the chip, and the break stops at that
                        // first match.
                        if (bm.id_ == 60)
                        {
                            foreach (Platform platform in map.platforms_)
                            {
                                if (platform.floor_ == chip.floor_ && platform.RectLeftUpBase.Contains(chip.xi_, chip.yi_))
                                {
                                    apdat_.InsertZSortObject(chip.landId_, 9, depth + 1, 34, platform.platformNo_ + 1, drawX + 23, drawY - 12, 0, alpha, color);
                                    break;
                                }
                            }
                        }
                        // The building light sits at depth+3 under the same conditions as the chip
                        // light.
                        if (apdat_.GetPriority() == 0 && showLight
                            && bm.sebLight_ != -1 && lightAlpha_ > 0)
                        {
                            apdat_.InsertZSortObject(chip.landId_, 4, depth + 3, bm.sebLight_, frame, drawX, drawY, 0, lightAlpha_ + 1000);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Queues one building chip's overlays in a fixed order. Every path reads chip.building_,
        /// so callers must pass a chip that has a building. The reward gauge appears only while
        /// save slot 50 is zero, and only if the reward value is positive or the reward frame is
        /// still under 15.
        /// </summary>
        private void DrawBuildingChipInfo(Graphics g, MapChip chip, int x, int y, int frame, int depth)
        {
            DrawWantedGauge(chip, x, y);
            DrawEventCornerChara(chip, x, y, frame, depth);
            DrawItemLabel(chip, x, y);
            if (apdat_.save_.ints[50] == 0)
            {
                if (chip.building_.GetRewardValue() > 0 || chip.building_.GetRewardFrame() < 15)
                {
                    DrawRewardGauge(chip, x, y);
                }
            }
            DrawPresent(g, chip, x, y);
            DrawBadLocationMark(chip, x, y);
            DrawNarrowMark(chip, x, y);
            DrawWicketBoard(chip, x, y);
            DrawVisitorList(g, x, y, chip);
        }

        /// <summary>
        /// Only model-172 buildings that are finished and not wanted get this character. It queues
        /// every layer of sprite 46 from resBody_ at successive depths, offset 70 pixels right when
        /// the frame is 2 and 10 pixels left otherwise. Its animation follows frame_ wrapped at the
        /// sprite's frame count.
        /// </summary>
        private void DrawEventCornerChara(MapChip chip, int x, int y, int frame, int depth)
        {
            if (chip.GetModelId() != 172) return;
            if (chip.building_.IsConstructing() || chip.building_.IsWanted()) return;
            int seb = 46;
            Seb s = apdat_.resBody_.seb[seb];
            int maxFrame = s.GetMaxFrame();
            int xOffset = frame == 2 ? 70 : -10;
            int yOffset = -54;
            for (int i = 0; i < s.GetLayersNum(); i++)
            {
                apdat_.InsertZSortObject(chip.building_.eventCornerChara_, 5, depth + 1 + i, 46, frame_ % maxFrame, x + xOffset, y + yOffset, i);
            }
        }

        /// <summary>
        /// The gauge rises 18 pixels for each extra footprint row, so sizeHeight_ 3 gives ty =
        /// y-72. The progress bar appears while applyFrame_ is non-negative. The applicant count
        /// bobs one pixel, switching every 10 loop ticks, and its number offset depends on
        /// IsJapaneseStyle (48,5 or 62,4).
        /// </summary>
        private void DrawWantedGauge(MapChip chip, int x, int y)
        {
            if (!chip.IsWanted()) return;
            Building building = chip.building_;
            int tx = x - 11;
            int ty = y - 36 - 18 * (building.model_.sizeHeight_ - 1);
            if (building.applyFrame_ >= 0)
            {
                apdat_.InsertZSortGauge(0, 9, chip.depth_ + 2, 38, tx + 21, ty + 10, building.GetWantedProgressRate(), true);
            }
            if (building.GetAppliedNum() > 0)
            {
                ty = ty + (loopCounter_ / 10 % 2);
                bool japaneseStyle = AppData.IsJapaneseStyle();
                apdat_.InsertZSortObject(0, 3, chip.depth_ + 2, 109, 0, tx, ty, 0);
                apdat_.InsertZSortNum(0, 3, chip.depth_ + 3, 26, tx + (japaneseStyle ? 48 : 62), ty + (japaneseStyle ? 5 : 4), "" + building.GetAppliedNum(), 2);
            }
        }

        /// <summary>
        /// Buildings with present_ of -1 have nothing to show. The icon bobs by the truncated value
        /// of 6 times the sine, so it moves at most 6 pixels either way. Sprite 10 behind it is
        /// queued only at priority 0. The 32x32 touch area is centred on the icon and carries the
        /// building's own mapchip_ position, so a tap resolves to the building chip.
        /// </summary>
        private void DrawPresent(Graphics g, MapChip chip, int x, int y)
        {
            if (chip.building_.present_ == -1) return;
            ChipModel m = chip.GetModel();
            int px = x + 30;
            int py = y - 20 - 13 * (m.sizeHeight_ - 1) + (int)(FastMath.Sin(loopCounter_ * 6) * 6f);
            if (apdat_.GetPriority() == 0)
            {
                apdat_.InsertZSortObject(0, 9, chip.depth_ + 998, 10, 0, px, py);
            }
            apdat_.InsertZSortObject(0, 9, chip.depth_ + 999, 8, 0, px, py);
            MapChip pc = chip.building_.mapchip_;
            AddTouch(g, 3, px - 16, py - 16, 32, 32, 1835008, TouchOption.Create(pc.floor_, pc.xi_, pc.yi_).Flag(4));
        }

        /// <summary>
        /// Shown when building flag 2 is set and save slot 50 is not 1, using model.goodLocation_
        /// as the frame. It rises 13 pixels per extra footprint row and bobs like the wanted count.
        /// </summary>
        private void DrawBadLocationMark(MapChip chip, int x, int y)
        {
            Building building = chip.building_;
            if (!building.Check(2) || apdat_.save_.ints[50] == 1) return;
            ChipModel model = building.model_;
            int tx = x + 30;
            int ty = y - 8 - 13 * (model.sizeHeight_ - 1) + loopCounter_ / 10 % 2;
            apdat_.InsertZSortObject(0, 9, chip.depth_ + 999, 56, model.goodLocation_, tx, ty);
        }

        /// <summary>
        /// Uses building flag 1 with the same slot-50 gate. When the flag-2 mark is also present,
        /// this one moves 20 pixels up so the two do not overlap.
        /// </summary>
        private void DrawNarrowMark(MapChip chip, int x, int y)
        {
            Building building = chip.building_;
            if (!building.Check(1) || apdat_.save_.ints[50] == 1) return;
            ChipModel model = building.model_;
            int tx = x + 30;
            int ty = y - 8 - 13 * (model.sizeHeight_ - 1) + loopCounter_ / 10 % 2;
            if (building.Check(2))
            {
                ty -= 20;
            }
            apdat_.InsertZSortObject(0, 9, chip.depth_ + 999, 42, 0, tx, ty);
        }

        /// <summary>
        /// Only type-10 buildings qualify. They show animated sprite 52 during the first 20 minutes
        /// of hour 6 and sprite 53 throughout hour 0, both looping on loopCounter_.
        /// </summary>
        private void DrawWicketBoard(MapChip chip, int x, int y)
        {
            if (chip.GetModel().type_ != 10) return;
            if (apdat_.GetHour() == 6 && apdat_.GetMinute() < 20)
            {
                Seb seb = apdat_.resGame_.seb[52];
                int maxFrame = seb.GetMaxFrame();
                apdat_.InsertZSortObject(0, 9, chip.depth_ + 999, 52, loopCounter_ % maxFrame, x + 5, y - 15);
            }
            else if (apdat_.GetHour() == 0)
            {
                Seb seb = apdat_.resGame_.seb[53];
                int maxFrame = seb.GetMaxFrame();
                apdat_.InsertZSortObject(0, 9, chip.depth_ + 999, 53, loopCounter_ % maxFrame, x + 5, y - 15);
            }
        }

        /// <summary>
        /// Adds on-screen chips of the floor above the cursor's parent chip to the given list,
        /// covering the footprint of the stair or type-8 model being placed. It returns early for a
        /// null cursor, a missing upper floor, or an upper floor that is already visible.
        /// </summary>
        private void DrawUpperFloorBackChips(MapChip chip, Vector<MapChip> viewMapChips)
        {
            if (chip == null) return;
            Map map = apdat_.map_;
            MapChip parentChip = chip.GetParent();
            int floor = parentChip.floor_ + 1;
            if (floor >= map.GetFloorsNum()) return;
            if (IsVisible(floor)) return;
            ChipModel model = apdat_.chipModels_[buildNo_];
            // width and height are absolute loop limits; the loops start at the stair offset.
            int[] stairOffset = Map.GetUpFloorStairOffset(model, buildDir_);
            int sx = parentChip.xi_ + stairOffset[0];
            int sy = parentChip.yi_ + stairOffset[1];
            int width = 0;
            int height = 0;
            // For type 6, direction 0 covers columns sx..sx+1 and rows sy..sy+2. Direction 3
            // covers three columns and two rows, and directions 1 and 2 cover 2x2. Both branches
            // of the 0x40000 check give the same sizes. Type 8 always covers 2x2. Any other type
            // leaves both limits at 0, so nothing is added when sx and sy are non-negative.
            if (model.type_ == 6)
            {
                if (model.Check(0x40000))
                {
                    if (buildDir_ == 0)
                    {
                        width = sx + 2;
                        height = sy + 3;
                    }
                    else if (buildDir_ == 1)
                    {
                        width = sx + 2;
                        height = sy + 2;
                    }
                    else if (buildDir_ == 2)
                    {
                        width = sx + 2;
                        height = sy + 2;
                    }
                    else if (buildDir_ == 3)
                    {
                        width = sx + 3;
                        height = sy + 2;
                    }
                }
                else
                {
                    if (buildDir_ == 0)
                    {
                        width = sx + 2;
                        height = sy + 3;
                    }
                    else if (buildDir_ == 1)
                    {
                        width = sx + 2;
                        height = sy + 2;
                    }
                    else if (buildDir_ == 2)
                    {
                        width = sx + 2;
                        height = sy + 2;
                    }
                    else if (buildDir_ == 3)
                    {
                        width = sx + 3;
                        height = sy + 2;
                    }
                }
            }
            else if (model.type_ == 8)
            {
                width = sx + 2;
                height = sy + 2;
            }
            for (int y = sy; y < height; y++)
            {
                for (int x = sx; x < width; x++)
                {
                    // IsInScreen removes null, empty and off-screen chips, and Contains stops
                    // duplicates of chips already listed.
                    MapChip upChip = map.GetMapChipAt(floor, x, y);
                    if (IsInScreen(upChip) && !viewMapChips.Contains(upChip))
                    {
                        viewMapChips.Add(upChip);
                    }
                }
            }
        }

        /// <summary>
        /// Repeats the first-pass culling of MakeZMapChips for a single chip, including the
        /// ground-model height and the 44-pixel upward extension. It always applies the camera
        /// offset. Null or empty chips count as off-screen.
        /// </summary>
        private bool IsInScreen(MapChip chip)
        {
            if (chip == null || chip.IsEmptyChip())
            {
                return false;
            }
            int offsetX = VIEW_X - camX_;
            int offsetY = VIEW_Y - camY_;
            int x1 = 0;
            int y1 = 0;
            int x2 = x1 + GetGameWidth();
            int y2 = y1 + GetGameHeight();
            int[] rect;
            ChipModel m;
            Seb s;
            int cx = offsetX + chip.drawX_;
            int cy = offsetY + chip.drawY_;
            int x, y, w, h;
            if (chip.building_ == null)
            {
                m = chip.GetModel();
                s = apdat_.resChip_.seb[m.seb_];
                rect = apdat_.GetBRectSeb(s, cx, cy, chip.GetFrame());
                x = rect[0];
                y = rect[1];
                w = rect[2];
                h = rect[3];
            }
            else
            {
                m = chip.GetModel();
                s = apdat_.resChip_.seb[m.seb_];
                rect = apdat_.GetBRectSeb(s, cx, cy, chip.GetFrame());
                x = rect[0];
                y = rect[1];
                w = rect[2];
                h = rect[3];
                if (chip.groundModel_ != -1)
                {
                    m = apdat_.chipModels_[chip.groundModel_];
                    s = apdat_.resChip_.seb[m.seb_];
                    rect = apdat_.GetBRectSeb(s, cx, cy, chip.groundFrame_);
                    h += rect[3];
                }
            }
            y -= 44;
            h += 44;
            if (x <= x2 && x + w >= x1 && y <= y2 && y + h >= y1)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Shows visitor icons above buildings whose model has flags 16 and 0x00020000 and a
        /// positive capacity, except in capture state. Icons sit in rows of six, 14 pixels apart
        /// with rows 19 pixels apart, so the eighth placed icon (index 7) lands at column 1, row 1.
        /// Capacities above 4 move the grid up and left and use frame 1 of the backing sprite.
        /// </summary>
        private void DrawVisitorList(Graphics g, int x, int y, MapChip chip)
        {
            if (state_ == STATE_CAPTURE) return;
            if (!chip.GetModel().Check(16) || !chip.GetModel().Check(0x00020000)) return;
            int capacity = chip.GetModel().capacity_;
            if (capacity <= 0) return;
            int humanNum = chip.building_.CountVisitingHumans();
            if (humanNum <= 0) return;
            int ix = 4;
            int iy = -50;
            int alpha = 0;
            if (capacity > 4)
            {
                ix = -13;
                iy = -73;
                alpha = 1;
            }
            // The first humanNum entries of indices are read, so the list must hold at least that
            // many ids.
            Vector<int> indices = chip.building_.GetVisitingHumanIndices();
            int index = -1;
            for (int i = 0; i < humanNum; i++)
            {
                int humanIndex = indices.ElementAt(i);
                Human human = null;
                // Humans are found by a linear scan of allHumans_ by id_. An id with no match, or
                // a human lacking flag 8, is skipped without using a grid slot.
                foreach (Human human0 in apdat_.map_.allHumans_)
                {
                    if (human0.id_ == humanIndex)
                    {
                        human = human0;
                        break;
                    }
                }
                if (human == null || !human.Check(8))
                {
                    continue;
                }
                index++;
                int px = x + ix + (index % 6 * 14);
                int py = y + iy + (index / 6 * 19);
                apdat_.InsertZSortObject(human.characterIndex_, 5, chip.depth_ + 996, 14, 0, px, py);
            }
            // The backing panel is queued only if at least one icon was placed, and sits one depth
            // step below the icons.
            if (index >= 0)
            {
                apdat_.InsertZSortObject(0, 9, chip.depth_ + 995, 21, alpha, x, y);
            }
        }
    }
}
