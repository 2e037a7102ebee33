/*
 * Draws single rows and panels for SubForm's list boxes and menus: trader rows, the researcher
 * skill box and slot grid, the panel under the main menu, ranking bonuses, station profits, season
 * event rows with sliding check boxes, affinity pairs and facility rows. Row renderers receive an
 * index into ary1_ and, per list, the parallel ary2_, array1_ and array2_, which the caller must
 * fill before drawing. loopCounter_ drives every blink and bob. Each method pairs PushFont with
 * PopFont, ClipRect with PopClip and SetRenderMode with its no-argument reset, so graphics state
 * is the same on return. UpdateResearcherLevelUpTexts is the one non-drawing method; it rebuilds
 * textAry_ from ary1_ and researcher_.
 */
namespace form {
	using data;
	using game;
	using main;
	using surface;
	using java.util;
    using java.lang;

	using ext.util;
	using bririlin.unity;
	using bririlin.unity.ui;
	using bririlin.unity.graph;
	using bririlin.unity.surface;

#pragma warning disable 162, 164

	public partial class SubForm : MyFormBase, JRunnable {

		/// <summary>
		/// Draws one 219x39 trader row for ary1_[index], which must be a TraderData. Whether its
		/// id_ is in building_.appliedTraders_ switches the colours, the motion, the caption, the
		/// applicant lines and the button. For applied traders, ary2_ at the same index must hold a
		/// Vector&lt;string[]&gt;.
		/// </summary>
		void DrawTraderBox(Graphics g, int index, int x, int y) {
			TraderData td = ary1_.ElementAt(index) as TraderData;
			bool isAppying = building_.appliedTraders_.Contains(td.id_);

			if (isAppying) {
				Lib.FillBox(g, x, y, 219, 39, new int[]{ AppData.ColorWhite, Color(170, 223, 192, 255) });
			} else {
				Lib.FillBox(g, x, y, 219, 39, new int[]{ AppData.ColorWhite, Color(114, 145, 135, 255) });
			}

			g.PushFont(10);

			// cx/cy are the one-pixel inset inside the row border, where the 34x37 portrait box
			// starts.
			int cx = x + 1;
			int cy = y + 1;

			if (isAppying) {
				Lib.FillBox(g, cx, cy, 34, 37, new int[]{ Color(184, 240, 142, 255), Color(153, 220, 100, 255) });
			} else {
				Lib.FillBox(g, cx, cy, 34, 37, new int[]{ Color(134, 134, 134, 255), Color(74, 90, 84, 255) });
			}

			Character c = apdat_.characters_[td.chara_];
			int imgId = c.imgId_;

			// A character whose imgId_ is not -1 goes through DrawEventChara. Otherwise the
			// generic human is drawn with motion 5 when applied or 1 when not, animated by
			// loopCounter_.
			if (imgId != -1) { // イベント指定
				apdat_.DrawEventChara(g, cx + 17, cy + 35, c, false);
			} else {
				int motion = isAppying ? 5 : 1;
				apdat_.DrawHuman(g, cx + 17, cy + 35, motion, loopCounter_, td.chara_);
			}

			if (isAppying) {
				g.SetColor(AppData.ColorBlack);
				g.DrawString("ぜひ!", cx + 17, cy + 2, 2);
			} else {
				g.SetColor(AppData.ColorWhite);
				g.DrawString("うーん", cx + 17, cy + 2, 2);
			}

			DrawRankStars(g, cx + 1, cy + 25, td.rank_, 3, 0);

			g.SetColor(AppData.ColorBlack);
			// With Jp() the type and the name share the top line (x+39 and x+87 at y+5); otherwise
			// the name drops to a second line at y+13.
			g.DrawString(TraderData.TYPE_NAMES[td.type_], x + 39, y + (Jp() ? 5 : 3));
			g.DrawString(td.name_, x + (Jp() ? 87 : 39), y + (Jp() ? 5 : 13));

			g.PopFont();

			if (isAppying) {
				g.SetColor(3, 98, 227);

				// Each applicant gets a 70-pixel column from x+39, so the second starts at x+109.
				// Every string[] needs at least two entries; the second is drawn 30 (Jp) or 35
				// pixels right of the first.
				Vector<string[]> appliers = ary2_.ElementAt(index) as Vector<string[]>;

				for (int i = 0; i < appliers.Size(); i++) {
					int tx = x + 39 + i * 70;
					int ty = y + (Jp() ? 22 : 23);
					
					string[] ss = appliers.ElementAt(i);
					g.DrawString(ss[0], tx, ty); // 名前, day
					g.DrawString(ss[1], tx + (Jp() ? 30 : 35), ty); // 条件など
				}
			} else {
				g.SetColor(AppData.ColorWhite);
				g.DrawString("申請がありませんでした…", x + 39, y + 22);
			}

			// The 30x30 button at x+186 leaves 3 pixels to the row's right edge; only its picture
			// is drawn here, no touch region.
			if (isAppying) {
				int bx = x + 186;
				int by = y + 4;

				Lib.FillBox(g, bx, by, 30, 30, new int[]{ Color(34, 137, 203, 255), Color(128, 220, 253, 255), Color(57, 168, 244, 255) });

				g.PushFont(10);
				g.SetColor(AppData.ColorWhite);
				g.DrawString("決定", bx + 15, by + 15, 34);
				g.PopFont();
			}
		}

