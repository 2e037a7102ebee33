/*
 * Builds and runs several SubForm screens: a two-page balance report, a map level-up notice, the
 * yearly report, the national ranking, the researcher recruit picker, a purchase popup and the
 * item box. Most screens follow the same cycle: a static Create factory stores its arguments in
 * shared fields such as value1_, array1_ or item_, Init turns them into display data, Update runs
 * each frame, and Draw paints the result. Update returns true to keep the screen open, or returns
 * Pop() to close it. Init writes shared fields such as textTable_, textAry_, ary1_, page_,
 * pagesNum_, mode_ and processStep_, and the matching Draw and Update read them, so Init must run
 * before either.
 */
using System;
using bririlin.unity;
using bririlin.unity.ui;
using data;
using game;
using ext.util;
using surface;

namespace form
{

  public partial class SubForm : MyFormBase, java.lang.JRunnable
  {

            /// <summary>
            /// Draws one page of the balance table, with page_ selecting the period. Income and
            /// expense rows come from longTripleArray_[page_][0] and [1], and the total comes from
            /// longArray1_[page_]. The header reads PERIOD_NAMES[page_ + 1], so that array needs
            /// one more entry than the number of pages.
            /// </summary>
            private void DrawBalanceReport(Graphics g)
            {
              int x = 0, y = 0;

              //表示内容が２ページある
              DrawWindow(g, LT("収支一覧") + " " + (page_ + 1) + "/" + pagesNum_, 0);

              // Left and right arrows show that the player can flip between pages.
              DrawArrowLR(g, 14, 178, 18, 16, 16, 18, 0);

              x = 8;
              y = 32;

              // The table is 220 by 163 at (8, 32). The horizontal lines at y+20 and y+142 mark
              // off the header and the total row. Vertical lines at x+44 and x+130 separate the
              // name, income and expense columns. The second vertical line stops at y+142, so the
              // total value can span the income and expense columns.
              Lib.FillBox(g, x, y, 220, 163, new int[] { main.AppData.ColorWhite, Color(214, 214, 214, 255) });

              g.SetColor(182, 185, 193);
              g.DrawLine(x + 1, y + 20, x + 1 + 220 - 2, y + 20, 1);
              g.DrawLine(x + 1, y + 142, x + 1 + 220 - 2, y + 142, 1);
              g.DrawLine(x + 1 + 43, y + 1, x + 1 + 43, y + 1 + 163 - 2, 1);
              g.DrawLine(x + 1 + 129, y + 1, x + 1 + 129, y + 1 + 142 - 2, 1);

              g.SetColor(main.AppData.ColorWhite);
              g.DrawStringBold(PERIOD_NAMES[page_ + 1], x + 9, y + 4, main.AppData.ColorBlack);
              g.SetColor(13, 78, 241);
              // The x positions 87 and 175 are the midpoints of the income column (44 to 130) and
              // the expense column (130 to 220).
              g.DrawString("収入", x + 87, y + 4, Graphics.HCENTER);
              g.SetColor(255, 30, 19);
              g.DrawString("支出", x + 175, y + 4, Graphics.HCENTER);


              // Row names start at y+25 and are spaced 20 pixels apart, matching the spacing of
              // the two value columns below.
              DrawStringArray(g, BALANCE_RECORD_NAMES, x + 21, y + 25, 20, main.AppData.ColorBlack, 2, 12);

              // Income values are right-aligned at x+127, just inside the divider at x+130.
              // Expense values use x+217, just inside the box's right edge.
              DrawValueStrArray(g, longTripleArray_[page_][0], "<0>万", x + 127, y + 25, 20, Color(13, 78, 241, 255), Color(13, 78, 241, 255), Graphics.RIGHT);
              DrawValueStrArray(g, longTripleArray_[page_][1], "<0>万", x + 127 + 90, y + 25, 20, Color(255, 30, 19, 255), Color(255, 30, 19, 255), Graphics.RIGHT);

              g.SetColor(main.AppData.ColorBlack);
              g.DrawString("合計", x + 21, y + 145, Graphics.HCENTER);
              // Zero or a positive total is drawn in the income blue, and a negative total in the
              // expense red.
              long num = longArray1_[page_];
              if(num >= 0){
                g.SetColor(13, 78, 241); 
              }else{
                g.SetColor(255, 30, 19);
              }
              g.DrawString(YEN("万", num), x + 214, y + 145, Graphics.RIGHT);

              // A second 39-pixel box with two 20-pixel rows reuses the same column dividers. Each
              // of its columns shows the fixed numbers 100 and 500, centred at x+89 and x+175.
              x = 8;
              y = 197;

              Lib.FillBox(g, x, y, 220, 39, new int[] { main.AppData.ColorWhite, Color(187, 244, 212, 255) });

              g.SetColor(main.AppData.ColorWhite);
              g.DrawLine(x + 1, y + 20, x + 1 + 220 - 2, y + 20, 1);
              g.DrawLine(x + 1 + 43, y + 1, x + 1 + 43, y + 1 + 39 - 2, 1);
              g.DrawLine(x + 1 + 129, y + 1, x + 1 + 129, y + 1 + 39 - 2, 1);

              apdat_.resCom_.DrawSeb(g, x + 15, y + 2, 55);
              apdat_.resCom_.DrawSeb(g, x + 15, y + 23, 50);

              g.SetColor(13, 78, 241);
              DrawValueStrArray(g, new long[] { 100, 500 }, "<0>", x + 89, y + 4, 19, Color(13, 78, 241, 255), Color(13, 78, 241, 255), Graphics.HCENTER);

              g.SetColor(255, 30, 19);
              DrawValueStrArray(g, new long[] { 100, 500 }, "<0>", x + 89 + 86, y + 4, 19, Color(255, 30, 19, 255), Color(255, 30, 19, 255), Graphics.HCENTER);

            }


