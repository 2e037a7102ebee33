/*
 * Models one placed building: a rectangle of map chips with a construction countdown, a recruiting
 * period in which traders apply to rentable buildings, a stock of goods, ten equipment slots,
 * earnings waiting to be collected and the set of humans currently inside. Base values come from
 * the ChipModel, and Rate scales them by a percentage built from the trader, equipment, items,
 * affinities, neighbours and location flags. UpdateStatus fills the flags, affinities and
 * neighbour list that Rate reads. It has to run again after the surroundings change, and after
 * loading, because Serialize does not write them.
 */
using java.io;
using java.util;
using bririlin.unity.util;
using data;
using main;

namespace game {

    /// <summary>
    /// A building standing over sizeWidth_ x sizeHeight_ chips. mapchip_ is its root chip (lower
    /// right), mapchips_[row][col] its chips from the upper left.
    /// </summary>
    public class Building {

        /// <summary>
        /// A recruiting period lasts this many ticks and can add one applicant every APPLY_STEP
        /// ticks, so it offers at most five additions, at 120, 240, 360, 480 and 600.
        /// </summary>
        private const int APPLY_FRAMES = 600;
        private const int APPLY_STEP = 120;

        public Map map_;
        public ChipModel model_;
        public MapChip mapchip_;
        public MapChip[][] mapchips_;
        public Elevator elevator_;
        public int frame_;
        public int buildNo_;
        public int buildWait_;
        public int buildMaxWait_;
        public int sebFrame_ = -1;
        /// <summary>
        /// -1 means no recruiting period is running; otherwise this counts ticks since
        /// StartWantedTrader.
        /// </summary>
        public int applyFrame_ = -1;
        public int present_ = -1;
        public int eventCornerChara_;
        public bool wanted_;
        public TraderData trader_;
        public Vector<int> appliedTraders_ = new Vector<int>();
        /// <summary>
        /// Item id per slot, -1 for an empty slot; the array always has ten entries.
        /// </summary>
        public int[] equipmentSlots_;
        /// <summary>
        /// Pairs of affinity data index and floor distance (0 or 1), rebuilt by UpdateStatus.
        /// </summary>
        public Vector<int[]> affinityList_ = new Vector<int[]>();
        /// <summary>
        /// Model ids of neighbouring buildings with at least one positive around-param, each id
        /// listed once.
        /// </summary>
        public Vector<int> aroundParamUpChips_ = new Vector<int>();
        /// <summary>
        /// Kept within 0..GetStockMax() by AddStock.
        /// </summary>
        private int stock_;
        private int flag_;
        private int rewardValue_;
        private int rewardFrame_;
        /// <summary>
        /// Cumulative number of arrivals since ResetVisitorCount, unlike visitors_, which drops
        /// humans who have left.
        /// </summary>
        private int visitorCount_;
        /// <summary>
        /// Percent added to the fare rate only.
        /// </summary>
        private int recommend_;
        private int satisfactionUp_;
        /// <summary>
        /// Once set, every AddStock pins stock at the maximum.
        /// </summary>
        private bool infiniteStock_;
        private Vector<int> visitors_ = new Vector<int>();

        public Building(Map map, ChipModel model, MapChip root, int frame) {
            map_ = map;
            model_ = model;
            mapchip_ = root;
            frame_ = frame;
            eventCornerChara_ = root.landId_;
            equipmentSlots_ = new int[10];
            for (int i = 0; i < equipmentSlots_.Length; i++) equipmentSlots_[i] = -1;
            // Fills the chips from the upper left of the footprint: a 3x2 model with its root at
            // (10,5) gives row 0 at x 8..10, y 4 and row 1 at the same x, y 5.
            mapchips_ = new MapChip[model.sizeHeight_][];
            for (int r = 0; r < model.sizeHeight_; r++) {
                mapchips_[r] = new MapChip[model.sizeWidth_];
                for (int c = 0; c < model.sizeWidth_; c++) {
                    mapchips_[r][c] = map.GetMapChipAt(root.floor_, root.xi_ - model.sizeWidth_ + 1 + c, root.yi_ - model.sizeHeight_ + 1 + r);
                }
            }
            // Starts full at the model's base maximum, without any equipment bonus.
            stock_ = model.GetStockMax();
            // A rentable building starts wanted, but applications only begin once
            // StartWantedTrader sets applyFrame_ to 0.
            wanted_ = IsRent();
        }

