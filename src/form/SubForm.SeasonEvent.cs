/*
 * Runs the init, update and draw handlers for several SubForm screen types: a two-tile shop
 * picker, a platform picker, a ranking reward panel, a ranking of other stations' profits,
 * season-event reservation, a season-event arrival animation, a hand-off to MyLobi, a
 * town-development result card, a cost payment with coin fallback, and two loading screens. Each
 * screen keeps its state in the shared SubForm fields (value1_ to value4_, ary1_, array1_,
 * array2_, frame_, processStep_), which its Create method or Init fills. Update methods return the
 * result of Pop() or Push() when they leave or stack a screen, and true otherwise. Draw methods
 * only read that state and register touch areas.
 */
using ext.util;
using main;
using bririlin.unity.graph;
using bririlin.unity.ui;


namespace form {
	//####################################################################
	public partial class SubForm : MyFormBase, java.lang.JRunnable {

		/// <summary>
		/// Draws two 100x100 tiles 104 pixels apart and registers each as a touch area with code
		/// 131072 | i, the same row encoding the scroll lists in this class use.
		/// </summary>
		private void DrawShopSelect(Graphics g) {
			DrawWindow(g, "ショップへいく", 1);

			int x = 13;
			int y = 35;

			for(int i = 0; i < 2; i++) {
				int tx = x + i * 104;
				int ty = y;

				// Until event 207 has been executed, tile 0 is a text box with placeholder text
				// and no icon or character. Tile 1 is always drawn in full, and the touch area
				// below is added for both tiles either way.
				if(i == 0 && !apdat_.IsExecutedEvent(207)) {
					Lib.DrawTextBox(g, "？？？？", AppData.ColorWhite,
							tx, ty, 100, 100, new int[] {
						Color(0x87, 0x87, 0x87, 0xff),
						Color(0xff, 0xff, 0xff, 0xff),
						Color(0x8b, 0x8a, 0x92, 0xff),
					});
				} else {
					// Both tiles share the same top gradient colours. The lower pair comes from
					// SHOP_SELECT_GRADE_COLORS, indexed by tile.
					Lib.FillGradationRect3(g,
							tx, ty, 100, 100,
							Color(0x87, 0x87, 0x87, 0xff),
							Color(0xff, 0xff, 0xff, 0xff),
							SHOP_SELECT_GRADE_COLORS[i][0], SHOP_SELECT_GRADE_COLORS[i][1]);

					g.SetColor(AppData.ColorWhite);
					g.DrawStringBold(SHOP_SELECT_MENU_NAMES[i], tx + 50, ty + 11, AppData.ColorBlack, 2);

					if(i == 0) {
						DrawItemIcon(g, apdat_.itemData_[0], tx + 35, ty + 35, false, false, false, false);
					} else if(i == 1) {
						DrawCoinOnStand(g, tx + 50, ty + 51);
					}
					// The character's x grows by 69 per tile (tx+15 for tile 0, tx+84 for tile 1),
					// and the pose argument is 1+i.
					apdat_.DrawHuman(g, tx + 15 + i * 69, ty + 97, 1 + i, loopCounter_, SHOP_SELECT_CHARAS[i]);
				}
				surface.GameView.AddTouch(g, 3, tx, ty, 100, 100, 131072 | i);
			}

			// At most one sale banner is shown. The check for 1 wins over 3 when both are active,
			// and the banner sits just below the window at winH_+1.
			if(apdat_.IsCostSale(1)) {
				DrawSaleBox(g, "アイテムショップでセール中！", 4, winH_ + 1);
			} else if(apdat_.IsCostSale(3)) {
				DrawSaleBox(g, "コインショップでセール中！", 4, winH_ + 1);
			}
		}

		//####################################################################