            //マップレベルアップ予約券
            public static SubForm CreateMapLevelUp(int mapDataId, int popEventId, int addChipModelNum)
            {
                // The map data id goes into value1_, the pop event id into value2_, and the added
                // chip model count into value3_. Init and Draw read these fields back.
                return new SubForm(TYPE_MAP_LEVEL_UP) { value1_ = mapDataId, value2_ = popEventId, value3_ = addChipModelNum };
            }

            private void InitMapLevelUp()
            {
                jingle_ = 9;
                // popEvent_ is cached here so Draw can read population_ without looking up the
                // event again each frame.
                popEvent_ = apdat_.popEventData_[value2_];
            }

            private bool UpdateMapLevelUp()
            {
                // The post-increment lets the first five calls (counter 0 to 4) return early, so
                // FIRE is ignored while the panel fades in. On the sixth call the counter is 5,
                // input is accepted, and the counter keeps growing afterwards.
                if (loopCounter2_++ < 5)
                {
                    return true;
                }

                apdat_.resCom_.seb[65].Frame();

                if (canvas_.CheckKeyPulse(MyKey.FIRE))
                {
                    // Five coins are granted just before the screen closes, so each confirmation
                    // awards them exactly once.
                    apdat_.AddCoin(5);
                    return Pop();
                }

                return true;
            }

