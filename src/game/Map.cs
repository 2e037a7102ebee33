/*
 * Builds and runs one station map from the map data in AppData: a stack of floors, each a grid of
 * chips laid out isometrically, with the expandable areas, platforms, construction sites and
 * buildings placed on them. An area's state_ moves from 0 (hidden) to 1 (opened) to 2 (built)
 * through ExpandArea, AddPlatform and AddFloorArea; each building step queues a ConstructArea that
 * Update counts down. Changed refreshes area flags, the Astar node arrays and the view range after
 * the chips change. A map comes from Create and NewGameInit, or from Deserialize, which calls Init
 * itself, and Setup must then run to link elevators and build astar_.
 */
using System;
using java.io;
using java.util;
using bririlin.unity.util;
using data;
using ext.util;
using main;

namespace game {

    /// <summary>
    /// A station map made from data.MapData: floors of width x height chips (floor index i is
    /// floor number bottomFloor_ + i), its areas, platforms, buildings, stairs and people.
    /// </summary>
    public class Map {

        public enum ID { BIG_CITY_0, BIG_CITY_1, MID_CITY_0 }

        /// <summary>
        /// Chip steps for the four directions used as dir: 0 is yi - 1, 1 is xi + 1, 2 is yi + 1
        /// and 3 is xi - 1.
        /// </summary>
        public static int[][] DIRECT = { new int[] { 0, -1 }, new int[] { 1, 0 }, new int[] { 0, 1 }, new int[] { -1, 0 } };

        /// <summary>
        /// Pixel size of one chip; one step along xi or yi moves half of each.
        /// </summary>
        public const int CHIP_W = 60;
        public const int CHIP_H = 30;
        /// <summary>
        /// Pixel rise between two floors; floor index f is drawn f * FLOOR_H higher.
        /// </summary>
        public const int FLOOR_H = 75;
        public const int LEVEL_MAX = 5;
        public const int PLATFORM_MAX = 8;
        /// <summary>
        /// Calls to Update a new construction site waits before it completes.
        /// </summary>
        public const int CONSTRUCT_FRAMES = 600;
        /// <summary>
        /// Chip model types that PlaceLayoutBuildings turns into buildings; AddBuilding treats 5 as
        /// a facility, 6 as a stair and 8 as an elevator.
        /// </summary>
        private static readonly int[] BUILDING_TYPES = { 5, 6, 8, 10, 14, 15 };

        public int dataId_;
        /// <summary>
        /// One entry per floor from bottomFloor_ to topFloor_ of the map data; index 0 is the
        /// lowest floor.
        /// </summary>
        public Floor[] floor_;
        /// <summary>
        /// Pixel bounds of all non-empty chips on open floors, widened by one chip on each side;
        /// set only by UpdateViewRange.
        /// </summary>
        public int viewX_;
        public int viewY_;
        public int viewW_;
        public int viewH_;
        public int entranceLevel_ = 1;
        public int backgroundLevel_ = 1;
        /// <summary>
        /// Each platform is numbered with the list size when added, so its number matches its index
        /// as long as platforms are only appended.
        /// </summary>
        public Vector<Platform> platforms_ = new Vector<Platform>();
        public Vector<Stair> stairs_ = new Vector<Stair>();
        /// <summary>
        /// Buildings of model type 5 are in both this list and buildings_; this subset feeds
        /// quality, status and attribute totals.
        /// </summary>
        public Vector<Building> facilities_ = new Vector<Building>();
        public Vector<Building> buildings_ = new Vector<Building>();
        public Vector<ExpandableArea> expandableAreas_ = new Vector<ExpandableArea>();
        public Vector<ConstructArea> constructAreas_ = new Vector<ConstructArea>();
        public Vector<Human> allHumans_ = new Vector<Human>();
        public Astar astar_;
        /// <summary>
        /// Highest served route rank last seen by UpdateFareRange; -1 while none has been seen.
        /// </summary>
        private int fareRank_ = -1;
        /// <summary>
        /// Area currently tinted by PreviewExpandPlatform; -1 when none.
        /// </summary>
        private int previewAreaId_ = -1;
        private int previewFloor_;

        public static Map Create(int mapDataId) {
            AppData apdat = AppData.GetInstance();
            // An index outside mapList_ or a null entry gives null rather than a map.
            if (mapDataId < 0 || mapDataId >= apdat.mapList_.Length || apdat.mapList_[mapDataId] == null) return null;
            Map map = new Map();
            map.Init(mapDataId);
            return map;
        }

