/*
 * Drives one customer as a state machine advanced by Update. It picks a random facility, walks a
 * route consumed from its end, uses the facility for VISIT_FRAMES ticks, and repeats until visits_
 * reaches wish_ or nothing reachable remains. Then it walks to a random platform chip and waits
 * for a train. Trips across floors go one floor at a time: GoTo routes only to a stair or elevator
 * and stores the arrival floor and chip, and ChangeFloor replans from there. Visit passes money,
 * satisfaction, experience and level progress to the building, the game and the character.
 */
using java.io;
using java.util;
using bririlin.unity.util;
using data;
using main;

namespace game {
	/// <summary>
	/// 駅の中の人 (客). ホームで降り、Astar の道で施設を回り (利用料を払う)、ホームに戻って列車で帰る.
	/// x_, y_ はマップのピクセル位置 (チップ中心 = drawX_ + CHIP_W/2, drawY_ + CHIP_H/2).
	/// state_: 0 次を決める, 1 歩く, 2 施設を利用中, 3 エレベーター待ち, 4 エレベーターの中, 5 ホームで列車待ち, 6 帰った.
	/// flag: 8 名前のある客 (訪問者アイコンに出す), 16 VIP, 32768 描かない.
	/// </summary>
	public class Human {

		public const int FLAG_NAMED = 8;
		public const int FLAG_VIP = 16;
		public const int FLAG_HIDE = 32768;
		public const double SPEED = 1.5;
		public const int VISIT_FRAMES = 120;
		public const int WAIT_FRAMES = 1800;
		public const int HEIGHT = 32;

		public Map map_;
		public int id_;
		public int characterIndex_;
		public int floor_;
		public double x_;
		public double y_;
		public int dir_;
		public int state_;
		public int flag_;
		/// <summary>
		/// Chip where the human waits for an elevator or a train; -1 while walking home.
		/// </summary>
		public int queueXi_;
		public int queueYi_;
		public int frame_;
		/// <summary>
		/// Number of facility visits the human makes before heading home.
		/// </summary>
		public int wish_;
		public int visits_;
		public int satisfaction_;
		public Building target_;
		// 歩く道 (ゴール → ... → 次), ゴールで移る階 (-1 なし) とその位置
		Vector<Node> route_;
		int nextFloor_ = -1;
		int nextXi_;
		int nextYi_;
		Elevator elevator_;

		public Human(Map map) {
			map_ = map;
		}

		public void Init(int id, int charaIndex, MapChip chip) {
			id_ = id;
			characterIndex_ = charaIndex;
			Character chara = GetCharacter();
			// Only type 1 characters are named, and only they can become VIP, when
			// AppData.Random(100) returns 0.
			if (chara.type_ == 1) {
				BitOn(FLAG_NAMED);
			}
			if (chara.type_ == 1 && AppData.Random(100) == 0) {
				BitOn(FLAG_VIP);
			}
			wish_ = 1 + AppData.Random(3);
			PutOn(chip);
			// Init needs the map from the constructor and plans the first trip at once.
			GoToNextFacility(chip, null);
		}

		public Character GetCharacter() {
			return AppData.GetInstance().characters_[characterIndex_];
		}

		public int GetHeight() {
			return HEIGHT;
		}

		public bool Check(int flag) {
			return (flag_ & flag) != 0;
		}

		public void BitOn(int flag) {
			flag_ |= flag;
		}

		public void BitOff(int flag) {
			flag_ &= ~flag;
		}

		public bool IsVip() {
			return Check(FLAG_VIP);
		}

		public bool IsLeft() {
			return state_ == 6;
		}

		public void ChangeState(int state) {
			state_ = state;
			frame_ = 0;
		}

		public void ClearScript() {
			route_ = null;
			nextFloor_ = -1;
			if (target_ != null) {
				// Leaving the target's visitor set keeps that building's current visitor list
				// accurate whenever plans change.
				target_.RemoveVisitor(id_);
			}
			target_ = null;
		}

		public MapChip GetChip() {
			return map_.GetMapChip(floor_, x_, y_);
		}

		void PutOn(MapChip chip) {
			floor_ = chip.floor_;
			x_ = chip.drawX_ + Map.CHIP_W / 2;
			y_ = chip.drawY_ + Map.CHIP_H / 2;
		}