            private void DrawMapLevelUp(Graphics g)
            {
                // Alpha goes from 0 to 255 and the vertical offset from 15 to 0. Both are driven
                // by loopCounter2_ with the same 5 that gates input in Update.
                int alpha = bririlin.unity.graph.Graph.Easing(0, 255, 5, loopCounter2_, 80);
                int y = bririlin.unity.graph.Graph.Easing(15, 0, 5, loopCounter2_, 80);

                g.SetRenderMode(1, alpha);
                // The 240 by 111 panel is centred, shifted down by the eased y offset, and drawn
                // under the eased alpha set just above.
                main.AppData.SetOffsetPosCenter(g, 240, 111, y);

                int x = 0, t = 0;

                Lib.FillGradationRectV(g, x, t, 240, 111, Color(255, 255, 245, 255), Color(255, 239, 158, 255), 2);

                int iconX = x + 10;
                int iconY = t + 6;

                apdat_.resCom2_.DrawSeb(g, iconX, iconY, 90, value1_);

                //マップ名
                int boxX = iconX + 25;
                int boxY = iconY + 24;

                Lib.FillBox(g, boxX, boxY, 170, 34, new int[] {Color(255, 255, 255, 192), Color(192, 192, 192, 224)});
                // n is read from save slot 22 and drawn under the panel. num is the pop event's
                // population at index value1_.
                int n = apdat_.save_.ints[22];
                int num = popEvent_.population_[value1_];

                g.SetColor(main.AppData.ColorBlack);
                // The map name always comes from maps_[0], not from value1_.
                Map map = apdat_.maps_[0];
                g.DrawString(map.GetMapData().name_, boxX + 85, boxY + 4, Graphics.HCENTER);
                g.DrawString(LT("<0>人", num), boxX + 85, boxY + 19, Graphics.HCENTER);

                apdat_.DrawChara(g, iconX + 22, iconY + 80, 41, loopCounter_, 34, 100);
                apdat_.DrawChara(g, iconX + 199, iconY + 80, 41, loopCounter_, 28, 100);

                g.DrawString(LT("<0>人", n), x + 120, t + 95, Graphics.HCENTER);
                apdat_.resCom2_.DrawSebAnchor(g, x + 120, t - 13, 87, Graphics.HCENTER);

                x = 0 + 5;
                t = 114;
                // Bonus boxes stack downward from t = 114. The population bonus appears only when
                // value3_ is positive, and then it pushes the fixed satisfaction +5 box to t =
                // 138.
                if (value3_ > 0)
                {
                    DrawMapLevelUpBonusBox(g, LT("女子人口+<0>人", value3_), x, t, false);
                    t += 24;
                }
                DrawMapLevelUpBonusBox(g, LT("満足度+<0>", 5), x, t, true);

                // Resets the render mode so the panel's alpha does not carry over to later
                // drawing.
                g.SetRenderMode();

                GameView.AddTouch(2);
            }

            /** 年間報告書表示 */
            public static SubForm CreateYearlyReport(int[] results)
            {
                // The results array must hold at least seven entries, because Init reads indices 0
                // to 6 before replacing array1_.
                return new SubForm(TYPE_YEARLY_REPORT) { array1_ = results };
            }

            private void InitYearlyReport()
            {

                CreateBgOffscreen();

                BalanceRecordManager balanceRecordManager = BalanceRecordManager.GetInstance();

                // Indices 0 to 2 hold the money figures and indices 3 to 6 hold the counts. They
                // are copied to locals because array1_ is overwritten with row colours further
                // down.
                long balance = array1_[0], income = array1_[1], profit = array1_[2];
                int station = array1_[3], population = array1_[4], totalSatisfaction = array1_[5], totalAssets = array1_[6];

                // Per-row points, in the same order as the label row below. Rows 0, 1, 3 and 6
                // always score 0, and profit counts as-is, including negative values. The other
                // rows are divided and then passed through ClampMin with 1. For example, a station
                // count of 25 gives 25 / 10 = 2 before clamping, and total assets of 12345 give
                // 123.
                int[] reportArray = {
		        0,
		        0,
		        (int)profit,
		        0,
		        main.AppData.ClampMin(station / 10, 1),
		        main.AppData.ClampMin(population / 1, 1),
		        0,
		        main.AppData.ClampMin(totalSatisfaction / 100, 1),
		        main.AppData.ClampMin(totalAssets / 100, 1)
	        };

                // The summed points become the year's score. The score is stored in the current
                // map's sys-game slot 8 and shown as the total in Draw.
                value1_ = Lib.Sum(reportArray);
                int mapId = apdat_.map_.GetMapData().id_;
                apdat_.GetSysGame(mapId).ints[8] = value1_;


                int totalEquipments = 0;
                int totalEmptyEquipSlots = 0;
                // Equipment capacity and empty equipment slots are added up across every facility
                // on the current map and stored in slots 10 and 9.
                foreach (Building building in apdat_.map_.facilities_)
                {
                    totalEquipments += building.GetEquipmentMax();
                    totalEmptyEquipSlots += building.GetEmptyEquipSlotsNum();
                }
                apdat_.GetSysGame(mapId).ints[10] = totalEquipments;
                apdat_.GetSysGame(mapId).ints[9] = totalEmptyEquipSlots;

                // Only a strictly higher score replaces the map high score, so a tie changes
                // nothing. The global high score is checked only when the map record is broken,
                // and a new global record also clears sysSave_ slot 28.
                if (value1_ > apdat_.GetMapHighscore(mapId))
                {
                    apdat_.UpdateMapHighscore(mapId, value1_);
                    if (value1_ > apdat_.GetHighScore())
                    {
                        apdat_.SetHighScore(value1_);
                        apdat_.sysSave_.ints[28] = 0;
                    }
                }

                // Three parallel rows: labels, values and points. Index i in each row describes
                // the same line. Empty strings at indices 3 and 6 act as spacer rows. The points
                // row is empty for the first two lines, so Draw gives them no badge.
                textTable_ = new String[][]{
                    new String[]{"売上", "経費", "利益", "", "駅利用", "人口増加", "", "合計満足", "合計財産"},
                    new String[]{"<pic=money>" + YEN("万", balance), "<pic=money>" + YEN("万", income), "<pic=money>" + YEN("万", profit), "", LT("<0>人", Comma(station)), LT("<0>人", Comma(population)), "", Comma(totalSatisfaction), Comma(totalAssets)},
                    new String[]{"", "", LT("<0>pt", reportArray[2]), "", LT("<0>pt", reportArray[4]), LT("<0>pt", reportArray[5]), "", LT("<0>pt", reportArray[7]), LT("<0>pt", reportArray[8])}
                };
                // array1_ is reused as the colour for each value row. Only the profit row turns
                // red, and only when profit is negative. The spacer rows get 0.
                array1_ = new int[] {
		        main.AppData.ColorBlack,
                main.AppData.ColorBlack,
                (profit >= 0) ? main.AppData.ColorBlack : main.AppData.ColorRed,
		        0,
                main.AppData.ColorBlack,
                main.AppData.ColorBlack,
		        0,
                main.AppData.ColorBlack,
                main.AppData.ColorBlack
	        };

                apdat_.PlayBgm(0);

                Lib.GC();
            }