        /// <summary>1: narrow (hard to walk to), 2: bad location.</summary>
        public bool Check(int flag) {
            return (flag_ & flag) != 0;
        }

        public bool IsConstructing() {
            return buildWait_ > 0;
        }

        public bool IsRent() {
            return model_.GetRent() > 0;
        }

        public bool IsWanted() {
            return wanted_ && trader_ == null;
        }

        public void StartWantedTrader() {
            trader_ = null;
            wanted_ = true;
            // Restarting a period also drops the assigned trader and any earlier applicants.
            applyFrame_ = 0;
            appliedTraders_.RemoveAllElements();
        }

        public int GetAppliedNum() {
            return appliedTraders_.Size();
        }

        public int GetWantedProgressRate() {
            // A finished or never-started period reports 100; for example, applyFrame_ 300 gives
            // 300*100/600 = 50.
            return applyFrame_ < 0 ? 100 : applyFrame_ * 100 / APPLY_FRAMES;
        }

        /// <summary>One tick: construction, trader applications, reward display.</summary>
        public void Update() {
            // Returning early keeps rewardFrame_ and recruiting frozen until construction ends.
            if (buildWait_ > 0) {
                buildWait_--;
                // Recruiting starts on its own when construction completes, but only if the
                // building is rentable, still has no trader and has no period already running.
                if (buildWait_ == 0 && IsRent() && trader_ == null && applyFrame_ < 0) StartWantedTrader();
                return;
            }
            rewardFrame_++;
            // Assigning a trader clears wanted_ for good, so only StartWantedTrader reopens
            // recruiting.
            if (trader_ != null) wanted_ = false;
            if (!IsWanted() || applyFrame_ < 0) return;
            applyFrame_++;
            // At each step the first candidate id not yet listed is added, so at most one
            // applicant joins per step and no id is listed twice.
            if (applyFrame_ % APPLY_STEP == 0) {
                foreach (int id in AppData.GetInstance().MakeAppliedTraderIds(this)) {
                    if (!appliedTraders_.Contains(id)) {
                        appliedTraders_.Add(id);
                        break;
                    }
                }
            }
            // The step check runs before this line, so the 600th tick still adds an applicant
            // before the period ends.
            if (applyFrame_ >= APPLY_FRAMES) applyFrame_ = -1;
        }

        public int GetBuildNo() {
            return buildNo_;
        }

        public int GetStock() {
            return stock_;
        }

        public int GetStockMax() {
            // The equipment stock bonus applies only when the model has stock at all, so stockless
            // buildings stay at 0.
            return model_.GetStockMax() + (model_.GetStockMax() > 0 ? GetEquipmentParam(1) : 0);
        }

        public void AddStock(int num) {
            // Clamps into 0..GetStockMax(); for example, stock 8, max 10 and +5 gives 10.
            // AddStock(0) pulls stock back into range after the maximum changes.
            stock_ = infiniteStock_ ? GetStockMax() : System.Math.Max(0, System.Math.Min(stock_ + num, GetStockMax()));
        }

        public void SubStock(int num) {
            AddStock(-num);
        }

        /// <summary>
        /// The percentage is 100 plus the trader param, equipment (except for stock, whose
        /// equipment bonus is whole pieces added in GetStockMax), recommend_ for the fare, matching
        /// affinities and each listed neighbour model's around-param. It then loses 30 for each
        /// location flag that applies to p, and negative totals become 0. Example: value 200,
        /// trader +10, equipment +20 and the narrow flag -30 gives 200*100/100 = 200. Integer
        /// division truncates.
        /// </summary>
        private int Rate(int p, int value) {
            int rate = 100 + GetTradersParam(p) + (p == 1 ? 0 : GetEquipmentParam(p)) + (p == 3 ? recommend_ : 0);
            foreach (int[] a in affinityList_) {
                AffinityData ad = AppData.GetInstance().affinityData_[a[0]];
                if (ad.effectType_ == p) rate += AffinityData.GetValue(ad, a[1]);
            }
            foreach (int id in aroundParamUpChips_) rate += AppData.GetInstance().chipModels_[id].aroundParams_[p];
            // The narrow flag does not apply to p 3 or 4; the bad-location flag does not apply to
            // p 1 or 4.
            if (Check(1) && p != 3 && p != 4) rate -= 30;
            if (Check(2) && p != 1 && p != 4) rate -= 30;
            return value * System.Math.Max(rate, 0) / 100;
        }

