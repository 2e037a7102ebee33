/*
 * Runs four SubForm screens (main menu, build, expand and add-floor), each split into Init, Update
 * and Draw methods. The Update methods run once per frame, read key pulses, touch values and soft
 * labels, and return either true to keep the form or the result of Push or Pop. A pushed
 * confirmation is kept in dialog_. After it closes, the next Update takes it, clears the field and
 * branches on its dialogId_ and result_. The fields select_, select2_, bool1_, value1_, value2_,
 * mode_ and scrollList_ carry one screen's state between its Init, Update and Draw. Paid actions
 * go through apdat_.PayCost, whose callback does the work only when paid is true.
 */
#pragma warning disable 109

using System.Linq;
using main;
using ext.util;
using bririlin.common.cfg;
using bririlin.unity.ui;
using bririlin.unity.native;
using bririlin.unity.util;
using bririlin.unity.surface;
using bririlin.unity.system;
using data;
using game;
using lobi;
using java.lang;
using java.util;
using system.install;

namespace form
{
    public partial class SubForm : MyFormBase, java.lang.JRunnable
    {
        /// <summary>
        /// Works through its inputs in a fixed order: first a closed dialog's result, then the
        /// one-frame skip flag, then the scroll list, then FIRE, the mission key, DOWN, UP and
        /// finally the soft labels. Only one input branch acts per frame. The method returns the
        /// Push or Pop result when the screen changes and true to stay on this form.
        /// </summary>
        private bool UpdateMainMenu()
        {
            // Advances sprite sets 65 and 107 every frame. DrawMainMenu draws them as the new
            // marker and the sale marker on submenu entries.
            apdat_.resCom_.seb[65].Frame();
            apdat_.resCom_.seb[107].Frame();
            if (dialog_ != null) {
                // The dialog is taken out and dialog_ is cleared before branching, so each closed
                // dialog's answer is handled exactly once. Branches that open a follow-up dialog
                // store it in dialog_ again, so its answer arrives on a later frame.
                SubForm form_ = dialog_;
                dialog_ = null;
                if (form_.dialogId_ == DLGID_PURCHASE_HIGHSPEED_MODE) {
                    if (form_.result_ == 0) {
                        // Result 0 of the purchase dialog chains a rental confirmation that shows
                        // the current rental price. Its answer comes back through the
                        // DLGID_HIGHSPEED_MODE_RENTAL branch.
                        dialog_ = MakeDialog(1, "ゲームを再起動するまで\n高速モードをレンタルします。\n※ｹﾞｰﾑ中断で効果が切れます。", LT("[c<0>]レンタル", apdat_.GetHighspeedModeRentalPrice()), 0, "確認");
                        dialog_.dialogId_ = DLGID_HIGHSPEED_MODE_RENTAL;
                        dialog_.fontSize_ = 10;
                        return Push(dialog_);
                    } else if (form_.result_ == 1) {
                        MyFormBase next = null;
                        // The buy confirmation is only built when APPLI_TYPE is 2 or 3. For any
                        // other value next stays null and the frame ends without pushing anything.
                        if (bririlin.common.cfg.Config.APPLI_TYPE == 2) {
                            dialog_ = MakeDialog("高速モードを購入しますか?", ButtonHaiIIe, 0, "メッセージ");
                            dialog_.dialogId_ = DLGID_IOS_HIGHSPEED_MODE_BUY;
                            next = dialog_;
                        } else if (bririlin.common.cfg.Config.APPLI_TYPE == 3) {
                            dialog_ = MakeDialog("高速モードを購入しますか?", ButtonHaiIIe, 0, "メッセージ");
                            dialog_.dialogId_ = DLGID_IOS_HIGHSPEED_MODE_BUY;
                            next = dialog_;
                        }
                        if (next == null) {
                            return true;
                        }
                        // The callback is empty. Because next is also stored in dialog_, the
                        // answer is handled by the DLGID_IOS_HIGHSPEED_MODE_BUY branch on a later
                        // Update.
                        return Push(next, delegate(int result) {
                        });
                    }
                } else if (form_.dialogId_ == DLGID_HIGHSPEED_MODE_RENTAL) {
                    if (form_.result_ == 0) {
                        // Charges the rental price with cost type 2. RentHighspeedMode runs only
                        // inside the callback and only when paid is true, so a refused payment
                        // leaves the mode unrented.
                        apdat_.PayCost(apdat_.GetHighspeedModeRentalPrice(), 2, delegate(bool paid) {
                            if (!paid) {
                                return;
                            }
                            apdat_.RentHighspeedMode();
                        });
                        return true;
                    }
                } else if (form_.dialogId_ == DLGID_IOS_HIGHSPEED_MODE_BUY) {
                    // This dialog is built with ButtonHaiIIe, like the exit dialog, and result 1
                    // is the answer that proceeds here. The rental dialog proceeds on 0 instead.
                    if (form_.result_ == 1) {
                        // On a successful payment of 500 with type 2, the callback clears
                        // sysSave_.ints[39], runs event 121 and saves, in that order.
                        apdat_.PayCost(500, 2, delegate(bool paid) {
                            if (!paid) {
                                return;
                            }
                            apdat_.sysSave_.ints[39] = 0;
                            apdat_.ExecEvent(121, null);
                            apdat_.OnSaveGame(true);
                        });
                        return true;
                    }
                } else if (form_.dialogId_ == DLGID_EXIT && form_.result_ == 1) {
                    // Saves before RemoveAllForms, so progress is written before every form is
                    // torn down.
                    apdat_.OnSaveGame(true);
                    return formMan_.RemoveAllForms();
                }
            }
            // When bool1_ is set, one whole frame of input is skipped and the flag is reset, so
            // the flag only ever delays input by a single frame.
            if (bool1_) {
                bool1_ = false;
                return true;
            }
            int idx = scrollList_.Update(true);
            if (canvas_.CheckKeyPulse(MyKey.FIRE)) {
                // The highlighted list entry select2_ is mapped to a submenu id. A locked menu
                // only fires event 13 and does nothing else, which matches the "? ? ? ?"
                // placeholder DrawMainMenu draws for it.
                int menu = subMenus_[select2_];
                if (!apdat_.IsMenuOpen(menu)) {
                    apdat_.ExecEvent(13, null);
                    return true;
                }
                // Menus 13 and 14 keep their new mark here. Their own branches below clear it only
                // when the package is reported as installed.
                if (menu != 13 && menu != 14) {
                    apdat_.DeleteSubMenuNew(menu);
                }
                if (select_ == 0) {
                    if (menu == 4) {
                        // Pops the main menu before pushing SubForm(12), so the new screen
                        // replaces this menu instead of stacking on top of it.
                        Pop();
                        return Push(new SubForm(12));
                    } else if (menu == 5) {
                        // With no expandable area, event 82 fires and the menu stays open.
                        // Otherwise the game form enters ExpandMode(0), an assist popup is shown
                        // and the menu pops, leaving the player to pick a spot on the map.
                        if (apdat_.map_.GetExpandableAreaNum() == 0) {
                            apdat_.ExecEvent(82, null);
                            return true;
                        }
                        apdat_.ExecEvent(40, null);
                        apdat_.frmGame_.ExpandMode(0);
                        game.PopupSystem.GetInstance().CreatePopup(Popup.Type.Assist, 28, "場所を選んでください", true);
                        return Pop();
                    } else if (menu == 6) {
                        // A null area means nothing can be added, so event 83 fires. Otherwise the
                        // menu pops and the game form enters ExpandMode(1). The area's floor is
                        // made visible if it is hidden, and a camera move to the area's center is
                        // pushed. The event and the popup only run once that move's callback
                        // fires. This branch then falls through to return true.
                        Area area = apdat_.map_.GetYoungestAddableArea();
                        if (area == null) {
                            apdat_.ExecEvent(83, null);
                            return true;
                        }
                        Pop();
                        apdat_.frmGame_.ExpandMode(1);
                        if (!apdat_.frmGame_.IsVisible(area.floor_)) {
                            apdat_.frmGame_.ChangeFloorVisible(area.floor_, true);
                        }
                        int[] pos = apdat_.map_.GetAreaCenter(area.floor_, area.rect_);
                        apdat_.Push(CreateCameraMove(pos, delegate() {
                            apdat_.ExecEvent(42, null);
                            game.PopupSystem.GetInstance().CreatePopup(Popup.Type.Assist, 28, "場所を選んでください", true);
                        }));
                    }
                } else if (select_ == 1) {
                    if (menu == 7) {
                        return Push(new SubForm(TYPE_RESEARCH));
                    } else if (menu == 8) {
                        return Push(new SubForm(23));
                    } else if (menu == 9) {
                        return Push(CreateRouteSelect(null));
                    } else if (menu == 10) {
                        return Push(new SubForm(TYPE_TARGET_CUSTOMER_SELECT));
                    }
                } else if (select_ == 2) {
                    if (menu == 11) {
                        return Push(CreateItemBox(0));
                    } else if (menu == 12) {
                        return Push(new SubForm(TYPE_SHOP_SELECT));
                    } else if (menu == 13) {
                        apdat_.ExecEvent(68, null);
                        // Event 68 runs first and fires even when the package is absent. The new
                        // mark is dropped only once IsInstalledApplication reports the package.
                        if (BririlinPlugin.IsInstalledApplication(BririlinClub.PACKAGE_NAME)) {
                            apdat_.DeleteSubMenuNew(menu);
                        }
                        return Push(new system.form.InstallForm(0));
                    } else if (menu == 14) {
                        apdat_.ExecEvent(69, null);
                        if (BririlinPlugin.IsInstalledApplication(BririlinClub.PACKAGE_NAME)) {
                            apdat_.DeleteSubMenuNew(menu);
                        }
                        return Push(CreateLobi(0, MyLobi.CHAT_NUMBER_GENERAL));
                    } else if (menu == 21) {
                        // Writing 1 here removes the count badge for menu 21, which DrawMainMenu
                        // shows while sysSave_.ints[28] is 0.
                        apdat_.sysSave_.ints[28] = 1;
                        return Push(new SubForm(TYPE_HIGHSCORE));
                    }
                } else if (select_ == 3) {
                    if (menu == 15) {
                        return Push(new SubForm(20));
                    } else if (menu == 16) {
                        return Push(new SubForm(40));
                    } else if (menu == 25) {
                        return Push(new SubForm(TYPE_FACILITY_LIST));
                    } else if (menu == 17) {
                        return Push(new SubForm(TYPE_BALANCE_REPORT));
                    } else if (menu == 18) {
                        return Push(new SubForm(6));
                    } else if (menu == 19) {
                        return Push(new SubForm(4));
                    } else if (menu == 20) {
                        return Push(new SubForm(5));
                    } else if (menu == 22) {
                        // Saves and sets reservedAllInit_ before switching the current form to the
                        // title form.
                        apdat_.OnSaveGame(true);
                        apdat_.reservedAllInit_ = true;
                        return formMan_.ChangeCurrentForm(apdat_.frmTitle_, false);
                    } else if (menu == 23) {
                        // The exit confirmation's answer is handled by the DLGID_EXIT branch at
                        // the top of this method.
                        dialog_ = MakeDialog("ゲームを終了します", ButtonHaiIIe, 0, "メッセージ");
                        dialog_.dialogId_ = DLGID_EXIT;
                        return Push(dialog_);
                    }
                }
            }
            else if (canvas_.CheckKeyPulse(33554432)) {
                // The mission key needs menu 24 to be open, and otherwise only fires event 13. A
                // suspended mission is resumed. If no mission is suspended, event 100 fires and a
                // new mission starts.
                if (!apdat_.IsMenuOpen(24)) {
                    apdat_.ExecEvent(13, null);
                    return true;
                }
                MissionManager mm = MissionManager.GetInstance();
                if (mm.IsSuspended()) {
                    mm.ResumeMission();
                } else {
                    apdat_.ExecEvent(100, null);
                    mm.StartMission();
                }
            }
            else if (canvas_.CheckKeyRepeat(MyKey.DOWN)) {
                // Wraps the main menu index. With four menus, DOWN from 3 gives (3+1)%4 = 0. The
                // index is passed with the 131072 flag that DrawMainMenu also attaches to each
                // tab's touch area, so keys and touches use one value format.
                SetTouchValue(131072, (select_ + 1) % menus_.Length);
                UpdateSoftLabel();
            }
            else if (canvas_.CheckKeyRepeat(MyKey.UP)) {
                // Adding menus_.Length keeps the operand non-negative. UP from 0 with four menus
                // gives (0-1+4)%4 = 3.
                SetTouchValue(131072, (select_ - 1 + menus_.Length) % menus_.Length);
                UpdateSoftLabel();
            }
            else {
                // Soft label 3 closes the menu, 7 opens SubForm(6) and 11 opens the site URL.
                // UpdateSoftLabel decides whether 7 or 11 is offered.
                if (apdat_.IsPushSoftLabel(3)) {
                    return Pop();
                } else if (apdat_.IsPushSoftLabel(7)) {
                    return Push(new SubForm(6));
                } else if (apdat_.IsPushSoftLabel(11)) {
                    Canvas.OpenBrowser(GameDefines.URL_SITE);
                }
            }
            return true;
        }