            private bool UpdateYearlyReport()
            {
                if (canvas_.CheckKeyPulse(MyKey.FIRE))
                {
                    Push(new SubForm(44));
                    return Pop();
                }
                return true;
            }

            private void DrawYearlyReport(Graphics g)
            {

                // Three origins are pushed in this method: a base origin, a centred 240-wide
                // content area, and a footer. The three PopOrigin calls at the end undo them in
                // reverse order.
                g.PushOrigin(0, 0, false);

                // The window is ended so the background is drawn outside it, then reopened for the
                // report content.
                view_.EndWindow();


                DrawRankingBg(g);
                //インターバル用スキン利用背景

                view_.BeginWindow(g);

                // Centres the 240-wide layout; for example, a game width of 320 gives an x offset
                // of 40. In landscape the content is moved up 30 pixels.
                g.PushOrigin((view_.GetGameWidth() - 240) / 2, apdat_.IsPortrait() ? 0 : -30, false);

                DrawRankingTitleBox(g, LT("<0>年目の年間報告書", apdat_.GetYear()), 9, 37);

                Lib.FillBox(g, 4, 70, 232, 200, new int[] { Color(140, 140, 140, 255), Color(255, 255, 255, 255) });

                int rows = textTable_[0].Length;
                // The stripes and the three text columns share the 16-pixel row pitch, so the nine
                // rows of each textTable_ array line up.
                DrawLines(g, rows, 5, 88, EventBgWidth, 16, Color(213, 245, 255, 255));
                DrawStringArray(g, textTable_[0], 10, 76, 16, main.AppData.ColorBlue, 1, 10);
                DrawStringArray(g, textTable_[1], 174, 75, 16, array1_, 4, 12);
                // A dark badge goes behind each non-empty points entry, which here means rows 2,
                // 4, 5, 7 and 8. For example, row 2 sits at y = 72 + 2 × 16 = 104.
                for (int i = 0; i < rows; i++)
                {
                    if (textTable_[2][i].Length == 0)
                        continue;

                    int x = 176, t = 72 + i * 16;

                    Lib.FillBox(g, x, t, 59, 15, Color(60, 60, 60, 255));
                }
                DrawStringArray(g, textTable_[2], 227, 74, 16, Color(255, 198, 44, 255), 4, 12);

                Lib.FillBox(g, 6, 234, 228, 34, new int[] { Color(220, 224, 175, 255), Color(248, 255, 182, 255) });

                g.PushFont(10);
                g.SetColor(main.AppData.ColorBlue);
                g.DrawString("合計ポイント", 10, 253);
                g.PopFont();

                g.PushFont(18);
                g.SetColor(83, 246, 62);
                g.DrawStringBold(LT("", value1_), 229, 246, main.AppData.ColorBlack, 4);
                g.PopFont();


                // The footer keeps the current x origin and moves to 32 pixels above the bottom of
                // the game area, so it stays on screen whatever the height.
                g.PushOrigin(g.GetOriginX(), view_.GetGameHeight() - 32, false);

                apdat_.DrawFukidashi(g, "今年もおつかれさまでした。", main.AppData.ColorBlack, 9, 0, 222, 25, 210, 34, false, 0);
                apdat_.DrawChara(g, 227, 39, 39, loopCounter_, 28, 100);

                GameView.AddTouch(2);

                g.PopOrigin();

                g.PopOrigin();

                g.PopOrigin();
            }