		/// <summary>次に行く施設を選んで道を決める. なければ (または満足したら) ホームへ帰る.</summary>
		public void GoToNextFacility(MapChip from, Building exclude) {
			ClearScript();
			// With no chip to start from, the human leaves at once.
			if (from == null) {
				ChangeState(6);
				return;
			}
			Vector<Building> cands = new Vector<Building>();
			if (visits_ < wish_) {
				foreach (Building b in map_.facilities_) {
					// Skips the excluded facility; stockless facilities are always candidates,
					// stocked ones only while stock remains.
					if (b != exclude && !b.IsConstructing() && (b.GetStockMax() <= 0 || b.GetStock() > 0)) {
						cands.Add(b);
					}
				}
			}
			if (cands.Size() > 0) {
				target_ = cands.ElementAt(AppData.Random(cands.Size()));
				if (GoTo(from, target_.mapchip_)) {
					ChangeState(1);
					return;
				}
				// If the chosen facility is unreachable, the human heads home instead of trying
				// another one.
				target_ = null;
			}
			GoHome(from);
		}

		void GoHome(MapChip from) {
			Vector<Platform> list = new Vector<Platform>();
			foreach (Platform p in map_.platforms_) {
				if (p.Route != -1) {
					list.Add(p);
				}
			}
			if (list.Size() > 0) {
				Platform p = list.ElementAt(AppData.Random(list.Size()));
				// Max(..., 1) makes a zero-size rectangle yield its origin chip.
				MapChip goal = map_.GetMapChipAt(p.floor_, p.rect_.x + AppData.Random(System.Math.Max(p.rect_.width, 1)), p.rect_.y + AppData.Random(System.Math.Max(p.rect_.height, 1)));
				if (goal != null && GoTo(from, goal)) {
					// -1 marks a walk home; Arrive overwrites it with the actual waiting chip.
					queueXi_ = -1;
					ChangeState(1);
					return;
				}
			}
			ChangeState(6);
		}

		/// <summary>goal までの道. 階が違えば、まず階段かエレベーターへ向かう.</summary>
		bool GoTo(MapChip from, MapChip goal) {
			MapChip step = goal;
			nextFloor_ = -1;
			elevator_ = null;
			// For another floor, the route ends at the first elevator building on this floor whose
			// shaft also exists on the next floor in the travel direction, or else at a stair.
			// nextXi_ and nextYi_ hold where the human appears on the next floor.
			if (goal.floor_ != from.floor_) {
				int up = goal.floor_ > from.floor_ ? 1 : -1;
				step = null;
				foreach (Building b in map_.buildings_) {
					if (b.elevator_ != null && b.mapchip_.floor_ == from.floor_ && map_.GetElevator(from.floor_ + up, b.mapchip_.xi_, b.mapchip_.yi_) != null) {
						step = b.mapchip_;
						elevator_ = b.elevator_;
						nextXi_ = step.xi_;
						nextYi_ = step.yi_;
						break;
					}
				}
				if (step == null) {
					foreach (Stair s in map_.stairs_) {
						// Going up enters at the stair's lower end and comes out at the stair's
						// position; going down is the reverse. A missing chip on the way down lets
						// the loop try the next stair.
						if (up > 0 && s.downStairEndChip_.floor_ == from.floor_) {
							step = s.downStairEndChip_;
							nextXi_ = s.xi_;
							nextYi_ = s.yi_;
							break;
						} else if (up < 0 && s.floor_ == from.floor_) {
							step = map_.GetMapChipAt(s.floor_, s.xi_, s.yi_);
							nextXi_ = s.downStairEndChip_.xi_;
							nextYi_ = s.downStairEndChip_.yi_;
							if (step != null) {
								break;
							}
						}
					}
				}
				if (step == null) {
					return false;
				}
				nextFloor_ = from.floor_ + up;
			}
			if (map_.astar_ == null) {
				return false;
			}
			Vector<Node> r = map_.astar_.SearchRoute(from.floor_, from.xi_, from.yi_, step.xi_, step.yi_);
			// An empty route is accepted only when the human already stands on the step chip.
			if (r == null || (r.Size() == 0 && (from.xi_ != step.xi_ || from.yi_ != step.yi_))) {
				return false;
			}
			// The search result is copied, so Walk can pop from it freely.
			route_ = new Vector<Node>();
			route_.AddRange(r);
			return true;
		}

