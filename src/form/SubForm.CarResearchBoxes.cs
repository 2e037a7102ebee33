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
        private int GetSelectCarFrame(CarModel model) {
            int num = ary1_.Size();
            bool flag = num >= value2_;
            if (flag) {
                CarModel model2 = ary1_.LastElement() as CarModel;
                if (model2.id_ == CarModel.IdDummy) {
                    flag = false;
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
                if (!flag) {
                    if (model.Check(4)) {
                        return 1;
                    }
                    return 2;
                }
            }
            return 1;
        }
        private void CarBoxListRender(Graphics g, int index, int x, int y) {
            CarModel model = ary2_.ElementAt(index) as CarModel;
            int selectCarFrame = GetSelectCarFrame(model);
            DrawCarBox(g, x, y, model, false, selectCarFrame);
        }
        private void DrawCarBox(Graphics g, int x, int y, CarModel model, bool current, int frame = 2) {
            if (current) {
                Lib.FillBox(g, x, y, TYPE_MAP_LOAD, TYPE_TRADER_SELECT, new int[] { 
            Color(0xf5, 0xf2, 0xe4, 0xff), Color(0xef, 0xd0, 0x53, 0xff)
         });
            }
            else {
                Lib.FillBox(g, x, y, TYPE_MAP_LOAD, TYPE_TRADER_SELECT, new int[] { 
            Color(0xf5, 0xf2, 0xe4, 0xff), Color(0x9b, 0x8e, 0x69, 0xff)
         });
            }
            g.ClipRect(x + 1, y + 1, 48f, 49f, true);
            this.apdat_.DrawCar(g, x + TYPE_CAMERA_MOVE, y + TYPE_RECRUIT_SELECT, model.seb_, frame, model, TYPE_MAP_LOAD);
            g.PopClip();
            if (!current && model.new_) {
                this.apdat_.resCom_.DrawSeb(g, (float)(x + 1), (float)(y + 1), 0x41);
            }
            g.PushFont(6);
            g.SetColor(main.AppData.ColorWhite);
            g.DrawStringBold(CarModel.TYPE_NAMES[model.type_], x + 3, (float)(y + (Jp() ? 3 : 2)), main.AppData.ColorBlack);
            g.PopFont();
            if (!current) {
                this.apdat_.DrawNumImage(g, string.Format("×{0}",model.GetStock()), 0x4e, x + TYPE_HIGHSCORE, y + (Jp() ? 1 : 9), 4, false, SHOP_SELECT_MENU_SIZE);
            }
            if (current) {
                this.apdat_.resCom_.DrawSebAnchor(g, (float)(x + 0x19), (float)(y + TYPE_CAMERA_MOVE), TYPE_ITEM_BUY_NUM_SELECT, 2);
            }
            else {
                int integer = this.apdat_.DrawNumImage(g, YEN("万", (long)model.GetPrice(), false), 0x4d, x + TYPE_ITEM_BUY, y + TYPE_MAP_LEVEL_UP, 4, false, SHOP_SELECT_MENU_SIZE);
                this.apdat_.resCom_.DrawSebAnchor(g, (float)(x + TYPE_ITEM_BUY - integer - 2), (float)(y + TYPE_TOWN_DEVELOP_CONFIRM), 0x22, 4);
            }
            if (model.GetStock() <= 0 && !this.apdat_.CheckMoney(model.GetPrice())) {
                Lib.FillAlpha(g, Lib.BLACK, x, y, TYPE_MAP_LOAD, TYPE_TRADER_SELECT);
            }
            model.deleteNew_ = true;
            this.apdat_.resCom_.DrawSeb(g, (float)(x + 0x19), (float)(y + 6 + ((this.loopCounter_ / 10) % 2)), 0x80, this.array1_[model.id_]);
        }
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
            if (index != select3_) {
                Lib.FillAlpha(g, Lib.BLACK, x, y, w, h);
                GameView.AddTouch(g, 5, x, y, w, h, 0x10000 | (26 + index), TouchOption.Create().Margin(10, 10, 10, 10));
            }
        }
        private void DrawAffinityListBox(Graphics g, int x, int y, int generation, int gender, int affinity, int change) {
            this.DrawAffinityBox(g, x, y, generation, gender, affinity);
            this.apdat_.resCom_.DrawSeb(g, (float)(x + 0x1a), (float)(y + 2), TYPE_SEASON_EVENT, gender);
            g.SetColor((change >= 0) ? main.AppData.ColorBlue : main.AppData.ColorRed);
            g.DrawString(Character.GENERATION_STRS[generation], (float)(x + TYPE_TRADER_SELECT), (float)(y + 1), 2);
            g.DrawString(change.ToString("+#;-#;#"), (float)(x + TYPE_TRADER_SELECT), (float)(y + 12), 2);
        }
        private void DrawTrainPlaceListBoxRender(Graphics g, int index, int x, int y) {
            Platform platform = ary1_.ElementAt(index) as Platform;
            DrawTrainPlaceBox(g, index, x, y, platform, Color(0x8d, 0xe1, 0x7a, 0xff));
        }
        private void DrawTrainPlaceBox(Graphics g, int index, int x, int y, Platform platform, int trainBgColor) {
            TrainManager instance = TrainManager.GetInstance();
            TrainSet trainSet = instance.SearchTrainSet(platform.platformNo_);
            bool flag = trainSet == null;
            if (flag) {
                Lib.FillBox(g, x, y, 220, TYPE_LOBI, new int[] { 
            Color(0xa7, 0xab, 0xa3, 0xff), Color(0xd5, 0xda, 0xd5, 0xff)
         });
            }
            else {
                Lib.FillBox(g, x, y, 220, TYPE_LOBI, new int[] { 
            Color(0xa7, 0xab, 0xa3, 0xff), Color(0xe7, 0xe7, 0xe7, 0xff)
         });
            }
            int x2 = x + 1;
            int y2 = y + 1;
            if (flag) {
                Lib.FillBox(g, x2, y2, 70, TYPE_SEASON_EVENT_SELECT, Color(0xad, 0xad, 0xad, 0xff));
                this.apdat_.resCom_.DrawSeb(g, (float)(x2 + 6), (float)(y2 + 0x1a), DialogBoxHeight);
            }
            else {
                Lib.FillBox(g, x2, y2, 70, TYPE_SEASON_EVENT_SELECT, trainBgColor);
                CarModel model = trainSet[0];
                this.apdat_.DrawCar(g, x2 + TYPE_ITEM_EQUIP, y2 + TYPE_TRADER_SELECT, model.seb_, 2, model, TYPE_MAP_LOAD);
                this.apdat_.resCom_.DrawSeb(g, (float)(x2 + TYPE_TRAIN_DEVELOP_CONFIRM), (float)(y2 + 0x15 + ((this.loopCounter_ / 10) % 2)), 0x80, this.array1_[index]);
            }
            int num3 = x + 0x47;
            int num4 = y + 1;
            g.SetColor(main.AppData.ColorBlack);
            Map map = this.apdat_.maps_[0];
            g.DrawString(this.apdat_.MakeFloorStr(map, platform.floor_, LT("B/F")), (float)(num3 + 3), (float)(num4 + 5));
            g.DrawString(LT("<0>番線", (long)(platform.platformNo_ + 1)), (float)(num3 + 20), (float)(num4 + 5));
            if (platform.Route == -1) {
                g.SetColor(0x4c, 0x4c, 0x4c);
                g.DrawString("路線が設定されていません", (float)(x + 0x92), (float)(y + 0x18), 2);
            }
            else if (flag) {
                g.SetColor(0x4c, 0x4c, 0x4c);
                g.DrawString("新しく車両を配置する", (float)(x + 0x92), (float)(y + 0x18), 2);
            }
            else {
                DrawTrainParams(g, num3 + 3, num4 + 20, trainSet, true);
            }
            if ((trainSet == this.trainSet_) || (platform.Route == -1)) {
                Lib.FillAlpha(g, Lib.BLACK, x, y, 220, TYPE_LOBI);
            }
            if (trainSet == this.trainSet_) {
                this.apdat_.resCom_.DrawSebAnchor(g, (float)(x + TYPE_TRAIN_DEVELOP_CONFIRM), (float)(y + TYPE_MAIL_BOX), TYPE_ITEM_BUY_NUM_SELECT, 0x22);
            }
        }
        private void DrawRouteSelectListBoxRender(Graphics g, int index, int x, int y) {
            RouteData data = ary1_.ElementAt(index) as RouteData;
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
            int num = x + 1;
            int num2 = y + 1;
            Lib.FillBox(g, num, num2, TYPE_SEASON_EVENT_SELECT, TYPE_TARGET_CUSTOMER_SELECT, new int[] { 
            Color(DLGID_INVEST_UNLOCK, 120, 0x93, 0xff), Color(0x70, 0x95, 0xff, 0xff)
         });
            g.SetColor(main.AppData.ColorWhite);
            g.DrawLine(num + 1, num2 + 2, (num + 1) + TYPE_PLATFORM_SELECT, num2 + 2, 1f);
            g.DrawLine(num + 1, num2 + 1, num + 1, (num2 + 1) + TYPE_TOWN_DEVELOP, 1f);
            g.SetColor(0x8d, 0xaf, 0xe5);
            g.DrawLine((num + 1) + TYPE_PLATFORM_SELECT, num2 + 1, (num + 1) + TYPE_PLATFORM_SELECT, (num2 + 1) + TYPE_TOWN_DEVELOP, 1f);
            apdat_.resCom2_.DrawSeb(g, (float)(num + 13), (float)(num2 + 0x17), 0x68, 0);
            this.DrawRankStars(g, num + 3, num2 + 0x18, route.rank_, 5, -1);
            if (route.Check(2)) {
                this.apdat_.resCom_.DrawSeb(g, (float)(num - 1), (float)(num2 - 1), TYPE_ITEM_USE_NUM_SELECT);
            }
            if (route.new_) {
                this.apdat_.resCom_.DrawSeb(g, (float)(num + 2), (float)(num2 + 2), 0x41);
            }
            num = x + TYPE_SEASON_EVENT;
            num2 = y + 1;
            g.PushFont(10);
            g.ClipRect(num + 3, num2, 154f, 18f, true);
            TrainManager manager = TrainManager.GetInstance();
            int num3 = manager.SearchPlatformNoOfRoute(route.id_);
            Platform platform = this.apdat_.map_.GetPlatform(num3);
            int genarationGroup = this.apdat_.GetGroundUnderAffinity(route);
            int[][] customerRates = route.GetCustomerRates(genarationGroup);
            for (int i = 0; i < 2; i++) {
                int x2 = num + 145;
                int num7 = num2 + 5;
                for (int j = customerRates.Length - 1; j >= 0; j--) {
                    for (int k = customerRates[j].Length - 1; k >= 0; k--) {
                        int num10 = customerRates[j][k];
                        if (num10 != 0) {
                            int num11 = main.AppData.ClampMin(num10 / 0x19, 1);
                            this.DrawGenerationRate(g, x2, num7, j, k, num11, i);
                            x2 -= main.AppData.ClampMax(num11, 2) * 11;
                        }
                    }
                }
            }
            g.PopClip();
            g.SetColor(main.AppData.ColorWhite);
            g.DrawStringBold(LF("8, , +3"), route.name_, (float)(num + 3), (float)(num2 + 4), main.AppData.ColorBlack);
            Lib.FillBox(g, num + 3, num2 + 18, 0x9a, 0x13, Color(0xc3, 0xe7, 0xf7, 0xff));
            g.SetColor(main.AppData.ColorBlue);
            g.DrawString("運賃", (float)(num + TYPE_HIGHSCORE), (float)(num2 + 0x17));
            g.SetColor(main.AppData.ColorBlack);
            g.DrawString(LT("<0>円～", Comma(route.GetFareMin())), (float)(num + 0x75), (float)(num2 + 0x17), 4);
            g.DrawString(LT("<0>円", Comma(route.GetFareMax())), (float)(num + 0x9b), (float)(num2 + 0x17), 4);
            g.PopFont();
            if (num3 != -1) {
                Lib.FillAlpha(g, Lib.BLACK, x, y, 0xda, 40);
                this.apdat_.resCom_.DrawSeb(g, (float)(x + 0x13), (float)(y + 0x15 + ((this.loopCounter_ / 10) % 2)), 0x80, genarationGroup);
                g.SetColor(main.AppData.ColorWhite);
                g.DrawStringBold(LF("10"), LT("<0>か月目", (long)(route.GetPeriodMonth() + 1)), (float)(x + TYPE_RESEARCH_MENU), (float)(y + 0x17), main.AppData.ColorBlack, 2);
                g.DrawStringBold(LT("<0>番線で運行中", (long)(num3 + 1)), (float)(x + 0x6d), (float)(y + 20), main.AppData.ColorBlack, 0x22);
            }
            route.deleteNew_ = true;
        }
        private void DrawGenerationRate(Graphics g, int x, int y, int generation, int gender, int num, int line) {
            if ((line == 0) && (num > 2)) {
                for (int i = 0; i < num - 2; i++) {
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
            main.AppData.ColorWhite, Color(0x39, TYPE_TRAIN_SET_APPLY, 0x53, 0xff)
         });
            g.PushFont(10);
            g.SetColor(main.AppData.ColorWhite);
            g.DrawString("？？？？", (float)(x + 15), (float)((y + 20)), TYPE_MAIL);
            int index = this.apdat_.map_.GetMapData().id_;
            g.DrawString(LT("路線ﾎﾟｲﾝﾄ <0>で発見", (long)route.foundRoutePoints_[index]), (float)(x + 0x7a), (float)((y + 20)), TYPE_MAIL);
            g.PopFont();
        }
        private void DrawGenerationBox(Graphics g, int x, int y, int generation) {
            this.apdat_.resCom_.DrawSeb(g, (float)x, (float)y, 0x51);
            this.apdat_.resCom_.DrawSebAnchor(g, (float)(x + 0x17), (float)(y + 1), 0x52, generation, 2);
            this.apdat_.resCom_.DrawSeb(g, (float)(x + 1), (float)(y + 0x18), TYPE_SEASON_EVENT, 0);
            this.apdat_.resCom_.DrawSeb(g, (float)(x + 8), (float)(y + 0x10), 0x4a, generation * 2);
            this.apdat_.resCom_.DrawSeb(g, (float)(x + TYPE_TARGET_CUSTOMER_SELECT), (float)(y + 0x18), TYPE_SEASON_EVENT, 1);
            this.apdat_.resCom_.DrawSeb(g, (float)(x + 0x1a), (float)(y + 0x10), 0x4a, (generation * 2) + 1);
        }
        private void DrawResearchTypeNumBox(Graphics g, int x, int y, int type) {
            Lib.FillGradationRect2(g, x, y, 0x49, TYPE_RESEARCH, main.AppData.ColorWhite, Color(0xa1, 0xc6, 0xf3, 0xff), Color(TYPE_BACKGROUND_LOAD, 0x8b, 0xe7, 0xff));
            g.SetColor(main.AppData.ColorWhite);
            g.DrawString(main.AppData.ResearchStrs[type], (float)(x + 0x18), (float)(y + 14));
            ResearchManager instance = ResearchManager.GetInstance();
            this.apdat_.DrawNumberCircle(g, x - 1, y - 1, instance.GetNumUnlockedResearchOf(type), SHOP_SELECT_MENU_SIZE);
        }
        private void ResearchListBoxRender(Graphics g, int index, int x, int y) {
            DrawResearchBox(g, x, y, index);
        }
        private void DrawResearchBox(Graphics g, int x, int y, int index) {
            int x2 = x + 2;
            int num2 = y + 2;
            ResearchManager instance = ResearchManager.GetInstance();
            Researcher researcher = instance.GetResearcher(index);
            int openSlotsNum = instance.GetOpenSlotsNum();
            g.PushFont(10);
            if (index == openSlotsNum) {
                Lib.FillBox(g, x, y, 0xde, TYPE_MAP_LOAD, new int[] { 
            Color(0x70, 0x70, ItemShopBoxWidth, 0xff), main.AppData.ColorGray
         });
                Lib.FillBox(g, x2, num2, TYPE_ITEM_BUY, TYPE_ITEM_BUY, Color(BUILD_BUTTON_WIDTH, BUILD_BUTTON_WIDTH, DLGID_HIGHSPEED_MODE_RENTAL, 0xff));
                this.apdat_.resCom_.DrawSebAnchor(g, (float)(x2 + 0x17), (float)(num2 + 0x17), TYPE_PAY_COST, 0x22);
                this.apdat_.resCom_.DrawSeb(g, (float)(x + 0x41), (float)(y + 0x11), TYPE_PLATFORM_SELECT);
                this.apdat_.DrawNumImage(g, (long)instance.GetOpenSlotCoinCost(), 0x1a, x + 0x53, y + 20, 1, false, SHOP_SELECT_MENU_SIZE);
                g.SetColor(main.AppData.ColorWhite);
                g.DrawString("研究員枠の追加", (float)(x + CoinShopBoxWidth), (float)(y + 25), TYPE_MAIL);
            }
            else if (index > openSlotsNum) {
                Lib.FillBox(g, x, y, 0xde, TYPE_MAP_LOAD, new int[] { 
            Color(0x70, 0x70, ItemShopBoxWidth, 0xff), main.AppData.ColorGray
         });
                Lib.FillBox(g, x2, num2, TYPE_ITEM_BUY, TYPE_ITEM_BUY, Color(BUILD_BUTTON_WIDTH, BUILD_BUTTON_WIDTH, DLGID_HIGHSPEED_MODE_RENTAL, 0xff));
                Lib.FillAlpha(g, Lib.BLACK, x, y, 0xde, TYPE_MAP_LOAD);
                this.apdat_.resCom_.DrawSebAnchor(g, (float)(x2 + 0x17), (float)(num2 + 0x17), TYPE_PAY_COST, 0x22);
            }
            else if (researcher == null) {
                Lib.FillBox(g, x, y, 0xde, TYPE_MAP_LOAD, new int[] { 
            Color(0x70, 0x70, ItemShopBoxWidth, 0xff), main.AppData.ColorGray
         });
                Lib.FillBox(g, x2, num2, TYPE_ITEM_BUY, TYPE_ITEM_BUY, Color(BUILD_BUTTON_WIDTH, BUILD_BUTTON_WIDTH, DLGID_HIGHSPEED_MODE_RENTAL, 0xff));
                g.SetColor(main.AppData.ColorWhite);
                g.DrawString("研究員を募集する", (float)(x + 0x6f), (float)(y + 0x19), 0x22);
            }
            else {
                Character character = researcher.GetCharacter();
                if (character.newEmploy_) {
                    Lib.FillBox(g, x, y, 0xde, TYPE_MAP_LOAD, new int[] { 
               Color(EventBgHeight, 0x9a, 0xff, 0xff), main.AppData.ColorWhite, Color(TYPE_ITEM_EQUIP, DLGID_TRAIN_SET_CONFIRM, 0xc7, 0xff)
            });
                    DrawStringBold(g, LT("<0>さんを採用しました", researcher.GetCharacter().name_), x, y, 0xde, TYPE_MAP_LOAD, main.AppData.ColorBlack, 0x22, main.AppData.ColorWhite);
                }
                else {
                    Lib.FillBox(g, x, y, 0xde, TYPE_MAP_LOAD, new int[] { 
               Color(0xe0, 0xe0, 0xd4, 0xff), main.AppData.ColorWhite
            });
                    Lib.FillBox(g, x2, num2, TYPE_ITEM_BUY, TYPE_ITEM_BUY, Color(0xcc, 0xcc, 0xb0, 0xff));
                    this.apdat_.DrawHuman(g, x2 + 0x16, num2 + 0x2c, 1, this.loopCounter_, character, SHOP_SELECT_MENU_SIZE, -1);
                    if (researcher.IsRunning()) {
                        this.apdat_.resCom_.DrawSeb(g, (float)(x2 + 2), (float)(num2 + 2), 0x53);
                        if (Jp()) {
                            this.apdat_.resCom_.DrawSeb(g, (float)x2, (float)(num2 + TYPE_TOWN_DEVELOP), 0x54);
                        }
                        int num3 = main.AppData.ClampMin(researcher.GetRemainingTime() / TYPE_LOBI / TYPE_LOBI, 1);
                        this.apdat_.DrawNumImage(g, (long)num3, 0x4d, (x2 + 0x2c) - 4, num2 + TYPE_TOWN_DEVELOP_CONFIRM, 4, false, SHOP_SELECT_MENU_SIZE);
                        this.apdat_.resCom_.DrawSebAnchor(g, (float)(x2 + 0x2c), (float)(num2 + TYPE_TOWN_DEVELOP_CONFIRM), 0x4d, TYPE_ROUTE_SELECT, 4);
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
                    this.apdat_.DrawFukidashi(g, text, main.AppData.ColorBlack, x + TYPE_ROUTE_SELECT, y + 2, width, 0x19, 11, 0x22, true, 0);
                    if (researcher.IsDelay() && ((this.loopCounter_ / 20) % 2) == 0) {
                        g.SetColor(main.AppData.ColorRed);
                        g.DrawStringBold("遅延中…", (float)(x + 0xd3), (float)(y + 8), main.AppData.ColorWhite, 4);
                    }
                    if (!researcher.IsRunning()) {
                        Lib.FillBox(g, x + 0x9f, y + 4, TYPE_TOWN_DEVELOP_COMPLETE, 0x10, new int[] { 
                Color(0xec, 240, 0xe3, 0xff), Color(0xd4, 0xda, 0xc9, 0xff)
             });
                        g.SetColor(main.AppData.ColorBlack);
                        g.DrawString("指示を出す", (float)((x + 0x9f) + 30), (float)((y + 4) + 8), 0x22);
                    }
                    g.SetColor(main.AppData.ColorLightGray);
                    if (((this.loopCounter_ / 40) % 2) == 0) {
                        g.DrawString(LT("得意:<0>", character.GetSkill().name_), (float)(x + TYPE_TRADER_SELECT), (float)(y + 0x22));
                        bool flag = researcher.IsLevelMax();
                        string str = flag ? LT("MAX") : ("" + researcher.GetLevel());
                        g.DrawString(LT("Lv"), (float)((x + 0xd8) - Lib.StringWidth(g, str) - 1), (float)((y + 0x22)), 4);
                        g.SetColor(flag ? main.AppData.ColorRed : main.AppData.ColorLightGray);
                        g.DrawString(str, (float)(x + 0xd8), (float)(y + 0x22), 4);
                    }
                    else {
                        g.DrawString(character.name_, (float)(x + TYPE_TRADER_SELECT), (float)(y + 0x22));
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
            Color(TYPE_BACKGROUND_LOAD, ItemShopBoxWidth, 0x7d, 0xff), main.AppData.ColorWhite, Color(0x70, 0x97, 0xa3, 0xff)
         });
            g.PushFont(10);
            g.SetColor(main.AppData.ColorWhite);
            g.DrawString("合計月給", (float)((x + 0x70) - 8), (float)((y + 9)), TYPE_TOWN_DEVELOP);
            g.DrawString("<pic=money>" + YEN("万", (long)n), (float)((x + 0x70) + 8), (float)((y + 9)), TYPE_MAIL);
            g.PopFont();
        }
        private string[][] CreateInvestTermStringTable(ResearchData research) {
            int[][] termScript_ = research.termScript_;
            string[][] strArray = new string[termScript_.Length][];
            for (int i = 0; i < strArray.Length; i++) {
                strArray[i] = new string[2];
                int[] numArray = termScript_[i];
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
            Lib.FillBox(g, x, y, 0xd8, TYPE_TOWN_DEVELOP, new int[] { 
         Color(0xc1, 0xc1, 0xc1, 0xff), main.AppData.ColorWhite
      });
            int a = x + 2;
            int num2 = y + 2;
            Lib.FillBox(g, a, num2, TYPE_MAP_LOAD, TYPE_MAIL, Color(0xb8, 0xcc, 0xb9, 0xff));
            g.ClipRect(a, num2, 50f, 32f, true);
            int num3 = SHOP_SELECT_MENU_SIZE;
            if ((model.sizeWidth_ > 1) || (model.sizeHeight_ > 1)) {
                num3 = TYPE_MAP_LOAD;
            }
            DrawScaledChipModel(g, model, a + 0x19 - 30 * num3 / SHOP_SELECT_MENU_SIZE, num2 + TYPE_MAIL - TYPE_RESEARCH_MENU * num3 / SHOP_SELECT_MENU_SIZE, num3);
            g.PopClip();
            if (model.state_ == 1) {
                g.PushFont(10);
                g.SetColor(main.AppData.ColorWhite);
                g.DrawString("所有済み", (float)(a + 0x19), (float)(num2 + 0x15), 2);
                g.PopFont();
            }
            if (research.new_) {
                this.apdat_.resCom_.DrawSeb(g, (float)(a + 1), (float)(num2 + 0x15), 0x41);
            }
            g.SetColor(main.AppData.ColorBlack);
            g.DrawString(LF("8, -10, +1, 4"), LT("#<0>", (long)research.number_), (float)(x + 0x4e), (float)(y + 6), 4);
            g.DrawString(LF("8, -10, +1"), research.name_, (float)(x + 0x55), (float)(y + 6));
            g.PushFont(10);
            g.SetColor(main.AppData.ColorLightGray);
            g.DrawString(LT("所要:<0>", LT("<0>時間", (long)research.periodHour_)), (float)(x + TYPE_RANKING_BONUS), (float)((y + 0x15)));
            g.PopFont();
            int num4 = this.apdat_.CheckPoint(research.cost_) ? 0x1a : 0x70;
            int num5 = this.apdat_.DrawNumImage(g, Comma(research.cost_), num4, x + 0xd1, y + 0x16, 4, false, SHOP_SELECT_MENU_SIZE);
            DrawCurrencyIcon(g, research.currency_, ((x + 0xd1) - num5) - 2, y + 20, 4);
        }
        private void DrawInvestTermBox(Graphics g, int index, int x, int y, ResearchData research) {
            Lib.FillBox(g, x, y, 0xd8, TYPE_TOWN_DEVELOP, new int[] { 
         Color(0xa4, 0xa4, 0xa4, 0xff), Color(210, 0xd7, 0xd9, 0xff)
      });
            this.apdat_.resCom_.DrawSeb(g, (float)(x + 10), (float)(y + 8), TYPE_PAY_COST);
            g.PushFont(10);
            DrawString(g, LT("#<0>", (long)research.number_), x + 0x11, y + 0x19, 2, main.AppData.ColorBlack);
            g.PopFont();
            string[][] strArray = this.textTables_[index];
            for (int i = 0; i < strArray.Length; i++) {
                int num2 = x + TYPE_TRAIN_DEVELOP_CONFIRM;
                int num3 = (y + 4) + (i * 0x10);
                g.PushFont(Jp() ? 12 : 10);
                DrawString(g, strArray[i][0], num2 + (Jp() ? 0 : -5), num3, 1, main.AppData.ColorBlack);
                g.PopFont();
                g.PushFont(10);
                DrawString(g, strArray[i][1], num2 + 0xb1, num3 + 0x12, 4, main.AppData.ColorBlue);
                g.PopFont();
            }
        }
        private SubForm MakeInvestUnlockDialog(ResearchData research) {
            return MakeDialog("ロックを解除しますか?", string.Concat(new object[] { "[c", research.unlockCost_, "]", LT("解除") }), 0, "メッセージ");
        }
    } 
}