		private void InitPlatformSelect() {
			// Keeps platforms whose Route is not -1, in map order. From here on, ary1_ indices,
			// scroll-list rows, select_ and the trainSets array all refer to the same platform.
			ary1_ = new java.util.Vector();
			foreach(game.Platform pl in apdat_.map_.platforms_) {
				if(pl.Route == -1) continue;

				ary1_.Add(pl);
			}
			// Looks up the train set of each listed platform so that
			// MakeTrainSetUpperUnderAffinities can build array1_ in the same row order.
			game.TrainSet[] trainSets = new game.TrainSet[ary1_.Size()];
			for(int i = 0; i < trainSets.Length; i++) {
				game.Platform pl = ary1_.ElementAt(i) as game.Platform;
				trainSets[i] = game.TrainManager.GetInstance().SearchTrainSet(pl.platformNo_);
			}

			array1_ = MakeTrainSetUpperUnderAffinities(trainSets);

			int num = ary1_.Size();
			// One element per platform, each 220x60, with the list area limited to 199 pixels
			// high. DrawTrainPlaceListBoxRender draws each row.
			scrollList_ = new ext.util.ScrollList(1, 3, num, num, 60, 1, 131072, 0, true
					).SetElementSize(220, 60
					).SetScrollBarOffset(2
					).SetListAreaHeightMax(199
			);
			ScrollListElementRender = DrawTrainPlaceListBoxRender;

			// Fires event 106 every time the picker is initialised.
			apdat_.ExecEvent(106, null, "", -1);
		}
		/// <summary>
		/// FIRE hands the chosen platform's platformNo_ back through Pop(int). Soft label 3 closes
		/// with a plain Pop() that carries no value. select_ is moved by scrollList_.Update and
		/// indexes ary1_.
		/// </summary>
		private bool UpdatePlatformSelect() {
			scrollList_.Update(true);
			if(canvas_.CheckKeyPulse(MyKey.FIRE)) {
				game.Platform pl = ary1_.ElementAt(select_) as game.Platform;
				return Pop(pl.platformNo_);
			}
			if(apdat_.IsPushSoftLabel(3)) {
				return Pop();
			}

			return true;
		}
		private void DrawPlatformSelect(Graphics g) {
			int x;
			int y;
			DrawWindow(g, "番線の選択", 0);

			x = 5;
			y = 29;
			DrawScrollList(g, x, y);

			x = 18;
			y = 242;
			apdat_.DrawFukidashi(g, "何番線に設定しましょう", Color(0x75, 0x74, 0x74, 0xff),
					x, y, 202, 19, 158, 34, false, 0);
			apdat_.DrawChara(g, x + 166, y + 41, 39, loopCounter_, 28, 100);
		}

		//####################################################################

		public static SubForm CreateRankingBonus(int rank, data.RankingData rankingData) {
			// value1_ holds the rank, and rank 1 later unlocks the map's bonus car. ranking_
			// supplies the reward amounts.
			return new SubForm(TYPE_RANKING_BONUS){
				value1_ = rank, ranking_ = rankingData
			};
		}
		private void InitRankingBonus() {
			// Without ranking data the form pops at once and Update never sees a null ranking_.
			if(ranking_ == null) {
				Pop();
				return;
			}
			// value2_ starts at 37 and becomes 42 once the rows have slid in. DrawRankingBonus
			// uses it both as the character animation base and as the finished flag.
			value2_ = 37;
			// Each row is {type, amount}. Type 2 goes to AddCoin, 0 to AddMoney, 3 to AddPoint,
			// and 1 is an item id that gains one stock. UpdateRankingBonus reads the same codes.
			doubleArray_ = new int[][] {
				new int[] { 2, ranking_.coin_ },
				new int[] { 0, ranking_.prize_ },
				new int[] { 3, ranking_.point_ },
				new int[] { 1, ranking_.items_[0] },
				new int[] { 1, ranking_.items_[1] },
				new int[] { 1, ranking_.items_[2] },
			};
			jingle_ = 7;
		}
		private bool UpdateRankingBonus() {
			// Rows start 5 frames apart. With six rows, animeTime = (6+1)*5+10 = 45 frames, after
			// which frame_ is pinned at 45 so the draw code keeps the final layout.
			int animeTime = (doubleArray_.Length+1)*5+10;
			frame_++;
			if(frame_ < animeTime) {
				return true;
			}
			frame_ = animeTime;
			// The switch happens only once. Resetting loopCounter_ restarts the character
			// animation for the new base value.
			if(value2_ != 42) {
				value2_ = 42;
				loopCounter_ = 0;
			}
			// Rewards are granted only on a confirm after the animation, and every row is applied
			// in one pass.
			if(canvas_.CheckKeyPulse(MyKey.FIRE)) {
				foreach(int[] a in doubleArray_) {
					int type = a[0];
					int number = a[1];
					if(type == 2) {
						apdat_.AddCoin(number);
					} else if(type == 0) {
						apdat_.AddMoney(number, false);
					} else if(type == 3) {
						apdat_.AddPoint(number, false);
					} else if(type == 1) {
						data.ItemData item = apdat_.itemData_[number];
						item.AddStock(1);
					}
				}

				data.MapData mapData = apdat_.map_.GetMapData();
				// Only rank 1 earns the map's bonus car, and rankingBonusGotten_ limits it to once
				// per map. A car model still in state 0 moves to state 1 before the get-event
				// screen is pushed.
				if(value1_ == 1 && !mapData.rankingBonusGotten_) {
					mapData.rankingBonusGotten_ = true;
					data.CarModel model = apdat_.carModels_[mapData.rankingBonusCar_];
					if(model.state_ == 0) {
						model.ChangeState(1);
					}
					Push(MakeGetEvent(3, mapData.rankingBonusCar_, 3, false));
				}

				return Pop();
			}
			return true;
		}
		private void DrawRankingBonus(Graphics g) {
			// Draws a 220x227 panel centred on screen. The title band at y=-18 sits above the
			// panel's top edge.
			AppData.SetOffsetPosCenter(g, 220, 227);
			Lib.FillGradationRect3(g, 0, 0, 220, 227,
					Color(255, 0xf7, 0xdc, 0xff), Color(104, 0x55, 45, 0xff),
					Color(0xff, 0xe2, 0x8c, 0xff), Color(0xbd, 0x9b, 53, 0xff));

			int x = 9;
			int y = -18;
			Lib.FillBox(g, x, y, 202, 26, new int[] { Color(0x9f, 0x8a, 0x47, 0xff), AppData.ColorWhite,
					Color(0x9f, 0x8a, 0x47, 0xff),
			});
			g.SetColor(AppData.ColorWhite);
			g.DrawString(LT("", value1_), x + 50, y + 7, 4);
			g.DrawString("ランクインボーナス", x + 116, y + 7, 2);

			g.PushFont(10);
			g.ClipRect(2, 11, 216, 202, true);
			// Row i runs 5*i frames behind row 0 through t = frame_-5*i. Its x offset eases from
			// 169 toward 0, and the extra sprite appears once t exceeds 11. At frame_ = 20, row 2
			// has t = 10, so it has no sprite yet.
			for(int i = 0; i < doubleArray_.Length; i++) {
				int t = frame_-5*i;
				int move = Graph.Easing(169, 0, 10, t, 80);
				int tx = 49+move;
				int ty = 11+i*32;
				int[] value = doubleArray_[i];
				int type = value[0];
				int number = value[1];
				DrawRankingBonusBox(g, tx, ty, type, number);
				if(t > 11) {
					apdat_.resCom_.DrawSeb(g, tx-47, ty+5, 124);
				}
			}
			g.PopClip();
			g.PopFont();

			// The left pair uses value2_+1 and the right pair value2_+2, so both pairs change
			// animation when value2_ goes from 37 to 42.
			apdat_.DrawChara(g, 14, 223, value2_+1, loopCounter_, 37, 100);
			apdat_.DrawChara(g, 33, 223, value2_+1, loopCounter_, 34, 100);
			apdat_.DrawChara(g, 186, 223, value2_+2, loopCounter_, 38, 100);
			apdat_.DrawChara(g, 205, 223, value2_+2, loopCounter_, 28, 100);

			// The closing line and the full-screen touch appear only once value2_ is 42, the same
			// point from which FIRE grants the rewards.
			if(value2_ == 42) {
				g.SetColor(AppData.ColorWhite);
				g.DrawString("来年もがんばりましょう", 110, 207, 2);
				surface.GameView.AddTouch(2);
			}
		}

