/*
 * Handles the floor-expansion view, the item shop, the coin shop and the building-info screen of
 * SubForm. The shop screens filter apdat_.itemData_ into itemList_ once in Init. The shared
 * scrollList_ moves select_ during Update, and Draw lays the items out in a grid and registers
 * per-element touches. Purchases go through apdat_.PayCost, sometimes with a delegate, and
 * follow-up screens such as buy, equip, get-event or billing forms are pushed onto the form stack.
 * A dialog opened by Update is kept in dialog_, and the next Update call checks and clears it
 * before handling anything else.
 */
using data;
using ext.util;
using game;
using java.lang;
using java.util;
using bririlin.common.cfg;
using bririlin.unity;
using bririlin.unity.form;
using bririlin.unity.surface;
using bririlin.unity.ui;
using kfw.panel;
using main;
using surface;
using system;
using system.billing;
using system.form;
using system.panel;

namespace form
{
    public partial class SubForm : MyFormBase, JRunnable
    {
        private void DrawAddFloor(Graphics g)
        {
            // mode_ selects both the title and which rows take touches.
            DrawWindow(g, ADD_FLOOR_TITLES[mode_], 0);

            int listX = 14;
            int listY = 30 ;
            // Rows are 27 pixels apart with the highest floor first: row i shows floor index
            // GetFloorsMaxNum()-1-i, whose GetFloorState picks the row colours. State 0 rows get
            // only their background.
            for (int i = 0; i < apdat_.map_.floor_.Length; i++) {
                int x = listX;
                int y = listY  + i * 27;
                int state = apdat_.map_.GetFloorState (apdat_.map_.GetFloorsMaxNum () - 1 - i);
                ext.util.Lib.FillBox (g, x, y, 208, 26 , AddFloorListBoxColors [state]);
                if (state != 0) {
                    g.SetColor (AddFloorStrColors [state]);
                    g.DrawString (apdat_.MakeFloorStr (apdat_.map_, apdat_.map_.GetFloorsMaxNum () - 1 - i, LT ("B/F")), (float)(x + 25), (float)(y + 7), 2);
                    if (state == 1) {
                        if (mode_ == 0) {
                            // In mode_ 0, a state-1 row is offered only when the floor index
                            // directly above or below it has state 2; otherwise it is dimmed. With
                            // GetFloorsMaxNum() = 6, row 2 is floor 3, so floors 4 and 2 are
                            // checked.
                            int state2 = apdat_.map_.GetFloorState (apdat_.map_.GetFloorsMaxNum () - 1 - i + 1);
                            int state3 = apdat_.map_.GetFloorState (apdat_.map_.GetFloorsMaxNum () - 1 - i - 1);
                            if (state2 == 2 || state3 == 2) {
                                apdat_.resCom2_.DrawSebAnchor (g, x + 104 + 1, y + 1, 35, 3, 2);
                                g.SetColor (47, 47, 47);
                                g.DrawStringBold ("拡張する", (float)(x + 104 + 1), (float)(y + 13 - 1), Lib.GetColorOfRGB (255, 255, 255), 34);
                                apdat_.resCom_.DrawSeb (g, x + 184, y + 2, 36);
                                // The touch code 131072 | i carries the row index, the same
                                // encoding the scroll lists use.
                                surface.GameView.AddTouch (g, 11, x, y, 208, 26 , 131072 | i , bririlin.unity.surface.TouchOption.Create().Margin(0, 0, 0, 0));
                            } else {
                                int color = Color (64, 64, 64, 255);
                                ext.util.Lib.FillAlpha (g, color, x + 1, y + 1, 206, 24 );
                                DrawString (g, "まだできません", x, y, 208, 26 , 34, Color (70, 71, 104, 255));
                            }
                        }
                    } else {
                        // Rows with other states pick a sprite frame from floorNo = topFloor_+1-i:
                        // 2 or more gives frame 0, 1 gives frame 1, and anything lower gives frame
                        // 2. With topFloor_ 3, row 4 gives floorNo 0 and frame 2. Only mode_ 1
                        // makes these rows tappable.
                        MapData mapData = apdat_.mapList_ [(int)apdat_.map_.dataId_];
                        int topFloor = mapData.topFloor_;
                        int floorNo = topFloor + 1 - i;
                        int frame;
                        if (floorNo >= 2) {
                            frame = 0;
                        } else {
                            if (floorNo == 1) {
                                frame = 1;
                            } else {
                                frame = 2;
                            }
                        }
                        apdat_.resCom2_.DrawSebAnchor (g, x + 104 + 1, y + 1, 35, frame, 2);
                        if (mode_ == 1) {
                            surface.GameView.AddTouch (g, 11, x, y, 208, 26 , 131072 | i , bririlin.unity.surface.TouchOption.Create().Margin(0, 0, 0, 0));
                        }
                    }
                    // The cursor is drawn only while bool1_ is false. bool1_ also replaces the
                    // cost line with the map name and selects the fixed message below.
                    if (!bool1_ && i == select_) {
                        apdat_.resCom_.DrawSeb (g, (float)(x - 4), (float)(y + 12), 4);
                    }
                }
            }
            int boxX = 6;
            int boxY = 166;
            ext.util.Lib.FillBox (g, boxX, boxY, 224, 71, new int[]{ext.util.Lib.GetColorOfRGB (174, 174, 174), ext.util.Lib.GetColorOfRGB (231, 231, 231), ext.util.Lib.GetColorOfRGB (255, 255, 255)});
            if (mode_ == 0) {
                if (bool1_) {
                    g.SetColor (AppData.ColorBlack);
                    g.DrawString (apdat_.map_.GetMapData ().name_, boxX + 112, boxY + 11, 2);
                } else {
                    int addFloorCost = apdat_.map_.GetAddFloorCost ();
                    int addAreaCost = apdat_.map_.GetAddAreaCost ();
                    // The cost line turns red when the money can't cover floor cost and area cost
                    // together.
                    if (apdat_.CheckMoney (addFloorCost + addAreaCost)) {
                        g.SetColor (AppData.ColorBlack);
                    } else {
                        g.SetColor (AppData.ColorRed);
                    }
                    g.DrawString (LT ("費用") + ": <pic=money>" + YEN ("万", addFloorCost) + "+" + LT ("増設") + ": <pic=money>" + YEN ("万", addAreaCost), boxX + 112, boxY + 11, 2);
                }
            }
            apdat_.DrawChara (g, boxX + 16, boxY + 31 , 38 , frame_, 34, 100);
            apdat_.DrawChara (g, boxX + 208, boxY + 31 , 39 , frame_, 34, 100);
            int textX = boxX + 3;
            int textY = boxY + 33;
            ext.util.Lib.DrawRepeatSeb (g, apdat_.resCom_.seb [30], textX, textY, 218, 35 );
            // Uses the same reversed index as the rows, so the message describes the floor under
            // the cursor.
            string floorStr = MakeFloorStr2 (apdat_.map_.GetFloorsMaxNum () - 1 - select_);
            string message;
            if (mode_ == 0) {
                if (bool1_) {
                    message = "全ての階を追加しました。\n他のマップも経営してみてね。";
                } else {
                    message = LT ("", floorStr);
                }
            } else {
                message = LT ("", floorStr);
            }
            g.SetColor (main.AppData.DEF_COLOR_WHITE);
            ext.util.Lib.DrawString2 (g, message, textX, textY, 218, 35 , 34, 4);
        }