        /// <summary>Builds the floors from the map data: chips_[floor] holds width x height ground model ids, row by row.</summary>
        private void Init(int mapDataId) {
            dataId_ = mapDataId;
            MapData md = GetMapData();
            AppData apdat = AppData.GetInstance();
            // The floor count includes both ends: bottomFloor_ -1 to topFloor_ 2 gives 4 floors.
            int n = md.topFloor_ - md.bottomFloor_ + 1, w = md.widthNum_, h = md.heightNum_;
            floor_ = new Floor[n];
            for (int f = 0; f < n; f++) {
                floor_[f] = new Floor(this, f, w, h);
                // A floor missing from chips_, or a row shorter than w * h, is filled with
                // hideChip_.
                int[] row = md.chips_ != null && f < md.chips_.Length ? md.chips_[f] : null;
                for (int yi = 0; yi < h; yi++) {
                    for (int xi = 0; xi < w; xi++) {
                        MapChip c = floor_[f].mapchips_[yi][xi];
                        // Row-major index into the floor's chip list; with w 8, chip (3, 2) is
                        // entry 19.
                        int i = yi * w + xi;
                        c.SetModel(row != null && i < row.Length ? row[i] : apdat.hideChip_, 0);
                        int[] p = GetIsometric(xi, yi);
                        c.drawX_ = p[0];
                        // Lifts each floor by its height; GetIsometric already reserved that room
                        // for every floor at the top of the map.
                        c.drawY_ = p[1] - GetFloorHeight(f);
                        // Depth rises with xi + yi within a floor, and every chip of a higher
                        // floor gets a larger depth than all of a lower one because xi + yi stays
                        // below w + h; with w 8, h 10, floor 1, chip (2, 3) gets (18 + 5) * 1000 =
                        // 23000.
                        c.depth_ = (f * (w + h) + xi + yi) * 1000;
                        // A number unique to each chip over all floors: with w 8 and h 10, floor 1
                        // chip (2, 3) is (10 + 3) * 8 + 2 = 106.
                        c.landId_ = (f * h + yi) * w + xi;
                    }
                }
            }
            expandableAreas_.RemoveAllElements();
            if (md.expandAreas_ != null) {
                foreach (int[] a in md.expandAreas_) {
                    // Area ids count per floor in data order, so the third area listed for a floor
                    // gets id 2 whatever other floors hold.
                    int id = 0;
                    foreach (ExpandableArea e in expandableAreas_) if (e.floor_ == a[0]) id++;
                    ExpandableArea area = new ExpandableArea(id, a[0], a[1], a[2], a[3], a[4]);
                    expandableAreas_.Add(area);
                    for (int y = area.yi; y < area.yi + area.height; y++) {
                        for (int x = area.xi; x < area.xi + area.width; x++) {
                            MapChip c = GetMapChipAt(area.floor_, x, y);
                            if (c == null) continue;
                            c.expandableAreaId_ = id;
                            // A hidden chip marks the area -1 for good; the else branch then
                            // cannot raise it to 1.
                            if (c.model_ == apdat.hideChip_) area.state_ = -1;
                            else if (c.model_ == apdat.expandableChip_ && area.state_ >= 0) area.state_ = 1;
                        }
                    }
                    // Maps the scan to a state: -1 (some hidden chip) becomes 0, 1 (an expandable
                    // chip and no hidden one) stays 1, and anything else becomes 2.
                    area.state_ = area.state_ < 0 ? 0 : area.state_ == 1 ? 1 : 2;
                }
            }
            for (int f = 0; f < n; f++) {
                int floorNo = md.bottomFloor_ + f;
                // Floors start open only inside the data's initial range; with bottomFloor_ -2 and
                // an initial range -1 to 1, indices 1 to 3 open.
                floor_[f].opened_ = floorNo >= md.initBottomFloor_ && floorNo <= md.initTopFloor_;
            }
        }

        public MapData GetMapData() {
            return AppData.GetInstance().mapList_[dataId_];
        }

        /// <summary>A new game: the data's platforms, no people, levels at 1.</summary>
        public void NewGameInit() {
            allHumans_ = new Vector<Human>();
            entranceLevel_ = 1;
            backgroundLevel_ = 1;
            platforms_.RemoveAllElements();
            MapData md = GetMapData();
            if (md.platforms_ != null) {
                foreach (int[] p in md.platforms_) {
                    // Each entry holds floor, xi, yi, width, height and dir, in the order Platform
                    // takes them after its number and area.
                    MapChip c = GetMapChipAt(p[0], p[1], p[2]);
                    // The platform's area is the expandable area of its first chip, or -1 when
                    // that chip is off the map; data order sets the platform numbers.
                    platforms_.Add(new Platform(platforms_.Size(), p[0], c == null ? -1 : c.expandableAreaId_, p[1], p[2], p[3], p[4], p[5]));
                }
            }
            // On a map just made by Create astar_ is still null, so AddBuilding does not run Setup
            // for each layout building.
            PlaceLayoutBuildings();
            UpdateAreas();
        }

        /// <summary>A new game after Setup: the layout's buildings stand finished and stocked, the rented ones seeking a tenant.</summary>
        public void NewGameSetup() {
            foreach (Building b in buildings_) {
                // Clearing the wait and filling stock lets layout buildings work at once instead
                // of waiting out their build time.
                b.buildWait_ = 0;
                b.AddStock(b.GetStockMax());
                if (b.IsRent()) {
                    b.StartWantedTrader();
                }
            }
        }

        /// <summary>The building models the layout places (from their top-left chip) become buildings.</summary>
        private void PlaceLayoutBuildings() {
            AppData apdat = AppData.GetInstance();
            for (int f = 0; f < floor_.Length; f++) {
                foreach (MapChip[] row in floor_[f].mapchips_) {
                    foreach (MapChip c in row) {
                        ChipModel m = c.GetModel(false);
                        if (c.building_ != null || Array.IndexOf(BUILDING_TYPES, m.type_) < 0) continue;
                        // The scan runs row by row from the top-left, so the first chip met with a
                        // building type is the model's top-left corner; resetting the whole
                        // footprint to floorChip_ keeps its other chips from matching again.
                        for (int y = 0; y < m.sizeHeight_; y++) {
                            for (int x = 0; x < m.sizeWidth_; x++) {
                                MapChip t = GetMapChipAt(f, c.xi_ + x, c.yi_ + y);
                                if (t != null) t.SetModel(apdat.floorChip_, 0);
                            }
                        }
                        // The building is placed by its lower-right root: a 2 by 3 model met at
                        // (4, 5) is rooted at (5, 7).
                        AddBuilding(m.id_, f, c.xi_ + m.sizeWidth_ - 1, c.yi_ + m.sizeHeight_ - 1, 0);
                    }
                }
            }
        }