		public void Update() {
			frame_++;
			switch (state_) {
			case 0:
				// GetChip may return null here, which ends in state 6 through GoToNextFacility.
				GoToNextFacility(GetChip(), null);
				break;
			case 1:
				Walk();
				break;
			case 2:
				if (frame_ >= VISIT_FRAMES) {
					Building b = target_;
					visits_++;
					// Replans from the facility's root chip and excludes that facility, so it is
					// never picked twice in a row.
					GoToNextFacility(map_.GetMapChipAt(b.mapchip_.floor_, b.mapchip_.xi_, b.mapchip_.yi_), b);
				}
				break;
			case 3:
				if (elevator_ == null) {
					ChangeState(0);
				} else if (elevator_.IsOpen(floor_)) {
					elevator_.AddHuman(this);
					BitOn(FLAG_HIDE);
					ChangeState(4);
					elevator_.OnRequest(nextFloor_);
				}
				break;
			case 4:
				if (elevator_ == null) {
					BitOff(FLAG_HIDE);
					ChangeState(0);
				} else if (elevator_.IsOpen(nextFloor_)) {
					elevator_.RemoveHuman(this);
					BitOff(FLAG_HIDE);
					ChangeFloor();
				}
				break;
			case 5:
				TrainSet t = null;
				foreach (Platform p in map_.platforms_) {
					// Without a break, the last matching platform decides which train is checked.
					if (p.floor_ == floor_ && p.rect_.Contains(queueXi_, queueYi_)) {
						t = TrainManager.GetInstance().SearchTrainSet(p.platformNo_);
					}
				}
				// The human also leaves after WAIT_FRAMES ticks without boarding.
				if ((t != null && t.Board(1) > 0) || frame_ >= WAIT_FRAMES) {
					ChangeState(6);
				}
				break;
			}
		}

		void Walk() {
			if (route_ == null) {
				ChangeState(0);
				return;
			}
			if (route_.Size() == 0) {
				Arrive();
				return;
			}
			// The last element is the next chip to reach; nodes are looked up on the current
			// floor.
			Node n = route_.LastElement();
			MapChip c = map_.GetMapChipAt(floor_, n.xi_, n.yi_);
			if (c == null) {
				ChangeState(0);
				return;
			}
			double tx = c.drawX_ + Map.CHIP_W / 2, ty = c.drawY_ + Map.CHIP_H / 2;
			double dx = tx - x_, dy = ty - y_, d = System.Math.Sqrt(dx * dx + dy * dy);
			double speed = SPEED * (AppData.GetInstance().game_.IsFever() ? 2 : 1);
			// Within one step, the human snaps to the chip centre and pops the node; otherwise it
			// moves speed pixels along the unit vector. For dx 3, dy 4 and speed 1.5 it moves 0.9
			// and 1.2. Fever doubles the speed, and dir_ changes only on non-snapping moves.
			if (d <= speed) {
				x_ = tx;
				y_ = ty;
				route_.RemoveElementAt(route_.Size() - 1);
			} else {
				x_ += dx * speed / d;
				y_ += dy * speed / d;
				dir_ = dx >= 0 ? (dy >= 0 ? 6 : 5) : (dy >= 0 ? 7 : 8);
			}
		}

		void ChangeFloor() {
			MapChip c = map_.GetMapChipAt(nextFloor_, nextXi_, nextYi_);
			nextFloor_ = -1;
			elevator_ = null;
			if (c == null) {
				ChangeState(6);
				return;
			}
			PutOn(c);
			// 目的地へもう一度
			if (target_ != null) {
				if (GoTo(c, target_.mapchip_)) {
					ChangeState(1);
					return;
				}
				target_ = null;
			}
			// If the target is unreachable from the new floor, another facility is chosen, without
			// excluding the old one.
			GoToNextFacility(c, null);
		}

		void Arrive() {
			route_ = null;
			// A pending floor change comes first: for an elevator, the human calls the car to this
			// floor and waits in state 3; a stair switches floors immediately.
			if (nextFloor_ >= 0) {
				if (elevator_ != null) {
					MapChip c = GetChip();
					queueXi_ = c == null ? 0 : c.xi_;
					queueYi_ = c == null ? 0 : c.yi_;
					elevator_.OnRequest(floor_);
					ChangeState(3);
				} else {
					ChangeFloor();
				}
				return;
			}
			if (target_ != null) {
				Visit(target_);
				return;
			}
			// Arriving with no target means the platform was reached, so this chip becomes the
			// queue position.
			MapChip chip = GetChip();
			queueXi_ = chip == null ? 0 : chip.xi_;
			queueYi_ = chip == null ? 0 : chip.yi_;
			ChangeState(5);
		}

