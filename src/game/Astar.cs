/*
 * Finds grid routes on a Map with A*. AddNodeArray builds one Node per map chip on a floor,
 * derives each node's step cost from the chip's model and frame, and links each node to orthogonal
 * neighbours that are not empty or flagged. SearchRoute runs _searchRoute, drops some intermediate
 * nodes from the result, and caches a copy keyed by floor, start and goal. Search state lives in
 * fields (route_, openList_, current_ and each node's g_, h_, parent_, hasDone_) and is reset at
 * the start of each run, so one instance serves one search at a time. A floor's array must be
 * added before routes or nodes on it are requested, and routes are ordered from goal back to
 * start.
 */
using System.Collections.Generic;
using java.lang;
using java.util;
using bririlin.unity.util;

using Vector2D = util.Vector2D;

namespace game {

    /// <summary>
    /// A*计算（经路查找）
    /// </summary>
    public class Astar {

        /// <summary>Mapのインスタンス</summary>
        private Map map_;

        /// <summary>現在注目しているノード</summary>
        private Node current_;

        /// <summary>フロア別ノード配列</summary>
        private System.Collections.Generic.Dictionary<JInteger, Node[]> nodes_;

        /// <summary>最終ルート</summary>
        private Vector<Node> route_;

        /// <summary>オープンリスト</summary>
        private Vector<Node> openList_;

        /// <summary>クローズリスト</summary>
        private Vector<Node> closeList_;

        /// <summary>
        /// Maps the packed key built in SearchRoute to a copy of its route. Entries stay until
        /// ClearCache; rebuilding a floor with AddNodeArray does not remove them.
        /// </summary>
        private System.Collections.Generic.Dictionary<long, Vector<Node>> cache_;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public Astar(Map map) {
            map_ = map;
            nodes_ = new System.Collections.Generic.Dictionary<JInteger, Node[]>();
            route_ = new Vector<Node>();
            openList_ = new Vector<Node>();
            closeList_ = new Vector<Node>();
            cache_ = new System.Collections.Generic.Dictionary<long, Vector<Node>>();
        }

        /// <summary>
        /// Index 0 is zero, and indexes 1 to 8 line up with the DIR_ constants below. For example,
        /// DIR_RIGHT = 1 picks (17, 0) and DIR_UPPER_LEFT = 8 picks (-11, -6).
        /// </summary>
        public static Vector2D[] NODE_DIRECTIONS = {
            new Vector2D(0, 0), new Vector2D( 17, 0), new Vector2D(-17, 0),
            new Vector2D( 0, -9), new Vector2D(0,  9),
            new Vector2D( 11, -6), new Vector2D( 11,  6),
            new Vector2D(-11,  6), new Vector2D(-11, -6),
        };

        /** 方向 */
        private static int DIR_RIGHT = 1;
        private static int DIR_LEFT = 2;
        private static int DIR_UP = 3;
        private static int DIR_DOWN = 4;
        private static int DIR_UPPER_RIGHT = 5;
        private static int DIR_LOWER_RIGHT = 6;
        private static int DIR_LOWER_LEFT = 7;
        private static int DIR_UPPER_LEFT = 8;

        /** 経由地点の位置あわせオプション */
        public static int FLAG_GOAL_IS_DESK = 1;         // 机であれば手前に1ノード分ずらす。"机"と決め打ちしているので、汎用的な処理ではない。
        public static int FLAG_GOAL_IS_EQUIP = 2;        // 設備であれば手前に1ノード分ずらす。"机"と決め打ちしているので、汎用的な処理ではない。
        public static int FLAG_GOAL_IS_STAFF = 4;        // 社員ならば座標の隣のノードにずらす。"社員"と決め打ちしているので、汎用的な処理ではない。