		//####################################################################

		private void InitStationProfits() {
			// Collects the ids of every map except the current one. The comparator returns b minus
			// a, which sorts them by GetMapLastProfits from highest to lowest.
			ary1_ = new java.util.Vector();
			foreach(data.MapData map in apdat_.mapList_) {
				if(map.id_ == apdat_.map_.GetMapData().id_) continue;

				ary1_.Add(map.id_);
			}
			ary1_.List.Sort(delegate(object a, object b) {
				return apdat_.GetMapLastProfits((int)b)
					 - apdat_.GetMapLastProfits((int)a);
			});

			int num = ary1_.Size();
			// Elements are 200x44, the list area is capped at 190 pixels, and
			// StationProfitsListRender draws each row.
			scrollList_ = new ext.util.ScrollList(1, 5, num, num,
					44, 1, 131072, 0, true
					).SetElementSize(200, 44
					).SetListAreaHeightMax(190
					).SetScrollBarOffset(7
			);
			ScrollListElementRender = StationProfitsListRender;
		}
		private bool UpdateStationProfits() {
			scrollList_.Update(true);
			if(apdat_.IsPushSoftLabel(3)) {
				return Pop();
			}
			return true;
		}
		private void DrawStationProfits(Graphics g) {
			DrawWindow(g, "他の駅の売上", 1);

			DrawScrollList(g, 18, 29);

			// Japanese uses a 12-point font at y 223. Other languages use 9 points, 10 pixels
			// further left and 2 pixels lower.
			g.PushFont(MyFormBase.Jp() ? 12 : 9);
			g.SetColor(AppData.ColorBlack);
			g.DrawString("他の駅を開発すると売上UP!", winW_/2+(MyFormBase.Jp() ? 0 : -10), MyFormBase.Jp() ? 223 : 225,
					2);
			g.PopFont();

			// The clip keeps only a 25x18 window of the character, which is drawn lower at y 246.
			g.ClipRect(203, 220, 25, 18, true);
			apdat_.DrawChara(g, 213, 246, 39, loopCounter_, 28, 100);
			g.PopClip();
		}

		//####################################################################