		/// <summary>
		/// Centres "skill  Lv N" on x+112 by measuring the joined string once. With width 100 the
		/// span runs from x+62 to x+162. The skill text starts at the left end, and the level is
		/// drawn at the right end with anchor 4. At max level the value is LT("MAX") in red instead
		/// of the number.
		/// </summary>
		void DrawSkillBox(Graphics g, int x, int y, Researcher researcher) {
			Lib.FillBox(g, x, y, 224, 33, new int[]{ AppData.ColorGray, AppData.ColorWhite });

			g.PushFont(10);
			g.SetColor(AppData.ColorGray);
	
			bool isLevelMax = researcher.IsLevelMax();

			string str1 = LT("得意：<0>", researcher.GetSkill().name_);
			string str2 = isLevelMax ? LT("MAX") : "" + researcher.GetLevel();

			string str3 = str1 + ' ' + LT("Lv") + str2;
			int width = Lib.StringWidth(g, str3);

			g.DrawString(str1, x + 112 - width / 2, y + 5);
			// The Lv label is placed at the span's right end minus the value's width, so it sits
			// directly before the value.
			g.DrawString(LT("Lv"), x + 112 + width / 2 - Lib.StringWidth(g, str2), y + 5, 4);
			g.SetColor(isLevelMax ? AppData.ColorRed : AppData.ColorGray);
			g.DrawString(str2, x + 112 + width / 2, y + 5, 4);
			g.SetColor(AppData.ColorGray);
			g.DrawString(researcher.GetSkill().explain_, x + 112, y + 19, 2);

			g.PopFont();
		}

