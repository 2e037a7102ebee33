/*
 * Holds the state of one map cell and answers queries that merge the cell's own ground model with
 * the building standing on it. When building_ is set, the model, frame and flag queries read the
 * building's model unless the caller passes withBuilding false. Every chip of a footprint shares
 * one Building, and that building's mapchip_ marks the root chip. Model data is looked up by id in
 * the shared AppData chipModels_ table.
 */
using data;
using main;

namespace game {

    /// <summary>
    /// One cell of a floor: a ground model, and the building standing on it (a building covers
    /// several chips; its root chip is the lower-right one of the footprint).
    /// </summary>
    public class MapChip {

        public Map map_;
        public int floor_;
        public int xi_;
        public int yi_;
        public int drawX_;
        public int drawY_;
        public int depth_;
        public int landId_;
        public int color_;
        public int flag_;
        public int view_;
        public bool drawDynamic_;
        public int model_;
        public int frame_;
        public int groundModel_ = -1;
        public int groundFrame_;
        public int expandableAreaId_ = -1;
        public Building building_;

        public MapChip(Map map, int floor, int xi, int yi) {
            map_ = map;
            floor_ = floor;
            xi_ = xi;
            yi_ = yi;
        }

        /// <summary>Sets the ground model; the chip takes the model's flags.</summary>
        public void SetModel(int modelId, int frame) {
            model_ = modelId;
            frame_ = frame;
            // Only the 2 bit of the previous flags survives, and all other bits come from the new
            // model, so switching models leaves no earlier model bits behind.
            flag_ = (flag_ & 2) | AppData.GetInstance().chipModels_[modelId].flag_;
            // This goes through Check, so a building already standing here also contributes its
            // model's 0x400 bit.
            drawDynamic_ = Check(0x400);
        }

        // 建物が立っていれば、その型のフラグも持つ
        public bool Check(int flag) {
            return ((building_ != null ? flag_ | building_.model_.flag_ : flag_) & flag) != 0;
        }

        public bool CheckView(int flag) {
            return (view_ & flag) != 0;
        }

        public bool CheckChild() {
            // A chip counts as a child when its building is rooted on another chip; the root chip
            // itself and chips with no building return false.
            return building_ != null && building_.mapchip_ != this;
        }

        public MapChip GetParent() {
            return building_ == null ? this : building_.mapchip_;
        }

        public ChipModel GetModel(bool withBuilding = true) {
            return AppData.GetInstance().chipModels_[GetModelId(withBuilding)];
        }

        public int GetModelId(bool withBuilding = true) {
            return withBuilding && building_ != null ? building_.model_.id_ : model_;
        }

        public int GetModelType(bool withBuilding = true) {
            return GetModel(withBuilding).type_;
        }

        public int GetFrame(bool withBuilding = true) {
            return withBuilding && building_ != null ? building_.frame_ : frame_;
        }

        /// <summary>Scaffold frame 0..3 by the building's construction progress.</summary>
        public int GetBuildFrame() {
            Building b = building_;
            if (b == null || b.buildMaxWait_ <= 0) return 0;
            // Example: buildMaxWait_ 100 and buildWait_ 40 give 60*4/101 = 2. A fresh start (wait
            // equal to max) gives 0, and wait 0 gives 400/101 = 3, so the +1 keeps the result
            // below 4.
            return (b.buildMaxWait_ - b.buildWait_) * 4 / (b.buildMaxWait_ + 1);
        }

        public bool IsEmptyChip() {
            // This checks the chip's own model, so any building makes the chip non-empty whatever
            // the building's model is.
            return building_ == null && GetModel(false).IsEmptyChip();
        }

        public bool IsConstructing() {
            return building_ != null && building_.IsConstructing();
        }

        public bool IsWanted() {
            return building_ != null && building_.IsWanted();
        }
    }
}
