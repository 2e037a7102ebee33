using data;

namespace game {

    /// <summary>One car of a train set.</summary>
    public class Car {

        public CarModel model_;
        public int index_;

        public Car(CarModel model, int index) {
            model_ = model;
            index_ = index;
        }

        /// <summary>
        /// The drawing frame of the car at index of a set whose last index is last: placesNum - 1
        /// the head, 0 the tail, 1 a middle car; a single-unit car (flag 4) is always drawn as a head.
        /// </summary>
        public static int GetPlaceInTrainSet(int index, int last, int placesNum, bool single) {
            if (index == 0 || single) return placesNum - 1;
            return index >= last ? 0 : 1;
        }
    }
}