		/// <summary>
		/// Draws a 5x2 grid of 24x15 cells on 23/14-pixel steps, so neighbouring borders overlap by
		/// one pixel; i=7 lands at (x+46, y+14). Cells below GetOpenSlotsNum get a light
		/// background, and a portrait when a researcher is assigned. Running researchers are dimmed
		/// and show their hours. Other cells draw sprite 136 centred.
		/// </summary>
		void DrawMiniResearcherList(Graphics g, int x, int y) {
			ResearchManager m = ResearchManager.GetInstance();

			int openSlot = m.GetOpenSlotsNum();

			for (int i = 0; i < 10; i++) {
				int ix = x + i % 5 * 23;
				int iy = y + i / 5 * 14;

				if (i < openSlot) {
					Lib.FillBox(g, ix, iy, 24, 15, new int[]{ AppData.ColorWhite, Color(167, 205, 222, 255) });
					Researcher r = m.GetResearcher(i);
					if (r == null) continue;

					// The clip keeps the portrait, drawn 26 pixels down from the cell top, inside
					// the cell's inner 22x13 area.
					g.ClipRect(ix + 1, iy + 1, 22, 13, true);
					apdat_.DrawHuman(g, ix + 8, iy + 26, 1, 0, r.GetCharacter(), 100, -1);
					g.PopClip();

					if (r.IsRunning()) {
						Lib.FillAlpha(g, Lib.BLACK, ix + 1, iy + 1, 22, 13);
						// Hours are clamped to at least 1, so the badge never reads below 1 while
						// the job runs.
						int hr = AppData.ClampMin(Lib.ConvertTimeToHour(r.GetRemainingTime()), 1);
						apdat_.DrawNumImage(g, hr, 77, ix + 24, iy + 7, 4);
					}
				} else {
					Lib.FillBox(g, ix, iy, 24, 15, new int[]{ AppData.ColorWhite, Color(211, 211, 220, 255) });
					apdat_.resCom_.DrawSebAnchor(g, ix + 12, iy + 7, 136, 34);
				}
			}
		}