		private void InitSeasonEventSelect() {
			// Keeps only events whose month_+1 maps to the season stored in save_.ints[9].
			ary1_ = new java.util.Vector();
			foreach(data.SeasonEventData season in apdat_.seasonEventData_) {
				if(apdat_.GetSeason(season.month_+1) != apdat_.save_.ints[9]) continue;
				ary1_.Add(season);
			}

			// array1_ holds one flag per row, with 0 meaning marked to run and 1 meaning off, so
			// all rows start off. array2_ holds per-row animation counters that start at their cap
			// of 5.
			array1_ = Lib.CreateArray<int>(ary1_.Size(), 1);
			array2_ = Lib.CreateArray<int>(ary1_.Size(), 5);

			// value1_ is a countdown shown on the skip button. While bool1_ is true it drops by
			// one every 20 loopCounter_ ticks, and going below 0 closes the form: from 20 that
			// takes 21 steps, or 420 ticks. Any FIRE clears bool1_ and stops it.
			value1_ = 20;
			bool1_ = true;
		}
		private bool UpdateSeasonEventSelect() {
			if(canvas_.CheckKeyPulse(MyKey.FIRE)) {
				bool1_ = false;
				data.SeasonEventData season = ary1_.ElementAt(select_) as data.SeasonEventData;
				// Events still in state_ 0 cannot be toggled, but the FIRE has already stopped the
				// countdown.
				if(season.state_ == 0) {
					return true;
				}
				if(array1_[select_] == 1) {
					array1_[select_] = 0;
				} else {
					array1_[select_] = 1;
				}
				// Setting the counter to 0 replays that row's toggle animation, which the loop at
				// the end of the method brings back to 5.
				array2_[select_] = 0;
			} else if(canvas_.CheckKeyPulse(33554432)) {
				apdat_.ExecEvent(115, null, "", -1);
				return Pop();
			} else if(canvas_.CheckKeyPulse(67108864)) {
				game.SeasonEventManager mgr = game.SeasonEventManager.GetInstance();
				long[] costs = new long[3];
				for(int i = 0; i < array1_.Length; i++) {
					if(array1_[i] == 0) {
						data.SeasonEventData season = ary1_.ElementAt(i) as data.SeasonEventData;
						costs[season.costType_] += mgr.GetCost(season);
						if(!apdat_.CheckCost(costs[season.costType_], season.costType_)) {
							apdat_.ExecNotEnoughEvent(season.costType_);
							return true;
						}
					}
				}
				// The second pass pays for and reserves each marked event. cnt selects event 103
				// with the count as its text, or event 115 when nothing was marked.
				int cnt = 0;
				for(int i = 0; i < array1_.Length; i++) {
					if(array1_[i] == 0) {
						data.SeasonEventData season = ary1_.ElementAt(i) as data.SeasonEventData;
						apdat_.PayCost(mgr.GetCost(season), season.costType_);
						game.SeasonEventManager.GetInstance().ReserveSeasonEvent(season.id_);
						cnt++;
					}
				}
				if(cnt == 0) {
					apdat_.ExecEvent(115, null, "", -1);
				} else {
					apdat_.ExecEvent(103, null, "" + cnt, -1);
				}
				return Pop();
			}
			if(bool1_ && loopCounter_%20 == 0) {
				value1_--;
				if(value1_ < 0) {
					return Pop();
				}
			}

			// Every row counter rises by one per update and stays at 5.
			for(int i = 0; i < array2_.Length; i++) {
				array2_[i]++;
				if(array2_[i] > 5) {
					array2_[i] = 5;
				}
			}
			return true;
		}
		private void DrawSeasonEventSelect(Graphics g) {
			DrawWindow(g, "季節イベント", 0);

			apdat_.resGame2_.DrawSeb(g, (winW_-178)/2, 27, 17, apdat_.save_.ints[9]);

			// The description box always shows the row under select_.
			data.SeasonEventData season = ary1_.ElementAt(select_) as data.SeasonEventData;

			int x = (winW_-DialogBoxWidth)/2;
			int y = 31;

			Lib.FillBox(g, x, y, DialogBoxWidth, 63, new int[] {
					Color(0x77, 0x77, 0x77, 0xff),
					Color(0xff, 0xff, 0xff, 0xc0),
			});
			g.PushFont(10);
			g.SetColor(97, 97, 97);
			if(season.state_ == 0) {
				g.DrawString("まだ発見されていません…", x+107, y+31,
						34);
			} else {
				g.DrawString("説明", x+107, y+(MyFormBase.Jp() ? 6 : 3), 2);
				bririlin.unity.ui.TextLayout.Draw(g, season.explain_, x+(MyFormBase.Jp() ? 0 : 25), y+(MyFormBase.Jp() ? 16 : 8),
						DialogBoxWidth+(MyFormBase.Jp() ? 0 : -50), 63-(MyFormBase.Jp() ? 16 : 6),
						Color(97, 97, 97, 0xff),
						4, 34);
			}
			g.PopFont();

			apdat_.DrawChara(g, x+(MyFormBase.Jp() ? 198 : 200), y+61, 39, loopCounter_, 28, 100);

			x = (winW_-DialogBoxWidth)/2;
			y = 104;

			// The white box is 116 pixels high and rows are 38 pixels apart, so three rows fit
			// inside it.
			Lib.FillBox(g, x, y, DialogBoxWidth, 116, AppData.ColorWhite);

			for(int i = 0; i < ary1_.Size(); i++) {
				int tx = x+1;
				int ty = y+1+i*38;
				DrawSeasonEventSelectListBox(g, tx, ty, i);
			}

			g.SetColor(AppData.ColorBlack);
			// The total counts the zeros in array1_, that is, the events marked to run.
			g.DrawString(LT("合計 <0>つ実施", Lib.Count(array1_, 0, 0, -1)), 15, 221);

			// While the countdown runs, the left button shows the remaining count; after that it
			// shows the skip label. The two buttons carry touch codes 65561 and 65562.
			string skipLabel = bool1_ ? LT("", value1_) : "スキップ";
			DrawButton2(g, skipLabel, 14, 242, 85, Color(0x4d, 0x4d, 0x4d, 0xff), 5, 65561,
					bririlin.unity.surface.TouchOption.Create().Margin(10, 10, 10, 10));
			DrawButton2(g, "決定", 126, 242, 85, AppData.ColorBlack, 5, 65562,
					bririlin.unity.surface.TouchOption.Create().Margin(10, 10, 10, 10));
		}