        /// <summary>After a new game or a load: links elevators, rebuilds routes, statuses and the view range.</summary>
        public void Setup() {
            foreach (Building b in buildings_) {
                if (b.elevator_ == null) continue;
                MapChip below = GetMapChipAt(b.mapchip_.floor_ - 1, b.mapchip_.xi_, b.mapchip_.yi_);
                // Each elevator takes the root of the elevator on the same chip one floor down, or
                // itself when there is none, so a stacked shaft shares one root.
                b.elevator_.root_ = below != null && below.building_ != null && below.building_.elevator_ != null ? below.building_.elevator_.root_ : b.elevator_;
            }
            // The second pass takes the root's root, following one more link for elevators visited
            // before the one below them was linked.
            foreach (Building b in buildings_) if (b.elevator_ != null) b.elevator_.root_ = b.elevator_.root_.root_;
            foreach (Building b in facilities_) b.UpdateStatus();
            // The router is rebuilt from scratch, with one node array per floor.
            astar_ = new Astar(this);
            for (int f = 0; f < floor_.Length; f++) astar_.AddNodeArray(f);
            UpdateAreas();
            UpdateViewRange();
        }

        /// <summary>One tick: construction, buildings and elevators.</summary>
        public void Update() {
            // Walks backward because a site whose wait reaches 0 is removed from constructAreas_
            // by CompleteExpandConstruct; a new site completes after CONSTRUCT_FRAMES calls.
            for (int i = constructAreas_.Size() - 1; i >= 0; i--) {
                ConstructArea a = constructAreas_.ElementAt(i);
                if (--a.wait_ <= 0) CompleteExpandConstruct(a.floor_, a.id_, a.xi, a.yi);
            }
            foreach (Building b in buildings_) {
                b.Update();
                if (b.elevator_ != null) b.elevator_.Update();
            }
        }

        public int[] GetIsometric(int xi, int yi) {
            // x counts from the left edge, where chip (0, h - 1) sits at 0, and y reserves
            // floor_.Length * FLOOR_H at the top for the floors drawn above; with h 10 and 3
            // floors, chip (0, 0) is at (270, 225).
            return new int[] { (xi - yi + floor_[0].mapchips_.Length - 1) * CHIP_W / 2, (xi + yi) * CHIP_H / 2 + floor_.Length * FLOOR_H };
        }

        public static int GetFloorHeight(int floor) {
            return floor * FLOOR_H;
        }

        /// <summary>Offset from a stair's root chip to its upper end, one step beyond the footprint in dir.</summary>
        public static int[] GetUpFloorStairOffset(ChipModel model, int dir) {
            // For a stair rooted at its lower-right chip, dirs 1 and 2 step one chip past the root
            // and dirs 0 and 3 step back the footprint length, one chip beyond the far edge; a
            // model 2 wide facing dir 3 gives (-2, 0).
            int len = dir % 2 == 0 ? model.sizeHeight_ : model.sizeWidth_;
            int[] d = DIRECT[dir];
            return new int[] { d[0] > 0 ? 1 : d[0] * len, d[1] > 0 ? 1 : d[1] * len };
        }

        public int GetGroundFloorIndex() {
            // Index of floor number 0: bottomFloor_ -2 makes it index 2, and lower indices count
            // as underground.
            return -GetMapData().bottomFloor_;
        }

        public int GetFloorsNum() {
            return floor_.Length;
        }

        public int GetFloorsMaxNum() {
            return floor_.Length;
        }

        public int GetWidthNum(int floor) {
            return floor_[floor].mapchips_[0].Length;
        }

        public int GetHeightNum(int floor) {
            return floor_[floor].mapchips_.Length;
        }

        public MapChip[][] GetMapChips(int floor) {
            return floor_[floor].mapchips_;
        }

        public bool CheckLot(int floor, int xi, int yi) {
            // Every chip lookup goes through this check, so off-map positions give null from
            // GetMapChipAt instead of an index error.
            return floor >= 0 && floor < floor_.Length && xi >= 0 && yi >= 0 && xi < GetWidthNum(floor) && yi < GetHeightNum(floor);
        }

        public MapChip GetMapChipAt(int floor, int xi, int yi) {
            return CheckLot(floor, xi, yi) ? floor_[floor].mapchips_[yi][xi] : null;
        }

        /// <summary>The chip under a pixel position (a walker's x_, y_) on a floor.</summary>
        public MapChip GetMapChip(int floor, double x, double y) {
            if (floor < 0 || floor >= floor_.Length) return null;
            int[] o = GetIsometric(0, 0);
            // Inverts GetIsometric about a chip's centre: u becomes xi - yi and v becomes xi + yi,
            // and rounding picks the nearest chip. The centre of chip (2, 1) gives u 1 and v 3, so
            // xi 2 and yi 1; adding the floor height undoes the lift in drawY_.
            double u = (x - CHIP_W / 2 - o[0]) / (CHIP_W / 2), v = (y - CHIP_H / 2 - o[1] + GetFloorHeight(floor)) / (CHIP_H / 2);
            return GetMapChipAt(floor, (int)Math.Floor((u + v) / 2 + 0.5), (int)Math.Floor((v - u) / 2 + 0.5));
        }

        public MapChip GetNeighborChip(MapChip chip, int dir) {
            return GetNeighborChip(chip, DIRECT[dir][0], DIRECT[dir][1]);
        }

        public MapChip GetNeighborChip(MapChip chip, int dx, int dy) {
            return chip == null ? null : GetMapChipAt(chip.floor_, chip.xi_ + dx, chip.yi_ + dy);
        }

        public MapChip SearchMapChip(int floor, Func<MapChip, bool> predicate, MapChip after) {
            // Scans row by row; with after set, matching starts on the chip following it, so
            // repeated calls with the last result walk through every match, and an after not on
            // this floor gives null.
            bool found = after == null;
            foreach (MapChip[] row in floor_[floor].mapchips_) {
                foreach (MapChip c in row) {
                    if (found && predicate(c)) return c;
                    if (c == after) found = true;
                }
            }
            return null;
        }

