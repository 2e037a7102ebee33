namespace game {

    /// <summary>The depot: the slots holding the player's train sets.</summary>
    public class TrainSetManager {

        public const int SLOTS_NUM = 30;

        private static TrainSetManager instance_ = new TrainSetManager();

        public TrainSet[] trainSetSlots_ = new TrainSet[SLOTS_NUM];

        public static TrainSetManager GetInstance() {
            return instance_;
        }

        /// <summary>A set led by the map's ranking bonus car earns a bonus.</summary>
        public bool IsBonusTrainSet(TrainSet trainSet) {
            main.AppData apdat = main.AppData.GetInstance();
            return trainSet != null && trainSet.Length > 0 && apdat.map_ != null && trainSet[0].id_ == apdat.map_.GetMapData().rankingBonusCar_;
        }
    }
}