		/// <summary>施設を使う: 在庫を一つ減らし、利用料 (円) を施設のゲージに払い、満足度と経験値が入る. レベルの条件のキャラなら施設のレベルアップに近づく.</summary>
		void Visit(Building b) {
			AppData apdat = AppData.GetInstance();
			if (b.GetStockMax() > 0) {
				// An empty facility still counts as a visit, and the human moves on, excluding it.
				if (b.GetStock() <= 0) {
					visits_++;
					GoToNextFacility(GetChip(), b);
					return;
				}
				b.SubStock(1);
			}
			b.AddVisitor(id_);
			ChipModel model = b.model_;
			// Only the character given by levelTermChara_ counts down the model's remaining uses
			// before a level-up.
			if (model.levelTermChara_ == characterIndex_ && model.level_ < model.levelMax_ && --model.remainingUseCountToLevelUp_ <= 0) {
				b.LevelUp();
			}
			int charge = b.GetCharge();
			// Fever doubles what the building earns, while the gauge check below uses the
			// undoubled charge.
			b.AddReward(charge * (apdat.game_.IsFever() ? 2 : 1));
			// 利用はフィーバーのゲージもためる (お金の入りと同じ 1%)
			if (charge > 0 && !apdat.game_.IsFever()) {
				apdat.game_.AddFeverGaugeByPercentage(1);
			}
			int q = b.GetQuality(true);
			satisfaction_ += q;
			apdat.game_.AddSatisfaction(q);
			Character chara = GetCharacter();
			// Only named characters below max level gain experience, with at most one level-up per
			// visit.
			if (chara.type_ == 1 && !chara.IsMaxLevel()) {
				chara.exp_ += chara.GetSatisfactionToExp();
				if (chara.exp_ >= chara.GetLevelExp()) {
					chara.LevelUp(true, false);
				}
			}
			ChangeState(2);
		}

		public void Serialize(OutputStream os) {
			StreamUtil.WriteInt(os, id_);
			StreamUtil.WriteInt(os, characterIndex_);
			StreamUtil.WriteInt(os, floor_);
			// Positions are saved in hundredths and truncated: 123.456 is written as 12345 and
			// read back as 123.45.
			StreamUtil.WriteInt(os, (int)(x_ * 100));
			StreamUtil.WriteInt(os, (int)(y_ * 100));
			StreamUtil.WriteInt(os, dir_);
			StreamUtil.WriteInt(os, state_);
			StreamUtil.WriteInt(os, flag_);
			StreamUtil.WriteInt(os, queueXi_);
			StreamUtil.WriteInt(os, queueYi_);
			StreamUtil.WriteInt(os, wish_);
			StreamUtil.WriteInt(os, visits_);
			StreamUtil.WriteInt(os, satisfaction_);
			// The target is saved by its root chip position and found again on load through that
			// chip's building_.
			MapChip t = target_ == null ? null : target_.mapchip_;
			StreamUtil.WriteInt(os, t == null ? -1 : t.floor_);
			StreamUtil.WriteInt(os, t == null ? 0 : t.xi_);
			StreamUtil.WriteInt(os, t == null ? 0 : t.yi_);
			StreamUtil.WriteInt(os, nextFloor_);
			StreamUtil.WriteInt(os, nextXi_);
			StreamUtil.WriteInt(os, nextYi_);
		}

		/// <summary>道は保存しないので、歩いていた人は次の Update で道を探し直す.</summary>
		public void Deserialize(InputStream s) {
			id_ = StreamUtil.ReadInt(s);
			characterIndex_ = StreamUtil.ReadInt(s);
			floor_ = StreamUtil.ReadInt(s);
			x_ = StreamUtil.ReadInt(s) / 100.0;
			y_ = StreamUtil.ReadInt(s) / 100.0;
			dir_ = StreamUtil.ReadInt(s);
			state_ = StreamUtil.ReadInt(s);
			flag_ = StreamUtil.ReadInt(s);
			queueXi_ = StreamUtil.ReadInt(s);
			queueYi_ = StreamUtil.ReadInt(s);
			wish_ = StreamUtil.ReadInt(s);
			visits_ = StreamUtil.ReadInt(s);
			satisfaction_ = StreamUtil.ReadInt(s);
			int tf = StreamUtil.ReadInt(s), tx = StreamUtil.ReadInt(s), ty = StreamUtil.ReadInt(s);
			MapChip tc = tf < 0 ? null : map_.GetMapChipAt(tf, tx, ty);
			target_ = tc == null ? null : tc.building_;
			nextFloor_ = StreamUtil.ReadInt(s);
			nextXi_ = StreamUtil.ReadInt(s);
			nextYi_ = StreamUtil.ReadInt(s);
			// The elevator is found again from the queue chip while waiting, or from the current
			// chip while riding, through the parent chip; if none is found, Update falls back to
			// planning.
			if (state_ == 3 || state_ == 4) {
				MapChip c = state_ == 3 ? map_.GetMapChipAt(floor_, queueXi_, queueYi_) : GetChip();
				c = c == null ? null : c.GetParent();
				elevator_ = c == null ? null : map_.GetElevator(c.floor_, c.xi_, c.yi_);
			}
			if (state_ == 1) {
				state_ = 0;
			} else if (state_ == 2 && target_ == null) {
				state_ = 0;
			}
		}
	}
}