        /// <summary>
        /// Only type 2 forms get labels. The second label is always 3. The first is 11 when
        /// MAIN_MENU[select_] is 3 and 7 otherwise, and it is recomputed after every UP or DOWN
        /// move.
        /// </summary>
        private void UpdateSoftLabel()
        {
            if (type_ == 2) {
                if (MAIN_MENU[select_] == 3) {
                    SetSoftLabel(AppData.softLabels_[11], AppData.softLabels_[3]);
                } else {
                    SetSoftLabel(AppData.softLabels_[7], AppData.softLabels_[3]);
                }
            }
        }
        
        /// <summary>
        /// Draws the main category tabs in a left column and the submenus of subMenus_ in a scroll
        /// list to their right, all relative to an origin computed from the screen layout.
        /// </summary>
        private void DrawMainMenu(Graphics g)
        {
            apdat_.DrawMailIcon(g, true);

            // SetOffsetPos places a 264-wide block against the game height. In portrait, y is kept
            // at 35 or more. In landscape, x centers a 240-wide block, so a game width of 480
            // gives x = (480-240)/2 = 120.
            int[] offset = AppData.SetOffsetPos(g, 0, 264, 0, view_.GetGameHeight(), ext.util.Lib.ANCHOR_HEIGHT_CENTER);
            int x = offset[0];
            int y = offset[1];

            if (apdat_.IsPortrait()) {
                y = System.Math.Max(y, 35);
            } else {
                x = (view_.GetGameWidth() - 240) / 2;
            }
            g.SetOrigin(x, y);

            // Layout sizes are taken from entries 4 and 5 of each sprite's data. Sprite 14 gives
            // the list's x start, 15 the tab touch size, 13 the icon scale and 12 the submenu box
            // size.
            int[] spr = apdat_.resCom_.seb[14].GetSprite(0, 0);
            int scrollListCenter = spr[4];

            spr = apdat_.resCom_.seb[15].GetSprite(0, 0);
            int henX = spr[4];
            int henY = spr[5];

            spr = apdat_.resCom_.seb[13].GetSprite(0, 0);
            int offX = spr[4];
            int offY = spr[5];

            spr = apdat_.resCom_.seb[12].GetSprite(0, 0);
            int subMenuSizeX = spr[4];
            int subMenuSizeY = spr[5];

            apdat_.resCom_.DrawSeb(g, 0, 0, 14);
            apdat_.resCom_.DrawSeb(g, scrollListCenter - 1, 0, 11);

            // Tabs are 48 pixels apart, so tab i sits at y = i*48, and the highlight for select_ 2
            // is drawn at y = 96.
            int menuDiff = 48;

            apdat_.resCom_.DrawSeb(g, 0, select_ * menuDiff, 15);

            int x_;
            int y_;

            TutorialManager tm_ = TutorialManager.GetInstance();
            
            for (int i = 0; i < menus_.Length; i++) {
                x_ = 0;
                y_ = i * menuDiff;
                int mId = menus_[i];

                // The selected tab's text is black and shifted 3 pixels right. The other tabs use
                // white bold text with a gray outline.
                if (i == select_) {
                    g.SetColor(AppData.DEF_COLOR_BLACK);
                    g.DrawString(LF(", +10, , 2"), MENU_STR[mId], x_ + 33, y_ + 21);
                } else {
                    g.SetColor(AppData.DEF_COLOR_WHITE);
                    g.DrawStringBold(LF(", +10, , 2"), MENU_STR[mId], x_ + 30, y_ + 21, ext.util.Lib.GetColorOfRGB(70, 70, 70));
                }

                apdat_.DrawSebScale(g, x_, y_ + 12, apdat_.resCom_.seb[13], i, offX / 2, offY / 2);

                // Each tab shows a count badge when it has new submenu items and a marker when
                // IsMainMenuNew reports it. The touch area registers 131072|i for the tab.
                int num = apdat_.GetSubMenuNewNum(i);
                if (num > 0) {
                    apdat_.DrawNumberCircle(g, x_ + 1, y_ + 8, num, 100);
                }
                if (apdat_.IsMainMenuNew(i)) {
                    apdat_.resCom_.DrawSeb(g, x_ + 1, y_ + 36, 65);
                }

                surface.GameView.AddTouch(g, 3, x_, y_, henX, henY, 131072 | i, TouchOption.Create().Margin(0, 0, 0, 0));
            }

            // サブメニューをスクロールリストで描画
            int lx = scrollListCenter + 9;
            // The list area starts 9 pixels right of the sprite 14 width and 9 pixels down. The
            // scroll bar is drawn 2 pixels past the element width.
            int ly = 9;
            int h = scrollList_.GetElementHeight();
            int ew = subMenuSizeX;

            scrollList_.DrawScrollBar(g, lx + ew + 2, ly);
            scrollList_.AddAreaTouch(g, lx, ly, ew);
            // ClipRect here and PopClip after the loop must stay paired, so entries scrolled
            // partly out of view are cut at the list edges.
            scrollList_.ClipRect(g, lx, ly, ew);
            int scroll = scrollList_.GetScroll();
            
            int w = scrollList_.GetWidth();
            int h2 = scrollList_.GetAreaHeight();
            for (int i = 0; i < subMenus_.Length; i++) {
                x_ = lx;
                // Only rows are placed; x is always lx. As an example, with w = 1, h = 40 and
                // scroll = -60, element 3 is drawn at ly + 120 - 60 = ly + 60.
                y_ = ly + h * (i / w) + scroll;

                // Skips entries that lie wholly above or below the visible area. Skipped entries
                // also get no touch area, because AddElementTouch is only reached below.
                if (y_ + h < ly || y_ > ly + h2) {
                    continue;
                }

                int mId = subMenus_[i];

                apdat_.resCom_.DrawSeb(g, x_, y_, 12);

                if (!apdat_.IsMenuOpen(mId)) {
                    // A locked submenu is darkened and shows a placeholder instead of its name.
                    Lib.FillAlpha(g, Lib.BLACK, x_, y_, subMenuSizeX, subMenuSizeY);
                    g.SetColor(201, 218, 255);
                    g.DrawString("? ? ? ?", x_ + subMenuSizeX / 2, y_ + subMenuSizeY / 2, 34);
                } else {
                    g.SetColor(54, 54, 54);
                    // Expand and add-area entries show their cost aligned to the right edge.
                    // DrawNumImage returns the drawn width sx, which puts icon 34 just left of the
                    // number. The entry is shaded 152x36 when nothing is expandable or addable,
                    // the same cases in which UpdateMainMenu refuses with event 82 or 83.
                    if (mId == 5 || mId == 6) {
                        g.DrawString(MENU_STR[mId], x_ + (AppData.IsJapaneseStyle() ? 20 : 3), y_ + subMenuSizeY / 2, 32);
                        int cost;
                        if (mId == 5) {
                            cost = apdat_.map_.GetExpandCost();
                        } else {
                            cost = apdat_.map_.GetAddAreaCost();
                        }
                        string s = YEN("万", cost) + "～";
                        int sx = apdat_.DrawNumImage(g, s, 26, x_ + subMenuSizeX - (Jp() ? 6 : 4), y_ + subMenuSizeY / 2, 36, false, 100);
                        apdat_.resCom_.DrawSebAnchor(g, x_ + subMenuSizeX - sx - (Jp() ? 8 : 6), y_ + subMenuSizeY / 2, 34, 36);
                        if (mId == 5 && apdat_.map_.GetExpandableAreaNum() == 0) {
                            Lib.FillAlpha(g, Lib.BLACK, x_, y_, 104 + 48, 36);
                        } else if (mId == 6 && apdat_.map_.GetAddableAreaNum() == 0) {
                            Lib.FillAlpha(g, Lib.BLACK, x_, y_, 104 + 48, 36);
                        }
                    } else if (mId == 7) {
                            // Menu 7 shows text on Jp() layouts and sprite 149 otherwise, followed
                            // by the mini researcher list.
                            if (Jp()) {
                                g.DrawString(MENU_STR[mId], x_ + 5, y_ + subMenuSizeY / 2, 32);
                            } else {
                                apdat_.resCom_.DrawSebAnchor(g, x_ + 1, y_ + subMenuSizeY / 2, 149, 32);
                            }
                            DrawMiniResearcherList(g, x_ + (Jp() ? 32 : 34), y_ + 3);
                    } else {
                        g.DrawString(MENU_STR[mId], x_ + subMenuSizeX / 2, y_ + subMenuSizeY / 2, 34);
                    }
                    // Works out each entry's badge. Menu 11 counts items of category 0 with a
                    // nonzero type, state 1 and stock. Menu 13 shows 1 when nothing was received
                    // yet (time 0) or the last receipt falls on another real day. Menu 21 shows 1
                    // until the flag is set when it is opened. Menus 15 and 16 count new
                    // characters and new car models.
                    int num = 0;
                    if (mId == 11) {
                        foreach (ItemData item in apdat_.itemData_) {
                            if (item.category_ == 0 && item.type_ != 0 && item.state_ == 1 && item.GetStock() > 0) {
                                num++;
                            }
                        }
                    } else if (mId == 13) {
                        MyInstall inst = MyInstall.GetInstance();
                        long receivedTime = inst.lastReceivedTimeMillis_;
                        int receivedDay = apdat_.GetRealDay(receivedTime);
                        int currDay = apdat_.GetRealDay();
                        if (receivedTime == 0 || currDay != receivedDay) {
                            num = 1;
                        }
                    } else if (mId == 21) {
                        if (apdat_.sysSave_.ints[28] == 0) {
                            num = 1;
                        }
                    } else if (mId == 15) {
                        foreach (Character chara in apdat_.characters_) {
                            if (chara.state_ == 1 && chara.type_ == 1 && chara.new_) {
                                num++;
                            }
                        }
                    } else if (mId == 16) {
                        foreach (CarModel car in apdat_.carModels_) {
                            if (car.state_ == 1 && car.new_) {
                                num++;
                            }
                        }
                    }
                    if (num > 0) {
                        apdat_.DrawNumberCircle(g, x_ + 123, y_ + 6, num, 100);
                    }
                    if (apdat_.IsSubMenuNew(mId)) {
                        apdat_.resCom_.DrawSeb(g, x_ + 1, y_ + 1, 65);
                    }
                    if (apdat_.IsSubMenuSale(mId)) {
                        apdat_.resCom_.DrawSeb(g, x_ + 109, y_ - 1, 107);
                    }
                    // The tutorial arrow next to the target submenu moves by one pixel every 10
                    // frames. loopCounter_/10%2 is 0 for counters 0–9 and 1 for counters 10–19.
                    if (tm_.IsTutoring()) {
                        if (mId == tm_.GetTargetMenu()) {
                            apdat_.resCom_.DrawSeb(g, x_ + 119 + loopCounter_ / 10 % 2, y_ + 9, 139);
                        }
                    }
                }
                scrollList_.AddElementTouch(g, x_, y_, subMenuSizeX, subMenuSizeY, ly, h2, i, 1);
            }
            scrollList_.PopClip(g);
            // Drawn after PopClip so it is not clipped. GetMainMenu gives -1 when the target has
            // no tab. Otherwise the arrow is drawn beside that tab only while the tab is not
            // selected and menus_ at that row equals the row number.
            if (tm_.IsTutoring()) {
                int menuY = apdat_.GetMainMenu(tm_.GetTargetMenu());
                if (menuY != -1) {
                    int xx = 0;
                    int yy = menuY * menuDiff;
                    int mId = menus_[menuY];
                    if (menuY != select_) {
                        if (mId == menuY) {
                            apdat_.resCom_.DrawSeb(g, xx + 57 + loopCounter_ / 10 % 2, yy + 18, 139);
                        }
                    }
                }
            }
            // The under box and the game speed button are drawn last, so they sit on top of the
            // list and the tabs.
            DrawMainMenuUnderBox(g, 2, 209);
            apdat_.DrawGameSpeedButton(g);
        }

