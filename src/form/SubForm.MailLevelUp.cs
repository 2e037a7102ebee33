/*
 * Runs several screens of the partial SubForm class, each built from an Init, Update and Draw
 * method: a research investment list with an available page and a locked page, a mail box list, a
 * single mail view whose buttons depend on the mail's category, a researcher level-up flow that
 * feeds items to a researcher, and the setup of a train-develop list. Init methods fill shared
 * fields such as ary1_, ary2_, array1_, value1_, scrollList_ and textLay_, and they set the
 * ScrollListElementRender callback. Update methods run once per frame, read key pulses and soft
 * labels, and return true to stay or the result of Push or Pop. Draw methods render from the same
 * fields, so each field only means what the matching Init gave it.
 */
using UnityEngine;
using bririlin;
using ext.util;
using util;
using java.lang;
using java.util;
using bririlin.unity.ui;
using bririlin.unity.graph;
using data;
using game;
using main;
using ext;

namespace form
{
	/**
	  * サブフォーム
	  */
	public partial class SubForm : MyFormBase, JRunnable
	{
        /// <summary>
        /// Loads research lists of kind 1: ary1_ holds the unlocked entries, ary2_ the locked ones,
        /// and textTables_ holds their term texts. The scroll list is sized to the unlocked list.
        /// UpdateBuildInvest resizes it whenever the page changes.
        /// </summary>
        private void InitBuildInvest()
        {
            var rm = ResearchManager.GetInstance();
            ary1_ = (Vector)rm.GetUnlockedResearchList(1);
            ary2_ = (Vector)rm.GetLockedResearchList(1);
            textTables_ = rm.MakeTermTexts(1);
            var numElems = ary1_.Size();
            // The element count and the maximum both start at the unlocked count. Each row is 216
            // by 36.
            scrollList_ = new ScrollList(1, 5, numElems, numElems, 36, 1, 131072, 0, true).SetElementSize(216, 36);
            ScrollListElementRender = new ScrollListElementRenderMethod(BuildInvestListBoxRender);
            apdat_.ExecEvent(58, null, "", -1);
        }

        /// <summary>
        /// Handles one frame of the investment screen. A dialog result left in dialog_ is handled
        /// first, and most results end the frame at once. Otherwise the scroll list updates and a
        /// single key action is taken: confirm, switch page, or close.
        /// </summary>
        private bool UpdateBuildInvest()
        {
            apdat_.resCom_.seb[65].Frame();
            // dialog_ is copied and then cleared before it is acted on. A result is therefore
            // handled exactly once, and the next frame sees null and goes on to normal input.
            if (dialog_ != null)
            {
                var dlg = dialog_;
                dialog_ = null;
                // Only result 0 of the unlock dialog unlocks anything. Any other result simply
                // drops the dialog.
                if (dlg.dialogId_ == DLGID_INVEST_UNLOCK)
                {
                    if (dlg.result_ == 0)
                    {
                        UnlockResearch();
                    }
                }
                else
                {
                    // Any other dialog is the confirmation opened by FIRE on page 0. That dialog
                    // carries the chosen research in research_.
                    var d = dlg.research_;
                    if (dlg.result_ == 0)
                    {
                        // Result 0 starts the research normally. PayCost charges the research's
                        // own cost and currency, and only the callback moves back to the research
                        // form, starts research d for value1_ and shows the start message.
                        apdat_.PayCost(d.cost_, d.currency_, delegate(bool paid)
                        {
                            BackTo(TYPE_RESEARCH);
                            ResearchManager.GetInstance().StartResearch(value1_, d.id_);
                            apdat_.ExecEvent(0x78, null, "", -1);
                            Push(CreateMessageBox(BUILD_DEVELOP_START_MESSAGE));
                        }, BalanceRecordType.Research
                        );
                        // Returning here skips the scroll update and key handling for this frame,
                        // both while payment is pending and after it.
                        return true;
                    }
                    else if (dlg.result_ == 1)
                    {
                        // Result 1 is the second button, the one tinted [c5] after the tab in the
                        // button text. It needs 5 coins on top of the research cost. The coins are
                        // checked before PayCost but only subtracted inside the callback, after
                        // payment.
                        if (apdat_.CheckCoin(5))
                        {
                            apdat_.PayCost(d.cost_, d.currency_, delegate(bool paid)
                            {
                                BackTo(TYPE_RESEARCH);
                                apdat_.SubCoin(5);
                                ResearchManager.GetInstance().StartResearch(value1_, d.id_);
                                // Completing right after starting turns the paid research into an
                                // instant finish for the same value1_ slot.
                                ResearchManager.GetInstance().CompleteResearch(value1_);
                                apdat_.ExecEvent(0x15, null, "", -1);
                                apdat_.ExecEvent(0x78, null, "", -1);
                                Push(CreateMessageBox(BUILD_DEVELOP_START_MESSAGE));
                            }, BalanceRecordType.Research
                            );
                        }
                        else
                        {
                            // If there are fewer than 5 coins, the not-enough event runs and
                            // nothing is paid. The frame still ends early.
                            apdat_.ExecNotEnoughEvent(2);
                        }
                        return true;
                    }
                }
            }
            scrollList_.Update(true);
            if (canvas_.CheckKeyPulse(MyKey.FIRE))
            {
                // On page 0, FIRE opens a three-line confirmation: a title, the research name and
                // the cost with commas. The two button labels are joined by a tab, which gives
                // result 0 for the first button and 1 for the second as handled above.
                if (page_ == 0)
                {
                    var d = ary1_.ElementAt(select_) as data.ResearchData;
                    dialog_ = MakeDialog(4, LT("設備の投資") + "\n" + d.name_ + "\n" + LT("費用 <pic=lamp><0>", Comma(d.cost_)), LT("決定") + "\t[c5]" + LT("すぐ完成"), 0, "確認");
                    dialog_.research_ = d;
                    return Push(dialog_);
                }
                else
                {
                    // The locked page clamps select_ to the last index before reading. For
                    // example, with 3 locked entries and select_ at 5, it reads index 2. An empty
                    // locked list does nothing.
                    if (!ary2_.IsEmpty())
                    {
                        if (select_ >= ary2_.Size())
                        {
                            select_ = ary2_.Size() - 1;
                        }
                        var d = ary2_.ElementAt(select_) as data.ResearchData;
                        dialog_ = MakeInvestUnlockDialog(d);
                        // Tagging the dialog with DLGID_INVEST_UNLOCK sends its result to
                        // UnlockResearch instead of the investment branch.
                        dialog_.dialogId_ = DLGID_INVEST_UNLOCK;
                        Push(dialog_);
                    }
                }
            }
            else if (canvas_.CheckKeyPulse(33554432))
            {
                // Key 33554432 switches to the available page and key 67108864 to the locked page.
                // Both reset the selection and the scroll and resize the list to that page's
                // vector, so rows never index past it.
                page_ = 0;
                select_ = 0;
                scrollList_.SetElementsNum(ary1_.Size());
                scrollList_.SetElementsMaxNum(ary1_.Size());
                scrollList_.ResetScroll();
            }
            else if (canvas_.CheckKeyPulse(67108864))
            {
                page_ = 1;
                select_ = 0;
                scrollList_.SetElementsNum(ary2_.Size());
                scrollList_.SetElementsMaxNum(ary2_.Size());
                scrollList_.ResetScroll();
            }
            else if (apdat_.IsPushSoftLabel(3))
            {
                return Pop();
            }
            return true;
        }