		/// <summary>
		/// Draws the panel under the main menu for MAIN_MENU[select_]. Type 0 is the population
		/// goal, 1 the survey targets and 2 the daily mission; any other value gives the town
		/// status summary.
		/// </summary>
		void DrawMainMenuUnderBox(Graphics g, int x, int y) {
			apdat_.resCom_.DrawSeb(g, x, y, 89);

			int type = MAIN_MENU[select_];

			if (type == 0) {
				g.PushFont(10);

				Lib.DrawTextBox(g, "次の目標", AppData.ColorWhite, x + 82, y + 5, 76, 14, new int[]{ Color(255, 175, 190, 255), Color(237, 69, 99, 255) });

				int population = apdat_.save_.ints[18];
				int nextPopulation = apdat_.GetNextPopulation();

				int y1 = y + 23;
				int y2 = y + 38;

				// Once population has reached the next goal, only the waiting text is shown.
				if (population >= nextPopulation) {
					g.SetColor(79, 79, 79);
					g.DrawString("達成済み", x + 120, y1, 2);
					g.DrawString("月末までお待ちください", x + 120, y2, 2);
				} else {
					string[] strs = new string[]{ apdat_.map_.GetMapData().name_, "人口", Comma(nextPopulation), "人を目指そう", "現在", LT("<0>人", Comma(population)), "あと", LT("<0>人", Comma(apdat_.GetPopulationToTownLevelUp())) };

					// Each line is centred on x+120 using the sum of its four piece widths plus
					// 12. Pieces are placed by adding the widths before them. With widths 40, 20,
					// 30 and 50, width1 is 152, the line starts at x+44 and strs[1] sits at x+90.
					// strs[3] gets only a 1-pixel gap after the number.
					int[] widths = new int[strs.Length];

					for (int i = 0; i < widths.Length; i++) {
						widths[i] = Lib.StringWidth(g, strs[i]);
					}

					int width1 = widths[0] + widths[1] + widths[2] + widths[3] + 12;
					int width2 = widths[4] + widths[5] + widths[6] + widths[7] + 12;


					g.SetColor(AppData.ColorBlue);
					g.DrawString(strs[0], x + 120 - width1 / 2, y1);
					g.DrawString(strs[1], x + 120 - width1 / 2 + widths[0] + 6, y1);
					g.DrawString(strs[3], x + 120 - width1 / 2 + widths[0] + widths[1] + widths[2] + 12 + 1, y1);

					// The goal number and the current and remaining counts are drawn bold in white
					// with AppData.ColorBlack as the second colour; the labels are plain blue.
					g.SetColor(AppData.ColorWhite);
					g.DrawStringBold(strs[2], x + 120 - width1 / 2 + widths[0] + widths[1] + 12, y1, AppData.ColorBlack);

					g.SetColor(AppData.ColorBlue);
					g.DrawString(strs[4], x + 120 - width2 / 2, y2);
					g.DrawString(strs[6], x + 120 - width2 / 2 + widths[4] + widths[5] + 12, y2);

					g.SetColor(AppData.ColorWhite);
					g.DrawStringBold(strs[5], x + 120 - width2 / 2 + widths[4] + 6, y2, AppData.ColorBlack);
					g.DrawStringBold(strs[7], x + 120 - width2 / 2 + widths[4] + widths[5] + widths[6] + 12, y2, AppData.ColorBlack);
				}

				g.PopFont();
			} else if (type == 1) {
				g.SetColor(AppData.ColorBlack);

				g.PushFont(10);
				g.DrawString("調査ターゲット", x + 120, y + 6, 2);
				g.PopFont();

				// Six target slots sit 32 pixels apart from x+38. A GetTargetCustomerId of -1
				// means no target and draws sprite 116 in its place.
				for (int i = 0; i < 6; i++) {
					int ix = x + 29 + 9 + i * 32;
					int iy = y + 46;

					int cid = apdat_.GetTargetCustomerId(i);

					if (cid == -1) {
						apdat_.resCom_.DrawSeb(g, ix, iy, 116);
					} else {
						Character ch = apdat_.characters_[cid];

						apdat_.DrawHuman(g, ix, iy, 1, loopCounter_, ch, 100, -1);

						// The level badge width is 11 plus the number image width. The badge
						// sprite shifts left by half of that plus add: 4 by default, 0 for Jp(),
						// and 8 for AppData.IsSC(), which is checked last and so wins.
						int pw = 11 + Lib.MeasureNumImageWidth(ch.level_, 77);
	
						int add = 4;

						if (Jp()) {
							add = 0;
						}

						if (AppData.IsSC()) {
							add = 8;
						}
	
						apdat_.resCom_.DrawSeb(g, ix - pw / 2 - add, iy - 6, 117);
						apdat_.DrawNumImage(g, ch.level_, 77, ix + pw / 2, iy - 6, 4, false, 100);

						Lib.DrawGauge(g, ix - 11, iy + 3, 22, 4, ch.GetExpRate(), Color(27, 209, 42, 255), Color(27, 209, 42, 255));

						if (ch.isResidents_) {
							apdat_.resCom_.DrawSeb(g, ix - 14, iy - 28, 114); // 住人
						}

						// The season marker blinks on a 20-step cycle of loopCounter_; the
						// level-lock marker below blinks on a 10-step cycle.
						if (apdat_.IsSeason(ch.season_) && loopCounter_ / 20 % 2 == 0) {
							apdat_.resCom_.DrawSeb(g, ix + 1, iy - 31, 119, ch.season_); // 季節	
						}	

						if (ch.IsLevelLocked() && loopCounter_ / 10 % 2 == 0) {
							apdat_.resCom_.DrawSebAnchor(g, ix, iy - 8, 62, 2); // !
						}
					}
				}
			}  else if (type == 2) {
				// The mission panel appears only when menu 24 is open; otherwise a grey
				// placeholder box is drawn and registered as touch 5.
				if (apdat_.IsMenuOpen(24)) {
					g.PushFont(10);
					g.SetColor(AppData.ColorBlack);

					g.DrawStringBold(LT("<0>/<1>", apdat_.GetRealMonth() + "\t" + apdat_.GetRealDay()), x + 34, y + 7, AppData.ColorWhite, 4);
					g.DrawStringBold("今日のミッション", x + 39, y + 7, AppData.ColorWhite);

					MissionManager mm = MissionManager.GetInstance();
					MissionData todayMission = mm.GetTodayMission();


					// Every branch pops the font pushed above exactly once, but at different
					// points, because the button branch draws its sprite after popping. Any new
					// branch must pop too.
					if (mm.IsCompleted()) { // もうやることがない！
					g.SetColor(79, 79, 79);
						g.DrawString("また明日挑戦してね。", x + 120, y + 28, 2);
						g.PopFont();
					} else if (todayMission != null) {
						g.DrawString(LT(MissionData.REWARD_TEXTS[todayMission.rewardType_], mm.GetReward()), x + 240 - 23, y + 7, 4);

						if (mm.IsChallenging()) {
							mm.DrawProgressGauge(g, x + 24, y + 22);
							g.SetColor(AppData.ColorBlack);
							g.DrawString(mm.MakeTodayMissionTermText(), x + 120, y + 38, 2);
							
							g.PopFont();
						} else {
							g.PopFont();

							int bx = x + 77;
							int by = y + 28;
							int bsize = 129;

							apdat_.resCom_.DrawSeb(g, bx, by, bsize);
							g.SetColor(AppData.ColorWhite);
							string bstr = mm.IsSuspended() ? "再開する" : "挑戦する";
							g.DrawString(bstr, bx + 43, by + 11, 34);
							
							apdat_.DrawNumberCircle(g, bx + 86 - 5, by, mm.GetTodayRemainingMissionNum());
							// The touch button covers the same 86x23 area as sprite 129 at bx/by.
							// While the tutorial targets menu 24, a pointer at its right edge
							// shifts one pixel every 10 steps.
							GameView.AddButton(g, 0, bx, by, 86, 23, 3, bsize, 0, 0, 33554432);

							TutorialManager tutorialManager = TutorialManager.GetInstance();

							if (tutorialManager.IsTutoring() && tutorialManager.GetTargetMenu() == 24) {
								apdat_.resCom_.DrawSeb(g, bx + 86 + 2 + (loopCounter_ / 10) % 2, by + 2, 139);
							}
						}
					} else {
						g.PopFont();
					}
				} else {
				int bx = x + 1;
				int by = y + 1;

					Lib.DrawTextBox(g, "？？？？", AppData.ColorWhite, bx, by, 234, 53, new int[]{ Color(139, 138, 146, 255) });
					
					GameView.AddTouch(g, 5, bx, by, 234, 53, 65561);
				}
			} else {
				// Only the header line is drawn 5 pixels lower; y is restored afterwards so the
				// three rows use y+17, y+29 and y+41 from the original origin.
				y += 5;

				g.PushFont(Jp() ? 10 : 9);
				g.SetColor(AppData.ColorBlue);

				MapData md = apdat_.map_.GetMapData();

				g.DrawString(LT("Lv<0>", apdat_.save_.ints[22]), x + 7, y);
				g.DrawString(md.name_, x + 66, y, 2);
				g.DrawString(apdat_.GetStationName(md.id_), x + 136, y, 2);

				int rank = apdat_.GetMapRank(md.id_);
				// Ranks above 100 are shown as "---" instead of the number.
				string rankStr = rank <= 100 ? "" + rank : "---";
				g.DrawString(LT("優先度<0>", rankStr), x + 172, y);

				y -= 5;

				g.SetColor(AppData.ColorBlack);

				g.DrawString("人口", x + 9, y + 17);
				g.DrawString(LF(", +10"), ":", x + 52, y + 17);
				g.DrawString(LF(", +8"), LT("<0>人", apdat_.save_.ints[18]), x + 59, y + 17);
				g.DrawString("合計財産", x + 9, y + 29);
				g.DrawString(LF(", +10"), ":", x + 52, y + 29);
				g.DrawString("<pic=money>" + YEN("万", value2_), x + (Jp() ? 59 : 67), y + 29);
				g.DrawString("品質平均", x + 9, y + 41);
				g.DrawString(LF(", +10"), ":", x + 52, y + 41);
				g.DrawString(LF(", +8"), LT("<0>％", value3_), x + 59, y + 41);
	
				// The right column is offset by 30. value1_, value2_, value3_ and longValue1_ are
				// only read here, so the caller must set them before drawing.
				int xx = x + 30;

				g.DrawString("現在利用", xx + 104, y + 17);
				g.DrawString(LF(", +8"), ":", xx + 142, y + 17);
				g.DrawString(LF(", +6"), LT("<0>人", Comma(value1_)), xx + 149, y + 17);

				g.DrawString("今月利用", xx + 104, y + 29);
				g.DrawString(LF(", +8"), ":", xx + 142, y + 29);
				g.DrawString(LF(", +6"), LT("<0>人", Comma(apdat_.save_.ints[26])), xx + 149, y + 29);

				g.DrawString("今月売上", xx + 104, y + 41);
				g.DrawString(LF(", +8"), ":", xx + 142, y + 41);
				g.DrawString("<pic=money>" + YEN("万", longValue1_), xx + (Jp() ? 149 : 155), y + 41);

				g.PopFont();
			}
		}