		//####################################################################

		public static SubForm CreateSeasonEvent(
				int seasonEventId, int charaId, int num, int specialCharaId) {
			// value1_ is the season event index and value2_ the character id (Init turns -1 into
			// 11). value3_ is the passenger count and value4_ a second character id, with -1
			// meaning none.
			return new SubForm(TYPE_SEASON_EVENT){
				value1_ = seasonEventId,
				value2_ = charaId, value3_ = num, value4_ = specialCharaId
			};
		}
		private void InitSeasonEvent() {
			// Loads a separate resource set from record (1, 1) into resEvent_, which
			// DrawSeasonEvent uses for its backdrop.
			resEvent_ = new ResourceManager(
					"img.inf", "seb.inf",
					"", "", "", "",
					"");
			resEvent_.Load(bririlin.unity.io.RecordStore.ReadRecord(1, 1), 3);

			jingle_ = 9;

			data.SeasonEventData seasonEvent = apdat_.seasonEventData_[value1_];
			data.Character chara;
			if(value2_ == -1) {
				value2_ = 11;
			}
			chara = apdat_.characters_[value2_];

			// The top banner types out its line at speed 400 in a 204x22 box. text_ is the
			// separate lower line, and its two placeholders are filled from the name and count
			// joined with a tab.
			textLay_ = new TextLayout();
			textLay_.SetSize(204, 22);
			textLay_.SetSpeed(400);
			textLay_.SetFontSize(MyFormBase.Jp() ? 12 : 10);
			textLay_.SetAnchor(34);
			textLay_.SetText(LT("<0>開催のおかげで…", seasonEvent.name_));

			this.text_ = LT("<0>が<1>人ご乗車！",
					chara.name_+"\t"+value3_);

			// Step 0 shows the passengers arriving. Step 1 is entered only when value4_ names a
			// second character.
			processStep_ = 0;
		}
		private bool UpdateSeasonEvent() {
			// Holding FIRE runs the step function up to four times per update. The loop stops
			// early on a true result, which only comes back from Pop().
			int times = 1;
			if(canvas_.CheckKeyState(MyKey.FIRE)) {
				times = 4;
			}
			for(int i = 0; i < times; i++) {
				if(_UpdateSeasonEvent()) {
					break;
				}
			}
			return true;	
		}
		/// <summary>
		/// Each step waits for the banner text to finish, then 30 updates on frame_, then 40 more
		/// on frame2_, and only then checks FIRE. frame2_ also drives the slide of text_ and the
		/// continue marker in DrawSeasonEvent.
		/// </summary>
		private bool _UpdateSeasonEvent() {
			loopCounter2_++;
			apdat_.resCom_.seb[47].Frame();

			TextLayout textLay = textLay_;
			if(processStep_ == 0) {
				textLay.Frame();
				if(!textLay.IsEnd()) {
					return false;
				}
				if(frame_++ < 30) {
					return false;
				}
				if(frame2_++ < 40) {
					return false;
				}

				// With no second character, FIRE closes the form.
				if(value4_ == -1) {
					if(canvas_.CheckKeyPulse(MyKey.FIRE)) {
						return Pop();
					}
					return false;
				}

				// Otherwise FIRE resets both counters, retypes the banner, swaps in the second
				// character's line and moves to step 1. The same wait sequence then repeats.
				if(canvas_.CheckKeyPulse(MyKey.FIRE)) {
					data.Character chara = apdat_.characters_[value4_];
					frame_ = 0;
					frame2_ = 0;
					textLay.Reset();
					textLay.SetText("なんとさらに…");
					text_ = LT("<0>が乗っていました！", chara.name_);
					processStep_ = 1;
				}
			} else if(processStep_ == 1) {
				// frame3_ counts only in step 1 and drives the second character walking in.
				frame3_++;
				textLay.Frame();
				if(!textLay.IsEnd()) {
					return false;
				}
				if(frame_++ < 30) {
					return false;
				}
				if(frame2_++ < 40) {
					return false;
				}
				if(canvas_.CheckKeyPulse(MyKey.FIRE)) {
					if(value4_ != -1) {
						data.Character chara = apdat_.characters_[value4_];
						// If the second character is still in state 0, event 123 fires before the
						// form closes.
						if(chara.state_ == 0) {
							apdat_.ExecEvent(123, null, "", -1);
						}
					}
					return Pop();
				}
			}
			return false;
		}
		private void DrawSeasonEvent(Graphics g) {
			data.SeasonEventData seasonEvent = apdat_.seasonEventData_[value1_];
			data.Character chara = apdat_.characters_[value2_];

			// The whole panel fades in and rises 15 pixels over the first loopCounter2_ ticks, and
			// SetRenderMode() at the end restores normal drawing.
			int alpha = Graph.Easing(0, 255, 5, loopCounter2_, 80);
			int miniY = Graph.Easing(15, 0, 5, loopCounter2_, 80);

			g.SetRenderMode(1, alpha);
			AppData.SetOffsetPosCenter(g, 240, 140, miniY);

			Lib.FillBox(g, 0, 0, 240, 140, Color(32, 0x39, 106, 0xff));

			resEvent_.DrawSeb(g, 5, 5, 1);

			g.ClipRect(5, 5, 230, 130, true);
			// Passenger i is drawn at 250-move+i*12. move grows by 2 per tick and stops at
			// (EventBgWidth+pos)/2+8, where pos = value3_*12, so the whole group stops together.
			// The loop runs from the last passenger to the first, so passenger 0 is drawn on top.
			int pos = value3_*12;
			for(int i = value3_-1; i >= 0; i--) {
				int move = loopCounter2_*2;
				if(move > (EventBgWidth+pos)/2+8) {
					move = (EventBgWidth+pos)/2+8;
				}
				int count = 250-move+i*12;
				int y1 = 89;
				apdat_.DrawHuman(g, count, y1, 6, loopCounter2_+i, value2_);
				// Only the first passenger shows a speech bubble, and only between ticks 30 and
				// 60. It bobs by one pixel every 10 ticks.
				if(i == 0 && loopCounter2_ > 30 && loopCounter2_ < 60) {
					DrawFukidashi(g, "たのしみ", count, y1+(-26+loopCounter2_/10%2), AppData.ColorBlack);
				}
			}

			if(value4_ != -1 && processStep_ == 1) {
				// The second character walks in at 2 pixels per frame3_ tick and stops after 123
				// pixels, at x = 127.
				int move = frame3_*2;
				if(move > 123) {
					move = 123;
				}
				int x = 250-move;
				int y = 97;
				apdat_.DrawHuman(g, x, y, 6, loopCounter2_, value4_);
			}

			g.PopClip();

			Lib.FillBox(g, 18, 8, 204, 22, new int[] {
					Color(0x47, 0x85, 61, 0xff), Color(0x41, 0xfa, 37, 0xff)
			});
			textLay_.Draw(g, 18, 8);

			g.PushFont(MyFormBase.Jp() ? 12 : 10);

			Lib.FillBox(g, 18, 101, 204, 32, new int[] {
					Color(0x47, 87, 0x48, 0xff), Color(0xd9, 0xfe, 0xd3, 0xff),
			});

			int num = Graph.Easing(0, value3_, 30, frame2_-10, 100);
			// text_ slides down from 32 pixels above its box as frame2_ advances, and the clip
			// hides it outside the box.
			int y2 = Graph.Easing(-32, 0, 30, frame2_, 0);
			g.ClipRect(19, 102, 202, 30, true);
			g.SetColor(AppData.ColorBlack);
			g.DrawString(text_, 120, 117+y2, 34);
			g.PopClip();

			g.PopFont();

			// The continue marker and touch code 2 appear once frame2_ reaches 40, about when
			// _UpdateSeasonEvent starts checking FIRE. Before that, touch code 6 is registered.
			if(frame2_ >= 40) {
				apdat_.resCom_.DrawSeb(g, 208, 124, 47);
			}

			g.SetRenderMode();

			if(frame2_ < 40) {
				surface.GameView.AddTouch(6);
			} else {
				surface.GameView.AddTouch(2);
			}
		}