            /// <summary>
            /// Saves the current rank before recalculating, so an improvement can be detected
            /// afterwards.
            /// </summary>
            private void InitNationalRanking()
            {
                CreateBgOffscreen();


                 int prevRank = apdat_.GetCurrentMapRank();
                apdat_.UpdateRanking();

                value1_ = apdat_.GetCurrentMapRank();
                // A smaller rank number is a better place. For example, moving from 5 to 3 sets
                // bool1_, which makes Draw show a badge next to the rank.
                if (value1_ < prevRank)
                    bool1_ = true;

                value2_ = apdat_.GetCurrentMapHighscore();
                // ranking_ can be null. Update checks for this before offering the ranking bonus.
                ranking_ = apdat_.GetRankingData(value1_);

                // Builds the three display columns from apdat_.ranking_. In each entry, index 0
                // chooses where the name comes from: 0 means a station name, 1 means a
                // rankingData_ entry, and any other value leaves "---". Index 1 is the id used for
                // that lookup.
                int rows = apdat_.ranking_.Length;
                textTable_ = Lib.CreateDoubleArray<String>(3, rows, null);
                for (int i = 0; i < rows; i++)
                {
                    int[] column = apdat_.ranking_[i];
                    int score = column[3], id = column[1], type = column[2];
                    String name = "---";
                    if (column[0] == 0)
                        name = apdat_.GetStationName(id);
                    else if (column[0] == 1)
                        name = apdat_.rankingData_[id].name_;

                    // Entry index 3 is shown as a plain number in the first column, and index 2 is
                    // shown with commas and a pt suffix in the third.
                    textTable_[0][i] = LT("", score);
                    textTable_[1][i] = name;
                    textTable_[2][i] = LT("<0>pt", Comma(type));
                }

                String playerLine;
                // When the player is outside the ranking, the footer uses the out-of-ranking
                // wording around the saved player name instead of the bare name.
                if (apdat_.IsRankIn(value1_))
                    playerLine = apdat_.save_.strs[main.AppData.SAVES_NAME];
                else
                    playerLine = LT("<0>が圏外だった", apdat_.save_.strs[main.AppData.SAVES_NAME]);
                textAry_ = new String[] { LT("", value1_), playerLine, LT("<0>pt", Comma(value2_)) };


                // The list's element counts come from rankingData_.Length, with rows 26 pixels
                // high.
                int cl = apdat_.rankingData_.Length;
                scrollList_ = new ScrollList(1, 10, cl, cl, 26, 1, 131072, 0, true)
                            .SetElementSize(212, 26)
                            .SetScrollBarOffset(2);

                // Plain assignment replaces any row renderer already set, so only
                // NationalRankingListRender draws the rows.
                ScrollListElementRender = NationalRankingListRender;

            }

            private bool UpdateNationalRanking()
            {
                apdat_.resCom_.seb[95].Frame();

                scrollList_.Update(true);

                // Soft label 21 closes the screen. A ranking bonus screen is pushed first,
                // followed by ExecEvent, only when the player ranked in and ranking data exists.
                if (apdat_.IsPushSoftLabel(21))
                {
                    if (!apdat_.IsRankIn(value1_) || ranking_ == null)
                        return Pop();

                    Push(CreateRankingBonus(value1_, ranking_));
                    apdat_.ExecEvent();
                    return Pop();
                }

                return true;
            }