        /// <summary>
        /// Fills four category lists of chip ids. List 0 always starts with the destruct chip, then
        /// holds the atrium chip when its state is 1. Every non-null model with a nonzero state and
        /// flag 2048 set goes into the list for its category. Categories outside 0–3 are logged and
        /// skipped, so indexing aryList_ by category cannot go out of range.
        /// </summary>
        private void InitBuild()
        {
            // チップのカテゴリに分ける
            aryList_ = Lib.CreateArray<Vector>(4, delegate() {
                return new Vector();
            });
            aryList_[0].Add(apdat_.destructChip_);
            if (apdat_.chipModels_[apdat_.atriumChip_].state_ == 1) {
                aryList_[0].Add(apdat_.atriumChip_);
            }
            foreach (ChipModel model in apdat_.chipModels_) {
                if (model == null) {
                    continue;
                }
                if (model.state_ == 0) {
                    continue;
                }
                if (!model.Check(2048)) {
                    continue;
                }
                int c = model.category_;
                if (c < 0 || c >= 4) {
                    Log.Println("[SubForm.InitBuild] チップモデルのカテゴリが不正です。 id = " + model.id_ + ", name = " + model.name_);
                    continue;
                }
                aryList_[model.category_].Add(model.id_);
            }
            // boolArray_[c] is true when at least one chip id in category c has new_ set.
            boolArray_ = aryList_.Select(v => v.Count<int>(x => apdat_.chipModels_[x].new_) > 0).ToArray();

            // The scroll list is sized to the tab that is current when this runs, with maxNum used
            // for both counts.
            int maxNum = aryList_[select_].Size();
            scrollList_ = new ScrollList(2, 4, maxNum, maxNum, 57, 1, 0xc0000, 6, true).SetElementSize(BUILD_BUTTON_WIDTH, 57).SetListAreaHeightMax(186).SetTouchOptionFlag(17);
            ScrollListElementRender = DrawBuildListBoxRender;

            // find stays true only when no chip in any category has build stock. The inner break
            // and the outer check together stop both loops at the first chip that has stock. No
            // stock anywhere fires event 116, and otherwise event 35 fires.
            bool find = true;
            foreach (Vector vec in aryList_) {
                foreach (int i in vec) {
                    if (apdat_.chipModels_[i].GetBuildStock() > 0) {
                        find = false;
                        break;
                    }
                }
                if (!find) {
                    break;
                }
            }
            if (find) {
                apdat_.ExecEvent(116, null);
            } else {
                apdat_.ExecEvent(35, null);
            }
        }