        /// <summary>
        /// 指定の階数のマップ用ノード配列を張る、及び指定の階数のノード間結合を行なう。
        /// </summary>
        /// <param name="floor">フロア</param>
        public void AddNodeArray(int floor) {
            // An existing array for the floor is removed first, so Dictionary.Add below does not
            // throw on a duplicate key.
            if (nodes_.ContainsKey(floor)) {
                RemoveNodeArray(floor);
            }
            int w = map_.GetWidthNum(floor);
            int h = map_.GetHeightNum(floor);
            // Chips are indexed [yi][xi], row first, and the same order is used for neighbour
            // lookup.
            MapChip[][] mapchips = map_.floor_[floor].mapchips_;
            Node[] nodes = new Node[w * h];
            for (int yi = 0; yi < h; yi++) {
                for (int xi = 0; xi < w; xi++) {
                    Node node = new Node(xi, yi);

                    MapChip chip = mapchips[yi][xi];
                    data.ChipModel chipModel = chip.GetModel();
                    // The model's cost is the default; the branches below may replace it with
                    // 5000. The search adds a node's cost when moving out of it, so 5000 penalises
                    // a tile heavily without removing it from the graph.
                    node.cost_ = chipModel.cost_;

                    // 棚 -> 通路として使う
                    if (chip.GetModel(false).type_ == 2 && chip.GetFrame(false) != 0) {
                    } else if (chipModel.type_ == 6) {
                        // An odd frame gives every chip of this model cost 5000. An even frame
                        // selects one of four layouts by frame / 2, and each layout raises only
                        // two tiles of the building.
                        int frame = chip.GetFrame();
                        if (frame % 2 == 1) {
                            node.cost_ = 5000;
                        } else {
                            // Indexes 0 and 2 raise tiles[0][0] and tiles[1][0], indexes 1 and 3
                            // raise tiles[0][0] and tiles[0][1], and an index above 3 leaves the
                            // cost unchanged.
                            int index = frame / 2;
                            MapChip[][] tiles = chip.building_.mapchips_;
                            if (index == 0) {
                                if (chip == tiles[0][0] || chip == tiles[1][0]) {
                                    node.cost_ = 5000;
                                }
                            } else if (index == 1) {
                                if (chip == tiles[0][0] || chip == tiles[0][1]) {
                                    node.cost_ = 5000;
                                }
                            } else if (index == 2) {
                                if (chip == tiles[0][0] || chip == tiles[1][0]) {
                                    node.cost_ = 5000;
                                }
                            } else if (index == 3) {
                                if (chip == tiles[0][0] || chip == tiles[0][1]) {
                                    node.cost_ = 5000;
                                }
                            }
                        }
                    } else if (chipModel.type_ == 5) {
                        // This applies only when the chip belongs to a building larger than 1x1;
                        // sizes other than 2x2 and 4x4 keep the model cost.
                        int sizeWidth = chipModel.sizeWidth_;
                        int sizeHeight = chipModel.sizeHeight_;
                        if (chip.building_ != null) {
                            if (sizeWidth > 1 || sizeHeight > 1) {
                                MapChip[][] tiles = chip.building_.mapchips_;
                                MapChip left_upper = tiles[0][0];
                                // With a width of 2, xi_ < left + 1 matches only the top-left
                                // column, so frames 1 and 2 raise just the top-left chip; every
                                // other frame raises just the bottom-right chip at (left + 1, top
                                // + 1).
                                if (sizeWidth == 2 && sizeHeight == 2) {
                                    int frame = chip.GetFrame();
                                    // 右辺・左辺
                                    if (frame == 1 || frame == 2) {
                                        if (chip.xi_ < left_upper.xi_ + sizeWidth - 1 && chip.yi_ < left_upper.yi_ + sizeHeight - 1) {
                                            node.cost_ = 5000;
                                        }
                                    } else {
                                        if (chip.xi_ == left_upper.xi_ + sizeWidth - 1 && chip.yi_ == left_upper.yi_ + sizeHeight - 1) {
                                            node.cost_ = 5000;
                                        }
                                    }
                                } else if (sizeWidth == 4 && sizeHeight == 4) {
                                    // With the top-left chip at (10, 10), chips with x and y from
                                    // 10 to 12 (nine tiles) get 5000, while row 13 and column 13
                                    // keep their cost.
                                    if (chip.xi_ < left_upper.xi_ + sizeWidth - 1 && chip.yi_ < left_upper.yi_ + sizeHeight - 1) {
                                        node.cost_ = 5000;
                                    }
                                }
                            }
                        }
                    // ロールと壁のフラグを持つ場合は、寝台。左右の壁に挟まれている時通れないようにしている。
                    } else if (chipModel.Check(4) && chipModel.Check(32)) {
                        // A bed tile is blocked when both horizontal neighbors carry the wall flag
                        // 32.
                        MapChip right = map_.GetMapChipAt(floor, xi + 1, yi);
                        MapChip left = map_.GetMapChipAt(floor, xi - 1, yi);
                        if (right != null && right.GetModel(false).Check(32) && left != null && left.GetModel(false).Check(32)) {
                            node.cost_ = 5000;
                        }
                    }
                    // Nodes are stored row-major; with a width of 10, node (3, 2) sits at index 3
                    // + 2 * 10 = 23, which is the same formula GetNode uses.
                    nodes[xi + yi * w] = node;
                }
            }
            nodes_.Add(floor, nodes);
            // The array must already be in nodes_ here, because ConnectNeighbors finds nodes
            // through GetNode.
            ConnectNeighbors(floor);
        }