        public int GetQuality(bool full) {
            if (!full) return model_.GetQuality();
            // Season, attribute and satisfactionUp_ bonuses are added after scaling, so Rate does
            // not multiply them.
            return Rate(0, model_.GetQuality()) + GetSeasonBonus() + GetAttributeValue() + satisfactionUp_;
        }

        public int GetCharge() {
            return Rate(2, model_.GetParam(2));
        }

        public int GetFare() {
            return Rate(3, model_.GetParam(3));
        }

        public int GetRent() {
            return IsRent() ? Rate(5, model_.GetRent()) : 0;
        }

        public int GetTradersParam(int p) {
            // The bounds check makes a trader param array shorter than p count as 0.
            return trader_ != null && p < trader_.params_.Length ? trader_.params_[p] : 0;
        }

        public int GetSeasonBonus() {
            AppData apdat = AppData.GetInstance();
            int season = apdat.GetSeason(), bonus = 0;
            foreach (SeasonBonusData d in apdat.seasonBonusData_) {
                // Every entry that matches both the current season and the model's attribute adds
                // up.
                if (d.season_ == season && d.attribute_ == model_.attribute_) bonus += d.value_;
            }
            return bonus;
        }

        /// <summary>The map's bonus to the building's attribute: its entrance and background levels.</summary>
        public int GetMapAttributeValue() {
            // For example, entrance level 2 and background level 1 give 1; models with attribute 0
            // or less get nothing.
            return model_.attribute_ > 0 ? map_.entranceLevel_ + map_.backgroundLevel_ - 2 : 0;
        }

        public int GetAttributeValue() {
            if (model_.attribute_ <= 0) return 0;
            int v = GetMapAttributeValue();
            foreach (int id in equipmentSlots_) {
                if (id != -1 && AppData.GetInstance().itemData_[id].attribute_ == model_.attribute_) v += AppData.GetInstance().itemData_[id].value_;
            }
            return v;
        }

        public int GetEquipmentMax() {
            return model_.GetEquipmentMax();
        }

        public int GetEmptyEquipSlotsNum() {
            int n = 0;
            // Counts only the first GetEquipmentMax() slots, which must not exceed the ten-entry
            // array.
            for (int i = 0; i < GetEquipmentMax(); i++) if (equipmentSlots_[i] == -1) n++;
            return n;
        }

        /// <summary>The equipped items' bonus to param p (percent; stock in pieces).</summary>
        public int GetEquipmentParam(int p) {
            int v = 0;
            foreach (int id in equipmentSlots_) {
                if (id == -1) continue;
                ItemData item = AppData.GetInstance().itemData_[id];
                // Sums over all ten slots; p 3 and 4 have no item field and always give 0.
                v += p == 0 ? item.paramQualityRate_ : p == 1 ? item.paramStock_ : p == 2 ? item.paramChargeRate_ : p == 5 ? item.paramRentRate_ : 0;
            }
            return v;
        }

        public void EquipItem(int slot, int itemId) {
            equipmentSlots_[slot] = itemId;
        }

        public void RemoveItem(int slot) {
            equipmentSlots_[slot] = -1;
            // Re-clamps stock, because losing the item can lower GetStockMax().
            AddStock(0);
        }

        /// <summary>An item chosen for this facility: 3 recommend (+value_% customers), 4 endless stock,
        /// 5 satisfaction +value_ a visit, 6 the facility's kind one level up. False if it does not fit.</summary>
        public bool UseItem(ItemData item) {
            switch (item.type_) {
                case 3:
                    // A recommend item only replaces a weaker one; values do not stack.
                    if (recommend_ >= item.value_) return false;
                    recommend_ = item.value_;
                    return true;
                case 4:
                    // Rejected when stock is already endless or the building holds no stock;
                    // AddStock(0) then fills stock to the maximum.
                    if (infiniteStock_ || GetStockMax() <= 0) return false;
                    infiniteStock_ = true;
                    AddStock(0);
                    return true;
                case 5:
                    // Satisfaction items stack without limit.
                    satisfactionUp_ += item.value_;
                    return true;
                case 6:
                    return LevelUp();
            }
            return false;
        }