        /// <summary>
        /// FIRE takes the chip id at select2_ in the current tab and clears its new_ flag. It then
        /// enters destruct mode for the destruct chip or build mode for any other chip.
        /// </summary>
        private bool UpdateBuild()
        {
            apdat_.resCom_.seb[107].Frame();
            apdat_.resCom_.seb[65].Frame();

            scrollList_.Update(true);
            if (canvas_.CheckKeyPulse(MyKey.FIRE)) {
                int id = (int) aryList_[select_].ElementAt(select2_);
                ChipModel model = apdat_.chipModels_[id];
                model.new_ = false;
                if (id == apdat_.destructChip_) {
                    // 解体モード
                    apdat_.frmGame_.DestructMode();

                } else {
                    apdat_.frmGame_.BuildMode(id);
                    apdat_.frmGame_.ShowBuildingInfo();

                    // Only 1x1 and 2x2 chips fire a size event (86 or 87); other sizes fire none.
                    if (model.sizeWidth_ == 1 && model.sizeHeight_ == 1) {
                        apdat_.ExecEvent(86, null);
                    } else if (model.sizeWidth_ == 2 && model.sizeHeight_ == 2) {
                        apdat_.ExecEvent(87, null);
                    }
                }

                if (id == 51) {
                    apdat_.ExecEvent(6, null);
                }

                // Hands this form to the form manager's temporary stack before the Pop below
                // removes it from view.
                formMan_.PushTmpStack(this);

                game.PopupSystem.GetInstance().CreatePopup(Popup.Type.Assist, 28, model.explain_, false);
                return Pop();
            } else if (apdat_.IsPushSoftLabel(19)) {
                // Soft label 19 only flips bool1_ and keeps the form.
                bool1_ = !bool1_;
            } else if (apdat_.IsPushSoftLabel(3)) {
                // Leaving with soft label 3 saves first only while sysSave_.ints[36] is 0.
                if (apdat_.sysSave_.ints[36] == 0) {
                    apdat_.OnSaveGame(true);
                }
                return Pop();
            }
            return true;
        }