		/// <summary>
		/// A 121x31 box: the icon sits 5 pixels in from the left and the name is centred at x+77,
		/// y+15.
		/// </summary>
		void DrawRankingBonusBox(Graphics g, int x, int y, int type, int value) {
			Lib.FillBox(g, x, y, 121, 31, new int[]{ Color(77, 63, 31, 255), Color(101, 81, 46, 255) });

			DrawRankingBonusIcon(g, x + 5, y, type, value);
			DrawRankingBonusName(g, x + 77, y + 15, type, value);
		}

		/// <summary>
		/// For type 1, value indexes apdat_.itemData_ and the item icon is drawn. Any other type
		/// draws a 31x31 panel with RANKING_BONUS_ICON_SEBS[type], so type must be within that
		/// array.
		/// </summary>
		void DrawRankingBonusIcon(Graphics g, int x, int y, int type, int value) {
			if (type == 1) {
				ItemData id = apdat_.itemData_[value];
				DrawItemIcon(g, id, x, y, false, false, false, true);
			} else {
				Lib.FillBox(g, x, y, 31, 31, new int[]{ Color(255, 236, 181, 255), Color(225, 194, 108, 255) } );
				apdat_.resCom_.DrawSebAnchor(g, x + 15, y + 15, RANKING_BONUS_ICON_SEBS[type], 34);
			}
		}