        /// <summary>
        /// 指定の階数のマップ用ノード配列を消す。
        /// </summary>
        /// <param name="floor">フロア</param>
        public void RemoveNodeArray(int floor) {
            // Removing a floor that was never added does nothing; routes already cached for the
            // floor remain.
            nodes_.Remove(floor);
        }

        /// <summary>
        /// 始点から終点までの経路情報取得
        /// </summary>
        /// <param name="floor">フロア</param>
        /// <param name="startX">開始X座標</param>
        /// <param name="startY">開始Y座標</param>
        /// <param name="goalX">終点X座標</param>
        /// <param name="goalY">終点Y座標</param>
        /// <returns>経路情報取得</returns>
        public Vector<Node> SearchRoute(int floor, int startX, int startY, int goalX, int goalY) {
            // Packs the route parameters into one key, three decimal digits a coordinate.
            long cacheKey = floor + startX * 100L + startY * 100000L + goalX * 100000000L + goalY * 100000000000L;
            // For example, floor 1, start (2, 3) and goal (4, 5) give 1 + 200 + 300000 + 400000000
            // + 500000000000 = 500400300201. A hit returns the stored list object itself.
            if (cache_.ContainsKey(cacheKey)) {
                return cache_[cacheKey];
            }
            // The result is read back through route_. When no path exists, _searchRoute returns
            // with route_ empty, so an empty list is cached and returned.
            _searchRoute(floor, startX, startY, goalX, goalY);
            // A*の経路探査では、同じ列にあるブロックは後に処理したブロックで上書きされるので
            // 中途半端なブロックに立ち寄る事や、起点の手前側にあるブロックに戻る事がある
            // それを修正する
            for (var i = 0; i < 2; ++i)
                for (int n = 0; n < route_.Size() - 2; n++) {
                    // Runs two passes. When nodes n, n+2 and n+3 share one column or one row, node
                    // n+1 is removed and the same n is checked again. For a straight run (0,0),
                    // (0,1), (0,2), (0,3) this removes (0,1); then n+3 is past the end, which
                    // leaves (0,0), (0,2), (0,3).
                    Node s = route_.ElementAt(n);
                    Node t = route_.ElementAt(n + 2);
                    if (s.xi_ == t.xi_ || s.yi_ == t.yi_) {
                        if (n + 3 < route_.Size()) {
                            Node u = route_.ElementAt(n + 3);
                            if (s.xi_ == u.xi_ && t.xi_ == u.xi_ ||
                                    s.yi_ == u.yi_ && t.yi_ == u.yi_) {
                                // The decrement offsets the loop's increment, so the shortened
                                // list is rechecked at the same position; Size() is read again on
                                // each test.
                                route_.RemoveElementAt(n + 1);
                                n--;
                            }
                        }
                    }
                }
            // 内部のルートをそのまま返さないように、コピーを返す。
            int size = route_.Size();
            Vector<Node> ret = new java.util.Vector<Node>(size);
            for (int i = 0; i < size; i++) {
                ret.Add(route_.ElementAt(i));
            }
            // The copy goes into the cache, so the smoothing step on a later search cannot change
            // a route already handed out.
            cache_.Add(cacheKey, ret);
            return ret;
        }

