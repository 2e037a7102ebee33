using data;

namespace game {

    /// <summary>
    /// Stairs of building_ linking two floors: xi_, yi_ on floor_ are the upper end,
    /// downStairEndChip_ the root chip on the floor below; dir_ 0..3 the climbing direction.
    /// </summary>
    public class Stair {

        public Building building_;
        public int floor_;
        public int xi_;
        public int yi_;
        public int dir_;
        public MapChip downStairEndChip_;

        public Stair(Building building) {
            building_ = building;
            downStairEndChip_ = building.mapchip_;
            dir_ = building.model_.type_ == 6 ? building.frame_ / 2 : building.frame_;
            int[] offset = Map.GetUpFloorStairOffset(building.model_, dir_);
            floor_ = downStairEndChip_.floor_ + 1;
            xi_ = downStairEndChip_.xi_ + offset[0];
            yi_ = downStairEndChip_.yi_ + offset[1];
        }

        public ChipModel GetModel() {
            return building_.model_;
        }
    }
}