		/// <summary>
		/// Non-item bonuses show value as a number image; only type 0 is first formatted with YEN
		/// and 万.
		/// </summary>
		void DrawRankingBonusName(Graphics g, int x, int y, int type, int value) {
			if (type == 1) {
				ItemData id = apdat_.itemData_[value];
				g.SetColor(AppData.ColorWhite);
				g.DrawString(id.name_, x, y, 34);
			} else {
				string str = "" + value;

				if (type == 0) { // 売上
					str = YEN("万", value);
				}

				apdat_.DrawNumImage(g, str, 26, x, y, 34);
			}
		}

		/// <summary>
		/// Here ary1_ holds boxed int map indexes; the (int) unboxing cast throws if an entry is of
		/// another type.
		/// </summary>
		void StationProfitsListRender(Graphics g, int index, int x, int y) {
			int mapIndex = (int)ary1_.ElementAt(index);
			MapData md = apdat_.mapList_[mapIndex];
	
			Lib.FillBox(g, x, y, 200, 44, new int[]{ Color(138, 138, 138, 255), Color(255, 243, 235, 255) });

			int mx = x + 1;
			int my = y + 1;

			g.ClipRect(mx, my, 45, 42, true);

			g.DrawImage(apdat_.resCom2_.img[md.imgId_], mx, my, 1, 25, 45, 42);

			g.PopClip();

			g.PushFont(10);

			g.SetColor(AppData.ColorBlack);
			g.DrawString(md.name_, x + 51, y + 10);
			g.DrawString(apdat_.GetStationName(mapIndex), x + 139, y + 10);

			// DrawNumImage returns the drawn width, which places the label sprite 2 pixels left of
			// the right-aligned profit. Maps without save data get a message, and the whole row is
			// darkened by FillAlpha, drawn last so it covers everything.
			if (apdat_.SaveDataExists(mapIndex)) {
				int add = apdat_.DrawNumImage(g, YEN("万", apdat_.GetMapLastProfits(mapIndex)), 26, x + 193, y + 28, 4);
				apdat_.resCom_.DrawSebAnchor(g, x + 193 - add - 2, y + 27, 34, 4); // 売上
			} else {
				g.DrawString("まだ開発していません…", x + 45 + 76, y + 27, 2);

				Lib.FillAlpha(g, Lib.BLACK, x, y, 200, 44); // アルファブラック
			}

			g.PopFont();
		}