        public Elevator GetElevator(int floor, int xi, int yi) {
            MapChip c = GetMapChipAt(floor, xi, yi);
            return c == null || c.building_ == null ? null : c.building_.elevator_;
        }

        public bool IsUnderground(int floor) {
            return floor < GetGroundFloorIndex();
        }

        /// <summary>0 closed, 1 can be added (next to an open floor), 2 open.</summary>
        public int GetFloorState(int floor) {
            if (floor < 0 || floor >= floor_.Length) return 0;
            if (floor_[floor].opened_) return 2;
            // A closed floor is addable only when the floor directly below or above is open; with
            // only floor 2 open, floors 1 and 3 give 1.
            return (floor > 0 && floor_[floor - 1].opened_) || (floor + 1 < floor_.Length && floor_[floor + 1].opened_) ? 1 : 0;
        }

        public void OpenFloor(int floor) {
            floor_[floor].opened_ = true;
            UpdateViewRange();
        }

        public int GetFloorLabelFrame(int floor) {
            // Shifts the floor number by 2: with bottomFloor_ -1, index 0 gives frame 1.
            return GetMapData().bottomFloor_ + floor + 2;
        }

        public void UpdateViewRange() {
            int x1 = int.MaxValue, y1 = int.MaxValue, x2 = int.MinValue, y2 = int.MinValue;
            for (int f = 0; f < floor_.Length; f++) {
                if (!floor_[f].opened_) continue;
                foreach (MapChip[] row in floor_[f].mapchips_) {
                    foreach (MapChip c in row) {
                        if (c.GetModel(false).IsEmptyChip()) continue;
                        x1 = Math.Min(x1, c.drawX_);
                        // The top bound reaches FLOOR_H above each chip's drawY_, and the right
                        // and bottom bounds a full chip past it.
                        y1 = Math.Min(y1, c.drawY_ - FLOOR_H);
                        x2 = Math.Max(x2, c.drawX_ + CHIP_W);
                        y2 = Math.Max(y2, c.drawY_ + CHIP_H);
                    }
                }
            }
            // With no non-empty chip on any open floor the bounds stay crossed, so a 1 by 1 box at
            // the origin is used, giving a 121 by 61 view after the margin.
            if (x1 > x2) {
                x1 = y1 = 0;
                x2 = y2 = 1;
            }
            // One chip of margin on every side.
            viewX_ = x1 - CHIP_W;
            viewY_ = y1 - CHIP_H;
            viewW_ = x2 - x1 + CHIP_W * 2;
            viewH_ = y2 - y1 + CHIP_H * 2;
        }

        //----- areas

        public ExpandableArea SearchExpandableArea(int areaId, int floor) {
            // Area ids repeat across floors, so both id and floor are needed.
            foreach (ExpandableArea a in expandableAreas_) if (a.id_ == areaId && a.floor_ == floor) return a;
            return null;
        }

        public bool IsExpandableArea(int areaId, int floor) {
            ExpandableArea a = SearchExpandableArea(areaId, floor);
            // True for hidden (0) and opened (1) areas.
            return a != null && a.state_ < 2;
        }

        public bool IsExpandedArea(int areaId, int floor) {
            ExpandableArea a = SearchExpandableArea(areaId, floor);
            // An id with no area counts as expanded, as do opened and built areas.
            return a == null || a.state_ >= 1;
        }

        public bool IsFirstArea(Area area) {
            return area != null && area.id_ == 0;
        }

        public bool IsLastArea(Area area) {
            if (area == null) return false;
            // Last means no area on the same floor has a higher id.
            foreach (ExpandableArea a in expandableAreas_) if (a.floor_ == area.floor_ && a.id_ > area.id_) return false;
            return true;
        }

        /// <summary>No area of the floor lies below it: the end of the station, where a platform faces back.</summary>
        public bool IsLastPlatformArea(Area area) {
            if (area == null) return false;
            foreach (ExpandableArea a in expandableAreas_) if (a.floor_ == area.floor_ && a.yi > area.yi) return false;
            return true;
        }

        /// <summary>Hidden land next to land already open on the same floor.</summary>
        private bool IsNextToOpen(ExpandableArea area) {
            AppData apdat = AppData.GetInstance();
            // Only hidden areas on open floors qualify.
            if (area.state_ != 0 || !floor_[area.floor_].opened_) return false;
            // Checks the ring one chip outside the area; any chip there that is neither hidden nor
            // an empty model makes the area reachable.
            for (int y = area.yi - 1; y <= area.yi + area.height; y++) {
                for (int x = area.xi - 1; x <= area.xi + area.width; x++) {
                    if (area.rect_.Contains(x, y)) continue;
                    MapChip c = GetMapChipAt(area.floor_, x, y);
                    if (c != null && c.model_ != apdat.hideChip_ && !c.GetModel(false).IsEmptyChip()) return true;
                }
            }
            return false;
        }

        public int GetExpandableAreaNum(int floor) {
            int n = 0;
            foreach (ExpandableArea a in expandableAreas_) if (a.floor_ == floor && IsNextToOpen(a)) n++;
            return n;
        }

        public int GetExpandableAreaNum() {
            int n = 0;
            for (int f = 0; f < floor_.Length; f++) n += GetExpandableAreaNum(f);
            return n;
        }

        public int GetAddableAreaNum(int floor) {
            int n = 0;
            foreach (ExpandableArea a in expandableAreas_) if (a.floor_ == floor && a.state_ == 1) n++;
            return n;
        }

        public int GetAddableAreaNum() {
            int n = 0;
            for (int f = 0; f < floor_.Length; f++) n += GetAddableAreaNum(f);
            return n;
        }

