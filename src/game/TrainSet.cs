using java.io;
using bririlin.unity.util;
using data;
using main;

namespace game {

    /// <summary>
    /// A train set: its cars, the platform it is bound to (platformNo_ -1 none), and its run:
    /// state_ 0 away, 1 arriving, 2 stopped at the platform, 3 leaving.
    /// </summary>
    public class TrainSet {

        public const int RUN_FRAMES = 120;
        public const int STOP_FRAMES = 300;

        public int slot_;
        public string name_;
        public int[] carModelIds_ = new int[0];
        public Car[] cars_ = new Car[0];
        public int platformNo_ = -1;
        public int floor_ = -1;
        public int state_;
        public int frame_;
        public int passengers_;
        public int getOffNum_;
        public bool arrived_;

        public TrainSet(int slot, string name, CarModel[] models) {
            slot_ = slot;
            name_ = name;
            ChangeCarModelIds(models);
        }

        public int Length {
            get { return cars_.Length; }
        }

        public CarModel this[int index] {
            get { return cars_[index].model_; }
        }

        public CarModel[] ToArray() {
            CarModel[] r = new CarModel[cars_.Length];
            for (int i = 0; i < r.Length; i++) r[i] = cars_[i].model_;
            return r;
        }

        public void ChangeCarModelIds(CarModel[] models) {
            carModelIds_ = new int[models.Length];
            cars_ = new Car[models.Length];
            for (int i = 0; i < models.Length; i++) {
                carModelIds_[i] = models[i].id_;
                cars_[i] = new Car(models[i], i);
            }
        }

        public void BindPlatform(Platform platform) {
            platformNo_ = platform.platformNo_;
            floor_ = platform.floor_;
            state_ = 0;
            frame_ = 0;
        }

        public void UnbindPlatform() {
            platformNo_ = -1;
            floor_ = -1;
            state_ = 0;
            passengers_ = 0;
        }

        public int GetSpeed() {
            int speed = 0;
            foreach (Car c in cars_) speed += c.model_.GetSpeed(AppData.GetInstance().GetGroundUnderAffinity(c.model_.id_, platformNo_));
            return speed;
        }

        public int GetCapacity() {
            int capacity = 0;
            foreach (Car c in cars_) capacity += c.model_.GetCapacity(true, AppData.GetInstance().GetGroundUnderAffinity(c.model_.id_, platformNo_));
            return capacity;
        }

        /// <summary>
        /// One tick of the run on a platform with a route. arrived_ is true on the tick the set
        /// stops; getOffNum_ customers then get off, and passengers_ (boarded by the game) leave with it.
        /// </summary>
        public void Update() {
            arrived_ = false;
            Platform platform = AppData.GetInstance().map_.GetPlatform(platformNo_);
            if (platform == null || platform.Route == -1 || cars_.Length == 0) {
                state_ = 0;
                return;
            }
            frame_++;
            if (state_ == 0) {
                if (frame_ >= TrainManager.GetInstance().GetTrainAppearanceIntervalFrame(this, AppData.GetInstance().routeData_[platform.Route])) Next(1);
            } else if (state_ == 1) {
                if (frame_ >= RUN_FRAMES) {
                    Next(2);
                    arrived_ = true;
                    int[][] rates = AppData.GetInstance().map_.GetRouteAffinities(platformNo_);
                    int rate = 0;
                    foreach (int[] r in rates) foreach (int v in r) rate += v;
                    getOffNum_ = System.Math.Min(GetCapacity(), GetCapacity() * System.Math.Max(rate, 10) / 100);
                    passengers_ = 0;
                }
            } else if (state_ == 2) {
                if (frame_ >= STOP_FRAMES) Next(3);
            } else if (frame_ >= RUN_FRAMES) {
                Next(0);
                passengers_ = 0;
            }
        }

        private void Next(int state) {
            state_ = state;
            frame_ = 0;
        }

        /// <summary>Customers board while the set stands at the platform; returns how many got on.</summary>
        public int Board(int num) {
            if (state_ != 2) return 0;
            int n = System.Math.Min(num, GetCapacity() - passengers_);
            passengers_ += n;
            return n;
        }

        public void Serialize(OutputStream os) {
            StreamUtil.WriteString(os, name_);
            StreamUtil.WriteInt(os, carModelIds_.Length);
            foreach (int id in carModelIds_) StreamUtil.WriteInt(os, id);
            StreamUtil.WriteInt(os, platformNo_);
            StreamUtil.WriteInt(os, floor_);
            StreamUtil.WriteInt(os, state_);
            StreamUtil.WriteInt(os, frame_);
            StreamUtil.WriteInt(os, passengers_);
        }

        public static TrainSet Create(int slot, InputStream s) {
            string name = StreamUtil.ReadString(s);
            CarModel[] models = new CarModel[StreamUtil.ReadInt(s)];
            for (int i = 0; i < models.Length; i++) models[i] = AppData.GetInstance().carModels_[StreamUtil.ReadInt(s)];
            TrainSet t = new TrainSet(slot, name, models);
            t.platformNo_ = StreamUtil.ReadInt(s);
            t.floor_ = StreamUtil.ReadInt(s);
            t.state_ = StreamUtil.ReadInt(s);
            t.frame_ = StreamUtil.ReadInt(s);
            t.passengers_ = StreamUtil.ReadInt(s);
            return t;
        }
    }
}