		/// <summary>
		/// array1_[index] of 0 marks the row locked. array2_[index] is handed to DrawCheckBox as
		/// its animation frame, and lock_ as its checked state.
		/// </summary>
		void DrawSeasonEventSelectListBox(Graphics g, int x, int y, int index) {
			SeasonEventData sed = ary1_.ElementAt(index) as SeasonEventData;

			bool lock_ = array1_[index] == 0;

			Lib.FillBox(g, x, y, 212, 38, new int[]{ Color(228, 228, 228, 255), AppData.ColorWhite });
			DrawCheckBox(g, x + 5, y + 12, index, array2_[index], lock_);

			g.PushFont(10);

			if (sed.state_ == 1) {
				g.SetColor(97, 97, 97);
				g.DrawString(LT("<0>月", sed.month_ + 1), x + (Jp() ? 65 : 80), y + 5, 4);
				g.SetColor(lock_ ? Color(184, 184, 184, 255) : Color(97, 97, 97, 255));
				g.DrawString(sed.name_, x + (Jp() ? 69 : 84), y + 5);

				// A locked row's cost is drawn at half alpha, and the mode is reset right after.
				// When CheckCost fails, a bobbing marker is drawn left of the cost using the width
				// cw returned by DrawCostNumImage.
				if (lock_) {
					g.SetRenderMode(0, 128);
				}
	
				int cost = SeasonEventManager.GetInstance().GetCost(sed);

				int cw = DrawCostNumImage(g, sed.costType_, cost, 26, x + 206, y + 23, 4);

				if (lock_) {
					g.SetRenderMode();
				}

				if (!apdat_.CheckCost(cost, sed.costType_)) {
					apdat_.resCom_.DrawSebAnchor(g, x + 206 - cw - 2 - 9, y + 23 - 7 + (loopCounter_ / 10) % 2, 138, 2); // !
				}
			} else {
				g.SetColor(97, 97, 97);
				g.DrawString("？？？？", x + 122, y + 19, 34);
			}

			g.PopFont();

			// タッチ登録
			GameView.AddTouch(g, 11, x, y, 212, 38, 131072 | index, TouchOption.Create().Margin(0, 0, 0, 0));
		}

		/// <summary>
		/// The knob's x offset and alpha are eased by Graph.Easing with frame as the progress.
		/// Checked moves from 16 to -1 while fading from 128 to 255; unchecked runs the reverse.
		/// </summary>
		void DrawCheckBox(Graphics g, int x, int y, int index, int frame, bool isChecked) {
			Lib.FillBox(g, x, y, 38, 14, new int[]{ Color(151, 152, 183, 255), Color(88, 88, 113, 255) });

			int dx, da;

			if (isChecked) {
				dx = Graph.Easing(16, -1, 5, frame, 80);
				da = Graph.Easing(128, 255, 5, frame, 80);
			} else {
				dx = Graph.Easing(-1, 16, 5, frame, 80);
				da = Graph.Easing(255, 128, 5, frame, 80);
			}

			g.SetRenderMode(0, da);
			apdat_.resGame2_.DrawSeb(g, x + dx, y - 5, 13, 0);
			g.SetRenderMode();
		}