        private void DrawBuild(Graphics g)
        {
            // Marker 107 is drawn while save_.ints[9] is 0. An empty tab shows an assist bubble
            // instead of the list, and the sale box only appears in season 0.
            DrawWindow(g, "建築", 0);

            if (apdat_.save_.ints[9] == 0) {
                DrawSeb(g, 4, 5, 3, 107);
            }

            DrawBuildTabs(g, 28, 28);
            if (aryList_[select_].IsEmpty()) {
                DrawAssistFukidashi(g, "まだ発見されていません…", 40, 113, 164, 24, 34, 0);
            } else {
                DrawScrollList(g, 12, 48);
            }

            if (apdat_.IsSeason(0)) {
                DrawSaleBox(g, 7, 241);
            }
        }


        public static SubForm CreateExpand(MapChip mapchip)
        {
            // A map chip supplies its floor and expandable area id. No floor is opened on this
            // path.
            return CreateExpand(mapchip.floor_, mapchip.expandableAreaId_, false);
        }

        /// <summary>
        /// Packs the arguments into shared fields: value1_ is the area id, value2_ the floor and
        /// bool1_ whether the floor must be opened too. UpdateExpand and its payment callback read
        /// them back.
        /// </summary>
        public static SubForm CreateExpand(int floor, int expandAreaId, bool addFloor)
        {
            return new SubForm(14)
            {
                value1_ = expandAreaId,
                value2_ = floor,
                bool1_ = addFloor
            };
        }