		//####################################################################

		public static SubForm CreateLobi(int type, int number) {
			// value1_ and value2_ are passed unchanged to MyLobi.Open.
			return new SubForm(TYPE_LOBI){
				value1_ = type, value2_ = number
			};
		}
		private void InitLobi() {
		}
		private bool UpdateLobi() {
			// Opens on the first update and closes at once, which is why Init and Draw are empty.
			lobi.MyLobi.GetInstance().Open(value1_, value2_);
			return Pop();
		}
		private void DrawLobi(Graphics g) {
		}

		//####################################################################

		public static SubForm CreateTownDevelopComplete(
				int propertyBonus, int populationBonus, int routePointBonus, int oldPopulation) {
			// value1_ is shown as a text line, value2_ is only stored, value3_ is subtracted from
			// the current route value, and value4_ is the population before the change.
			return new SubForm(TYPE_TOWN_DEVELOP_COMPLETE){
				value1_ = propertyBonus, value2_ = populationBonus,
				value3_ = routePointBonus, value4_ = oldPopulation
			};
		}
		private void InitTownDevelopComplete() {
			// Builds before/after rows. Row 0 goes from value4_ to save_.ints[18]. Row 1 goes from
			// save_.ints[29]-value3_ to save_.ints[29]; with 120 now and a bonus of 20 it reads
			// 100 then 120.
			int newPopulation = apdat_.save_.ints[18];
			int newRoutePoint = apdat_.save_.ints[29];
			array1_ = new int[] {
				value4_, newRoutePoint-value3_,
			};
			array2_ = new int[] {
				newPopulation, newRoutePoint,
			};

			textAry_ = new string[] {
				"人口", "路線Pt"
			};
			textAry2_ = new string[] {
				"<0>人", "<0>"
			};

			jingle_ = 9;
		}
		private bool UpdateTownDevelopComplete() {
			// Holding FIRE runs up to four frame steps per update. Once frame_ has reached 40, a
			// FIRE pulse closes the form.
			int times = 1;
			if(canvas_.CheckKeyState(MyKey.FIRE)) {
				times = 4;
			}
			for(int i = 0; i < times; i++) {
				apdat_.resCom_.seb[47].Frame();
				if(frame_ < 40) {
					frame_++;
				} else if(canvas_.CheckKeyPulse(MyKey.FIRE)) {
					return Pop();
				}
			}
			return true;
		}
		private void DrawTownDevelopComplete(Graphics g) {
			DrawWindow(g, "研究完了", 0);

			apdat_.resCom2_.DrawSeb(g, 3, 28, 141);
			apdat_.DrawChara(g, 38, 146, 41, loopCounter_, 34, 200);
			apdat_.DrawChara(g, 198, 146, 41, loopCounter_, 28, 200);

			int x;
			int y;
			x = 37;
			y = 44;
			Lib.DrawTextBox(g, "周辺への投資完了!!", AppData.ColorWhite, x, y, 161, 30, new int[] {
					Color(0x4e, 0x4e, 0x4e, 0xff), AppData.ColorWhite,
					Color(63, 0xc2, 0xfb, 0xff),
			});
			Lib.FillBox(g, 4, 161, 228, 74, AppData.ColorWhite);

			// The results area is uncovered from the top down: the clip height grows toward 74 as
			// frame_ advances to 40.
			int height = Graph.Easing(0, 74, 40, frame_, 0);
			g.ClipRect(4, 161, 228, height, true);
			g.SetColor(0x41, 0x41, 0x41);
			g.DrawString(apdat_.map_.GetMapData().name_, 118, 166, 2);
			g.DrawString(LT("", value1_), 118, 184, 2);
			x = 9;
			y = 200;
			// The labels start at x 9, the old values are grey at x 140, the arrows at x 147 and
			// the new values at x 165. Rows are 16 pixels apart, and textAry2_ gives the format of
			// each row.
			DrawStringArray(g, textAry_, x, y, 16,
					Color(0x41, 0x41, 0x41, 0xff), 1, 12);
			x = 140;
			DrawValueStrArray(g, array1_, textAry2_,
					x, y, 16,
					Color(0x9f, 0x9f, 0x9f, 0xff), 4);
			for(int i = 0; i < 2; i++) {
				g.DrawString("→", 147, y+i*16);
			}
			x = 165;
			DrawValueStrArray(g, array2_, textAry2_,
					x, y, 16,
					Color(0x41, 0x41, 0x41, 0xff), 1);
			g.PopClip();

			if(frame_ >= 40) {
				apdat_.resCom_.DrawSeb(g, 219, 227, 47);
			}

			// Touch code 6 is registered while the reveal runs, and code 2 once FIRE is accepted.
			if(frame_ < 40) {
				surface.GameView.AddTouch(6);
			} else {
				surface.GameView.AddTouch(2);
			}
		}