        /// <summary>
        /// Draws the window, then either the list or, on an empty available page, a bubble. Two
        /// page buttons follow; the one matching page_ is shown as selected, and the first carries
        /// a badge with the available count. The locked page also draws a hint bubble.
        /// </summary>
        private void DrawBuildInvest(bririlin.unity.ui.Graphics g)
        {
            int x = 0;
            int y = 0;
            DrawWindow(g, "設備の投資", 0);
            // Only the available page swaps its list for the bubble. An empty locked page still
            // draws the (empty) scroll list.
            if ((page_ == 0) && ary1_.IsEmpty())
            {
                DrawNoInvestFukidashi(g, 8, 106);
            }
            else
            {
                x = 8;
                y = 39;
                DrawScrollList(g, x, y);
            }
            x = 15;
            y = 241;
            DrawInvestButton(g, "実施可能", x, y, page_ == 0, 7, 65561);
            apdat_.DrawNumberCircle(g, x - 4, y - 4, ary1_.Size(), 100);
            DrawInvestButton(g, "条件を見る", x + 109, y, page_ == 1, 7, 65562);
            if (page_ == 1)
            {
                // The origin is reset to (0, 0) so the bubble can be placed against the whole game
                // view. It is centred with a width of 202: a game width of 240 gives x = 19. Every
                // push here is matched by a pop.
                g.PushOrigin(0, 0, false);
                g.PushFont(10);
                DrawAssistFukidashi(g, INVEST_CHECK_TIMING_TEXT, (view_.GetGameWidth() - 202) / 2, view_.GetGameHeight() - 19, 202, 17, 34, -4);
                g.PopFont();
                g.PopOrigin();
            }
        }

        /// <summary>
        /// Caches per-type mail counts and the total mail count in value1_, so UpdateMailBox can
        /// detect when mail is added or removed. frame2_ starts a 50-frame countdown. Rows are 218
        /// by 22.
        /// </summary>
        private void InitMailBox()
        {
            array1_ = GetMailsNumEachType();
            frame2_ = 50;
            value1_ = MailManager.GetAllMailsNum();
            scrollList_ = new ScrollList(1, 8, value1_, value1_, 22, 1, 131072, 0, true).SetElementSize(218, 22);
            ScrollListElementRender = new ScrollListElementRenderMethod(MailBoxListBoxRender);
            apdat_.ExecEvent(63, null, "", -1);
        }

        private bool UpdateMailBox()
        {
            // Advances the animation of seb entry 2 by one frame on every update.
            apdat_.resCom_.seb[2].Frame();
            int mailsNum = MailManager.GetAllMailsNum();
            // Mail can vanish while the box is open, for example when a script runs or a mail form
            // removes one. The list is then resized and select_ is clamped; with zero mails,
            // select_ becomes -1.
            if (value1_ != mailsNum)
            {
                value1_ = mailsNum;
                scrollList_.SetElementsNum(mailsNum);
                scrollList_.SetElementsMaxNum(mailsNum);
                if (select_ > (mailsNum - 1))
                {
                    select_ = mailsNum - 1;
                }
            }
            scrollList_.Update(true);
            if (canvas_.CheckKeyPulse(MyKey.FIRE))
            {
                var mail = MailManager.GetMail(select_);
                // A null mail ends the frame without marking or opening anything.
                if (mail == null)
                {
                    return true;
                }
                // The mail is marked read before dispatch, so it counts as read whether its script
                // runs or its view opens.
                mail.read_ = true;
                var mailData = mail.mailData_;
                // Type 2 mails run their script in place and no view is pushed. The frame then
                // continues to the close check and the countdown.
                if (mailData.type_ == 2)
                {
                    MailManager.ExecScript(mail, true);
                }
                else
                {
                    return Push(CreateMail(mail));
                }
            }
            if (apdat_.IsPushSoftLabel(3))
            {
                return Pop();
            }
            // frame2_ counts down by one per frame and stops at 0.
            if (frame2_ > 0)
            {
                frame2_--;
            }
            return true;
        }

