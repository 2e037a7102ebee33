namespace game {

    /// <summary>One floor of a map: its chips [yi][xi].</summary>
    public class Floor {

        public int floorNo_;
        public MapChip[][] mapchips_;
        public bool opened_;
        /// <summary>One past the highest id of the opened areas of the floor.</summary>
        public int openedAreasNum_;

        public Floor(Map map, int floorNo, int w, int h) {
            floorNo_ = floorNo;
            mapchips_ = new MapChip[h][];
            for (int yi = 0; yi < h; yi++) {
                mapchips_[yi] = new MapChip[w];
                for (int xi = 0; xi < w; xi++) {
                    mapchips_[yi][xi] = new MapChip(map, floorNo, xi, yi);
                }
            }
        }
    }
}