            private void DrawNationalRanking(Graphics g)
            {
                g.PushOrigin(0, 0, false);

                view_.EndWindow();

                DrawRankingBg(g);
                //インターバル用にスキン利用背景を描画

                view_.BeginWindow(g);

                // Unlike the yearly report, this layout is centred horizontally without any
                // landscape shift.
                g.PushOrigin((view_.GetGameWidth() - 240) / 2, 0, false);

                DrawRankingTitleBox(g, "年間全国ランキング", 9, 7);

                DrawScrollList(g, 14, 39);

                int x = 0, t = view_.GetGameHeight() - 25;

                // The footer bar is drawn under a (0, 0) origin and stretched to the full game
                // width. Its text is then drawn after popping back to the centred origin.
                g.PushOrigin(0, 0, false);

                apdat_.DrawSebScale(g, x, t, apdat_.resCom2_.seb[97], 0, view_.GetGameWidth(), 25);

                g.PopOrigin();

                g.PushFont(10);

                g.SetColor(main.AppData.ColorYellow);
                // Rank, player line and points share the 25-pixel footer bar. The points are
                // right-aligned at EventBgWidth.
                g.DrawString(textAry_[0], x + 5 + 5, t + 7);
                g.DrawString(textAry_[1], x + 53, t + 7);
                g.DrawString(textAry_[2], x + EventBgWidth, t + 7, Graphics.RIGHT);

                g.PopFont();

                if (bool1_)
                    apdat_.resCom_.DrawSeb(g, x + 4, t - 8, 95);

                g.PopOrigin();

                g.PopOrigin();
            }

            /// <summary>
            /// The slot index goes into value1_. Init uses it to choose between filling an empty
            /// slot and replacing its researcher.
            /// </summary>
            public static SubForm CreateRecruitSelect(int slotIndex)
            {
                return new SubForm(TYPE_RECRUIT_SELECT) { value1_ = slotIndex };
            }

            private void InitRecruitSelect()
            {
                ResearchManager researchManager = ResearchManager.GetInstance();

                // Each recruitable character points to a master character through
                // researcherCharaId_. A master is skipped when its state_ is 2 or when it already
                // works as a researcher.
                ary1_ = new java.util.Vector();
                foreach (Character chara in apdat_.characters_)
                {
                    if (chara == null || !chara.IsRecruit())
                        continue;

                    Character masterChara = apdat_.characters_[chara.researcherCharaId_];
                    if (masterChara.state_ == 2)
                        continue;

                    if (researchManager.SearchResearcher(masterChara.id_) != null)
                        continue;

                    //マスターキャラの状態を所持中に変更
                    masterChara.ChangeState(1);

                    ary1_.Add(masterChara);
                }

                // One page per candidate. mode_ is 0 when the slot has no researcher and 1 when a
                // researcher would be replaced.
                pagesNum_ = ary1_.Size();

                if (ResearchManager.GetInstance().GetResearcher(value1_) == null)
                    mode_ = 0;
                else
                    mode_ = 1;
                
                // With no candidates, event 15 runs and the form pops itself. The early return
                // skips the mode-specific events 55 and 61.
                if (ary1_.IsEmpty())
                {
                    apdat_.ExecEvent(15, null, String.Empty, -1);
                    Pop();
                    return;
                }

                if (mode_ == 0)
                {
                    apdat_.ExecEvent(55, null, String.Empty, -1);
                }
                else if (mode_ == 1)
                {
                    apdat_.ExecEvent(61, null, String.Empty, -1);
                }
            }

            private bool UpdateRecruitSelect()
            {
                apdat_.resCom_.seb[65].Frame();

                // Cancel is checked before the empty-list guard, so the screen can always be
                // closed.
                if (apdat_.IsPushSoftLabel(3))
                {
                    return Pop();
                }

                if (ary1_.IsEmpty())
                {
                    return true;
                }

                if (canvas_.CheckKeyRepeat(MyKey.RIGHT))
                {
                    // Pages wrap in both directions. With pagesNum_ = 3, pressing right on page 2
                    // gives 0, and pressing left on page 0 gives (0 - 1 + 3) % 3 = 2. Adding
                    // pagesNum_ keeps the left operand from going negative.
                    page_ = (page_ + 1) % pagesNum_;
                }
                else if (canvas_.CheckKeyRepeat(MyKey.LEFT))
                {
                    page_ = (page_ - 1 + pagesNum_) % pagesNum_;
                }

                if (canvas_.CheckKeyPulse(MyKey.FIRE))
                {

                    // The selected character is captured for the PayCost callback. Inside the
                    // callback, mode 0 adds the researcher to slot value1_. Mode 1 removes the
                    // research menu form and swaps the researcher. Both paths then push the
                    // character's talk form, clear the new flag and pop this form.
                    Character chara = ((Character)ary1_.ElementAt(page_));

                    apdat_.PayCost(chara.recruitCost_, 1, (paid) =>
                    {

                        if (mode_ == 0)
                        {
                            ResearchManager.GetInstance().AddResearcher(value1_, chara.id_);
                        }
                        else
                        {
                            apdat_.RemoveSubForm(TYPE_RESEARCH_MENU);
                            ResearchManager.GetInstance().ChangeResearcher(value1_, chara.id_);
                        }

                        Push(MakeTalkForm(chara.talks_[1], chara.id_, String.Empty));

                        chara.new_ = false;
                        Pop();
                    }, BalanceRecordType.Research);
                }
                return true;
            }