        private void DrawMailBox(bririlin.unity.ui.Graphics g)
        {
            int x = 0;
            int y = 0;
            // The title joins the mail label with the live total count. The count is read on every
            // draw, so it follows removals.
            DrawWindow(g, MyFormBase.LT("メール") + " " + MyFormBase.LT("<0>通", (long)MailManager.GetAllMailsNum()), 0);
            x = 16;
            y = 29;
            DrawMailsNumBoxList(g, x, y);
            x = 4;
            y = 54;
            DrawScrollList(g, x, y);
        }

        /// <summary>
        /// mail_ is set through the object initializer, so it is assigned after the constructor
        /// body has run.
        /// </summary>
        public static SubForm CreateMail(game.Mail mail)
        {
            return new SubForm(TYPE_MAIL) {
                mail_ = mail
            };
        }

        /// <summary>
        /// Builds the text layout for the mail body, with args_ substituted into the text. Jp()
        /// selects a larger box (202 by 116 against 192 by 110) and speed 400 instead of 600. For
        /// type 1 mails, value1_ holds the extra coin cost that the category 1 coin button shows
        /// and charges.
        /// </summary>
        private void InitMail()
        {
            array1_ = GetMailsNumEachType();
            var mailData = mail_.mailData_;
            var t = MyFormBase.LT(mailData.text_, mail_.args_);
            textLay_ = new TextLayout();
            textLay_.SetAnchor(34);
            textLay_.SetSize(MyFormBase.Jp() ? 202 : 192, MyFormBase.Jp() ? 116 : 110);
            textLay_.SetFontSize(10);
            textLay_.SetLineSpace(4);
            textLay_.SetSpeed(MyFormBase.Jp() ? 400 : 600);
            textLay_.SetColor(main.AppData.ColorBlack);
            textLay_.SetText(t);
            chara_ = mail_.charaData_;
            if (mailData.type_ == 1)
            {
                value1_ = mail_.researchData_.GetNumAdditionalCoin();
            }
        }

        private bool UpdateMail()
        {
            // Advances the text animation once per frame.
            textLay_.Frame();
            if (canvas_.CheckKeyPulse(MyKey.FIRE))
            {
                // select_ picks the button: 0 is the left one and 1 the right. The left button
                // always runs OnMailButtonClicked and closes the view.
                if (select_ == 0)
                {
                    OnMailButtonClicked(mail_);
                    return Pop();
                }
                else if (select_ == 1)
                {
                    var mailData = mail_.mailData_;
                    // Category 0 clears every sub-form and opens the add-floor form. The mail is
                    // not removed here.
                    if (mailData.category_ == 0)
                    {
                        apdat_.PopAllSubForms();
                        return Push(CreateAddFloor(0));
                    }
                    else if (mailData.category_ == 1)
                    {
                        // Category 1 pays value1_ coins, clears the delay of the researcher found
                        // by charaDataId_ if one exists, and removes the mail. It then pushes a
                        // notice and closes this view. Without enough coins it shows the
                        // not-enough event and stays.
                        if (apdat_.CheckCoin(value1_))
                        {
                            apdat_.SubCoin(value1_);
                            var rm = ResearchManager.GetInstance();
                            var researcher = rm.SearchResearcher(mail_.charaDataId_);
                            if (researcher != null)
                            {
                                rm.RecoverDelay(researcher);
                            }
                            MailManager.RemoveMail(mail_);
                            Push(MakeDialog("遅延が解消されました", "了解", 0, "メッセージ"));
                            return Pop();
                        }
                        else
                        {
                            apdat_.ExecNotEnoughEvent(2);
                        }
                        return true;
                    }
                    else if (mailData.category_ == 2)
                    {
                        // Category 2 opens the research form, removes the mail box form and form
                        // type 2, and then pops this view.
                        OnMailButtonClicked(mail_);
                        apdat_.Push(new SubForm(TYPE_RESEARCH));
                        apdat_.RemoveSubForm(TYPE_MAIL_BOX);
                        apdat_.RemoveSubForm(2);
                        return Pop();
                    }
                    else if (mailData.category_ == 3)
                    {
                        OnMailButtonClicked(mail_);
                        return Pop();
                    }
                }
            }
            else if (canvas_.CheckKeyPulse(33554432))
            {
                // Key 33554432 flushes the text so it all shows at once. DrawMail registers a
                // touch for that key while text is still running.
                textLay_.Flush();
            }
            else if (apdat_.IsPushSoftLabel(3))
            {
                return Pop();
            }
            return true;
        }