        private void InitItemShop()
        {
            // Offers items with shopType_ 0 and a positive price that are sold either every day
            // (dayOfWeek_ 0) or on today's real day of the week. Ids 7, 65 and 66 are always left
            // out.
            int dayOfWeek = apdat_.GetRealDayOfWeek();
            itemList_ = new java.util.Vector<ItemData>();
            foreach (ItemData itemData in apdat_.itemData_) {
                if ((int)itemData.shopType_ == 0) {
                    if (itemData.GetPrice () > 0) {
                        if (itemData.dayOfWeek_ == 0 || (int)itemData.dayOfWeek_ == dayOfWeek) {
                            if (itemData.id_ != 7 && itemData.id_ != 65 && itemData.id_ != 66 ) {
                                itemList_.Add (itemData);
                            }
                        }
                    }
                }
            }
            // Elements are 40 pixels high, and event 66 fires each time the shop opens.
            scrollList_ = new ext.util.ScrollList (2, 4, itemList_.Size (), itemList_.Size (), 40, 1, 131072, 0, true);
            apdat_.ExecEvent (66 , (int[])null, string.Empty, -1);
        }

        private bool UpdateItemShop()
        {
            // Advances the two shared sprite animations drawn as the sale decoration, then the
            // list.
            apdat_.resCom_.seb [107].Frame ();
            apdat_.resCom_.seb [65].Frame ();
            scrollList_.Update(true);
            // FIRE acts only on items in currency 0. The branch depends on CheckCost for the
            // price: one path calls PayCost with a delegate that adds one stock, pushes the buy
            // screen and fires event 112; the other pushes the quantity selector.
            if (canvas_.CheckKeyPulse (MyKey.FIRE)) {
                ItemData item = itemList_.ElementAt (select_);
                if (item.currency_ == 0) {
                    if (!apdat_.CheckCost (item.GetPrice (), 0)) {
                        apdat_.PayCost (item.GetPrice (), 0, delegate(bool paid)
                        {
                            item.AddStock (1);
                            apdat_.Push (CreateItemBuy (item));
                            apdat_.ExecEvent (112, (int[])null, string.Empty, -1);
                        });
                    } else {
                        return Push (CreateItemBuyNumSelect (item));
                    }
                }
            } else {
                // Soft label 3 is checked only on updates without a FIRE pulse.
                if (apdat_.IsPushSoftLabel (3)) {
                    return Pop ();
                }
            }
            return true;
        }

