/*
 * Draws the list cells and small panels for SubForm's car, train-placement, route, research and
 * investment screens. Each *Render method is a per-index scroll-list callback: it reads one
 * element from ary1_ or ary2_, casts it, and passes it to a Draw*Box that paints boxes, sprites
 * from apdat_.resCom_, text and dimming overlays. Several boxes also set deleteNew_ on the model
 * they draw, so drawing a cell is what sets that flag. Shared fields (select_, select3_,
 * trainSet_, array1_, textTables_ and loopCounter_) steer the highlights and the 10-, 20- and
 * 40-frame animations.
 */
namespace form {
	using data;
	using ext.util;
	using game;
	using java;
	using bririlin.unity;
	using bririlin.unity.ui;
	using bririlin.unity.util;
	using main;
	using System;
	using System.Runtime.CompilerServices;
	using surface;
  using bririlin.unity.surface;

  public partial class SubForm : MyFormBase, java.lang.JRunnable {
        /// <summary>
        /// Picks the car's animation frame from the cursor position in ary1_. The first entry gives
        /// 0. The last entry, or the one before it when the list is not full, gives 1 if the model
        /// has check 4 and 2 otherwise. Any other selection gives 1.
        /// </summary>
        private int GetSelectCarFrame(CarModel model) {
            int carsNum = ary1_.Size();
            // The list counts as full once its size reaches value2_, unless its last element is
            // the dummy model. For example, with value2_ 5 and size 5 ending in the dummy, the
            // list is not full, so select_ 3 also follows the check-4 rule.
            bool isFull = carsNum >= value2_;
            if (isFull) {
                CarModel model2 = ary1_.LastElement() as CarModel;
                if (model2.id_ == CarModel.IdDummy) {
                    isFull = false;
                }
            }
            if (select_ == 0) {
                return 0;
            }
            if (select_ == (ary1_.Size() - 1)) {
                if (model.Check(4)) {
                    return 1;
                }
                return 2;
            }
            if (select_ == (ary1_.Size() - 2)) {
                if (!isFull) {
                    if (model.Check(4)) {
                        return 1;
                    }
                    return 2;
                }
            }
            return 1;
        }
        /// <summary>
        /// The frame depends on select_ rather than on index, so every visible cell uses the same
        /// frame.
        /// </summary>
        private void CarBoxListRender(Graphics g, int index, int x, int y) {
            CarModel model = ary2_.ElementAt(index) as CarModel;
            int selectCarFrame = GetSelectCarFrame(model);
            DrawCarBox(g, x, y, model, false, selectCarFrame);
        }
        /// <summary>
        /// When current is true, the box uses the gold border and a marker sprite and shows no
        /// stock or price.
        /// </summary>
        private void DrawCarBox(Graphics g, int x, int y, CarModel model, bool current, int frame = 2) {
            if (current) {
                Lib.FillBox(g, x, y, 50, 51, new int[] { 
            Color(0xf5, 0xf2, 0xe4, 0xff), Color(0xef, 0xd0, 0x53, 0xff)
         });
            }
            else {
                Lib.FillBox(g, x, y, 50, 51, new int[] { 
            Color(0xf5, 0xf2, 0xe4, 0xff), Color(0x9b, 0x8e, 0x69, 0xff)
         });
            }
            // ClipRect pushes a clip, which is popped right after the car so that the text is not
            // clipped.
            g.ClipRect(x + 1, y + 1, 48f, 49f, true);
            this.apdat_.DrawCar(g, x + 39, y + 45, model.seb_, frame, model, 50);
            g.PopClip();
            if (!current && model.new_) {
                this.apdat_.resCom_.DrawSeb(g, (float)(x + 1), (float)(y + 1), 0x41);
            }
            g.PushFont(6);
            g.SetColor(main.AppData.ColorWhite);
            g.DrawStringBold(CarModel.TYPE_NAMES[model.type_], x + 3, (float)(y + (Jp() ? 3 : 2)), main.AppData.ColorBlack);
            g.PopFont();
            if (!current) {
                // Japanese places the stock count at the top right; other languages place it 8
                // pixels lower.
                this.apdat_.DrawNumImage(g, string.Format("×{0}",model.GetStock()), 0x4e, x + 49, y + (Jp() ? 1 : 9), 4, false, 100);
            }
            if (current) {
                this.apdat_.resCom_.DrawSebAnchor(g, x + 0x19, y + 39, 66, 2);
            }
            else {
                int integer = this.apdat_.DrawNumImage(g, YEN("万", (long)model.GetPrice(), false), 0x4d, x + 46, y + 42, 4, false, 100);
                this.apdat_.resCom_.DrawSebAnchor(g, x + 46 - integer - 2, y + 37, 0x22, 4);
            }
            // The box is dimmed only when the car is out of stock and the price is unaffordable,
            // so a car in stock stays bright regardless of money.
            if (model.GetStock() <= 0 && !this.apdat_.CheckMoney(model.GetPrice())) {
                Lib.FillAlpha(g, Lib.BLACK, x, y, 50, 51);
            }
            model.deleteNew_ = true;
            // The bobbing sprite moves one pixel every 10 frames, and its frame comes from array1_
            // indexed by model id.
            this.apdat_.resCom_.DrawSeb(g, (float)(x + 0x19), (float)(y + 6 + ((this.loopCounter_ / 10) % 2)), 0x80, this.array1_[model.id_]);
        }
        /// <summary>
        /// The selected button is drawn last, so it covers the other across their one-pixel shared
        /// edge. Buttons are 34 pixels wide in Japanese and 44 otherwise.
        /// </summary>
        private void DrawCarParamSwitchBox(Graphics g, int x, int y) {
            int w = Jp() ? 0x22 : 0x2c;
            if (select3_ == 0) {
                this.DrawCarParamSwitchButton(g, "全体", x + w - 1, y, w, 14, 1);
                this.DrawCarParamSwitchButton(g, "個別", x, y, w, 14, 0);
            }
            else {
                this.DrawCarParamSwitchButton(g, "個別", x, y, w, 14, 0);
                this.DrawCarParamSwitchButton(g, "全体", x + w - 1, y, w, 14, 1);
            }
        }
        private void DrawCarParamSwitchButton(Graphics g, string str, int x, int y, int w, int h, int index) {
            Lib.FillBox(g, x, y, w, h, new int[] { 
         Color(0xcf, 0xc0, 0xa3, 0xff), main.AppData.ColorWhite
      });
            g.PushFont(Jp() ? 10 : 9);
            g.SetColor(main.AppData.ColorBlue);
            g.DrawString(str, (float)(x + (w / 2)), (float)(y + (h / 2)), 0x22);
            g.PopFont();
            // Only the unselected button is dimmed and touchable; its touch id is 0x10000 plus 26
            // or 27.
            if (index != select3_) {
                Lib.FillAlpha(g, Lib.BLACK, x, y, w, h);
                GameView.AddTouch(g, 5, x, y, w, h, 0x10000 | (26 + index), TouchOption.Create().Margin(10, 10, 10, 10));
            }
        }
        private void DrawAffinityListBox(Graphics g, int x, int y, int generation, int gender, int affinity, int change) {
            this.DrawAffinityBox(g, x, y, generation, gender, affinity);
            this.apdat_.resCom_.DrawSeb(g, x + 0x1a, y + 2, 59, gender);
            // Blue for zero or a positive change, red for a negative one.
            g.SetColor((change >= 0) ? main.AppData.ColorBlue : main.AppData.ColorRed);
            g.DrawString(Character.GENERATION_STRS[generation], x + 51, y + 1, 2);
            // The format "+#;-#;#" prints 5 as "+5", -3 as "-3", and 0 as an empty string, because
            // "#" shows no digit for zero.
            g.DrawString(change.ToString("+#;-#;#"), x + 51, y + 12, 2);
        }
        private void DrawTrainPlaceListBoxRender(Graphics g, int index, int x, int y) {
            Platform platform = ary1_.ElementAt(index) as Platform;
            DrawTrainPlaceBox(g, index, x, y, platform, Color(0x8d, 0xe1, 0x7a, 0xff));
        }
        private void DrawTrainPlaceBox(Graphics g, int index, int x, int y, Platform platform, int trainBgColor) {
            TrainManager instance = TrainManager.GetInstance();
            // A platform with no train set is drawn grey with a placeholder sprite.
            TrainSet trainSet = instance.SearchTrainSet(platform.platformNo_);
            bool isEmpty = trainSet == null;
            if (isEmpty) {
                Lib.FillBox(g, x, y, 220, 60, new int[] { 
            Color(0xa7, 0xab, 0xa3, 0xff), Color(0xd5, 0xda, 0xd5, 0xff)
         });
            }
            else {
                Lib.FillBox(g, x, y, 220, 60, new int[] { 
            Color(0xa7, 0xab, 0xa3, 0xff), Color(0xe7, 0xe7, 0xe7, 0xff)
         });
            }
            int x2 = x + 1;
            int y2 = y + 1;
            if (isEmpty) {
                Lib.FillBox(g, x2, y2, 70, 58, Color(0xad, 0xad, 0xad, 0xff));
                this.apdat_.resCom_.DrawSeb(g, x2 + 6, y2 + 0x1a, 75);
            }
            else {
                Lib.FillBox(g, x2, y2, 70, 58, trainBgColor);
                // Only the set's first car is shown.
                CarModel model = trainSet[0];
                this.apdat_.DrawCar(g, x2 + 48, y2 + 51, model.seb_, 2, model, 50);
                this.apdat_.resCom_.DrawSeb(g, x2 + 35, y2 + 0x15 + ((this.loopCounter_ / 10) % 2), 0x80, this.array1_[index]);
            }
            int textX = x + 0x47;
            int textY = y + 1;
            g.SetColor(main.AppData.ColorBlack);
            Map map = this.apdat_.maps_[0];
            g.DrawString(this.apdat_.MakeFloorStr(map, platform.floor_, LT("B/F")), textX + 3, textY + 5);
            g.DrawString(LT("<0>番線", platform.platformNo_ + 1), textX + 20, textY + 5);
            // A missing route (-1) takes precedence over the empty-platform message.
            if (platform.Route == -1) {
                g.SetColor(0x4c, 0x4c, 0x4c);
                g.DrawString("路線が設定されていません", (float)(x + 0x92), (float)(y + 0x18), 2);
            }
            else if (isEmpty) {
                g.SetColor(0x4c, 0x4c, 0x4c);
                g.DrawString("新しく車両を配置する", (float)(x + 0x92), (float)(y + 0x18), 2);
            }
            else {
                DrawTrainParams(g, textX + 3, textY + 20, trainSet, true);
            }
            // The platform holding the current train set, and any platform with no route, are
            // dimmed; the current one also gets a marker.
            if ((trainSet == this.trainSet_) || (platform.Route == -1)) {
                Lib.FillAlpha(g, Lib.BLACK, x, y, 220, 60);
            }
            if (trainSet == this.trainSet_) {
                this.apdat_.resCom_.DrawSebAnchor(g, x + 35, y + 31, 66, 0x22);
            }
        }
        private void DrawRouteSelectListBoxRender(Graphics g, int index, int x, int y) {
            RouteData data = ary1_.ElementAt(index) as RouteData;
            // Routes with state_ 1 show full details; others show a box with the route points
            // needed to find them.
            if (data.state_ == 1) {
                DrawRouteBox(g, x, y, data);
            }
            else {
                DrawUnfindedRouteBox(g, x, y, data);
            }
        }
        private void DrawRouteBox(Graphics g, int x, int y, RouteData route) {
            Lib.FillBox(g, x, y, 0xda, 40, new int[] { 
            main.AppData.ColorWhite, Color(0xe5, 0xeb, 0xed, 0xff)
         });
            int boxX = x + 1;
            int boxY = y + 1;
            Lib.FillBox(g, boxX, boxY, 58, 38, new int[] { 
            Color(92, 120, 0x93, 0xff), Color(0x70, 0x95, 0xff, 0xff)
         });
            g.SetColor(main.AppData.ColorWhite);
            g.DrawLine(boxX + 1, boxY + 2, (boxX + 1) + 55, boxY + 2, 1f);
            g.DrawLine(boxX + 1, boxY + 1, boxX + 1, (boxY + 1) + 36, 1f);
            g.SetColor(0x8d, 0xaf, 0xe5);
            g.DrawLine((boxX + 1) + 55, boxY + 1, (boxX + 1) + 55, (boxY + 1) + 36, 1f);
            apdat_.resCom2_.DrawSeb(g, boxX + 13, boxY + 0x17, 0x68, 0);
            this.DrawRankStars(g, boxX + 3, boxY + 0x18, route.rank_, 5, -1);
            if (route.Check(2)) {
                this.apdat_.resCom_.DrawSeb(g, boxX - 1, boxY - 1, 67);
            }
            if (route.new_) {
                this.apdat_.resCom_.DrawSeb(g, boxX + 2, boxY + 2, 0x41);
            }
            boxX = x + 59;
            boxY = y + 1;
            g.PushFont(10);
            g.ClipRect(boxX + 3, boxY, 154f, 18f, true);
            TrainManager manager = TrainManager.GetInstance();
            // platformNo is -1 when no platform runs the route; otherwise the box is dimmed and
            // shows the running month and platform.
            int platformNo = manager.SearchPlatformNoOfRoute(route.id_);
            Platform platform = this.apdat_.map_.GetPlatform(platformNo);
            int genarationGroup = this.apdat_.GetGroundUnderAffinity(route);
            int[][] customerRates = route.GetCustomerRates(genarationGroup);
            // Two passes over the same rates. Pass 0 draws the extra icons above the row for
            // counts over 2, and pass 1 draws up to two icons on the row. Both walk leftwards from
            // the right edge.
            for (int i = 0; i < 2; i++) {
                int x2 = boxX + 145;
                int y2 = boxY + 5;
                for (int j = customerRates.Length - 1; j >= 0; j--) {
                    for (int k = customerRates[j].Length - 1; k >= 0; k--) {
                        int rate = customerRates[j][k];
                        if (rate != 0) {
                            // Each 25 points of rate gives one icon, with at least one for any
                            // nonzero rate: 10 gives 1, 60 gives 2, 80 gives 3. x then moves left
                            // by at most two icons (22 pixels) per entry.
                            int count = main.AppData.ClampMin(rate / 0x19, 1);
                            this.DrawGenerationRate(g, x2, y2, j, k, count, i);
                            x2 -= main.AppData.ClampMax(count, 2) * 11;
                        }
                    }
                }
            }
            g.PopClip();
            g.SetColor(main.AppData.ColorWhite);
            g.DrawStringBold(LF("8, , +3"), route.name_, boxX + 3, boxY + 4, main.AppData.ColorBlack);
            Lib.FillBox(g, boxX + 3, boxY + 18, 0x9a, 0x13, Color(0xc3, 0xe7, 0xf7, 0xff));
            g.SetColor(main.AppData.ColorBlue);
            g.DrawString("運賃", boxX + 49, boxY + 0x17);
            g.SetColor(main.AppData.ColorBlack);
            g.DrawString(LT("<0>円～", Comma(route.GetFareMin())), boxX + 0x75, boxY + 0x17, 4);
            g.DrawString(LT("<0>円", Comma(route.GetFareMax())), boxX + 0x9b, boxY + 0x17, 4);
            g.PopFont();
            if (platformNo != -1) {
                Lib.FillAlpha(g, Lib.BLACK, x, y, 0xda, 40);
                this.apdat_.resCom_.DrawSeb(g, (float)(x + 0x13), (float)(y + 0x15 + ((this.loopCounter_ / 10) % 2)), 0x80, genarationGroup);
                g.SetColor(main.AppData.ColorWhite);
                g.DrawStringBold(LF("10"), LT("<0>か月目", route.GetPeriodMonth() + 1), x + 29, y + 0x17, main.AppData.ColorBlack, 2);
                g.DrawStringBold(LT("<0>番線で運行中", platformNo + 1), x + 0x6d, y + 20, main.AppData.ColorBlack, 0x22);
            }
            route.deleteNew_ = true;
        }
        private void DrawGenerationRate(Graphics g, int x, int y, int generation, int gender, int num, int line) {
            if ((line == 0) && (num > 2)) {
                for (int i = 0; i < num - 2; i++) {
                    // For a count of 3 in pass 0, one icon is drawn 5 pixels right and 7 pixels
                    // up; the sprite frame is generation*2+gender.
                    this.apdat_.resCom_.DrawSeb(g, (float)((x + 5) - (11 * i)), (float)(y - 7), 0x4a, (generation * 2) + gender);
                }
            }
            else if (line == 1) {
                int count = main.AppData.ClampMax(num, 2);
                for (int j = 0; j < count; j++) {
                    this.apdat_.resCom_.DrawSeb(g, (float)(x - (11 * j)), (float)y, 0x4a, (generation * 2) + gender);
                }
            }
        }
        private void DrawUnfindedRouteBox(Graphics g, int x, int y, RouteData route) {
            Lib.FillBox(g, x, y, 0xda, 40, new int[] { 
            main.AppData.ColorWhite, Color(0x39, 52, 0x53, 0xff)
         });
            g.PushFont(10);
            g.SetColor(main.AppData.ColorWhite);
            g.DrawString("？？？？", x + 15, y + 20, 32);
            int index = this.apdat_.map_.GetMapData().id_;
            // The discovery points are read for the current map's id.
            g.DrawString(LT("路線ﾎﾟｲﾝﾄ <0>で発見", route.foundRoutePoints_[index]), x + 0x7a, y + 20, 32);
            g.PopFont();
        }
        private void DrawGenerationBox(Graphics g, int x, int y, int generation) {
            this.apdat_.resCom_.DrawSeb(g, (float)x, (float)y, 0x51);
            this.apdat_.resCom_.DrawSebAnchor(g, (float)(x + 0x17), (float)(y + 1), 0x52, generation, 2);
            this.apdat_.resCom_.DrawSeb(g, x + 1, y + 0x18, 59, 0);
            // The two figure sprites use frames generation*2 and generation*2+1, one for each
            // gender.
            this.apdat_.resCom_.DrawSeb(g, (float)(x + 8), (float)(y + 0x10), 0x4a, generation * 2);
            this.apdat_.resCom_.DrawSeb(g, x + 38, y + 0x18, 59, 1);
            this.apdat_.resCom_.DrawSeb(g, (float)(x + 0x1a), (float)(y + 0x10), 0x4a, (generation * 2) + 1);
        }
        private void DrawResearchTypeNumBox(Graphics g, int x, int y, int type) {
            Lib.FillGradationRect2(g, x, y, 0x49, 28, main.AppData.ColorWhite, Color(0xa1, 0xc6, 0xf3, 0xff), Color(63, 0x8b, 0xe7, 0xff));
            g.SetColor(main.AppData.ColorWhite);
            g.DrawString(main.AppData.ResearchStrs[type], (float)(x + 0x18), (float)(y + 14));
            ResearchManager instance = ResearchManager.GetInstance();
            this.apdat_.DrawNumberCircle(g, x - 1, y - 1, instance.GetNumUnlockedResearchOf(type), 100);
        }
        private void ResearchListBoxRender(Graphics g, int index, int x, int y) {
            DrawResearchBox(g, x, y, index);
        }
        private void DrawResearchBox(Graphics g, int x, int y, int index) {
            int x2 = x + 2;
            int y2 = y + 2;
            ResearchManager instance = ResearchManager.GetInstance();
            Researcher researcher = instance.GetResearcher(index);
            int openSlotsNum = instance.GetOpenSlotsNum();
            g.PushFont(10);
            // The index equal to the open-slot count is the cell for buying a slot, with its coin
            // cost. Higher indices are dimmed locked cells. Lower indices show a hiring prompt
            // when empty, or the researcher.
            if (index == openSlotsNum) {
                Lib.FillBox(g, x, y, 0xde, 50, new int[] { 
            Color(0x70, 0x70, 106, 0xff), main.AppData.ColorGray
         });
                Lib.FillBox(g, x2, y2, 46, 46, Color(103, 103, 100, 0xff));
                this.apdat_.resCom_.DrawSebAnchor(g, x2 + 0x17, y2 + 0x17, 62, 0x22);
                this.apdat_.resCom_.DrawSeb(g, x + 0x41, y + 0x11, 55);
                this.apdat_.DrawNumImage(g, (long)instance.GetOpenSlotCoinCost(), 0x1a, x + 0x53, y + 20, 1, false, 100);
                g.SetColor(main.AppData.ColorWhite);
                g.DrawString("研究員枠の追加", x + 110, y + 25, 32);
            }
            else if (index > openSlotsNum) {
                Lib.FillBox(g, x, y, 0xde, 50, new int[] { 
            Color(0x70, 0x70, 106, 0xff), main.AppData.ColorGray
         });
                Lib.FillBox(g, x2, y2, 46, 46, Color(103, 103, 100, 0xff));
                Lib.FillAlpha(g, Lib.BLACK, x, y, 0xde, 50);
                this.apdat_.resCom_.DrawSebAnchor(g, x2 + 0x17, y2 + 0x17, 62, 0x22);
            }
            else if (researcher == null) {
                Lib.FillBox(g, x, y, 0xde, 50, new int[] { 
            Color(0x70, 0x70, 106, 0xff), main.AppData.ColorGray
         });
                Lib.FillBox(g, x2, y2, 46, 46, Color(103, 103, 100, 0xff));
                g.SetColor(main.AppData.ColorWhite);
                g.DrawString("研究員を募集する", (float)(x + 0x6f), (float)(y + 0x19), 0x22);
            }
            else {
                Character character = researcher.GetCharacter();
                // A newly employed character gets only the announcement banner, without portrait
                // or status.
                if (character.newEmploy_) {
                    Lib.FillBox(g, x, y, 0xde, 50, new int[] { 
               Color(130, 0x9a, 0xff, 0xff), main.AppData.ColorWhite, Color(48, 97, 0xc7, 0xff)
            });
                    DrawStringBold(g, LT("<0>さんを採用しました", researcher.GetCharacter().name_), x, y, 0xde, 50, main.AppData.ColorBlack, 0x22, main.AppData.ColorWhite);
                }
                else {
                    Lib.FillBox(g, x, y, 0xde, 50, new int[] { 
               Color(0xe0, 0xe0, 0xd4, 0xff), main.AppData.ColorWhite
            });
                    Lib.FillBox(g, x2, y2, 46, 46, Color(0xcc, 0xcc, 0xb0, 0xff));
                    this.apdat_.DrawHuman(g, x2 + 0x16, y2 + 0x2c, 1, this.loopCounter_, character, 100, -1);
                    if (researcher.IsRunning()) {
                        this.apdat_.resCom_.DrawSeb(g, x2 + 2, y2 + 2, 0x53);
                        if (Jp()) {
                            this.apdat_.resCom_.DrawSeb(g, x2, y2 + 36, 0x54);
                        }
                        // Remaining time is divided by 60 twice and floored, with a minimum of 1;
                        // for example, 5400 gives 1 and 7300 gives 2.
                        int hours = main.AppData.ClampMin(researcher.GetRemainingTime() / 60 / 60, 1);
                        this.apdat_.DrawNumImage(g, hours, 0x4d, (x2 + 0x2c) - 4, y2 + 37, 4, false, 100);
                        this.apdat_.resCom_.DrawSebAnchor(g, x2 + 0x2c, y2 + 37, 0x4d, 27, 4);
                    }
                    string text;
                    int width;
                    if (researcher.IsRunning()) {
                        width = 189;
                        ResearchData data = researcher.GetResearch();
                        text = LT("現在 <0>を実施中", data.name_);
                    }
                    else {
                        width = 119;
                        text = "何をしましょう？";
                    }
                    // The bubble is wider while research is running, to fit the research name.
                    this.apdat_.DrawFukidashi(g, text, main.AppData.ColorBlack, x + 27, y + 2, width, 0x19, 11, 0x22, true, 0);
                    // The delay label blinks, 20 frames on and 20 off.
                    if (researcher.IsDelay() && ((this.loopCounter_ / 20) % 2) == 0) {
                        g.SetColor(main.AppData.ColorRed);
                        g.DrawStringBold("遅延中…", (float)(x + 0xd3), (float)(y + 8), main.AppData.ColorWhite, 4);
                    }
                    if (!researcher.IsRunning()) {
                        Lib.FillBox(g, x + 0x9f, y + 4, 61, 0x10, new int[] { 
                Color(0xec, 240, 0xe3, 0xff), Color(0xd4, 0xda, 0xc9, 0xff)
             });
                        g.SetColor(main.AppData.ColorBlack);
                        g.DrawString("指示を出す", (float)((x + 0x9f) + 30), (float)((y + 4) + 8), 0x22);
                    }
                    g.SetColor(main.AppData.ColorLightGray);
                    // Every 40 frames, the bottom line alternates between skill plus level and
                    // name plus salary.
                    if (((this.loopCounter_ / 40) % 2) == 0) {
                        g.DrawString(LT("得意:<0>", character.GetSkill().name_), x + 51, y + 0x22);
                        bool levelMax = researcher.IsLevelMax();
                        string str = levelMax ? LT("MAX") : ("" + researcher.GetLevel());
                        // "Lv" is placed just left of the level text by measuring that text's
                        // width.
                        g.DrawString(LT("Lv"), (float)((x + 0xd8) - Lib.StringWidth(g, str) - 1), (float)((y + 0x22)), 4);
                        g.SetColor(levelMax ? main.AppData.ColorRed : main.AppData.ColorLightGray);
                        g.DrawString(str, (float)(x + 0xd8), (float)(y + 0x22), 4);
                    }
                    else {
                        g.DrawString(character.name_, x + 51, y + 0x22);
                        g.DrawString("月給", (float)(x + (Jp() ? 0xac : 0x9d)), (float)(y + 0x22));
                        g.DrawString("<pic=money>" + YEN("万", (long)researcher.GetSalary()), (float)(x + 0xd8), (float)(y + 0x22), 4);
                    }
                }
            }
            g.PopFont();
        }
        private void DrawTotalSalary(Graphics g, int x, int y) {
            int n = ResearchManager.GetInstance().TotalSalary();
            Lib.FillBox(g, x, y, 0xe0, 0x12, new int[] { 
            Color(63, 106, 0x7d, 0xff), main.AppData.ColorWhite, Color(0x70, 0x97, 0xa3, 0xff)
         });
            g.PushFont(10);
            g.SetColor(main.AppData.ColorWhite);
            g.DrawString("合計月給", (x + 0x70) - 8, y + 9, 36);
            g.DrawString("<pic=money>" + YEN("万", n), (x + 0x70) + 8, y + 9, 32);
            g.PopFont();
        }
        /// <summary>
        /// Builds one row pair per term script: the condition text in column 0, and LT("", 1) in
        /// column 1. Types other than the three handled leave both cells null.
        /// </summary>
        private string[][] CreateInvestTermStringTable(ResearchData research) {
            int[][] termScript_ = research.termScript_;
            string[][] strArray = new string[termScript_.Length][];
            for (int i = 0; i < strArray.Length; i++) {
                strArray[i] = new string[2];
                int[] numArray = termScript_[i];
                // numArray[0] is the script type and its arguments follow; ItemNum, for example,
                // uses [1] as the item index and [2] as the count.
                Script.Type type = (Script.Type)numArray[0];
                if (type == Script.Type.TownLevel) {
                    strArray[i][0] = LT("ﾀｳﾝﾚﾍﾞﾙが<0>になる", (long)numArray[1]);
                    strArray[i][1] = LT("", 1L);
                }
                else if (type == Script.Type.ItemTypeNum) {
                    strArray[i][0] = LT("ｱｲﾃﾑを<0>種類集める", (long)numArray[1]);
                    strArray[i][1] = LT("", 1L);
                }
                else if (type == Script.Type.ItemNum) {
                    ItemData data = this.apdat_.itemData_[numArray[1]];
                    strArray[i][0] = LT("ｱｲﾃﾑ:<0>を<1>個集める", data.name_ + "\t" + numArray[2]);
                    strArray[i][1] = LT("", 1L);
                }
            }
            return strArray;
        }
        private void BuildInvestListBoxRender(Graphics g, int index, int x, int y) {
            // Page 0 draws from ary1_; other pages draw from ary2_, together with textTables_ at
            // the same index.
            if (page_ == 0) {
                ResearchData research = ary1_.ElementAt(index) as ResearchData;
                this.DrawBuildInvestBox(g, x, y, research);
            }
            else {
                ResearchData data = ary2_.ElementAt(index) as ResearchData;
                this.DrawInvestTermBox(g, index, x, y, data);
            }
        }
        private void DrawBuildInvestBox(Graphics g, int x, int y, ResearchData research) {
            research.deleteNew_ = true;
            ChipModel model = this.apdat_.chipModels_[research.dataId_];
            Lib.FillBox(g, x, y, 0xd8, 36, new int[] { 
         Color(0xc1, 0xc1, 0xc1, 0xff), main.AppData.ColorWhite
      });
            int x2 = x + 2;
            int y2 = y + 2;
            Lib.FillBox(g, x2, y2, 50, 32, Color(0xb8, 0xcc, 0xb9, 0xff));
            g.ClipRect(x2, y2, 50f, 32f, true);
            int scale = 100;
            // Models larger than one cell are drawn at 50%, which centres them at x2+25-15.
            if ((model.sizeWidth_ > 1) || (model.sizeHeight_ > 1)) {
                scale = 50;
            }
            DrawScaledChipModel(g, model, x2 + 0x19 - 30 * scale / 100, y2 + 32 - 29 * scale / 100, scale);
            g.PopClip();
            if (model.state_ == 1) {
                g.PushFont(10);
                g.SetColor(main.AppData.ColorWhite);
                g.DrawString("所有済み", x2 + 0x19, y2 + 0x15, 2);
                g.PopFont();
            }
            if (research.new_) {
                this.apdat_.resCom_.DrawSeb(g, x2 + 1, y2 + 0x15, 0x41);
            }
            g.SetColor(main.AppData.ColorBlack);
            g.DrawString(LF("8, -10, +1, 4"), LT("#<0>", (long)research.number_), (float)(x + 0x4e), (float)(y + 6), 4);
            g.DrawString(LF("8, -10, +1"), research.name_, (float)(x + 0x55), (float)(y + 6));
            g.PushFont(10);
            g.SetColor(main.AppData.ColorLightGray);
            g.DrawString(LT("所要:<0>", LT("<0>時間", research.periodHour_)), x + 56, y + 0x15);
            g.PopFont();
            // The cost digits use sprite 26 when CheckPoint passes and 112 otherwise.
            int numSeb = this.apdat_.CheckPoint(research.cost_) ? 0x1a : 0x70;
            int width = this.apdat_.DrawNumImage(g, Comma(research.cost_), numSeb, x + 0xd1, y + 0x16, 4, false, 100);
            DrawCurrencyIcon(g, research.currency_, ((x + 0xd1) - width) - 2, y + 20, 4);
        }
        private void DrawInvestTermBox(Graphics g, int index, int x, int y, ResearchData research) {
            Lib.FillBox(g, x, y, 0xd8, 36, new int[] { 
         Color(0xa4, 0xa4, 0xa4, 0xff), Color(210, 0xd7, 0xd9, 0xff)
      });
            this.apdat_.resCom_.DrawSeb(g, x + 10, y + 8, 62);
            g.PushFont(10);
            DrawString(g, LT("#<0>", (long)research.number_), x + 0x11, y + 0x19, 2, main.AppData.ColorBlack);
            g.PopFont();
            // textTables_ is read at the same index as the ary2_ element, and its rows are 16
            // pixels apart.
            string[][] strArray = this.textTables_[index];
            for (int i = 0; i < strArray.Length; i++) {
                int textX = x + 35;
                int textY = (y + 4) + (i * 0x10);
                g.PushFont(Jp() ? 12 : 10);
                DrawString(g, strArray[i][0], textX + (Jp() ? 0 : -5), textY, 1, main.AppData.ColorBlack);
                g.PopFont();
                g.PushFont(10);
                DrawString(g, strArray[i][1], textX + 0xb1, textY + 0x12, 4, main.AppData.ColorBlue);
                g.PopFont();
            }
        }
        private SubForm MakeInvestUnlockDialog(ResearchData research) {
            // The buttons string is "[c", the cost, "]" and the translated label with no tab, so
            // the dialog gets one button.
            return MakeDialog("ロックを解除しますか?", string.Concat(new object[] { "[c", research.unlockCost_, "]", LT("解除") }), 0, "メッセージ");
        }
    } 
}