        private void InitExpand()
        {
            
        }

        private bool UpdateExpand()
        {
            if (dialog_ != null) {
                SubForm form_ = dialog_;
                dialog_ = null;
                // Only result 0 while the add-area option is selected proceeds. The cost is the
                // add-area cost plus the floor cost when bool1_ is set, for example 3000 + 2000 =
                // 5000.
                if (form_.result_ == 0 && select_ == 1) {
                    Map map = apdat_.maps_[0];
                    int cost = map.GetAddAreaCost();
                    if (bool1_) {
                        cost += map.GetAddFloorCost();
                    }
                    // With cost type 1, the callback runs OpenFloor before AddFloorArea, so the
                    // area is added to a floor that is already open. It then shows the floor,
                    // resets the game state and counts the expansion in save_.ints[24]. Finally it
                    // closes every sub form and either moves the camera to the new area or fires
                    // event 104.
                    apdat_.PayCost(cost, 1, delegate (bool paid) {
                        if (!paid) {
                            return;
                        }
                        if (bool1_) {
                            apdat_.OpenFloor(value2_);
                        }
                        ConstructArea area = map.AddFloorArea(value1_, value2_);
                        apdat_.frmGame_.visibleFloor_[value2_] = true;
                        apdat_.frmGame_.ChangeState(0);
                        apdat_.save_.ints[24]++;
                        if (bool1_) {
                            MailManager.RemoveMailCategoryOf(0);
                        }
                        apdat_.PopAllSubForms();
                        if (bool1_) {
                            int[] pos = map.GetAreaCenter(area.floor_, area.rect_.ToDownRightAnchor());
                            apdat_.Push(CreateCameraMove(pos, delegate() {
                                apdat_.ExecEvent(3, null);
                            }));
                        } else {
                            apdat_.ExecEvent(104, null);
                        }
                    });
                    return true;
                }
            }
            // The counter feeds the cursor and character animation in DrawExpand. The modulo wraps
            // int.MaxValue - 1 + 1 back to 0 instead of letting it overflow.
            frame_ = (frame_ + 1) % int.MaxValue;
            if (canvas_.CheckKeyPulse(MyKey.FIRE)) {
                Map map = apdat_.maps_[0];
                // 0:拡張/1:増築
                if (select_ == 0) {
                    // The platform option needs at least one addable platform, and otherwise fires
                    // event 14. PlatformMode then gets the stored area, floor and flag, and all
                    // sub forms close.
                    if (map.GetAddablePlatformNum() <= 0) {
                        apdat_.ExecEvent(14, null);
                        return true;
                    }
                    apdat_.frmGame_.PlatformMode(value1_, value2_, bool1_);
                    return apdat_.PopAllSubForms();

                } else if (select_ == 1) {
                    // The confirmation shows only the add-area cost. Its answer returns through
                    // dialog_ above, where the floor cost is added when bool1_ is set.
                    dialog_ = MakeDialog(LT("フロアを追加します") + "\n" + LT("費用") + " <pic=money>" + YEN("万", map.GetAddAreaCost()), "決定", 0, "確認");
                    return Push(dialog_);
                }
            } else if (canvas_.CheckKeyRepeat(MyKey.RIGHT)) {
                // Two options that wrap both ways: LEFT from 0 gives (0-1+2)%2 = 1.
                select_ = (select_ + 1) % 2;
            } else if (canvas_.CheckKeyRepeat(MyKey.LEFT)) {
                select_ = (select_ - 1 + 2) % 2;
            } else if (apdat_.IsPushSoftLabel(3)) {
                // Cancelling returns the game form to state 0 before popping.
                apdat_.frmGame_.ChangeState(0);
                return Pop();
            }
            return true;
        }