        public int GetAddablePlatformNum() {
            if (platforms_.Size() >= PLATFORM_MAX) return 0;
            int n = 0;
            // Counts opened areas at least 2 rows tall, room for a platform row and a track row,
            // then caps by the free platform slots; with 6 platforms and 4 such areas it gives
            // min(4, 2) = 2.
            foreach (ExpandableArea a in expandableAreas_) if (a.state_ == 1 && a.height >= 2) n++;
            return Math.Min(n, PLATFORM_MAX - platforms_.Size());
        }

        public Area GetYoungestAddableArea() {
            // First opened area in the order Init built them from the data.
            foreach (ExpandableArea a in expandableAreas_) if (a.state_ == 1) return a;
            return null;
        }

        /// <summary>The pixel centre of a rect of chips (clamped to the map).</summary>
        public int[] GetAreaCenter(int floor, Rect rect) {
            int w = GetWidthNum(floor), h = GetHeightNum(floor);
            // The middle chip, clamped so a rect reaching off the map still names a chip; rect (4,
            // 2, 3, 5) gives chip (5, 4).
            MapChip c = GetMapChipAt(floor, Math.Max(0, Math.Min(w - 1, rect.x + rect.width / 2)), Math.Max(0, Math.Min(h - 1, rect.y + rect.height / 2)));
            return new int[] { c.drawX_ + CHIP_W / 2, c.drawY_ + CHIP_H / 2 };
        }

        public Platform GetPlatform(int platformNo) {
            return platformNo >= 0 && platformNo < platforms_.Size() ? platforms_.ElementAt(platformNo) : null;
        }

        public Platform GetPlatform(int areaId, int floor) {
            foreach (Platform p in platforms_) if (p.areaId_ == areaId && p.floor_ == floor) return p;
            return null;
        }

        public Platform LookUpPlatformInExpandableRect(MapChip chip) {
            // Chips that fail CheckView(1) and are not hidden give null at once.
            if (!chip.CheckView(1) && chip.model_ != AppData.GetInstance().hideChip_) return null;
            foreach (Platform p in platforms_) if (p.floor_ == chip.floor_ && p.LookUpDirInExpandableRect(chip.xi_, chip.yi_) != -1) return p;
            return null;
        }

        public ExpandableArea LookUpFloorAreaInExpandableRect(MapChip chip) {
            ExpandableArea a = SearchExpandableArea(chip.expandableAreaId_, chip.floor_);
            // The chip's area must also be reachable from open land, as GetExpandableAreaNum
            // counts it.
            return a != null && IsNextToOpen(a) && a.LookUpDirInExpandableRect(chip.xi_, chip.yi_) != -1 ? a : null;
        }

        /// <summary>Extends a platform by its expandable strip on side dir; the new cells are built.</summary>
        public void ExpandArea(Platform platform, int dir) {
            // Only growth along xi is handled; dir 0 or 2 does nothing.
            if (dir != 1 && dir != 3) return;
            Rect r = platform.GetExpandableRect(dir);
            // edge is the platform's own chip next to the strip, left of it for dir 1 and right of
            // it for dir 3; each strip row copies that row's edge model and frame, so platform and
            // track extend in line.
            MapChip edge = GetMapChipAt(platform.floor_, dir == 1 ? r.x - 1 : r.x + r.width, r.y);
            // The strip is clamped to the map width, and the platform grows only by the clamped
            // part.
            int xs = Math.Max(r.x, 0), xe = Math.Min(r.x + r.width, GetWidthNum(platform.floor_));
            for (int y = r.y; y < r.y + r.height; y++) {
                MapChip from = GetMapChipAt(platform.floor_, edge.xi_, y);
                for (int x = xs; x < xe; x++) {
                    MapChip c = GetMapChipAt(platform.floor_, x, y);
                    if (c == null || c.building_ != null) continue;
                    c.SetModel(from.model_, from.frame_);
                    c.view_ = 0;
                }
            }
            // the hidden area the strip lay in is built over
            ExpandableArea a = SearchExpandableArea(GetMapChipAt(platform.floor_, xs, r.y).expandableAreaId_, platform.floor_);
            // Only a hidden area moves to built; opened or built areas keep their state.
            if (a != null && a.state_ == 0) a.state_ = 2;
            // y and height stay; width grows by the strip, and growing left also moves x to xs: x
            // 4 width 6 with a strip from 2 to 4 becomes x 2 width 8.
            platform.rect_ = new Rect(Math.Min(platform.rect_.x, xs), platform.rect_.y, platform.rect_.width + xe - xs, platform.rect_.height);
            // Type 2 marks the site as an expansion for SearchConstructArea.
            AddConstruct(2, platform.areaId_, platform.floor_, new Rect(xs, r.y, xe - xs, r.height));
        }

        /// <summary>Opens a hidden area, from side dir: its land can then be added as a floor or a platform.</summary>
        public void ExpandArea(ExpandableArea area, int dir) {
            AppData apdat = AppData.GetInstance();
            for (int i = 0; i < area.width * area.height; i++) {
                // Walks the area cell by cell, each row right to left for dir 3; hidden chips
                // become expandableChip_ with view flags cleared, others stay as they are.
                int x = dir == 3 ? area.xi + area.width - 1 - i % area.width : area.xi + i % area.width;
                MapChip c = GetMapChipAt(area.floor_, x, area.yi + i / area.width);
                if (c != null && c.model_ == apdat.hideChip_) {
                    c.SetModel(apdat.expandableChip_, 0);
                    c.view_ = 0;
                }
            }
            area.state_ = 1;
            Changed(area.floor_);
        }