        /// <summary>The facility's kind one level up, with its level-up screen. False at levelMax_.</summary>
        public bool LevelUp() {
            if (model_.level_ >= model_.levelMax_) return false;
            // The level is stored on the ChipModel object, so every Building holding the same
            // model_ reference sees it; the use counter restarts.
            model_.level_++;
            model_.remainingUseCountToLevelUp_ = model_.levelUpUseCount_;
            // A new level can change the model's stock maximum, so stock is re-clamped.
            AddStock(0);
            AppData.GetInstance().Push(form.SubForm.MakeEvent(6, model_.name_, new int[] { model_.id_ }, false));
            return true;
        }

        public int GetRewardValue() {
            return rewardValue_;
        }

        public int GetRewardFrame() {
            return rewardFrame_;
        }

        public int GetRewardMax() {
            return model_.rewardMax_;
        }

        public int GetRewardType() {
            return model_.rewardType_;
        }

        /// <summary>Adds earnings (up to GetRewardMax()) waiting to be collected.</summary>
        public void AddReward(int value) {
            // A negative maximum counts as 0; for example, 90 pending, max 100 and +30 gives 100,
            // and the extra 10 is lost.
            rewardValue_ = System.Math.Min(rewardValue_ + value, System.Math.Max(GetRewardMax(), 0));
        }

        public int CollectReward() {
            int v = rewardValue_;
            rewardValue_ = 0;
            // rewardFrame_ counts ticks since the last collection.
            rewardFrame_ = 0;
            return v;
        }

        public void AddVisitor(int humanId) {
            // A human already inside is not counted twice; leaving and returning counts again.
            if (!visitors_.Contains(humanId)) {
                visitors_.Add(humanId);
                visitorCount_++;
            }
        }

        public void RemoveVisitor(int humanId) {
            visitors_.Remove(humanId);
        }

        public int CountVisitingHumans() {
            return visitors_.Size();
        }

        public Vector<int> GetVisitingHumanIndices() {
            // Returns the live vector, so any change the caller makes alters this building's
            // visitor set.
            return visitors_;
        }

        public int GetVisitorCount() {
            return visitorCount_;
        }

        public void ResetVisitorCount() {
            visitorCount_ = 0;
        }

