namespace game {

    /// <summary>A walkable cell for Astar: cost to leave it, scores and links.</summary>
    public class Node {

        public static int COST_MAX = int.MaxValue / 4;

        public int xi_;
        public int yi_;
        public int cost_;
        public int g_;
        public int h_;
        public Node parent_;
        public bool hasDone_;
        public Node[] neighbors_ = new Node[0];

        public Node(int xi, int yi) {
            xi_ = xi;
            yi_ = yi;
        }

        /// <summary>g_ from the parent plus the step and the parent's cost; h_ the Manhattan distance to goal.</summary>
        public void CalculateCost(Node goal) {
            g_ = parent_ == null ? 0 : parent_.g_ + System.Math.Abs(xi_ - parent_.xi_) + System.Math.Abs(yi_ - parent_.yi_) + parent_.cost_;
            h_ = System.Math.Abs(xi_ - goal.xi_) + System.Math.Abs(yi_ - goal.yi_);
        }
    }
}