        /// <summary>Shows on the area's chips where the platform (tinted) and its track would lie.</summary>
        public void PreviewExpandPlatform(int areaId, int floor, int dir) {
            ExpandableArea prev = SearchExpandableArea(previewAreaId_, previewFloor_);
            // Clears the tint of the previous preview first, so only one shows at a time.
            if (prev != null) SetAreaColor(prev, prev.rect_, 0);
            ExpandableArea a = SearchExpandableArea(areaId, floor);
            previewAreaId_ = areaId;
            previewFloor_ = floor;
            if (a == null) return;
            // Tints all rows but one: for dir 2 the top row is left out, otherwise the bottom row;
            // an area at yi 4 of height 3 tints rows 5 and 6 for dir 2, rows 4 and 5 otherwise.
            SetAreaColor(a, new Rect(a.xi, dir == 2 ? a.yi + 1 : a.yi, a.width, a.height - 1), Lib.GetColorOfRGB(160, 200, 255));
        }

        private void SetAreaColor(Area a, Rect r, int color) {
            for (int y = r.y; y < r.y + r.height; y++) {
                for (int x = r.x; x < r.x + r.width; x++) {
                    MapChip c = GetMapChipAt(a.floor_, x, y);
                    if (c != null) c.color_ = color;
                }
            }
        }

        public void ViewFlagOff(int floor, Rect rect, int flag) {
            for (int y = rect.y; y < rect.y + rect.height; y++) {
                for (int x = rect.x; x < rect.x + rect.width; x++) {
                    MapChip c = GetMapChipAt(floor, x, y);
                    if (c != null) c.view_ &= ~flag;
                }
            }
        }

        private static int FindModel(int type) {
            // First model of the type in chipModels_, or 0 when none has it.
            foreach (ChipModel m in AppData.GetInstance().chipModels_) if (m != null && m.type_ == type) return m.id_;
            return 0;
        }

        /// <summary>Builds a platform where the preview showed it (the area less its track row, the top one when dir is 2), else over (x, y, w, h); the area's other cells become track.</summary>
        public ConstructArea AddPlatform(int areaId, int floor, int x, int y, int w, int h, int dir) {
            ExpandableArea a = SearchExpandableArea(areaId, floor);
            // Without an area the rect comes from the arguments, one row taller than the platform.
            Rect r = a != null ? a.rect_ : new Rect(x, y, w, h + 1);
            // Clears any preview tint and forgets the preview.
            if (a != null) SetAreaColor(a, r, 0);
            previewAreaId_ = -1;
            int platformModel = FindModel(2), trackModel = FindModel(9);
            Rect pr = a != null ? new Rect(a.xi, dir == 2 ? a.yi + 1 : a.yi, a.width, a.height - 1) : new Rect(x, y, w, h);
            // Covers the union of the area rect and the platform rect; cells in pr become
            // platform, the rest track with frame dir, and cells under a building are skipped.
            for (int yi = Math.Min(r.y, pr.y); yi < Math.Max(r.y + r.height, pr.y + pr.height); yi++) {
                for (int xi = Math.Min(r.x, pr.x); xi < Math.Max(r.x + r.width, pr.x + pr.width); xi++) {
                    MapChip c = GetMapChipAt(floor, xi, yi);
                    if (c == null || c.building_ != null) continue;
                    // Platform cells on row y take frame 1, on row y + h - 1 frame 2, the others
                    // 0.
                    c.SetModel(pr.Contains(xi, yi) ? platformModel : trackModel, pr.Contains(xi, yi) ? (yi == y ? 1 : yi == y + h - 1 ? 2 : 0) : dir);
                    c.view_ = 0;
                }
            }
            if (a != null) a.state_ = 2;
            // Numbered by the current count, so it matches its index in platforms_.
            platforms_.Add(new Platform(platforms_.Size(), floor, areaId, pr.x, pr.y, pr.width, pr.height, dir));
            // Construction type 0 covers the whole area rect, track included.
            return AddConstruct(0, areaId, floor, r);
        }

        /// <summary>Builds floor over an opened area.</summary>
        public ConstructArea AddFloorArea(int areaId, int floor) {
            AppData apdat = AppData.GetInstance();
            ExpandableArea a = SearchExpandableArea(areaId, floor);
            if (a == null) return null;
            for (int y = a.yi; y < a.yi + a.height; y++) {
                for (int x = a.xi; x < a.xi + a.width; x++) {
                    MapChip c = GetMapChipAt(floor, x, y);
                    if (c == null || c.building_ != null) continue;
                    c.SetModel(apdat.floorChip_, 0);
                    c.view_ = 0;
                }
            }
            a.state_ = 2;
            // Construction type 1 covers the whole area.
            return AddConstruct(1, areaId, floor, a.rect_);
        }

        private ConstructArea AddConstruct(int type, int areaId, int floor, Rect r) {
            ConstructArea c = new ConstructArea(type, areaId, floor, r, CONSTRUCT_FRAMES);
            constructAreas_.Add(c);
            for (int y = r.y; y < r.y + r.height; y++) {
                for (int x = r.x; x < r.x + r.width; x++) {
                    MapChip m = GetMapChipAt(floor, x, y);
                    // Sets view flag 2 on the site until CompleteExpandConstruct clears it.
                    if (m != null) m.view_ |= 2;
                }
            }
            Changed(floor);
            return c;
        }

        /// <summary>type: 0 platform, 1 floor area, 2 expansion; index: which of the matches.</summary>
        public ConstructArea SearchConstructArea(int type, int floor, int areaId, int index) {
            foreach (ConstructArea c in constructAreas_) {
                // index is counted down on each match, so index 1 returns the second matching
                // site.
                if (c.type_ == type && c.floor_ == floor && c.id_ == areaId && index-- == 0) return c;
            }
            return null;
        }

        /// <summary>Finishes at once the construction of the area holding (x, y).</summary>
        public void CompleteExpandConstruct(int floor, int areaId, int x, int y) {
            foreach (ConstructArea c in constructAreas_) {
                if (c.floor_ != floor || c.id_ != areaId || !c.rect_.Contains(x, y)) continue;
                c.wait_ = 0;
                // The return right after Remove ends the enumeration before it meets the changed
                // list.
                constructAreas_.Remove(c);
                ViewFlagOff(floor, c.rect_, 2);
                Changed(floor);
                return;
            }
        }