        /// <summary>
        /// Draws the mail view in this order: the shared header, a panel, a speech bubble with the
        /// body text, a portrait, the name, the category buttons and the deletion note.
        /// </summary>
        private void DrawMail(bririlin.unity.ui.Graphics g)
        {
            int x = 0;
            int y = 0;
            var mailData = mail_.mailData_;
            DrawWindow(g, MyFormBase.LT("メール") + " " + MyFormBase.LT("<0>通", (long)MailManager.GetAllMailsNum()), 0);
            x = 16;
            y = 29;
            DrawMailsNumBoxList(g, x, y);
            x = 8;
            y = 54;
            ext.util.Lib.FillBox(g, x, y, 218, 147, new int[] {
                MyFormBase.Color(196, 196, 196, 255),
                main.AppData.ColorWhite
            });
            int boxX = x + 8;
            int boxY = y + 4;
            // The bubble is drawn with an empty string. textLay_ then draws the body on top of it,
            // shifted by 5 and 3 outside Jp().
            apdat_.DrawFukidashi(g, "", main.AppData.ColorBlack, boxX, boxY, 202, 116, 27, 34, true, 0);
            textLay_.SetGraphicsScale(g.GetScale());
            textLay_.Draw(g, boxX + (MyFormBase.Jp() ? 0 : 5), boxY + (MyFormBase.Jp() ? 0 : 3));
            if (!textLay_.IsEnd())
            {
                // A touch for key 33554432 is added only while the text is still animating, so a
                // tap completes it.
                surface.GameView.AddTouch(2, bririlin.unity.surface.TouchOption.Create().Keys(33554432));
            }
            // The portrait is chosen in this order: character id 0 uses the generic chara sprite,
            // then any character with an image id uses the event portrait, and all others draw as
            // a human.
            if (chara_.id_ == 0)
            {
                apdat_.DrawChara(g, x + 25, y + 143, 38, loopCounter_, 28, 100);
            }
            else if (chara_.imgId_ != -1)
            {
                apdat_.DrawEventChara(g, x + 25, y + 143, chara_, false);
            }
            else
            {
                apdat_.DrawHuman(g, x + 25, y + 143, 1, loopCounter_, chara_, 100, -1);
            }
            bool needsName = true;
            // Categories 1 and 2 draw a role label indexed by type_, so their type_ must be 0 or
            // 1. The name then shifts right. Categories 0 and 3 draw only the name, with anchor 2.
            if (((int)mailData.category_) != 3 && ((int)mailData.category_) != 0)
            {
                string[] roleNames = new string[2] {
                    "秘書",
                    "研究員"
                };
                g.SetColor(main.AppData.ColorWhite);
                g.DrawStringBold(MyFormBase.LF("10, , +3"), roleNames[(int)mailData.type_], x + 51, y + 124, main.AppData.ColorBlack);
                needsName = false;
            }
            g.SetColor(main.AppData.ColorWhite);
            if (needsName)
            {
                g.DrawStringBold(MyFormBase.LF("10, , +3"), chara_.name_, x + 109, y + 124, main.AppData.ColorBlack, 2);
            }
            else
            {
                g.DrawStringBold(MyFormBase.LF("10, , +3"), chara_.name_, x + (MyFormBase.Jp() ? 95 : 105), y + 124, main.AppData.ColorBlack);
            }
            x = 22;
            y = 207;
            // Button labels are indexed by category_, so category_ must be in the range 0 to 3.
            // Categories 0 and 1 offer a later button and an action; 2 and 3 offer a finish
            // button, and 2 adds a research button.
            string[][] buttonLabels = new string[4][] {
                new string[2] {
                    "あとで",
                    "階を増やす"
                },
                new string[2] {
                    "あとで",
                    "追加予算"
                },
                new string[2] {
                    "読み終える",
                    "研究開発へ"
                },
                new string[1] {
                    "読み終える"
                }
            };
            string[] labels = buttonLabels[(int)mailData.category_];
            // A single button is moved to x 71, so it sits near the middle of the 22 to 220 span
            // that two buttons cover.
            if (labels.Length == 1)
            {
                x = 71;
            }
            // The left button uses touch code 131072 and the right one 131073.
            DrawButton(g, labels[0], x, y, 94, 3, 131072, null);
            if (labels.Length >= 2)
            {
                if (((int)mailData.category_) == 1)
                {
                    // Category 1's right button is a coin button showing the price value1_.
                    DrawCoinButton(g, labels[1], value1_, x + 104, y, 3, 131073);
                }
                else
                {
                    DrawButton(g, labels[1], x + 104, y, 94, 3, 131073, null);
                }
            }
            // Category 3 mails show no deletion note unless Check(1) holds.
            if (((int)mailData.category_) == 3 && !mailData.Check(1))
            {
                return;
            }
            x = 2;
            y = 241;
            // Deletion notes are indexed by category_, like the button labels.
            string[] notes = new string[4] {
                "このメールは階を増やすと削除されます。",
                "このメールは研究終了時に削除されます。",
                "このメールは読み終えると削除されます。",
                "このメールは読み終えると削除されます。"
            };
            apdat_.resGame_.DrawSeb(g, x, y, 4);
            g.PushFont(10);
            g.SetColor(main.AppData.ColorDarkGray);
            g.DrawString(notes[(int)mailData.category_], x + 116, y + 12 + 1, 34);
            g.PopFont();
        }

        /// <summary>
        /// Creates the level-up form with researcher_ set through the object initializer.
        /// </summary>
        public static SubForm CreateResearcherLevelUp(game.Researcher researcher)
        {
            return new SubForm(TYPE_RESEARCHER_LEVEL_UP) {
                researcher_ = researcher
            };
        }