        /// <summary>Recomputes the location flags, affinities and neighbour bonuses.</summary>
        public void UpdateStatus() {
            AppData apdat = AppData.GetInstance();
            flag_ = 0;
            affinityList_.RemoveAllElements();
            aroundParamUpChips_.RemoveAllElements();
            int floor = mapchip_.floor_, walk = 0;
            // x0 and y0 lie one chip left of and above the footprint, whose leftmost column is xi_
            // - sizeWidth_ + 1. The scan reaches two chips out on each side, the adjacent ring one
            // chip; for width 2 at xi_ 5, the footprint is 4..5, the ring 3..6 and the scan 2..7.
            int x0 = mapchip_.xi_ - model_.sizeWidth_, y0 = mapchip_.yi_ - model_.sizeHeight_;
            bool nearPlatform = false;
            for (int y = y0 - 1; y <= mapchip_.yi_ + 2; y++) {
                for (int x = x0 - 1; x <= mapchip_.xi_ + 2; x++) {
                    MapChip c = map_.GetMapChipAt(floor, x, y);
                    if (c == null || c.building_ == this) continue;
                    bool adjacent = x >= x0 && x <= mapchip_.xi_ + 1 && y >= y0 && y <= mapchip_.yi_ + 1;
                    // Model type 2 counts from anywhere in the wider scan.
                    if (c.GetModelType(false) == 2) nearPlatform = true;
                    if (!adjacent) continue;
                    // Empty chips of model type 7 in the ring count toward walk; fewer than two
                    // set flag 1.
                    if (c.building_ == null && c.GetModelType(false) == 7) walk++;
                    // Only chips whose CheckChild() is false are counted, and each neighbouring
                    // model id is listed once even if several such buildings touch.
                    if (c.building_ != null && !c.CheckChild()) {
                        ChipModel m = c.building_.model_;
                        foreach (int v in m.aroundParams_) {
                            if (v > 0) {
                                if (!aroundParamUpChips_.Contains(m.id_)) aroundParamUpChips_.Add(m.id_);
                                break;
                            }
                        }
                    }
                }
            }
            if (walk < 2) flag_ |= 1;
            bool underground = map_.IsUnderground(floor);
            // With goodLocation_ 0 the flag is set when no model type 2 chip was seen; with 1 it
            // is set underground; with any other value it is set above ground.
            if (model_.goodLocation_ == 0 ? !nearPlatform : (model_.goodLocation_ == 1) == underground) flag_ |= 2;
            // Without an affinity row for this model, the flags just computed stay and the
            // affinity list stays empty.
            if (apdat.affinityTable_ == null || model_.id_ >= apdat.affinityTable_.Length || apdat.affinityTable_[model_.id_] == null) return;
            foreach (int ai in apdat.affinityTable_[model_.id_]) {
                AffinityData ad = apdat.affinityData_[ai];
                // For each affinity, only the first other facility of the partner model within one
                // floor is recorded, with its floor distance.
                foreach (Building b in map_.facilities_) {
                    if (b == this || b.model_.id_ != ad.chipModel2_) continue;
                    int d = System.Math.Abs(b.mapchip_.floor_ - floor);
                    if (d <= 1) {
                        affinityList_.Add(new int[] { ai, d });
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Visitors, location flags, affinities and neighbour lists are not written.
        /// </summary>
        public void Serialize(OutputStream os) {
            StreamUtil.WriteInt(os, model_.id_);
            StreamUtil.WriteInt(os, mapchip_.floor_);
            StreamUtil.WriteInt(os, mapchip_.xi_);
            StreamUtil.WriteInt(os, mapchip_.yi_);
            StreamUtil.WriteInt(os, frame_);
            StreamUtil.WriteInt(os, buildNo_);
            StreamUtil.WriteInt(os, buildWait_);
            StreamUtil.WriteInt(os, buildMaxWait_);
            StreamUtil.WriteInt(os, stock_);
            StreamUtil.WriteInt(os, wanted_ ? 1 : 0);
            StreamUtil.WriteInt(os, applyFrame_);
            // The trader is stored by id and restored by indexing traders_ with it.
            StreamUtil.WriteInt(os, trader_ == null ? -1 : trader_.id_);
            StreamUtil.WriteInt(os, appliedTraders_.Size());
            foreach (int id in appliedTraders_) StreamUtil.WriteInt(os, id);
            StreamUtil.WriteInt(os, equipmentSlots_.Length);
            foreach (int id in equipmentSlots_) StreamUtil.WriteInt(os, id);
            StreamUtil.WriteInt(os, rewardValue_);
            StreamUtil.WriteInt(os, present_);
            StreamUtil.WriteInt(os, visitorCount_);
            StreamUtil.WriteInt(os, recommend_);
            StreamUtil.WriteInt(os, satisfactionUp_);
            StreamUtil.WriteInt(os, infiniteStock_ ? 1 : 0);
        }

        /// <summary>Reads what Serialize wrote after the model, floor, position and frame.</summary>
        public void Deserialize(InputStream s) {
            buildNo_ = StreamUtil.ReadInt(s);
            buildWait_ = StreamUtil.ReadInt(s);
            buildMaxWait_ = StreamUtil.ReadInt(s);
            stock_ = StreamUtil.ReadInt(s);
            wanted_ = StreamUtil.ReadInt(s) != 0;
            applyFrame_ = StreamUtil.ReadInt(s);
            int trader = StreamUtil.ReadInt(s);
            trader_ = trader == -1 ? null : AppData.GetInstance().traders_[trader];
            appliedTraders_.RemoveAllElements();
            for (int n = StreamUtil.ReadInt(s); n > 0; n--) appliedTraders_.Add(StreamUtil.ReadInt(s));
            // The stored slot count drives the loop: ids beyond the ten slots are read and dropped
            // so the stream stays aligned, and unread slots keep their current ids.
            int slots = StreamUtil.ReadInt(s);
            for (int i = 0; i < slots; i++) {
                int id = StreamUtil.ReadInt(s);
                if (i < equipmentSlots_.Length) equipmentSlots_[i] = id;
            }
            rewardValue_ = StreamUtil.ReadInt(s);
            present_ = StreamUtil.ReadInt(s);
            visitorCount_ = StreamUtil.ReadInt(s);
            recommend_ = StreamUtil.ReadInt(s);
            satisfactionUp_ = StreamUtil.ReadInt(s);
            infiniteStock_ = StreamUtil.ReadInt(s) != 0;
        }
    }
}