        private void DrawItemShop(Graphics g)
        {
            DrawWindow (g, "アイテムショップ", 0);
            if (apdat_.IsSeason (1)) {
                DrawSeb (g, 4, 5, 3, 107);
            }
            int left = 7 ;
            int top = 31 ;
            int left2 = left;
            int top2 = top;
            int boxWidth = ItemShopBoxWidth;
            int boxHeight = 34;
            int spacing = 1;
            int step = boxWidth + spacing;
            int elementHeight = scrollList_.GetElementHeight ();
            int width = scrollList_.GetWidth ();
            int height = scrollList_.GetHeight ();
            // Lays items out in a grid. Item i goes to column i % width, step = boxWidth+1 pixels
            // apart, and row i / width, elementHeight apart, shifted by the scroll offset. With
            // width 2, item 5 lands in column 1, row 2. The list width adds 4 pixels for the
            // striping.
            int listWidth = step * width - spacing + 4;
            int areaHeight = scrollList_.GetAreaHeight ();
            scrollList_.DrawScrollBar (g, left2 + listWidth + 3, top2);
            scrollList_.AddAreaTouch (g, left2, top2, listWidth);
            scrollList_.ClipRect (g, left2, top2, listWidth);
            int scroll = scrollList_.GetScroll ();
            int width2 = scrollList_.GetWidth ();
            int num6 = scrollList_.GetWidth () * scrollList_.GetHeight ();
            for (int i = 0; i < itemList_.Size (); i++) {
                int x = left2 + i % width * step;
                int yc = top2 + i / width * elementHeight + scroll;
                // Only items overlapping the visible area are drawn and given touch areas, and the
                // clip trims partial rows.
                if (yc + elementHeight >= top2 && yc <= top2 + areaHeight) {
                    // Every even-indexed item gets a light background band 217 pixels wide, which
                    // covers both columns when width is 2.
                    if (i % 2 == 0) {
                        ext.util.Lib.FillBox (g, x, yc, 217, 40, ext.util.Lib.GetColorOfRGB (235, 241, 241));
                    }
                    DrawItemShopBox (g, itemList_.ElementAt (i), x + 2, yc + 3);
                    if (i == select_) {
                        DrawCursorRect (g, x + 2, yc + 3, boxWidth, boxHeight);
                    }
                    scrollList_.AddElementTouch (g, x, yc, boxWidth, boxHeight, top2, areaHeight, i, 17);
                }
            }
            scrollList_.PopClip (g);
            // The description box indexes itemList_ with select_, so it is skipped when the list
            // is empty.
            if (!itemList_.IsEmpty()) {
                DrawItemExpainBox (g, 7, 196 , itemList_.ElementAt (select_));
            }
            bool sale = apdat_.IsSeason (1);
            if (sale) {
                DrawSaleBox (g, 7, 241 );
            }
            // The buy button moves down 25 pixels when the sale banner takes its place. It carries
            // touch code 65556.
            int top3 = sale ? 266 : 241 ;
            DrawButton (g, "買う", 70, top3, 96, 5, 65556, bririlin.unity.surface.TouchOption.Create().Margin(10, 10, 10, 10));
        }