        /// <summary>
        /// array1_ holds five item slots, with -1 meaning empty. array2_ holds a vertical offset
        /// for each slot's animation. frame2_ at -1 means no level-up effect is playing. ary1_
        /// lists items, textAry2_ holds the first item's parameter text when there is one, and the
        /// 32 by 32 grid starts at step 0.
        /// </summary>
        private void InitResearcherLevelUp()
        {
            frame2_ = -1;
            chara_ = researcher_.GetCharacter();
            array1_ = ext.util.Lib.CreateIntArray(5, -1);
            array2_ = new int[array1_.Length];
            ary1_ = apdat_.MakeItemList(false);
            if (!ary1_.IsEmpty())
            {
                textAry2_ = MakeItemParamStrs(ary1_.FirstElement() as ItemData);
            }
            int numItems = ary1_.Size();
            scrollList_ = new ScrollList(6, 4, numItems, numItems, 32, 2, 786432, 4, true).SetElementSize(32, 32).SetScrollBarOffset(4);
            ScrollListElementRender = new ScrollListElementRenderMethod(ResearcherLevelUpItemListBoxRender);
            processStep_ = 0;
            UpdateResearcherLevelUpTexts();
            apdat_.ExecEvent(60, null, "", -1);
        }

        /// <summary>
        /// A state machine on processStep_. Step 0 shows the slots, step 1 picks items, steps 2 to
        /// 4 animate feeding and credit exp, step 5 pours the exp into the researcher, step 6 shows
        /// a level-up, and step 7 slides empty slots back in before returning to step 0.
        /// </summary>
        private bool UpdateResearcherLevelUp()
        {
            apdat_.resCom_.seb[65].Frame();
            if (processStep_ == 0)
            {
                if (canvas_.CheckKeyPulse(MyKey.FIRE))
                {
                    select2_ = 0;
                    scrollList_.ResetScroll();
                    processStep_ = 1;
                }
                else if (canvas_.CheckKeyPulse(33554432))
                {
                    // Feeding needs at least one filled slot; otherwise event 22 runs. value1_
                    // totals the exp, value2_ counts credited items, value3_ is the exp still to
                    // pour, value4_ is the starting level, and value5_ is the filled count.
                    int count = 0;
                    for (int i = 0; i < array1_.Length; i++)
                    {
                        if (array1_[i] != -1)
                        {
                            count++;
                        }
                    }
                    if (count == 0)
                    {
                        apdat_.ExecEvent(22, null, "", -1);
                        return true;
                    }
                    value1_ = 0;
                    value2_ = 0;
                    value3_ = 0;
                    value4_ = researcher_.GetLevel();
                    value5_ = count;
                    frame_ = 0;
                    frame2_ = -1;
                    processStep_ = 2;
                    SetSoftLabel(0, 0, -1, -1);
                }
                else if (apdat_.IsPushSoftLabel(3))
                {
                    // Picking an item in step 1 took one from stock, so closing returns one unit
                    // for every filled slot before popping.
                    for (int k = 0; k < array1_.Length; k++)
                    {
                        if (array1_[k] != -1)
                        {
                            int itemId = array1_[k];
                            ItemData itemData = apdat_.itemData_[itemId];
                            itemData.AddStock(1);
                        }
                    }
                    return Pop();
                }
            }
            else if (processStep_ == 1)
            {
                scrollList_.Update(true);
                if (canvas_.CheckKeyPulse(MyKey.FIRE))
                {
                    // Items with no stock are ignored. Otherwise the item goes into the first
                    // empty slot and one unit leaves stock. If all five slots are full, event 23
                    // runs and stock is unchanged.
                    var d = ary1_.ElementAt(select2_) as data.ItemData;
                    if (d.GetStock() <= 0)
                    {
                        return true;
                    }
                    bool full = true;
                    for (int l = 0; l < array1_.Length; l++)
                    {
                        if (array1_[l] == -1)
                        {
                            array1_[l] = d.id_;
                            d.SubStock(1);
                            full = false;
                            break;
                        }
                    }
                    if (full)
                    {
                        apdat_.ExecEvent(23, null, "", -1);
                        return true;
                    }
                }
                else if (apdat_.IsPushSoftLabel(3, 33554432))
                {
                    // Leaving the picker by soft label 3 or key 33554432 returns to step 0 and
                    // clears the new marks on items.
                    processStep_ = 0;
                    apdat_.DeleteNew(apdat_.itemData_);
                }
                else if (canvas_.CheckKeyPulse(67108864))
                {
                    // Key 67108864 empties every slot and returns one unit of stock per slot.
                    for (int m = 0; m < array1_.Length; m++)
                    {
                        int itemId = array1_[m];
                        if (itemId != -1)
                        {
                            ItemData item = apdat_.itemData_[itemId];
                            item.AddStock(1);
                            array1_[m] = -1;
                        }
                    }
                }
            }
            else if (processStep_ == 2)
            {
                // Empty slots ease from 0 to 43, one frame apart. The wait then depends on how
                // many slots are filled: with value5_ 2, waitFrames is 5, so the step ends when
                // frame_ passes 10.
                frame_++;
                for (int n = 0; n < array2_.Length; n++)
                {
                    int f = frame_ - (n * 1);
                    if (array1_[n] == -1)
                    {
                        array2_[n] = Graph.Easing(0, 43, 5, f, 100);
                    }
                }
                int waitFrames = (5 - value5_) + 2;
                if (frame_ > ((waitFrames * 1) + 5))
                {
                    frame_ = 0;
                    processStep_ = 3;
                }
            }
            else if (processStep_ == 3)
            {
                frame_++;
                // Filled slots ease from 0 to -157, two frames apart. With 3 items, the step ends
                // when frame_ passes 11.
                for (int i = 0; i < array2_.Length; i++)
                {
                    int f = frame_ - (i * 2);
                    if (array1_[i] != -1)
                    {
                        array2_[i] = Graph.Easing(0, -157, 5, f, -50);
                    }
                }
                if (frame_ > ((value5_ * 2) + 5))
                {
                    frame_ = 0;
                    processStep_ = 4;
                }
            }
            else if (processStep_ == 4)
            {
                frame_++;
                // Each filled slot eases from -157 to -96, three frames apart. Once a slot's f
                // passes 5 its exp is credited; the value2_ <= j test stops the same slot being
                // credited again on later frames. A matching attribute doubles the exp, turning 10
                // into 20.
                for (int j = 0; j < value5_; j++)
                {
                    int f = frame_ - (j * 3);
                    int itemId = array1_[j];
                    if (itemId != -1)
                    {
                        array2_[j] = Graph.Easing(-157, -96, 5, f, -50);
                        if (f > 5)
                        {
                            if (value2_ <= j)
                            {
                                ItemData item = apdat_.itemData_[itemId];
                                int exp = item.exp_;
                                if (chara_.attribute_ == item.attribute_)
                                {
                                    exp *= 2;
                                }
                                value1_ += exp;
                                value2_++;
                            }
                        }
                    }
                }
                // The 20 extra frames give the last credited slot time to show its effect before
                // the pour starts.
                if (frame_ > (((value5_ * 3) + 5) + 20))
                {
                    frame_ = 0;
                    value3_ = value1_;
                    processStep_ = 5;
                }
            }
            else if (processStep_ == 5)
            {
                // While the level-up effect plays, frame2_ advances until seb entry 0x7d's last
                // frame and then returns to -1.
                if (frame2_ >= 0)
                {
                    bririlin.unity.ui.Seb seb = apdat_.resCom_.seb[0x7d];
                    int maxFrame = seb.GetMaxFrame();
                    frame2_++;
                    if (frame2_ >= maxFrame)
                    {
                        frame2_ = -1;
                    }
                }
                frame_++;
                int prev = value3_;
                // value3_ eases from the total down to 0 over 30 frames. Each frame, the drop is
                // passed to AddExp: going from 120 to 100 adds 20. AddExp returning true restarts
                // the effect.
                value3_ = Graph.Easing(value1_, 0, 30, frame_, 0);
                int diff = prev - value3_;
                if (researcher_.AddExp(diff))
                {
                    frame2_ = 0;
                }
                // The step waits until both the 30 frames and the effect are done. A level higher
                // than value4_ leads to step 6; otherwise the slots are cleared and step 7 begins
                // with offsets at 43.
                if ((frame_ > 30) && (frame2_ == -1))
                {
                    frame_ = 0;
                    if (researcher_.GetLevel() > value4_)
                    {
                        processStep_ = 6;
                    }
                    else
                    {
                        for (int i = 0; i < array1_.Length; i++)
                        {
                            array1_[i] = -1;
                        }
                        for (int i = 0; i < array2_.Length; i++)
                        {
                            array2_[i] = 43;
                        }
                        processStep_ = 7;
                    }
                }
            }
            else if (processStep_ == 6)
            {
                frame_++;
                // frame_ is held at 10 so the pop-in scale in Draw stays full. Key 33554432 then
                // clears the slots as in step 5 and moves to step 7.
                if (frame_ >= 10)
                {
                    frame_ = 10;
                    if (canvas_.CheckKeyPulse(33554432))
                    {
                        frame_ = 0;
                        for (int i = 0; i < array1_.Length; i++)
                        {
                            array1_[i] = -1;
                        }
                        for (int i = 0; i < array2_.Length; i++)
                        {
                            array2_[i] = 43;
                        }
                        processStep_ = 7;
                    }
                }
            }
            else if (processStep_ == 7)
            {
                frame_++;
                // Every offset eases from 43 back to 0, one frame apart. After array2_.Length + 5
                // frames (10 for five slots), the soft label and texts are restored and step 0
                // resumes.
                for (int i = 0; i < array2_.Length; i++)
                {
                    int f = frame_ - (i * 1);
                    array2_[i] = Graph.Easing(43, 0, 5, f, 100);
                }
                if (frame_ > ((array2_.Length * 1) + 5))
                {
                    processStep_ = 0;
                    SetSoftLabel(0, 3, -1, -1);
                    UpdateResearcherLevelUpTexts();
                }
            }
            return true;
        }