        private void UpdateAreas() {
            // openedAreasNum_ becomes one past the highest id of an opened or built area on the
            // floor; opened ids 0 and 2 give 3.
            foreach (Floor f in floor_) f.openedAreasNum_ = 0;
            foreach (ExpandableArea a in expandableAreas_) {
                if (a.state_ >= 1) floor_[a.floor_].openedAreasNum_ = Math.Max(floor_[a.floor_].openedAreasNum_, a.id_ + 1);
                // Hidden areas get view flag 1 on all their chips; this never clears the flag,
                // which ExpandArea, AddPlatform and AddFloorArea do by resetting view_.
                if (a.state_ != 0) continue;
                for (int y = a.yi; y < a.yi + a.height; y++) {
                    for (int x = a.xi; x < a.xi + a.width; x++) {
                        MapChip c = GetMapChipAt(a.floor_, x, y);
                        if (c != null) c.view_ |= 1;
                    }
                }
            }
        }

        private void Changed(int floor) {
            UpdateAreas();
            // astar_ is null before Setup, so changes during a new game's layout skip routing.
            if (astar_ != null) {
                astar_.AddNodeArray(floor);
                astar_.ClearCache();
            }
            UpdateViewRange();
        }

        //----- buildings

        /// <summary>Places a building whose root (lower right) chip is (xi, yi); it starts under construction.</summary>
        public Building AddBuilding(int modelId, int floor, int xi, int yi, int frame) {
            ChipModel m = AppData.GetInstance().chipModels_[modelId];
            MapChip root = GetMapChipAt(floor, xi, yi);
            // The building spreads up and left from its root, so the top-left corner must be on
            // the map too; a 3 by 2 model rooted at (1, 4) would reach xi -1 and is refused.
            if (root == null || !CheckLot(floor, xi - m.sizeWidth_ + 1, yi - m.sizeHeight_ + 1)) return null;
            Building b = new Building(this, m, root, frame);
            int no = 1;
            // buildNo_ is one past the highest number among buildings of the same model, starting
            // at 1; with numbers 1 and 3 in use the next is 4.
            foreach (Building o in buildings_) if (o.model_ == m) no = Math.Max(no, o.buildNo_ + 1);
            b.buildNo_ = no;
            // A negative build wait is treated as 0.
            b.buildWait_ = b.buildMaxWait_ = Math.Max(m.buildWait_, 0);
            foreach (MapChip[] row in b.mapchips_) {
                foreach (MapChip c in row) {
                    // The ground under the building is kept so Serialize writes it instead of the
                    // building's model.
                    c.groundModel_ = c.model_;
                    c.groundFrame_ = c.frame_;
                    c.building_ = b;
                }
            }
            buildings_.Add(b);
            if (m.type_ == 5) facilities_.Add(b);
            if (m.type_ == 6) stairs_.Add(new Stair(b));
            if (m.type_ == 8) b.elevator_ = new Elevator(b);
            // Once Setup has run, adding a building reruns it so elevators and routes include the
            // new one.
            if (astar_ != null) Setup();
            return b;
        }

        public void RemoveBuilding(Building b) {
            foreach (MapChip[] row in b.mapchips_) {
                foreach (MapChip c in row) {
                    c.building_ = null;
                    // -1 marks a chip with no stored ground.
                    c.groundModel_ = -1;
                }
            }
            buildings_.Remove(b);
            facilities_.Remove(b);
            foreach (Stair s in stairs_) {
                if (s.building_ == b) {
                    // The break right after Remove ends the loop before the enumeration sees the
                    // changed list.
                    stairs_.Remove(s);
                    break;
                }
            }
            // Reruns Setup, when it has run before, so elevators and routes drop the removed
            // building.
            if (astar_ != null) Setup();
        }

        //----- town figures

        public void LevelEntranceUp() {
            // Both levels are capped at LEVEL_MAX.
            entranceLevel_ = Math.Min(entranceLevel_ + 1, LEVEL_MAX);
        }

        public void LevelBackgroundUp() {
            backgroundLevel_ = Math.Min(backgroundLevel_ + 1, LEVEL_MAX);
        }

        public int GetExpandCost() {
            // 50 times one more than a saved counter: a counter of 2 costs 150.
            return 50 * (AppData.GetInstance().save_.ints[23] + 1);
        }

        public int GetAddAreaCost() {
            // 100 times one more than another saved counter: a counter of 0 costs 100.
            return 100 * (AppData.GetInstance().save_.ints[24] + 1);
        }

        public int GetAddFloorCost() {
            int n = 0;
            foreach (Floor f in floor_) if (f.opened_) n++;
            // 500 per open floor: three open floors cost 1500.
            return 500 * n;
        }

        public int TotalCustomers() {
            return allHumans_.Size();
        }

        public Human SearchVip() {
            foreach (Human h in allHumans_) if (h.IsVip()) return h;
            return null;
        }

        public int AverageQuality() {
            // No facilities gives 0 instead of dividing by zero; the average rounds down by
            // integer division.
            if (facilities_.Size() == 0) return 0;
            int sum = 0;
            foreach (Building b in facilities_) sum += b.GetQuality(true);
            return sum / facilities_.Size();
        }

        public int GetRoutesNum() {
            int n = 0;
            foreach (Platform p in platforms_) if (p.Route != -1) n++;
            return n;
        }

        public int GetAttributeValue(int attribute) {
            int v = 0;
            foreach (Building b in facilities_) if (b.model_.attribute_ == attribute) v += b.GetAttributeValue();
            return v;
        }