        private void InitCoinShop()
        {
            itemList_ = new java.util.Vector<ItemData>();
            // The first item of type 16 other than ids 7, 65 and 66 goes to the top of the list,
            // and the loop then stops. This pass doesn't check shopType_ or currency.
            foreach (ItemData itemData in apdat_.itemData_)
            {
                if (itemData.id_ != 7 && itemData.id_ != 65 && itemData.id_ != 66)
                {
                    if (itemData.type_ == 16)
                    {
                        itemList_.Add(itemData);
                        break;
                    }
                }
            }
            // The second pass adds shopType_ 1 items that are not type 13 or 16, not currency 2,
            // and not ids 7, 65 or 66. Type 14 is left out when Config.APPLI_TYPE is 3.
            foreach (ItemData itemData2 in apdat_.itemData_)
            {
                if (itemData2.type_ != 13)
                {
                    if (itemData2.type_ != 16)
                    {
                        if (Config.APPLI_TYPE != 3 || itemData2.type_ != 14)
                        {
                            if (itemData2.currency_ != 2)
                            {
                                if ((int)itemData2.shopType_ == 1)
                                {
                                    if (itemData2.id_ != 7 && itemData2.id_ != 65 && itemData2.id_ != 66)
                                    {
                                        itemList_.Add(itemData2);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Elements are 65 pixels high, and event 67 fires when the shop opens.
            scrollList_ = new ext.util.ScrollList (2, 3, itemList_.Size (), itemList_.Size (), 65, 0, 131072, 0, true);
            apdat_.ExecEvent (67 , (int[])null, string.Empty, -1);
        }

        private bool UpdateCoinShop()
        {
            // While threadState_ is 1, the screen only counts threadFrame_ and ignores input.
            // State 2 with threadType_ 0 builds an ApplyTask for each gift_ entry from last to
            // first, then saves everything. State 3 opens BillingForm(1). Each of these states is
            // reset to 0 before it is acted on.
            if (threadState_ != 0) {
                if (threadState_ == 1) {
                    threadFrame_ ++;
                    return true;
                }
                if (threadState_ == 2) {
                    threadState_ = 0;
                    if (threadType_ == 0) {
                        for (int i = gift_.Length - 1; i >= 0; i--) {
                            ApplyTask applyTask = new ApplyTask (gift_ [i]);
                            if (applyTask.Enable ()) {
                            }
                        }
                        BririlinService.GetInstance ().SaveAll ();
                        return true;
                    }
                } else {
                    if (threadState_ == 3) {
                        threadState_ = 0;
                        return Push (new BillingForm (1));
                    }
                }
            }
            if (dialog_ != null) {
                SubForm subForm = dialog_;
                dialog_ = null;
                // A yes (result 1) on the 24-hour ad dialog sets bool1_ and fires event 80. Any
                // other answer falls through to normal handling in the same update.
                if (subForm.dialogId_ == DLGID_24H_AD && subForm.result_ == 1) {
                    bool1_ = true;
                    apdat_.ExecEvent (80, (int[])null, string.Empty, -1);
                    return true;
                }
            }
            //  レビュー
            if (Config.APPLI_TYPE == 2 && bool2_) {
                // bool2_ is set by the currency-4 item and handled on the next update: it clears
                // sysSave_.ints[18] and opens the store review page for this package, using the
                // package name for both arguments.
                bool2_ = false;
                apdat_.sysSave_.ints [18] = 0;
                string packageName = app_.GetPackageName ();
                Lib.OpenAmazonStoreBrowser (packageName, packageName, "review");
                return true;
            }
            // When a review is reported but its reward is not yet marked, sysSave_.ints[19] is
            // cleared and the amount of the first type-14 item is granted through a get-event
            // screen.
            if (Config.APPLI_TYPE == 2 && apdat_.IsReviewed () && !apdat_.HasReviewedCoinGotten ()) {
                apdat_.sysSave_.ints [19] = 0;
                foreach (ItemData i in apdat_.itemData_) {
                    if (i.type_ == 14) {
                        return Push (MakeGetEvent (1, -1, i.num_, true));
                    }
                }
            }
            //  twitter
            if (bool3_) {
                // bool3_ is set by the currency-6 item. The next update clears sysSave_.ints[37]
                // and opens the browser link.
                bool3_ = false;
                apdat_.sysSave_.ints [37 ] = 0;
                Canvas.OpenBrowser ("https://twitter.com/example_studio");
                return true;
            }
            // With ints[37] at 0 and ints[38] at 1, ints[38] is cleared first, so the get-event
            // for the first type-17 item's amount is pushed only once for each time ints[38] is
            // set to 1.
            if (apdat_.sysSave_.ints [37 ] == 0 && apdat_.sysSave_.ints [38 ] == 1) {
                apdat_.sysSave_.ints [38 ] = 0;
                foreach (ItemData i in apdat_.itemData_) {
                    if (i.type_ == 17) {
                        return Push (MakeGetEvent (1, -1, i.num_, true));
                    }
                }
            }
            apdat_.resCom_.seb [107].Frame ();
            apdat_.resCom_.seb [65].Frame ();
            scrollList_.Update(true);
            if (canvas_.CheckKeyPulse (MyKey.FIRE)) {
                ItemData item = itemList_.ElementAt (select_);
                // Currency 1 buys num_ coins at GetCoinPrice(num_). On success it adds the coins,
                // adds num_ to the running total in sysSave_.ints[40], shows the balance from
                // sysSave_.ints[16] and fires event 113.
                if (item.currency_ == 1) {
                    if (apdat_.PayCost (apdat_.GetCoinPrice (item.num_), 1)) {
                        apdat_.AddCoin (item.num_);
                        apdat_.sysSave_.ints [40] += item.num_;
                        string text = LT ("<0> を購入した", item.name_) + "\n" + LT ("現在 <0>枚", Comma (apdat_.sysSave_.ints [16]));
                        apdat_.Push (CreateMessageBox (text));
                        apdat_.ExecEvent (113, (int[])null, string.Empty, -1);
                        return true;
                    }
                } else if (item.currency_ == 2) {
                    // Currency 2 hands off to a billing form whose product key is built from the
                    // price: a price of 120 gives item_120_case0.
                    MyBilling instance2 = MyBilling.GetInstance ();
                    BillingForm billingForm = new BillingForm (3);
                    billingForm.item_ = instance2.GetBillingItem ("item_" + item.GetPrice () + "_case0");
                    return formMan_.Push (billingForm);
                } else {
                    if (item.currency_ == 3) {
                        // Currency 3 does nothing if ads are already enabled. Otherwise it opens
                        // the confirm dialog, and DLGID_24H_AD lets the top of this method
                        // recognise the answer.
                        if (apdat_.IsAdEnabled ()) {
                            return true;
                        }
                        item_ = item;
                        dialog_ = MakeDialog ("ｹﾞｰﾑﾌﾟﾚｲ24時間\n広告を表示しますか？", "いいえ\tはい", 0, "確認");
                        dialog_.dialogId_ = DLGID_24H_AD ;
                        return Push (dialog_);
                    } else {
                        // Currency 4 applies only when Config.APPLI_TYPE is 2 and the review is
                        // neither done nor rewarded. It sets bool2_ for the next update and fires
                        // event 81.
                        if (item.currency_ == 4) {
                            if (Config.APPLI_TYPE == 2) {
                                if (apdat_.HasReviewedCoinGotten () || apdat_.IsReviewed ()) {
                                    return true;
                                }
                                bool2_ = true;
                                apdat_.ExecEvent (81, (int[])null, string.Empty, -1);
                            }
                            return true;
                        }
                        if (item.currency_ == 5) {
                            // Currency 5 closes every subform, saves, and switches the game form
                            // to capture mode.
                            apdat_.PopAllSubForms ();
                            apdat_.OnSaveGame (true);
                            apdat_.frmGame_.CaptureMode ();
                            return true;
                        } else {
                            if (item.currency_ == 6) {
                                // Currency 6 saves and opens the link at once when
                                // sysSave_.ints[38] is 0. Otherwise it sets bool3_, which the next
                                // update handles.
                                if (apdat_.sysSave_.ints [38 ] == 0) {
                                    apdat_.OnSaveGame (true);
                                    Canvas.OpenBrowser ("https://twitter.com/example_studio");
                                    return true;
                                }
                                bool3_ = true;
                            }
                        }
                    }
                }
            } else if (apdat_.IsPushSoftLabel (11)) {
                Canvas.OpenBrowser (GameDefines.URL_SITE);
            } else if (!apdat_.IsPushSoftLabel (24)) {
                if (apdat_.IsPushSoftLabel (23)) {
                    // Soft labels are blanked while the code panel is shown, and the finally block
                    // restores the screen's labels from configData_[type_] after Show returns. A
                    // non-empty code is stored in password_ and starts thread 0.
                    SetSoftLabel (0, 0, -1, -1);
                    canvas_.UpdateSoftLabel ();
                    try {
                        new InputPanel (BririlinText.LT ("サポート専用\nｼｮｯﾌﾟｺｰﾄﾞを入力して下さい"), string.Empty, 12, 0, BririlinText.LT ("ｼｮｯﾌﾟｺｰﾄﾞ")).Show (canvas_, delegate(string password)
                        {
                            if (password != null) {
                                if (java.lang.StringEx.Length (password) > 0) {
                                    password_ = password;
                                    ThreadStart (0);
                                }
                            }
                        });
                        return true;
                    } finally {
                        SetSoftLabel (AppData.softLabels_ [configData_ [type_] [0]], AppData.softLabels_ [configData_ [type_] [1]], null, null);
                    }
                }
                if (apdat_.IsPushSoftLabel (3)) {
                    return Pop ();
                }
            }
            return true;
        }

        private void DrawCoinShop(Graphics g)
        {
            DrawWindow (g, "コインショップ", 0);
            if (apdat_.IsSeason (3)) {
                DrawSeb (g, 4, 5, 3, 107);
            }
            int left = 4 ;
            int top = 34 ;
            int left2 = left;
            int top2 = top;
            int boxWidth = CoinShopBoxWidth;
            int boxHeight = 65;
            int spacing = 1;
            int step = boxWidth + spacing;
            int elementHeight = scrollList_.GetElementHeight ();
            int width = scrollList_.GetWidth ();
            int height = scrollList_.GetHeight ();
            // Same grid as the item shop but with no striping, no cursor box and no extra 4 pixels
            // of width.
            int listWidth = step * width - spacing;
            int areaHeight = scrollList_.GetAreaHeight ();
            scrollList_.DrawScrollBar (g, left2 + listWidth + 2, top2);
            scrollList_.AddAreaTouch (g, left2, top2, listWidth);
            scrollList_.ClipRect (g, left2, top2, listWidth);
            int scroll = scrollList_.GetScroll ();
            int width2 = scrollList_.GetWidth ();
            int num6 = scrollList_.GetWidth () * scrollList_.GetHeight ();
            for (int i = 0; i < itemList_.Size (); i++) {
                int boxX = left2 + i % width * step;
                int boxY = top2 + i / width * elementHeight + scroll;
                if (boxY + elementHeight >= top2 && boxY <= top2 + areaHeight) {
                    DrawCoinShopBox (g, itemList_.ElementAt (i), boxX, boxY);
                    scrollList_.AddElementTouch (g, boxX, boxY, boxWidth, boxHeight, top2, areaHeight, i, 17);
                }
            }
            scrollList_.PopClip (g);
            if (apdat_.IsSeason (3)) {
                DrawSaleBox (g, 7, 241 );
            }
        }

        public static SubForm CreateBuildInfo(Building building)
        {
            // Uses the building's map chip, so InitBuildInfo also recovers the building.
            return CreateBuildInfo (building.mapchip_);
        }

        public static SubForm CreateBuildInfo(MapChip chip)
        {
            // Type 18 is the building-info form. A chip gives Init both its model and its
            // building.
            return new SubForm (18) {
                mapchip_ = chip
            };
        }

        public static SubForm CreateBuildInfo(ChipModel model)
        {
            // A form created from a model alone gets no building from InitBuildInfo, so the
            // equipment and trader actions, which check building_, don't run.
            return new SubForm (18) {
                chipModel_ = model
            };
        }

        private void InitBuildInfo()
        {
            // map_ is always maps_[0], whatever map the chip belongs to.
            map_ = apdat_.maps_ [0];
            if (mapchip_ != null) {
                chipModel_ = mapchip_.GetModel ();
                building_ = mapchip_.building_;
            }
            // There are two pages. After the two Update calls, ary1_ sets the number of rows, each
            // 188x12, drawn by DrawBuildInfoListBox.
            pagesNum_ = 2;
            UpdateBuildInfoCombinationStrs ();
            UpdateBuildInfoEquipmentParamStrs ();
            int rowsNum = ary1_.Size ();
            scrollList_ = new ext.util.ScrollList (1, 9, rowsNum, rowsNum, 12, 6, 131072, 0, true).SetElementSize(188, 12).SetScrollBarOffset(12);
            ScrollListElementRender = new SubForm.ScrollListElementRenderMethod (DrawBuildInfoListBox);
        }

        private bool UpdateBuildInfo()
        {
            // Returning from the item box, a result other than -1 is the chosen item id. The six
            // stats and the attribute value are captured before EquipItem so that CreateItemEquip
            // can show before and after. One stock of the item is then used up.
            if (dialog_ != null) {
                SubForm subForm = dialog_;
                dialog_ = null;
                if (subForm.result_ != -1) {
                    int itemId = subForm.result_;
                    int[] oldParams = new int[]{
                        building_.GetQuality (true),
                        building_.GetStockMax (),
                        building_.GetCharge (),
                        building_.GetFare (),
                        building_.GetEquipmentMax (),
                        building_.GetRent ()
                    };
                    int attributeValue = building_.GetAttributeValue ();
                    building_.EquipItem (select_, itemId);
                    ItemData itemData = apdat_.itemData_ [itemId];
                    itemData.SubStock (1);
                    UpdateBuildInfoEquipmentParamStrs ();
                    apdat_.ExecEvent (107, (int[])null, string.Empty, -1);
                    return Push (CreateItemEquip (itemData, building_, oldParams, attributeValue));
                }
            }
            // Paging, slots and the trader action run only for models that pass Check(16). Other
            // models respond only to soft label 3.
            if (chipModel_.Check (16)) {
                if (page_ == 0) {
                } else {
                    if (page_ == 1) {
                        scrollList_.Update(false);
                    }
                }
                // DOWN and UP cycle the pages modulo pagesNum_: with 2 pages, UP from page 0 gives
                // (0-1+2)%2 = 1. Entering page 1 resets its scroll, and the list updates only
                // while page 1 is shown.
                if (canvas_.CheckKeyRepeat (MyKey.DOWN)) {
                    page_ = (page_ + 1) % pagesNum_;
                    if (page_ == 1) {
                        scrollList_.ResetScroll ();
                    }
                } else {
                    if (canvas_.CheckKeyRepeat (MyKey.UP)) {
                        page_ = (page_ - 1 + pagesNum_) % pagesNum_;
                        if (page_ == 1) {
                            scrollList_.ResetScroll ();
                        }
                    }
                }
                // FIRE on an empty slot (-1) opens the item box to equip it. On a filled slot, it
                // shows that item's stats and offers soft label 18 for removal.
                if (canvas_.CheckKeyPulse (MyKey.FIRE)) {
                    if (building_ != null) {
                        int itemId = building_.equipmentSlots_ [select_];
                        if (itemId == -1) {
                            item_ = null;
                            dialog_ = CreateItemBox (1);
                            SetSoftLabel (AppData.softLabels_ [0], AppData.softLabels_ [3], null, null);
                            return Push (dialog_);
                        }
                        item_ = apdat_.itemData_ [itemId];
                        UpdateItemParamStrs (item_);
                        SetSoftLabel (AppData.softLabels_ [18], AppData.softLabels_ [3], null, null);
                    }
                } else {
                    // Key code 33554432 on a rented building that is not already wanted or under
                    // construction starts a trader search. With one applied trader or none it only
                    // fires event 128. Otherwise PayCost of 50 in currency 0 is given a delegate
                    // that starts the search, refreshes the static map render and closes this
                    // form.
                    if (canvas_.CheckKeyPulse (33554432) && building_ != null && building_.IsRent () && !building_.IsWanted () && !building_.IsConstructing ()) {
                        Vector<int> vector = apdat_.MakeAppliedTraderIds (building_);
                        if (vector.Size () <= 1) {
                            apdat_.ExecEvent (128, (int[])null, string.Empty, -1);
                        } else {
                            apdat_.PayCost (50 , 0, delegate(bool paied)
                            {
                                building_.StartWantedTrader ();
                                apdat_.frmGame_.UpdateStaticRender ();
                                Pop ();
                            });
                        }
                    }
                }
                // Soft label 18 takes the item out of the selected slot, returns it to stock and
                // refreshes the parameter rows. The soft labels are reset whether or not the slot
                // held an item.
                if (apdat_.IsPushSoftLabel (18)) {
                    int itemId = building_.equipmentSlots_ [select_];
                    if (itemId != -1) {
                        building_.RemoveItem (select_);
                        apdat_.itemData_ [itemId].AddStock (1);
                        UpdateBuildInfoEquipmentParamStrs ();
                        item_ = null;
                    }
                    SetSoftLabel (AppData.softLabels_ [0], AppData.softLabels_ [3], null, null);
                }
            }
            if (apdat_.IsPushSoftLabel (3)) {
                return Pop ();
            }
            return true;
        }
    }
}