        /// <returns>経路情報を返す。</returns>
        private Vector<Node> _searchRoute(int floor, int startX, int startY, int goalX, int goalY) {
            // hasReachedTheGoal is set when an expanded node has the goal as a neighbour; the
            // route is then built at the top of the next iteration.
            bool hasReachedTheGoal = false;
            int count = 0;
            route_.RemoveAllElements();
            openList_.RemoveAllElements();
            closeList_.RemoveAllElements();
            // 初期条件設定(A*用の初期化。経路計算ごとに初期化する)
            Node[] nodes = nodes_[floor];
            // Every node on the floor is reset before each search, because g_, h_, parent_ and
            // hasDone_ are shared by all searches on this instance.
            foreach (Node node in nodes) {
                node.g_ = Node.COST_MAX;
                node.h_ = Node.COST_MAX;
                node.parent_ = null;
                node.hasDone_ = false;
            }
            Node start = GetNode(floor, startX, startY);
            Node goal = GetNode(floor, goalX, goalY);
            // When start equals goal, the result holds that same node twice, goal first and then
            // start.
            if (startX == goalX && startY == goalY) {
                route_.Add(goal);
                route_.Add(start);
                return route_;
            }

            start.parent_ = null;
            // リストに「始点」を入れる。
            start.CalculateCost(goal);
            // Nodes are never removed from openList_; hasDone_ marks a node as expanded, and the
            // selection loop skips such nodes.
            openList_.Add(start);

            while (!openList_.IsEmpty()) {
                // コストを含めた値をチェックし、一番低いものを求めている。
                current_ = null;
                // A linear scan picks the unexpanded node with the lowest g_ + h_. The strict <
                // keeps the earliest-added node on a tie.
                int mincost = int.MaxValue;
                for (int size = openList_.Size(), i = 0; i < size; ++i) {
                    Node n = openList_.ElementAt(i);
                    // 処理済みのノードの場合はスキップ
                    if (n.hasDone_) {
                        continue;
                    }
                    int n_total_cost = n.g_ + n.h_;
                    // 現在のコストを超えていたらスキップ
                    if (n_total_cost < mincost) {
                        mincost = n_total_cost;
                        current_ = n;
                    }
                }

                // 目的地に到着した。目的地からの流れを、経路取得の結果として返す。
                if (current_ == goal || hasReachedTheGoal) {
                    // Parents are followed from the goal, and start is added last, so the list
                    // runs from the goal back to the start.
                    for (Node it = goal; it.parent_ != null; ) {
                        route_.Add(it);
                        it = it.parent_;
                    }
                    route_.Add(start);
                    return route_;
                }

                // 未確定のノードがない
                if (current_ == null) {
                    // No unexpanded node is left, so the goal cannot be reached; null is returned
                    // and route_ stays empty.
                    Log.Info("[Astar._searchRoute] 未確定ノードがない start(" + startX + ", " + startY + "), goal(" + goalX + ", " + goalY + ")", null);
                    return null;
                }

                // 処理済みチェックをつけておく
                current_.hasDone_ = true;

                // 隣接チップを検索
                Node[] neighbors = current_.neighbors_;
                // Neighbours are visited in the order AddNeighbor stored them; the goal check
                // comes first and stops the scan as soon as the goal is found.
                foreach (Node n in neighbors) {
                    // 経路完成判定
                    if (n == goal) {
                        hasReachedTheGoal = true;
                        n.parent_ = current_;
                        break;
                    }
                    // 処理済みのノードの場合はスキップ
                    if (n.hasDone_) {
                        continue;
                    }
                    // Orthogonal neighbours are 1 apart, so moving out of a 5000-cost node gives a
                    // move cost of 5001. h_cost is the Manhattan distance from the neighbour to
                    // the goal.
                    int move_cost = JMath.Abs(n.xi_ - current_.xi_) + JMath.Abs(n.yi_ - current_.yi_) + current_.cost_;
                    int h_cost = JMath.Abs(n.xi_ - goal.xi_) + JMath.Abs(n.yi_ - goal.yi_);
                    int new_cost = current_.g_ + move_cost + h_cost;
                    // The candidate is compared with the neighbour's stored g_ + h_. On
                    // improvement the parent is reassigned and CalculateCost recomputes the node's
                    // costs against the goal.
                    if (new_cost < n.g_ + n.h_) {
                        n.parent_ = current_;
                        n.CalculateCost(goal);

                        // The IndexOf check keeps each node in openList_ at most once, even when
                        // its parent changes several times.
                        if (openList_.IndexOf(n) == -1) {
                            openList_.AddElement(n);
                        }
                    }
                }
                ++count;
            }
            return route_;
        }