        /// <summary>
        /// Step 1 draws the slot row, the item grid and the parameter box of the selected item.
        /// Every other step draws a researcher panel with a portrait, level, exp meter and slot
        /// icons. The buttons at the bottom depend on the step.
        /// </summary>
        private void DrawResearcherLevelUp(bririlin.unity.ui.Graphics g)
        {
            int x = 0;
            int y = 0;
            DrawWindow(g, "研究員のレベルアップ", 0);
            if (processStep_ == 1)
            {
                x = 4;
                y = 29;
                ext.util.Lib.FillBox(g, x, y, 228, 38, main.AppData.ColorGray);
                int iconX = x + 26;
                int iconY = y + 3;
                int iconStep = 36;
                for (int i = 0; i < array1_.Length; i++)
                {
                    int ix = iconX + (i * iconStep);
                    int iy = iconY;
                    int itemId = array1_[i];
                    DrawResearcherLevelUpItemIcon(g, ix, iy, itemId, false);
                }
                x = 11;
                y = 0x48;
                DrawScrollList(g, x, y);
                var d = ary1_.ElementAt(select2_) as data.ItemData;
                DrawItemParamBox(g, 11, 241, d, textAry2_);
            }
            else
            {
                x = 8;
                y = 37;
                ext.util.Lib.FillBox(g, x, y, 220, 170, new int[] {
                    MyFormBase.Color(207, 207, 207, 255),
                    main.AppData.ColorWhite
                });
                int px = x + 3;
                int py = y + 2;
                ext.util.Lib.FillGradationRect2(g, px, py, DialogBoxWidth, 80, MyFormBase.Color(149, 177, 219, 255), MyFormBase.Color(165, 199, 248, 255), MyFormBase.Color(229, 239, 255, 255));
                apdat_.DrawHuman(g, px + 107, py + 71, 1, loopCounter_, chara_, 200, -1);
                if ((processStep_ == 0) || (processStep_ == 6))
                {
                    // Steps 0 and 6 show a speech bubble: step 0 uses textAry_[0] and the level-up
                    // step uses textAry_[2].
                    string text = textAry_[0];
                    if (processStep_ == 6)
                    {
                        text = textAry_[2];
                    }
                    g.PushFont(10);
                    apdat_.DrawFukidashi(g, text, main.AppData.ColorBlack, px - 1, py - 9, 216, 34, 0x7c, 34, true, 0);
                    g.PopFont();
                }
                if (processStep_ == 6)
                {
                    // The scale grows from 0 to 100 over 10 frames, and the image shifts left by
                    // 75 percent of it: scale 40 gives offset 30 and scale 100 gives 75.
                    int scale = Graph.Easing(0, 100, 10, frame_, -100);
                    int offset = (75 * scale) / 100;
                    ext.util.Extensions.DrawSebScale(apdat_.resCom2_, g, (px + 107) - offset, py + 34, 87, 0, scale);
                }
                g.SetColor(38, 100, 0xc4);
                g.DrawString(chara_.name_, x + 95, y + 88, 2);
                bool isLevelMax = researcher_.IsLevelMax();
                g.DrawString(LT("Lv"), x + 150, y + 88);
                // At max level, MAX is shown in red instead of the number.
                g.SetColor(isLevelMax ? main.AppData.ColorRed : MyFormBase.Color(38, 100, 0xc4, 255));
                g.DrawString(isLevelMax ? LT("MAX") : ("" + researcher_.GetLevel()), x + 163, y + 88);
                apdat_.DrawHorizontalMeter(g, 100, x + 57, y + 107, researcher_.GetExpRate());
                if (frame2_ >= 0)
                {
                    bririlin.unity.ui.Seb seb = apdat_.resCom_.seb[0x7d];
                    int maxFrame = seb.GetMaxFrame();
                    if (frame2_ < (maxFrame - 1))
                    {
                        apdat_.resCom_.DrawSeb(g, x + 160, y + 89, 0x7d, frame2_);
                    }
                }
                if (processStep_ == 6)
                {
                    g.SetColor(main.AppData.ColorBlack);
                    data.SkillData skill = researcher_.GetSkill();
                    int level = researcher_.GetLevel();
                    int prevLevel = value4_;
                    int prevValue = skill.GetValue(prevLevel);
                    int newValue = skill.GetValue(level);
                    // For skill type 13, the displayed values are the levels themselves rather
                    // than the skill values.
                    if (skill.type_ == 13)
                    {
                        prevValue = prevLevel;
                        newValue = level;
                    }
                    string effectText = data.SkillData.GetEffectText(skill);
                    string levelText = MyFormBase.LT("", (long)prevLevel) + "\x2192" + MyFormBase.LT("", (long)level);
                    string changedText = data.SkillData.GetEffectChangeText(skill, prevValue, newValue);
                    int nameWidth = ext.util.Lib.StringWidth(g, MyFormBase.LT(skill.name_) + " " + levelText);
                    int effectWidth = ext.util.Lib.StringWidth(g, effectText + " " + changedText);
                    // Each text pair is centred as a whole. The first part starts half its
                    // combined width left of centre, and the second is drawn with anchor 4 at the
                    // same distance right. For example, winW_ 236 and width 100 span 68 to 168.
                    g.DrawString(MyFormBase.LT(skill.name_), winW_ / 2 - nameWidth / 2, y + 128);
                    g.DrawString(levelText, winW_ / 2 + nameWidth / 2, y + 128, 4);
                    g.DrawString(effectText, winW_ / 2 - effectWidth / 2, (y + 128) + 16);
                    g.DrawString(changedText, winW_ / 2 + effectWidth / 2, (y + 128) + 16, 4);
                }
                else
                {
                    int iconX = x + 19;
                    int iconY = y + 126;
                    if (processStep_ != 5)
                    {
                        // Slot icons accept touches only in step 0, using code 0x20000 | slot
                        // index. They are clipped to the panel, and step 5 draws none.
                        bool touchable = processStep_ == 0;
                        g.PushFont(10);
                        g.ClipRect(x + 4, y + 1, 218f, 168f, true);
                        for (int i = 0; i < array1_.Length; i++)
                        {
                            int ix = iconX + (i * 37);
                            int iy = iconY;
                            int ty = array2_[i];
                            // In step 4, empty slots are skipped, and filled slots move to x + 89
                            // and are hidden once f passes 5. The effect takes their place below.
                            if (processStep_ == 4)
                            {
                                if (array1_[i] == -1)
                                {
                                    continue;
                                }
                                int f = frame_ - (i * 3);
                                ix = x + 89;
                                if (f > 5)
                                {
                                    continue;
                                }
                            }
                            DrawResearcherLevelUpItemIcon(g, ix, iy + ty, array1_[i], touchable);
                            if (touchable)
                            {
                                surface.GameView.AddTouch(g, 11, ix, iy, 32, 32, 0x20000 | i, bririlin.unity.surface.TouchOption.Create().Margin(0, 0, 0, 0));
                            }
                        }
                        if (processStep_ == 4)
                        {
                            for (int i = 0; i < value5_; i++)
                            {
                                int ix = x + 89;
                                int iy = iconY;
                                int ty = array2_[i];
                                int f = frame_ - (i * 3);
                                if (f > 5)
                                {
                                    bririlin.unity.ui.Seb effectSeb = apdat_.resCom_.seb[0x7d];
                                    int effectMaxFrame = effectSeb.GetMaxFrame();
                                    // Each credited slot plays seb entry 0x7d from frame f - 5
                                    // until its last frame.
                                    if ((f - 5) < (effectMaxFrame - 1))
                                    {
                                        apdat_.resCom_.DrawSeb(g, ix + 16, (iy + ty) + 16, 0x7d, f - 5);
                                    }
                                }
                            }
                        }
                        g.PopClip();
                        g.PopFont();
                    }
                    // Once at least one item has been credited, Draw recomputes array2_ with the
                    // same easing as Update and shows the running exp total.
                    if ((processStep_ == 4) && (value2_ > 0))
                    {
                        for (int i = 0; i < array2_.Length; i++)
                        {
                            int f = frame_ - (i * 3);
                            array2_[i] = Graph.Easing(-157, -96, 5, f, -50);
                        }
                        apdat_.resCom_.DrawSeb(g, px + 67, py + 7, 86);
                        apdat_.DrawNumImage(g, (long)value1_, 52, px + 95, py - 2, 1, false, 200);
                    }
                }
            }
            if (processStep_ == 1)
            {
                // The two picker buttons sit at fixed offsets from the centre: winW_ 236 gives
                // leftX 17 and rightX 125. Reset uses touch code 65562 and confirm uses 65561.
                int center = winW_ / 2;
                int leftX = ((center - 94) / 2) + 5;
                int rightX = (center + ((center - 94) / 2)) - 5;
                y = 0xd4;
                DrawButton(g, "リセット", leftX, y, 94, 5, 65562, bririlin.unity.surface.TouchOption.Create().Margin(10, 10, 10, 10));
                DrawButton(g, "決定", rightX, y, 94, 5, 65561, bririlin.unity.surface.TouchOption.Create().Margin(10, 10, 10, 10));
                return;
            }
            if (processStep_ == 4)
            {
                x = winW_ / 2;
                y = 0xd9;
                g.SetColor(main.AppData.ColorBlack);
                g.DrawString(textAry_[1], x, y, 2);
                // In step 4, the text textAry_[1] appears and a touch for 65561 is registered.
                surface.GameView.AddTouch(5, 65561);
                return;
            }
            // The confirm button is hidden during the first 10 frames of step 6. At max level in
            // step 0 it is replaced by a label with code 0 and no touch option.
            if ((processStep_ != 6) || (frame_ >= 10))
            {
                x = 71;
                y = 0xd4;
                if (researcher_.IsLevelMax() && (processStep_ == 0))
                {
                    DrawButton(g, "ﾚﾍﾞﾙ最大です", x, y, 94, 0, 0, null);
                }
                else
                {
                    DrawButton(g, "決定", x, y, 94, 5, 65561, bririlin.unity.surface.TouchOption.Create().Margin(10, 10, 10, 10));
                }
            }
        }

        public static SubForm CreateTrainDevelop(int researcherIndex)
        {
            // value1_ carries researcherIndex into the form of type 0x22.
            return new SubForm(0x22) {
                value1_ = researcherIndex
            };
        }

        /// <summary>
        /// Works like InitBuildInvest but loads kind 0 research and renders rows with
        /// TrainDevelopListBoxRender.
        /// </summary>
        private void InitTrainDevelop()
        {
            var rm = ResearchManager.GetInstance();
            ary1_ = (Vector)rm.GetUnlockedResearchList(0);
            ary2_ = (Vector)rm.GetLockedResearchList(0);
            textTables_ = rm.MakeTermTexts(0);
            int numElems = ary1_.Size();
            scrollList_ = new ScrollList(1, 5, numElems, numElems, 36, 1, 131072, 0, true).SetElementSize(216, 36);
            ScrollListElementRender = new ScrollListElementRenderMethod(TrainDevelopListBoxRender);
            apdat_.ExecEvent(0x39, null, "", -1);
        }
	}
}