            private void DrawRecruitSelect(Graphics g)
            {
                if(ary1_.IsEmpty())
                    return;

                DrawWindow(g, LT("研究員") + " " + (page_ + 1) + "/" + pagesNum_, 0);

                int x = 0 + 3, t = 28;

                Character researcher = ((Character)ary1_.ElementAt(page_));

                // Arrows are shown only when there is more than one candidate to flip through.
                if (ary1_.Size() > 1)
                    DrawArrowLR(g, 14, 178, 18, 16, 16, 18, 0);

                apdat_.resCom2_.DrawSeb(g, x, t, 98);

                g.PushFont(10);
                apdat_.DrawFukidashi(g, researcher.text_, Color(65, 109, 166, 255), x + 6, t, 219, 34, 125, 32, true, 0);
                g.PopFont();
                apdat_.DrawHuman(g, x + 117, t + 86, 1, loopCounter_, researcher, 200, -1);


                x = 64;
                t = 103 + 3;
                Lib.FillBox(g, x, t, 113, 18, new int[] { main.AppData.ColorWhite, Color(5, 9, 128, 255) });

                g.PushFont(10);
                g.SetColor(main.AppData.ColorWhite);
                g.DrawString("獲得", x + 7, t + 9, Graphics.VCENTER);
                g.PopFont();

                // DrawNumImage returns the drawn width, which places the icon 3 pixels left of the
                // right-anchored cost. For example, a width of 40 puts it at x + 64.
                int len = apdat_.DrawNumImage(g, YEN("万", researcher.recruitCost_), 26, x + 107, t + 9, 36, false, 100);

                apdat_.resCom_.DrawSebAnchor(g, x + 107 - len - 3, t + 9, 34, 36);

                x = 8 + 3;
                t = 123 + 3 + 3;
                Lib.FillBox(g, x, t, DialogBoxWidth, 80, new int[] { Color(121, 142, 158, 255), main.AppData.ColorWhite });

                g.SetColor(67, 110, 167);
                DrawString(g, researcher.name_, x + 7, t + 5, 0);

                if (researcher.new_)
                    apdat_.resCom_.DrawSeb(g, x + 7, t + 20, 65);

                DrawString(g, "月給", x + 127, t + 5, 0);
                String text = YEN("万", researcher.GetSalaryMin());

                // The icon sits 5 pixels left of the salary text. The text width is measured first
                // because the text is right-aligned at x+209.
                apdat_.resCom_.DrawSebAnchor(g, x + 209 - Lib.StringWidth(g, text) - 5, t + 4, 34, Graphics.RIGHT);

                DrawString(g, text, x + 209, t + 5, Graphics.RIGHT);

                DrawString(g, "得意", x + 46, t + 28, 0);
                DrawString(g, researcher.GetSkill().name_, x + 120, t + 28, Graphics.HCENTER);

                DrawString(g, LT("Lv<0>", researcher.level_), x + 46, t + 44, 0);
                apdat_.DrawHorizontalMeter(g, 100, x + 72, t + 44, Researcher.GetExpRate(researcher));

                g.PushFont(10);
                g.DrawString(researcher.GetSkill().explain_, x + 107, t + 61, Graphics.HCENTER);
                g.PopFont();

                t = 212;

                // Mode 0 shows a plain confirm button. Mode 1 names the researcher currently in
                // slot value1_ and shows that researcher on the swap button.
                if (mode_ == 0)
                {
                    DrawButton(g, "決定", 71, t, 94, 3, 0, null);
                }
                else
                {
                    Researcher current = ResearchManager.GetInstance().GetResearcher(value1_);
                    Character cha = current.GetCharacter();
                    DrawButtonWithChara(g, LT("<0>と入替", cha.name_), 28, t, 175, cha, 3, 0, null);
                }
            }