		//####################################################################

		public static SubForm CreatePayCost(
				int cost, int currency, PaidCostMethod paidCostMethod) {
			// value1_ is the cost, value2_ the currency, and OnPaidCost is called after a
			// successful payment.
			return new SubForm(TYPE_PAY_COST){
				value1_ = cost, value2_ = currency,
				OnPaidCost = paidCostMethod
			};
		}
		private void InitPayCost() {
		}
		private bool UpdatePayCost() {
			int cost = value1_;
			int currency = value2_;

			// dialog_ is checked before any payment so that returning from the coin dialog does
			// not retry the direct payment and stack a second dialog. Result 0 pays the stored
			// coin amount in currency 2 and calls OnPaidCost(false) only if that payment succeeds.
			// Any other result just closes.
			if(dialog_ != null) {
				SubForm result = dialog_;
				dialog_ = null;

				if(result.result_ == 0) {
					int popProxyCoin = result.value1_;
					if(apdat_.PayCost(popProxyCoin, 2)) {
						OnPaidCost(false);
					}
					return Pop();
				} else {
					return Pop();
				}
			}

			// A direct payment calls OnPaidCost(true). On failure, currency 2 closes with no
			// callback.
			if(apdat_.PayCost(cost, currency, null, (game.BalanceRecordType)value3_)) {
				OnPaidCost(true);
				return Pop();
			} else {
				if(currency == 2) {
					return Pop();
				} else if(currency == 1) {
					// For currency 1 (GetMoneyProxyCoin) and currency 0 (GetPointProxyCoin), the
					// coin amount is computed and stored in the dialog's value1_, which the branch
					// above reads back.
					int popProxyCoin = apdat_.GetMoneyProxyCoin(cost);
					dialog_ = MakeDialog(LT("", popProxyCoin), LT("", popProxyCoin),
							0, "メッセージ");
					dialog_.value1_ = popProxyCoin;
					return Push(dialog_);
				} else if(currency == 0) {
					int popProxyCoin = apdat_.GetPointProxyCoin(cost);
					dialog_ = MakeDialog(LT("", popProxyCoin), LT("", popProxyCoin),
							0, "メッセージ");
					dialog_.value1_ = popProxyCoin;
					return Push(dialog_);
				}
			}
			return true;
		}
		private void DrawPayCost(Graphics g) {
		}