		/// <summary>
		/// Chooses category 1 for a max-level researcher, 2 when no item in ary1_ has stock (an
		/// empty ary1_ counts as no stock), and 0 otherwise. The max check comes first, so it wins
		/// even with no items.
		/// </summary>
		void UpdateResearcherLevelUpTexts() {
			bool isItemEmpty = true;

			foreach (ItemData id in ary1_) {
				if (id.GetStock() > 0) {
					isItemEmpty = false;
					break;
				}
			}

			int type;

			if (researcher_.IsLevelMax()) {
				type = 1;
			} else if (isItemEmpty) {
				type = 2;
			} else {
				type = 0;
			}

			string[] strs = RESEARCHER_LEVEL_UP_TEXTS[0][type];
			// A random line from the category has the max level substituted; entries 1 and 2 of
			// textAry_ are always the first strings of table groups 1 and 2.
			string str1 = strs[Lib.Random(strs.Length)];
			str1 = LT(str1, researcher_.GetLevelMax());

			string str2 = RESEARCHER_LEVEL_UP_TEXTS[1][0][0];
			string str3 = RESEARCHER_LEVEL_UP_TEXTS[2][0][0];

			textAry_ = new string[]{ str1, str2, str3 };
		}

		/// <summary>
		/// The left box is this model with its effect and value, and the right box is the other
		/// model named, or "????" when its state_ is not 1. A negative GetValue(ad, 1) marks the
		/// pair reversed: red value markup, a half-alpha arrow and an inverted bob.
		/// </summary>
		void AffinityListRender(Graphics g, int index, int x, int y) {
			AffinityData ad = ary1_.ElementAt(index) as AffinityData;
			ChipModel myModel = apdat_.chipModels_[ad.chipModel1_];
			ChipModel otherModel = apdat_.chipModels_[ad.chipModel2_];

			bool isReversed = AffinityData.GetValue(ad, 1) < 0;

			string ss1 = string.Empty;
			string ss2 = string.Empty;

			if (isReversed) {
				ss1 = "<co=ff0000>";
				ss2 = "</co>";
			}

			string s = AffinityData.GetEffect(ad) + "  " + ss1 + AffinityData.GetValueStr(ad, 1) + ss2;
			DrawAffinityListBox(g, myModel, s, x, y);

			string s2 = otherModel.state_ == 1 ? otherModel.name_ : "????";
			DrawAffinityListBox(g, otherModel, s2, x + 108, y);

			// motion alternates 0 and 1 every 10 steps; when reversed it becomes 0 and -1, so the
			// arrow bobs the other way.
			int motion = loopCounter_ / 10 % 2;

			if (isReversed) {
				g.SetRenderMode(0, 128);
				motion *= -1;
			}

			apdat_.resCom_.DrawSebAnchor(g, x + 104, y + 31 + motion, 148, 34);
			
			if (isReversed) {
				g.SetRenderMode();
			}
		}

		/// <summary>
		/// state_ 0 draws a dark placeholder; any other state draws the model. The caption strip at
		/// the bottom is drawn with render mode 1 at alpha 192, then the mode is reset.
		/// </summary>
		void DrawAffinityListBox(Graphics g, ChipModel model, string text, int x, int y) {
			if (model.state_ == 0) {
				Lib.FillBox(g, x, y, 100, 64, Color(81, 81, 81, 255));

				g.SetColor(211, 211, 211);
				g.DrawString("????", x + 50, y + 32, 34);
			} else {
				Lib.FillBox(g, x, y, 100, 64, Color(211, 211, 211, 255));

				DrawChipModel(g, x + 50, y, 100, 64, y, model);
			}

			g.PushFont(10);

			g.SetRenderMode(1, 192);

			Lib.DrawTextBox2(g, text, AppData.ColorBlack, x + 5, y + 49, 90, 14, new int[]{ Color(199, 199, 156, 255), Color(238, 235, 213, 255) });

			g.SetRenderMode();
			g.PopFont();
		}

		/// <summary>
		/// Unlike the other renderers, here ary1_ holds one Vector&lt;Building&gt; per page: page_
		/// picks the list and index picks the building within it.
		/// </summary>
		void FacilityListBoxRender(Graphics g, int index, int x, int y) {
			Vector<Building> list = ary1_.ElementAt(page_) as Vector<Building>;
			Building bd = list.ElementAt(index);
			DrawFacilityBox(g, x, y, bd);
		}
	}
}