        private void DrawExpand(Graphics g)
        {
            DrawWindow(g, "駅の拡張", 0);

            int x = 6;
            int y = 33;

            Lib.FillBox(g, x, y, 224, 52, ext.util.Lib.GetColorOfRGB(174, 173, 172), ext.util.Lib.GetColorOfRGB(234, 234, 234));
            apdat_.DrawFukidashi(g, "駅を拡張しましょう。\nどちらの拡張工事を行いますか？",
                ext.util.Lib.GetColorOfRGB(75, 75, 75), x + 2, y - 4, 220, 41, 203, 32, false, 0);
            apdat_.DrawChara(g, x + 212, y + 50, 39, frame_, 28, 100);

            Map map = apdat_.maps_[0];
            x = 14; y = 88;
            for (int i = 0; i < 2; i++) {
                // The two option boxes sit 108 pixels apart, at x 14 and 122. The badge shows
                // addable platforms for option 0 and the size of expandableAreas_ for option 1.
                // Each touch area registers 131072|i.
                int bx = x + 108 * i;
                int by = y;
                Lib.FillBox(g, bx, by, 100, 70, ext.util.Lib.GetColorOfRGB(241, 242, 242), ext.util.Lib.GetColorOfRGB(132, 132, 132));
                apdat_.resCom2_.DrawSeb(g, bx + 2, by + 2, 27, i);

                Lib.FillBox(g, bx + 1, by + 70 - 16 - 1, 98, 16, ext.util.Lib.GetColorOfRGB(50, 50, 50));
                g.SetColor(AppData.DEF_COLOR_WHITE);
                g.DrawString(EXPAND_TYPE_NAMES[i], bx + 50, by + 70 - 16 - 1 + 8, 34);
                if (i == select_) {
                    apdat_.DrawCursorRect(g, bx, by, 100, 70, frame_);
                }
                int num = map.expandableAreas_.Size();
                if (i == 0) {
                    num = map.GetAddablePlatformNum();
                }
                apdat_.DrawNumberCircle(g, bx - 7, by - 7, num, 100);

                surface.GameView.AddTouch(g, 3, bx, by, 100, 70, 131072 | i);
            }

            x = 6; y = 163;
            Lib.FillBox(g, x, y, 224, 71, new int[] {
                ext.util.Lib.GetColorOfRGB(174, 174, 174),
                ext.util.Lib.GetColorOfRGB(0xe7, 0xe7, 0xe7),
                ext.util.Lib.GetColorOfRGB(255, 255, 255)
            });
            g.SetColor(30, 30, 30);
            // The cost line always shows the add-area cost. The explanation below follows select_.
            g.DrawString(LT("費用") + ": <pic=money>" + YEN("万", map.GetAddAreaCost()), x + 112, y + 11, 2);

            x = x + 3; y = y + 33;
            Lib.DrawRepeatSeb(g, apdat_.resCom_.seb[30], x, y, 218, 35);
            g.SetColor(AppData.DEF_COLOR_WHITE);
            Lib.DrawString2(g, EXPAND_EXPLAINS[select_], x, y, 218, 35, 34, 4);
        }

