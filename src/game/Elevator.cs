using java.util;

namespace game {

    /// <summary>
    /// The elevator of one building; the buildings stacked over the same chip share one car
    /// (kept by root_). GetState(): 0 the car stands here closed, 1 it is elsewhere, 2 open here.
    /// </summary>
    public class Elevator {

        private const int OPEN_FRAMES = 60;
        private const int MOVE_FRAMES = 40;

        public Building building_;
        public int floor_;
        public Elevator root_;
        public int carFloor_;
        public Vector<int> requests_ = new Vector<int>();
        public Vector<Human> humans_ = new Vector<Human>();
        private int wait_;
        private bool open_;
        private int frame_;

        public Elevator(Building building) {
            building_ = building;
            floor_ = building.mapchip_.floor_;
            root_ = this;
            carFloor_ = floor_;
        }

        public int GetFrame() {
            return root_.frame_;
        }

        public int GetState() {
            if (root_.carFloor_ != floor_) return 1;
            return root_.open_ ? 2 : 0;
        }

        public int GetCarFloor() {
            return root_.carFloor_;
        }

        public bool IsOpen(int floor) {
            return root_.open_ && root_.carFloor_ == floor;
        }

        public void OnRequest(int floor) {
            if (!root_.requests_.Contains(floor)) root_.requests_.Add(floor);
        }

        public void AddHuman(Human human) {
            if (!root_.humans_.Contains(human)) root_.humans_.Add(human);
        }

        public void RemoveHuman(Human human) {
            root_.humans_.Remove(human);
        }

        /// <summary>One tick of the shared car: open at a requested floor, then travel to the next.</summary>
        public void Update() {
            if (root_ != this) return;
            frame_++;
            if (wait_ > 0) {
                wait_--;
                return;
            }
            if (open_) {
                open_ = false;
                return;
            }
            if (requests_.Size() == 0) return;
            int target = requests_.ElementAt(0);
            if (target == carFloor_) {
                requests_.RemoveElementAt(0);
                open_ = true;
                wait_ = OPEN_FRAMES;
            } else {
                carFloor_ += target > carFloor_ ? 1 : -1;
                wait_ = MOVE_FRAMES;
            }
        }
    }
}