		//####################################################################

		private void InitBackgroundLoad() {
			// Clears touch effects. The update then waits 10 updates so the loading panel is drawn
			// before LevelBackgroundUp runs inside a single update.
			surface.TouchEffectManager.GetInstance().Clear();
		}
		private bool UpdateBackgroundLoad() {
			if(frame_ < 10) {
				frame_++;
				return true;
			} else {
				apdat_.map_.LevelBackgroundUp();
				return Pop();
			}
		}
		private void DrawBackgroundLoad(Graphics g) {
			// Draws a 180x80 panel centred on screen with three lines of text over it.
			AppData.SetOffsetPosCenter(g, 180, 80);
			apdat_.resCom2_.DrawSeb(g, 0, 0, 105);
			g.SetColor(AppData.ColorWhite);
			g.DrawStringBold("ただいま読み込み中…", 90, 90, AppData.ColorBlack, 2);
			g.DrawStringBold("しばらくお待ちください", 90, 105, AppData.ColorBlack, 2);
			g.PushFont(10);
			g.DrawStringBold("※機種によっては1分ほどかかる場合があります。", 90, 120, AppData.ColorBlack, 2);
			g.PopFont();
		}

		//####################################################################

		private void InitEntranceLoad() {
			// Same flow as the background loader, except that it calls LevelEntranceUp.
			surface.TouchEffectManager.GetInstance().Clear();
		}
		private bool UpdateEntranceLoad() {
			if(frame_ < 10) {
				frame_++;
				return true;
			} else {
				apdat_.map_.LevelEntranceUp();
				return Pop();
			}
		}
		private void DrawEntranceLoad(Graphics g) {
			AppData.SetOffsetPosCenter(g, 180, 80);
			apdat_.resCom2_.DrawSeb(g, 0, 0, 105);
			g.SetColor(AppData.ColorWhite);
			g.DrawStringBold("ただいま読み込み中…", 90, 90, AppData.ColorBlack, 2);
			g.DrawStringBold("しばらくお待ちください", 90, 105, AppData.ColorBlack, 2);
			g.PushFont(10);
			g.DrawStringBold("※機種によっては1分ほどかかる場合があります。", 90, 120, AppData.ColorBlack, 2);
			g.PopFont();
		}

		//####################################################################

		public static SubForm CreateAffinityList(data.ChipModel model) {
			// Creates form type 65, with the chip model as its only input.
			return new SubForm(65){
				chipModel_ = model
			};
		}
	}
	//####################################################################

}
