using java.io;
using bririlin.unity.util;
using data;
using main;

namespace game {

    /// <summary>Makes, finds, runs and saves the train sets kept in TrainSetManager's slots.</summary>
    public class TrainManager {

        public const int CARS_MAX = 30;
        private const int INTERVAL_BASE = 72000;

        private static TrainManager instance_ = new TrainManager();

        private int nameNo_;

        public static TrainManager GetInstance() {
            return instance_;
        }

        private TrainSet[] Slots {
            get { return TrainSetManager.GetInstance().trainSetSlots_; }
        }

        public void Init() {
            for (int i = 0; i < Slots.Length; i++) Slots[i] = null;
            nameNo_ = 0;
        }

        public TrainSet CreateTrainSet(int slot, CarModel[] models) {
            TrainSet t = new TrainSet(slot, MakeTrainSetName(), models);
            nameNo_++;
            Slots[slot] = t;
            return t;
        }

        public string MakeTrainSetName() {
            return "編成" + (nameNo_ + 1);
        }

        public TrainSet GetTrainSet(int slot) {
            return slot >= 0 && slot < Slots.Length ? Slots[slot] : null;
        }

        public void RemoveTrainSet(TrainSet trainSet) {
            trainSet.UnbindPlatform();
            for (int i = 0; i < Slots.Length; i++) if (Slots[i] == trainSet) Slots[i] = null;
        }

        public int SearchEmptyTrainSetSlot() {
            for (int i = 0; i < Slots.Length; i++) if (Slots[i] == null) return i;
            return -1;
        }

        public TrainSet SearchTrainSet(int platformNo) {
            if (platformNo == -1) return null;
            foreach (TrainSet t in Slots) if (t != null && t.platformNo_ == platformNo) return t;
            return null;
        }

        /// <summary>The number of the platform serving the route, or -1.</summary>
        public int SearchPlatformNoOfRoute(int routeId) {
            Map map = AppData.GetInstance().map_;
            if (map == null) return -1;
            foreach (Platform p in map.platforms_) if (p.Route == routeId) return p.platformNo_;
            return -1;
        }

        public int CountRunningTrainSets() {
            int n = 0;
            foreach (TrainSet t in Slots) if (t != null && t.platformNo_ != -1) n++;
            return n;
        }

        /// <summary>The number of distinct car models in sets running on a platform.</summary>
        public int CountRunningCarTypes() {
            System.Collections.Generic.HashSet<int> ids = new System.Collections.Generic.HashSet<int>();
            foreach (TrainSet t in Slots) if (t != null && t.platformNo_ != -1) ids.UnionWith(t.carModelIds_);
            return ids.Count;
        }

        public int CountTrainStock() {
            int n = 0;
            foreach (TrainSet t in Slots) if (t != null) n += t.Length;
            return n;
        }

        /// <summary>Frames between two arrivals of the set on the route: faster sets and higher-rank routes come more often.</summary>
        public int GetTrainAppearanceIntervalFrame(TrainSet trainSet, RouteData route) {
            int speed = System.Math.Max(trainSet.GetSpeed(), 1);
            return System.Math.Max(INTERVAL_BASE / (speed + route.rank_ * 10), TrainSet.RUN_FRAMES);
        }

        public void Update() {
            foreach (TrainSet t in Slots) if (t != null) t.Update();
        }

        public void Serialize(OutputStream os) {
            StreamUtil.WriteInt(os, nameNo_);
            StreamUtil.WriteInt(os, Slots.Length);
            foreach (TrainSet t in Slots) {
                StreamUtil.WriteInt(os, t == null ? 0 : 1);
                if (t != null) t.Serialize(os);
            }
        }

        public void Deserialize(InputStream s) {
            Init();
            nameNo_ = StreamUtil.ReadInt(s);
            int n = StreamUtil.ReadInt(s);
            for (int i = 0; i < n; i++) {
                if (StreamUtil.ReadInt(s) == 0) continue;
                TrainSet t = TrainSet.Create(i, s);
                if (i < Slots.Length) Slots[i] = t;
            }
        }
    }
}