            public static SubForm CreateItemBuy(ItemData item)
            {
                return new SubForm(TYPE_ITEM_BUY) { item_ = item };
            }

            private void InitItemBuy()
            {
                // processStep_ 0 fades the popup in, step 1 waits for FIRE, and step 2 fades it
                // out and closes.
                processStep_ = 0;
            }

            private bool UpdateItemBuy()
            {
                if (processStep_ == 0)
                {
                    // After four calls frame_ passes 3, is reset to 0 and moves to step 1. The
                    // reset gives the fade-out in step 2 a fresh count.
                    frame_++;
                    if (frame_ > 3)
                    {
                        frame_ = 0;
                        processStep_ = 1;
                    }
                }
                else if (processStep_ == 1)
                {
                    if (canvas_.CheckKeyPulse(MyKey.FIRE))
                    {
                        processStep_ = 2;
                    }
                }
                else if (processStep_ == 2)
                {
                    frame_++;
                    // The fourth fade-out call pushes frame_ past 3 and closes the popup.
                    if (frame_ > 3)
                    {
                        return Pop();
                    }
                }
                return true;
            }

            private void DrawItemBuy(Graphics g)
            {

                main.AppData.SetOffsetPosCenter(g, 225, 48);

                int t = 0, u = 255;

                // Step 0 eases the offset from -10 to 0 and the alpha from 0 to 255. Step 2
                // reverses both, and step 1 keeps the defaults: offset 0, fully opaque.
                if (processStep_ == 0)
                {
                    t = bririlin.unity.graph.Graph.Easing(-10, 0, 3, frame_, -100);
                    u = bririlin.unity.graph.Graph.Easing(0, 255, 3, frame_, -100);
                }
                else if (processStep_ == 2)
                {
                    t = bririlin.unity.graph.Graph.Easing(0, 10, 3, frame_, -100);
                    u = bririlin.unity.graph.Graph.Easing(255, 0, 3, frame_, -100);
                }

                g.SetRenderMode(1, u);

                Lib.FillBox(g, 0, t, 225, 48, new int[] { Color(130, 154, 255, 255), main.AppData.ColorWhite, Color(48, 97, 199, 255) });

                g.SetColor(main.AppData.ColorWhite);
                g.DrawStringBold(LT("<0> を購入した", item_.name_), 112, t + 8, main.AppData.ColorBlack, Graphics.HCENTER);
                // The stock is read at draw time, so it shows the count after the purchase.
                g.DrawStringBold(LT("現在 <0>個", item_.GetStock()), 112, t + 26, main.AppData.ColorBlack, Graphics.HCENTER);

                g.SetRenderMode();

                GameView.AddTouch(2);
            }

            public static SubForm CreateItemBox(int mode)
            {
                return new SubForm(TYPE_ITEM_BOX) { mode_ = mode };
            }

            private void InitItemBox()
            {
                // Mode 1 asks MakeItemList for the required-item list.
                bool required = mode_ == 1;
                ary1_ = apdat_.MakeItemList(required);

                // Parameter strings are built for the first item only when the list has entries.
                if (!ary1_.IsEmpty())
                    textAry_ = MakeItemParamStrs(ary1_.FirstElement() as ItemData);

                scrollList_ = new ScrollList(6, 4, ary1_.Size(), ary1_.Size(), 40, 1, 131072, 3, true)
                    .SetElementSize(32, 32)
                    .SetScrollBarOffset(8)
                    .SetListAreaOffsetX(-5)
                    .SetListAreaOffsetY(-4)
                    .SetListAreaWidthMax(217)
                    .SetListAreaHeightMax(163);

                // The background renderer is added before the item renderer, so each cell's
                // background is drawn first and the item appears on top.
                this.ScrollListElementRender += ItemBoxListBgRender;
                this.ScrollListElementRender += ItemBoxListRender;

                apdat_.ExecEvent(72, null, String.Empty, -1);

            }
  }
}