        public static SubForm CreateAddFloor(int mode)
        {
            // Mode 0 builds a new floor after a confirmation. Mode 1 picks an existing floor and
            // returns it through value1_ with Pop(0), while cancelling gives Pop(1).
            return new SubForm(15)
            {
                mode_ = mode
            };
        }

        private void InitAddFloor()
        {
            Map map = apdat_.map_;
            // One label is made for every floor index up to GetFloorsMaxNum.
            textAry_ = new string[map.GetFloorsMaxNum()];

            for (int i = 0; i < textAry_.Length; i++) {
                textAry_[i] = apdat_.MakeFloorStr(map, i, LT("B/F"));
            }

            // bool1_ ends up true only when every floor has state 2. In that case no preselection
            // is made.
            bool1_ = true;
            foreach (Floor floor in map.floor_) {
                if (map.GetFloorState(floor.floorNo_) != 2) {
                    bool1_ = false;
                    break;
                }
            }

            if (!bool1_) {
                for (int i = 0; i < map.floor_.Length; i++) {
                    if (map.GetFloorState(i) == 1) {
                        if (apdat_.map_.GetFloorState(i + 1) == 2 || apdat_.map_.GetFloorState(i - 1) == 2) {
                            // Preselects the first state-1 floor next to a state-2 floor. Rows
                            // count from the top, so with 10 floors, floor 3 gives select_ = 10 -
                            // 1 - 3 = 6.
                            select_ = map.GetFloorsMaxNum() - 1 - i;
                            break;
                        }
                    }
                }
            }
            
            // Event 44 fires only in mode 0.
            if (mode_ == 0) {
                apdat_.ExecEvent(44, null);
            }
        }
        
        private bool UpdateAddFloor()
        {
            frame_ = (frame_ + 1) % int.MaxValue;

            if (dialog_ != null) {
                SubForm form_ = dialog_;
                dialog_ = null;
                // An accepted floor dialog pushes an expand form for that floor with area 0 and
                // addFloor true. That form both opens the floor and charges the floor cost.
                if (form_.result_ == 0) {
                    // 新しいフロアを追加
                    int floorNo = apdat_.map_.GetFloorsMaxNum() - 1 - select_;
                    return Push(CreateExpand(floorNo, 0, true));
                }
            }

            if (canvas_.CheckKeyPulse(MyKey.FIRE)) {
                // Turns the row back into a floor number, the inverse of the preselection in
                // InitAddFloor.
                int floorNo = apdat_.map_.GetFloorsMaxNum() - 1 - select_;
                int state = apdat_.map_.GetFloorState(floorNo);
                if (mode_ == 0) {
                    // Mode 0 only reacts to state-1 floors, and mode 1 only to state-2 floors. Any
                    // other floor leaves FIRE with no effect.
                    if (state == 1) {
                        string floorStr = MakeFloorStr2(floorNo);
                        dialog_ = MakeDialog(1, LT("", floorStr) + "\n" + LT("費用") + " <pic=money>" + YEN("万", apdat_.map_.GetAddFloorCost()), "決定", 0, "確認");
                        return Push(dialog_);
                    }
                } else if (mode_ == 1) {
                    if (state == 2) {
                        value1_ = floorNo;
                        return Pop(0);
                    }
                }
            } else if (apdat_.IsPushSoftLabel(3)) {
                // Mode 1 cancels with Pop(1), so a cancel can be told apart from the Pop(0) of a
                // chosen floor. Mode 0 uses a plain Pop.
                if (mode_ == 1) {
                    return Pop(1);
                } else {
                    return Pop();
                }
            }
            
            return true;
        }
    }
}