        /// <summary>The customer rates [generation][gender] the platform's route brings, or null.</summary>
        public int[][] GetRouteAffinities(int platformNo) {
            Platform p = GetPlatform(platformNo);
            // A missing platform or one without a route (-1) gives null.
            if (p == null || p.Route == -1) return null;
            AppData apdat = AppData.GetInstance();
            RouteData route = apdat.routeData_[p.Route];
            return route.GetCustomerRates(apdat.GetGroundUnderAffinity(route));
        }

        /// <summary>The station's fare stage is the highest rank of its served routes; returns {old, new} when it rose.</summary>
        public Vector<int[]> UpdateFareRange() {
            int rank = -1;
            foreach (Platform p in platforms_) {
                // Only platforms with both a route and a train set count toward the rank.
                if (p.Route != -1 && TrainManager.GetInstance().SearchTrainSet(p.platformNo_) != null) rank = Math.Max(rank, AppData.GetInstance().routeData_[p.Route].rank_);
            }
            int old = fareRank_;
            fareRank_ = rank;
            // The first rank found after -1 is only recorded, and a drop is recorded without a
            // report; a rise from 1 to 3 returns the single pair {1, 3}.
            if (old < 0 || rank <= old) return null;
            Vector<int[]> v = new Vector<int[]>();
            v.Add(new int[] { old, rank });
            return v;
        }

        //----- save

        public void Serialize(OutputStream os) {
            // Nothing is tagged, so Deserialize must read these fields in exactly this order.
            StreamUtil.WriteInt(os, dataId_);
            StreamUtil.WriteInt(os, entranceLevel_);
            StreamUtil.WriteInt(os, backgroundLevel_);
            StreamUtil.WriteInt(os, fareRank_);
            foreach (Floor f in floor_) {
                StreamUtil.WriteInt(os, f.opened_ ? 1 : 0);
                foreach (MapChip[] row in f.mapchips_) {
                    foreach (MapChip c in row) {
                        // Chips under a building save their stored ground, so a load can place the
                        // buildings again through AddBuilding.
                        StreamUtil.WriteInt(os, c.building_ != null ? c.groundModel_ : c.model_);
                        StreamUtil.WriteInt(os, c.building_ != null ? c.groundFrame_ : c.frame_);
                        StreamUtil.WriteInt(os, c.view_);
                    }
                }
            }
            // No count is written; Deserialize relies on Init rebuilding the same list of areas
            // from the map data.
            foreach (ExpandableArea a in expandableAreas_) StreamUtil.WriteInt(os, a.state_);
            StreamUtil.WriteInt(os, platforms_.Size());
            foreach (Platform p in platforms_) {
                // Eight values per platform, read back in the same order.
                foreach (int v in new int[] { p.floor_, p.areaId_, p.rect_.x, p.rect_.y, p.rect_.width, p.rect_.height, p.dir_, p.Route }) StreamUtil.WriteInt(os, v);
            }
            StreamUtil.WriteInt(os, constructAreas_.Size());
            foreach (ConstructArea c in constructAreas_) {
                StreamUtil.WriteInt(os, c.type_);
                c.Serialize(os);
                StreamUtil.WriteInt(os, c.wait_);
            }
            StreamUtil.WriteInt(os, buildings_.Size());
            foreach (Building b in buildings_) b.Serialize(os);
        }

        public void Deserialize(InputStream s) {
            // Init rebuilds floors and areas from the map data before the saved values overwrite
            // them.
            Init(StreamUtil.ReadInt(s));
            entranceLevel_ = StreamUtil.ReadInt(s);
            backgroundLevel_ = StreamUtil.ReadInt(s);
            fareRank_ = StreamUtil.ReadInt(s);
            foreach (Floor f in floor_) {
                f.opened_ = StreamUtil.ReadInt(s) != 0;
                foreach (MapChip[] row in f.mapchips_) {
                    foreach (MapChip c in row) {
                        int model = StreamUtil.ReadInt(s);
                        c.SetModel(model, StreamUtil.ReadInt(s));
                        c.view_ = StreamUtil.ReadInt(s);
                    }
                }
            }
            foreach (ExpandableArea a in expandableAreas_) a.state_ = StreamUtil.ReadInt(s);
            platforms_.RemoveAllElements();
            for (int n = StreamUtil.ReadInt(s); n > 0; n--) {
                int[] v = new int[8];
                for (int i = 0; i < 8; i++) v[i] = StreamUtil.ReadInt(s);
                // Platforms are numbered in saved order, matching their old indices.
                Platform p = new Platform(platforms_.Size(), v[0], v[1], v[2], v[3], v[4], v[5], v[6]);
                p.Route = v[7];
                platforms_.Add(p);
            }
            constructAreas_.RemoveAllElements();
            for (int n = StreamUtil.ReadInt(s); n > 0; n--) {
                int type = StreamUtil.ReadInt(s);
                Area a = new Area();
                a.Deserialize(s);
                // Each site is rebuilt from its saved type and area, then given its saved
                // remaining wait instead of a fresh CONSTRUCT_FRAMES.
                ConstructArea c = new ConstructArea(type, a.id_, a.floor_, a.rect_, CONSTRUCT_FRAMES);
                c.wait_ = StreamUtil.ReadInt(s);
                constructAreas_.Add(c);
            }
            for (int n = StreamUtil.ReadInt(s); n > 0; n--) {
                // Each building record starts with its model, floor, root chip and frame, which
                // AddBuilding needs before the building reads its own data.
                int model = StreamUtil.ReadInt(s), floor = StreamUtil.ReadInt(s), xi = StreamUtil.ReadInt(s), yi = StreamUtil.ReadInt(s);
                Building b = AddBuilding(model, floor, xi, yi, StreamUtil.ReadInt(s));
                b.Deserialize(s);
            }
            // People are not saved, so a loaded map starts with none.
            allHumans_ = new Vector<Human>();
        }
    }
}