        /// <summary>
        /// This scratch list is static and shared by all instances; AddNeighbor clears it before
        /// each use.
        /// </summary>
        private static Vector<Node> temp_ = new Vector<Node>();

        /// <summary>
        /// 指定の階数のノード配列のノード間結合を行なう。
        /// </summary>
        /// <param name="floor">フロア</param>
        private void ConnectNeighbors(int floor) {
            int w = map_.GetWidthNum(floor);
            int h = map_.GetHeightNum(floor);
            for (int yi = 0; yi < h; yi++) {
                for (int xi = 0; xi < w; xi++) {
                    AddNeighbor(floor, xi, yi);
                }
            }
            // Clearing after the last node leaves the static list holding no Node references.
            temp_.RemoveAllElements();
        }

        /// <summary>
        /// 指定の条件のノードを見つけて、指定の条件のノードと結合する。
        /// </summary>
        /// <param name="floor">該当フロア</param>
        /// <param name="nodeX">該当ノードのX座標</param>
        /// <param name="nodeY">該当ノードのY座標</param>
        private void AddNeighbor(int floor, int nodeX, int nodeY) {
            Node node = this.GetNode(floor, nodeX, nodeY);
            if (node == null) {
                return;
            }
            temp_.RemoveAllElements();
            MapChip[][] mapchips = map_.GetMapChips(floor);
            // Of the 3x3 block, the centre and four diagonal cells are skipped, so only (x±1, y)
            // and (x, y±1) can become neighbours.
            for (int yi = nodeY - 1; yi <= nodeY + 1; yi++) {
                for (int xi = nodeX - 1; xi <= nodeX + 1; xi++) {
                    if (xi == nodeX && yi == nodeY) continue;
                    if (xi == nodeX - 1 && yi == nodeY - 1) continue;
                    if (xi == nodeX + 1 && yi == nodeY - 1) continue;
                    if (xi == nodeX - 1 && yi == nodeY + 1) continue;
                    if (xi == nodeX + 1 && yi == nodeY + 1) continue;
                    Node neighbor = GetNode(floor, xi, yi);
                    if (neighbor == null) {
                        continue;
                    }
                    MapChip chip = mapchips[yi][xi];
                    // Empty chips are never linked, so no node can route into them.
                    if (chip.IsEmptyChip()) {
                        continue;
                    }
                    data.ChipModel nmodel = chip.GetModel();
                    // A neighbour is excluded when either model form carries flag 268435456. The
                    // flag is read from the neighbour's chip, so a flagged node still links
                    // outward even though no node links into it.
                    if (nmodel.Check(268435456)  ||
                            chip.GetModel(false).Check(268435456)) {
                        continue;
                    }
                    temp_.Add(neighbor);
                }
            }
            // Each node gets an array sized exactly to its accepted neighbours, between zero and
            // four.
            node.neighbors_ = new Node[temp_.Size()];
            temp_.CopyInto(node.neighbors_);
        }

        /// <summary>
        /// 指定の座標のノードを返す。
        /// </summary>
        /// <param name="floor">フロア</param>
        /// <param name="xi">該当ノードのX座標</param>
        /// <param name="yi">該当ノードのY座標</param>
        /// <returns>ノード</returns>
        public Node GetNode(int floor, int xi, int yi) {
            // Coordinates outside the floor return null; in-range coordinates need the floor's
            // array from AddNodeArray.
            if (xi < 0 || yi < 0 || xi >= map_.GetWidthNum(floor) || yi >= map_.GetHeightNum(floor)) {
                return null;
            }
            Node[] nodes = nodes_[floor];
            // Same row-major index as in AddNodeArray: xi + yi * width.
            return nodes[xi + yi * map_.GetWidthNum(floor)];
        }

        /// <summary>
        /// キャッシュのクリア
        /// </summary>
        public void ClearCache() {
            // This must be called for cached routes to reflect any change to node costs or links.
            cache_.Clear();
        }

    }

}
