/*
 * Holds SubForm's row renderers and draw helpers for the mail, research development, town
 * development, customer select, car picture book, ranking, item, map select and trader screens,
 * plus the handlers that unlock research, act on a clicked mail and use an item. Each list render
 * callback takes (Graphics, index, x, y), looks up its row's data in ary1_, ary2_, aryList_,
 * textTable_ or MailManager by that index, and draws at the given position. The draws read shared
 * form state: select_ for highlighting, page_ for which list to use, and loopCounter_, frame2_ and
 * processStep_ for animation. Several draws also set deleteNew_ on the data they show. The
 * handlers spend coins or stock, call apdat_ scripts and open follow-up forms with Push.
 */
using System;
using bririlin;
using data;
using form;
using java.lang;
using java.util;
using bririlin.unity;
using bririlin.unity.ui;
using bririlin.unity.graph;
using bririlin.unity.graphics;
using bririlin.unity.util;
using main;
using surface;
using game;
using ext.util;

using Property = bririlin.unity.util.Property;
using Graphics = bririlin.unity.ui.Graphics;
using Image = bririlin.unity.ui.Image;
using Font = bririlin.unity.ui.Font;
using Sound = bririlin.unity.media.Sound;
using TouchOption = bririlin.unity.surface.TouchOption;


namespace form
{
  public partial class SubForm : MyFormBase, java.lang.JRunnable
  {
  	/// <summary>
  	/// Works on the ary2_ entry at select_. If the unlock cost can be paid, it spends the coins,
  	/// unlocks the research and rebuilds the current screen's lists. Otherwise it runs the
  	/// not-enough event with argument 2 and changes nothing.
  	/// </summary>
  	private void UnlockResearch()
  	{
  		ResearchData research = ary2_.ElementAt(select_) as ResearchData;
  		if (apdat_.CheckCoin(research.unlockCost_)) {
  			apdat_.SubCoin(research.unlockCost_);
  			ResearchManager.GetInstance().UnlockResearch(research);
        // Only these three type_ values re-run an initializer. For any other type_ the lists stay
        // as they are, but the scroll list is still resized below.
        if (type_ == 34) {
          InitTrainDevelop();
        } else if (type_ == TYPE_TOWN_DEVELOP) {
          InitTownDevelop();
        } else if (type_ == 30) {
          InitBuildInvest();
        }
  			// The scroll list is resized from ary2_ after the initializer has run, so both counts
  			// match whatever that call left in ary2_. ResetScroll then moves the view back to its
  			// start.
  			scrollList_.SetElementsNum(ary2_.Size());
  			scrollList_.SetElementsMaxNum(ary2_.Size());
  			scrollList_.ResetScroll();
  			// LT receives both values as one tab-joined string, which fills the <0> and <1>
  			// placeholders in order.
  			Push(CreateMessageBox(LT("#<0> <1> ロック解除!\n研究できるようになりました", research.number_ + "\t" + research.name_)));
  		} else {
  			apdat_.ExecNotEnoughEvent(2);
  		}
  	}

    /// <summary>
    /// Returns one count per mail type 0, 1 and 2. The array is always three long.
    /// </summary>
    private int[] GetMailsNumEachType() {
      int[] nums = new int[3];
  		for (int i = 0; i < nums.Length; i++) {
  			nums[i] = MailManager.GetMailsNumTypeOf(i);
  		}
  		return nums;
    }

  	/// <summary>
  	/// Draws a 62x22 tile with the type's label centred at (x+31, y+11). The count badge sits just
  	/// off the tile's top-left corner and appears only when num is above zero.
  	/// </summary>
  	private void DrawMailsNumBox(Graphics g, int x, int y, int mailType, int num)
  	{
  		g.SetColor(AppData.ColorLightGray);
  		g.DrawRect2(x + 1, y + 1, 62, 22);
  		Lib.FillBox(g, x, y, 62, 22, new int[]{AppData.ColorLightGray, Color(232, 232, 232, 255)});
  		g.SetColor(AppData.ColorBlack);
  		g.DrawString(MailData.MailStrs[mailType], x + 31, y + 11, 34);
  		if (num > 0) {
  			apdat_.DrawNumberCircle(g, x - 7, y - 1, num, 100);
  		}
  	}

  	/// <summary>
  	/// Lays the three type boxes 70 px apart, so x=10 places them at 10, 80 and 150. It reads the
  	/// counts straight from MailManager.
  	/// </summary>
  	private void DrawMailsNumBoxList(Graphics g, int x, int y)
  	{
  		for (int i = 0; i < 3; i++) {
  			int x2 = x + i * 70;
  			int y2 = y;
  			DrawMailsNumBox(g, x2, y2, i, MailManager.GetMailsNumTypeOf(i));
  		}
  	}

  	private void MailBoxListBoxRender(Graphics g, int index, int x, int y)
  	{
  		DrawMailListBox(g, index, x, y);
  	}

  	/// <summary>
  	/// A null mail for this index draws nothing, so the row stays blank.
  	/// </summary>
  	private void DrawMailListBox(Graphics g, int index, int x, int y)
  	{
  		Mail mail = MailManager.GetMail(index);
  		if (mail == null) {
  			return;
  		}
  		MailData mailData = mail.mailData_;
  		// The stored year and month are zero-based, so year_ 0 with month_ 3 is shown as year 1,
  		// month 4.
  		int year = mail.year_ + 1;
  		int month = mail.month_ + 1;
  		Lib.FillBox(g, x, y, 218, 22, new int[]{Color(196, 196, 196, 255), AppData.ColorWhite});
  		g.SetColor(AppData.ColorLightGray);
  		g.DrawString(LT("<0>年<1>月", year + "\t" + month), x + 8, y + 6);
  		// Every Jp() offset in this row is 25 px larger than its non-Jp value (61/36, 77/52,
  		// 92/67). The title clip widens from 123 to 148 so the row still ends at the same place.
  		// Type 0 gets a 30 px portrait window, type 1 a 20 px one, and type 2 an icon with no
  		// clip.
  		if (mailData.type_ == 0) {
  			g.ClipRect(x + (Jp() ? 61 : 36), y + 1, 30, 20, true);
  			Character chara = mail.charaData_;
  			// In a type 0 mail, a character with id_ 0 uses a fixed DrawChara sprite. Any other
  			// character with an imgId_ is drawn as an event character, and the rest are drawn as
  			// humans.
  			if (chara.id_ == 0) {
  				apdat_.DrawChara(g, x + (Jp() ? 77 : 52), y + 27, 38, loopCounter_, 28, 100);
  			} else if (chara.imgId_ != -1) {
  				apdat_.DrawEventChara(g, x + (Jp() ? 77 : 52), y + 27, chara, false);
  			} else {
  				apdat_.DrawHuman(g, x + (Jp() ? 77 : 52), y + 27, 1, loopCounter_, chara, 100, -1);
  			}
  			g.PopClip();
  		} else if (mailData.type_ == 1) {
  			g.ClipRect(x + (Jp() ? 66 : 41), y + 1, 20, 20, true);
  			apdat_.DrawHuman(g, x + (Jp() ? 77 : 52), y + 27, 1, loopCounter_, mail.charaData_, 100, -1);
  			g.PopClip();
  		} else if (mailData.type_ == 2) {
  			apdat_.resCom_.DrawSeb(g, x + (Jp() ? 65 : 40), y + 1, 89);
  		}
  		string str;
  		// A type 2 row shows a news title instead of the mail name. The news id is element 1 of
  		// the first script entry, so script_ must hold at least one entry.
  		if (mailData.type_ == 2) {
  			int[] eventData = mailData.script_[0];
  			int newsId = eventData[1];
  			str = apdat_.news_[newsId].title_;
  			g.SetColor(AppData.ColorBlue);
  		} else {
  			str = mailData.name_;
  			g.SetColor(AppData.ColorBlack);
  		}
  		g.PushFont(10);
  		g.ClipRect(x + (Jp() ? 92 : 67), y + 1, Jp() ? 123 : 148, 20, true);
  		g.DrawString(str, x + (Jp() ? 92 : 67), y + 11, 32);
  		g.PopClip();
  		g.PopFont();
  		// The selection marker is shown only while frame2_ is above zero and this row is the
  		// selected one.
  		if (frame2_ > 0 && index == select_) {
  			apdat_.resCom_.DrawSeb(g, x + 198, y + 8, 2);
  		}
  		// Read mails are darkened unless their category_ is 0, so category 0 rows never dim.
  		if (mail.read_ && mailData.category_ != 0) {
  			Lib.FillAlpha(g, Lib.BLACK, x, y, 218, 22);
  		}
  	}

  	/// <summary>
  	/// Category 2 mails deliver a finished research and are always removed. Category 3 mails run
  	/// their script and are removed only when Check(1) holds. Any other category does nothing.
  	/// </summary>
  	private void OnMailButtonClicked(Mail mail)
  	{
  		MailData mailData = mail.mailData_;
  		if (mailData.category_ == 2) {
  			ResearchData researchData = mail.researchData_;
  			// The news id is taken only when the first script entry's opcode is 15. Otherwise it
  			// stays -1, which the scripts receive and the news event below skips.
  			int newsId = -1;
  			if (mailData.script_.Length > 0) {
  				int[] script2 = mailData.script_[0];
  				if (script2[0] == 15) {
  					newsId = script2[1];
  				}
  			}
  			mail.itemReceived_ = true;
  			// Research types 1 and 0 hand off to scripts 29 and 28 with the data id and news id.
  			// Type 2 applies its bonuses here, reading bonusValues_ slot 0 as gd, slot 6 as
  			// person, slot 3 as route points and slot 2 as a research id to unlock.
  			if (researchData.type_ == 1) {
  				apdat_.ExecuteScript(new int[]{29, researchData.dataId_, newsId}, string.Empty, -1);
  			} else if (researchData.type_ == 0) {
  				apdat_.ExecuteScript(new int[]{28, researchData.dataId_, newsId}, string.Empty, -1);
  			} else if (researchData.type_ == 2) {
  				int gd = researchData.bonusValues_[0];
  				int person = researchData.bonusValues_[6];
  				int routePoint = researchData.bonusValues_[3];
  				Character[] characters = apdat_.characters_;
  				// Only characters whose state_ is 1 receive the extra property gd.
  				foreach (Character character in characters) {
  					if (character.state_ == 1) {
  						character.AddExtraProperty(gd);
  					}
  				}
  				// The town level is read and the completion form is pushed before population and
  				// route points are added, so that form gets the level as it was before these
  				// bonuses.
  				int town_level = (int) apdat_.save_.ints[18];
  				apdat_.Push(CreateTownDevelopComplete(gd, person, routePoint, town_level));
  				int unlockResearchId = researchData.bonusValues_[2];
  				// A bonus research id of -1 means there is nothing to unlock.
  				if (unlockResearchId != -1) {
  					apdat_.ExecuteScript(new int[]{27, unlockResearchId}, string.Empty, -1);
  				}
  				apdat_.AddPopulation(person, false);
  				apdat_.AddRoutePoint(routePoint);
  				if (newsId != -1) {
  					apdat_.Push(MakeGetEvent(5, newsId, 1, false));
  				}
  			}
  			// Removal happens for every category 2 mail, including research types outside 0 to 2.
  			MailManager.RemoveMail(mail);
  		} else if (mailData.category_ == 3) {
  			MailManager.ExecScript(mail, true);
  			if (mailData.Check(1)) {
  				MailManager.RemoveMail(mail);
  			}
  		}
  	}
    /// <summary>
    /// An itemId of -1 draws an empty 32x32 slot. The label is added only when addable, and the
    /// dark overlay then covers both the slot and its label.
    /// </summary>
    private void DrawResearcherLevelUpItemIcon(Graphics g, int x, int y, int itemId, bool addable) {
      if (itemId == -1) {
        Lib.FillBox(g, x, y, 32, 32, new int[]{Color(60, 133, 78, 255), Color(167, 229, 181, 255)});
        if (addable) {
          g.SetColor(AppData.ColorWhite);
          g.DrawString("追加", x + 16, y + 16, 34);
        }
        Lib.FillAlpha(g, Lib.BLACK, x, y, 32, 32);
      } else {
        ItemData item = apdat_.itemData_[itemId];
        DrawItemIcon(g, item, x, y, false, false, false, false);
      }
    }

    private void ResearcherLevelUpItemListBoxRender(Graphics g, int index, int x, int y) {
      DrawItemIcon(g, ary1_.ElementAt(index) as ItemData, x, y, true, true, false, true);
    }

    /// <summary>
    /// Page 0 shows development rows from ary1_. Any other page shows invest-term rows from ary2_
    /// with the same row index.
    /// </summary>
    private void TrainDevelopListBoxRender(Graphics g, int index, int x, int y) {
      if (page_ == 0) {
        ResearchData research = ary1_.ElementAt(index) as ResearchData;
        DrawTrainDevelopBox(g, x, y, research);
      } else {
        ResearchData research = ary2_.ElementAt(index) as ResearchData;
        DrawInvestTermBox(g, index, x, y, research);
      }
    }

    private void DrawTrainDevelopBox(Graphics g, int x, int y, ResearchData research) {
      // Drawing a row sets deleteNew_, so every research that scrolls into view gets flagged.
      research.deleteNew_ = true;
      CarModel carModel = apdat_.carModels_[research.dataId_];
      Lib.FillBox(g, x, y, 216, 36, new int[]{Color(193, 193, 193, 255), AppData.ColorWhite});
      int x2 = x + 2;
      int y2 = y + 2;
      Lib.FillBox(g, x2, y2, 50, 32, Color(184, 204, 185, 255));
      g.ClipRect(x2, y2, 50, 32, true);
      apdat_.DrawCar(g, x2 + 32, y2 + 27, carModel.seb_, 2, carModel, 25);
      g.PopClip();
      // The overlay label appears only when the car model's state_ is 1.
      if (carModel.state_ == 1) {
        g.PushFont(10);
        g.SetColor(AppData.ColorWhite);
        g.DrawString("所有済み", x2 + 25, y2 + 21, 2);
        g.PopFont();
      }
      if (research.new_) {
        apdat_.resCom_.DrawSeb(g, x2 + 1, y2 + 21, 65);
      }
      g.SetColor(AppData.ColorBlack);
      g.DrawString(LF("8, -10, +1, 4"), LT("#<0>", research.number_), x + 78, y + 6, 4);
      g.DrawString(LF("8, -10, +1"), research.name_, x + 85, y + 6);
      g.PushFont(10);
      g.SetColor(AppData.ColorLightGray);
      g.DrawString(LT("所要:<0>", LT("<0>時間", research.periodHour_)), x + 56, y + 21);
      g.PopFont();
      // Color 26 is used when the point cost can be paid and 112 when it can't. DrawNumImage
      // returns the drawn width, and the currency icon goes 2 px left of that width measured back
      // from x+209. A width of 30 puts the icon at x+177.
      int color = apdat_.CheckPoint(research.cost_) ? 26 : 112;
      int w = apdat_.DrawNumImage(g, Comma(research.cost_), color, x + 209, y + 22, 4, false, 100);
      DrawCurrencyIcon(g, research.currency_, x + 209 - w - 2, y + 20, 4);
    }

    private void TownDevelopListBoxRender(Graphics g, int index, int x, int y) {
      if (page_ == 0) {
        ResearchData research = ary1_.ElementAt(index) as ResearchData;
        DrawTownDevelopBox(g, x, y, research, true);
      } else {
        ResearchData research = ary2_.ElementAt(index) as ResearchData;
        DrawInvestTermBox(g, index, x, y, research);
      }
    }

    /// <summary>
    /// Unlike the train row, the cost here is checked with CheckMoney and formatted with YEN. The
    /// price anchor moves from 209 to 199 when Jp() is false. Passing rect false skips the grey
    /// border.
    /// </summary>
    private void DrawTownDevelopBox(Graphics g, int x, int y, ResearchData research, bool rect = true) {
      research.deleteNew_ = true;
      Lib.FillBox(g, x, y, 216, 36, AppData.ColorWhite);
      if (rect) {
        g.SetColor(193, 193, 193);
        g.DrawRect2(x, y, 216, 36);
      }
      Character chara = apdat_.characters_[research.chara_];
      apdat_.DrawHuman(g, x + 17, y + 35, 1, loopCounter_, chara, 100, -1);
      if (research.new_) {
        apdat_.resCom_.DrawSeb(g, x + 4, y + 24, 65);
      }
      g.SetColor(AppData.ColorBlack);
      g.DrawString(LT("#<0>", research.number_), x + 47, y + 6, 4);
      g.DrawString(research.name_, x + 55, y + 6);
      g.PushFont(10);
      g.SetColor(AppData.ColorLightGray);
      g.DrawString(LT("所要:<0>", LT("<0>時間", research.periodHour_)), x + 34, y + 24);
      g.PopFont();
      int color = apdat_.CheckMoney(research.cost_) ? 26 : 112;
      int w = apdat_.DrawNumImage(g, YEN("万", research.cost_), color, x + (Jp() ? 209 : 199), y + 24, 4, false, 100);
      DrawCurrencyIcon(g, research.currency_, x + (Jp() ? 209 : 199) - w - 2, y + 22, 4);
    }

    private void DrawTownDevelopEffectBox(Graphics g, int x, int y, string effect) {
      // A null effect draws a plain dark 107x15 bar with no text. Otherwise a three-colour fill is
      // drawn with the text centred on it.
      if (effect == null) {
        Lib.FillBox(g, x, y, 107, 15, Color(112, 90, 78, 255));
      } else {
        Lib.FillBox(g, x, y, 107, 15, new int[]{Color(235, 189, 167, 255), Color(255, 205, 151, 255), Color(255, 189, 116, 255)});
        g.SetColor(AppData.ColorBrown);
        g.DrawString(effect, x + 53, y + 7 + 1, 34);
      }
    }

    private void DrawTargetCustomerSelectListRender(Graphics g, int index, int x, int y) {
      // An id of -1 passes a null character to DrawCustomerListBox.
      int charaId = apdat_.GetTargetCustomerId(index);
      Character chara = null;
      if (charaId != -1) {
        chara = apdat_.characters_[charaId];
      }
      int yOffset = 0;
      // While processStep_ is 1, each row lags 2 frames per index. For its first 5 frames a row
      // eases alpha from 255 to 0 and its offset from 0 to 10, then reverses both. With frame2_
      // 12, row 3 is at frame 6, one frame into the return phase.
      if (processStep_ == 1) {
        int frame = frame2_ - index * 2;
        int alpha;
        if (frame < 5) {
          alpha = Graph.Easing(255, 0, 5, frame, 80);
          yOffset = Graph.Easing(0, 10, 5, frame, 80);
        } else {
          int frame2 = frame - 5;
          alpha = Graph.Easing(0, 255, 5, frame2, 80);
          yOffset = Graph.Easing(10, 0, 5, frame2, 80);
        }
        g.SetRenderMode(1, alpha);
      }
      DrawCustomerListBox(g, index, x, y + yOffset, chara);
      // The render mode is reset only in the same step that changed it, so later draws use the
      // default mode.
      if (processStep_ == 1) {
        g.SetRenderMode();
      }
    }

    private void DrawTargetCustomerAutoSelectButton(Graphics g, int x, int y) {
      DrawButtonBase(g, x, y, 94);
      apdat_.resCom_.DrawSeb(g, x + 3, y + 5, 50);
      apdat_.DrawNumImage(g, 5, 26, x + 21, y + 11, 4, false, 100);
      g.SetColor(AppData.ColorBlack);
      g.DrawString(LF("8, -5"), "おまかせ", x + 47, y + 12, 34);
      g.ClipRect(x + 76, y + 1, 17, 20, true);
      apdat_.DrawChara(g, x + 83, y + 29, 39, loopCounter_, 28, 100);
      g.PopClip();
      GameView.AddButton(g, 0, x, y, 94, 24, 3, 147, 0, 0, 67108864, null);
    }

    private void CarPictureBookListRender(Graphics g, int index, int x, int y) {
      // page_ selects which list in aryList_ supplies the models, and index then picks the row
      // within it.
      CarModel model = aryList_[page_].ElementAt(index) as CarModel;
      DrawCarModelBox(g, x, y, model);
    }

    private void DrawCarModelBox(Graphics g, int x, int y, CarModel model) {
      Lib.FillBox(g, x, y, 220, 60, new int[]{Color(167, 171, 163, 255), Color(231, 231, 231, 255)});
      int x2 = x + 1;
      int y2 = y + 1;
      Lib.FillBox(g, x2, y2, 70, 58, Color(141, 225, 122, 255));
      apdat_.DrawCar(g, x2 + 48, y2 + 51, model.seb_, 2, model, 50);
      if (model.new_) {
        apdat_.resCom_.DrawSeb(g, x2, y2, 65);
      }
      int x3 = x + 71;
      int y3 = y + 1;
      g.SetColor(AppData.ColorBlack);
      g.DrawString(model.name_, x3 + 3, y3 + 5);
      DrawCarParams(g, x3 + 3, y3 + 20, model, 0);
      // deleteNew_ is set after the new badge is drawn, so the badge still shows on this draw.
      model.deleteNew_ = true;
    }

    private void DrawMapLevelUpBonusBox(Graphics g, string str, int x, int y, bool coin) {
      Lib.FillBox(g, x, y, 229, 22, new int[]{Color(121, 150, 130, 255), Color(28, 32, 32, 255)});
      // coin chooses between icon 46 at (20, 11) and icon 65 at (7, 6).
      if (coin) {
        apdat_.resCom_.DrawSeb(g, x + 20, y + 11, 46);
      } else {
        apdat_.resCom_.DrawSeb(g, x + 7, y + 6, 65);
      }
      g.SetColor(AppData.ColorWhite);
      g.DrawString(str, x + 114, y + 11, 34);
    }

    /// <summary>
    /// Must run before DrawRankingBg, which draws offscreen_. Any earlier image is disposed first.
    /// The image is 32 px larger than the game view on each axis and tiled on a 32 px grid. A 320
    /// px width gives w 352 and 12 columns, covering 384 px.
    /// </summary>
    private void CreateBgOffscreen() {
      if (offscreen_ != null) {
        offscreen_.Dispose();
      }
      int w = view_.GetGameWidth() + 32;
      int h = view_.GetGameHeight() + 32;
      offscreen_ = Image.CreateImage(w, h, Image.Format.RGB24, Image.Filter.Default);
      Offscreen.Render(offscreen_, (Graphics graphics, Offscreen offscreen) => {
        int widthNum = w / 32 + 1;
        int heightNum = h / 32 + 4;
        for (int i = 0; i < heightNum; i++) {
          for (int j = 0; j < widthNum; j++) {
            apdat_.resCom_.DrawSeb(graphics, j * 32, i * 32, 94);
          }
        }
        return true;
      });
    }

    private void DrawRankingBg(Graphics g) {
      // The offset repeats every 32 frames, matching the tile size, so the pattern scrolls with no
      // visible jump. With loopCounter_ 40 the image is drawn at (-8, -24), and the extra 32 px
      // covers the exposed edge.
      g.DrawImage(offscreen_, -(loopCounter_ % 32), loopCounter_ % 32 - 32);
    }

    private void DrawRankingTitleBox(Graphics g, string title, int x, int y) {
      Lib.FillBox(g, x, y, 222, 30, new int[]{Color(153, 169, 179, 255), Color(255, 255, 255, 255), Color(56, 81, 238, 255)});
      g.SetColor(AppData.ColorWhite);
      g.DrawString(title, x + 111, y + 15, 34);
    }

    /// <summary>
    /// textTable_ is read column-wise: table 0 gives the leading text, table 1 the user name and
    /// table 2 the score, all at the row index. The score is drawn with anchor 4 at x+202.
    /// </summary>
    private void NationalRankingListRender(Graphics g, int index, int x, int y) {
      DrawRankingListFrame(g, x, y);
      string str = textTable_[0][index];
      string userName = textTable_[1][index];
      string score = textTable_[2][index];
      g.SetColor(AppData.ColorWhite);
      g.DrawString(str, x + 9, y + 7);
      g.DrawString(userName, x + (Jp() ? 43 : 58), y + 7);
      g.DrawString(score, x + 202, y + 7, 4);
    }

    /// <summary>
    /// Builds a 212 px frame from three pieces: part 0 at x, part 1 stretched to 196x26 at x+8, and
    /// part 2 at x+204.
    /// </summary>
    private void DrawRankingListFrame(Graphics g, int x, int y) {
      apdat_.resCom2_.DrawSeb(g, x, y, 96, 0);
      apdat_.DrawSebScale(g, x + 8, y, apdat_.resCom2_.seb[96], 1, 196, 26);
      apdat_.resCom2_.DrawSeb(g, x + 8 + 196, y, 96, 2);
    }

  	/// <summary>
  	/// Reuses the static tmpItemParamStrs_ buffer, so it is cleared first, and each call overwrites
  	/// the last one's contents. Only non-zero parameters are listed, always in the order quality,
  	/// stock, charge, rent. An item with all zeros yields an empty array.
  	/// </summary>
  	private static string[] MakeItemParamStrs(ItemData item)
  	{
  		tmpItemParamStrs_.RemoveAllElements();
  		if (item.paramQualityRate_ != 0) {
  			tmpItemParamStrs_.Add(LT("品質") + " " + LT("+<0>%", item.paramQualityRate_));
  		}
  		if (item.paramStock_ != 0) {
  			tmpItemParamStrs_.Add(LT("在庫") + " " + LT("+<0>", item.paramStock_));
  		}
  		if (item.paramChargeRate_ != 0) {
  			tmpItemParamStrs_.Add(LT("利用料") + " " + LT("+<0>%", item.paramChargeRate_));
  		}
  		if (item.paramRentRate_ != 0) {
  			tmpItemParamStrs_.Add(LT("賃料") + " " + LT("+<0>%", item.paramRentRate_));
  		}
  		return tmpItemParamStrs_.ToArray();
  	}

  	private void ItemBoxListRender(Graphics g, int index, int x, int y)
  	{
  		ItemData item = ary1_.ElementAt(index) as ItemData;
  		DrawItemIcon(g, item, x, y, true, true, false, true);
  		if (index == select_) {
  			// borderAlpha flips between 0 and 1 every 10 frames, growing the selection box by 1 px
  			// on each side. At loopCounter_ 15 the box is drawn at (x-2, y-2) and is 36x36.
  			int borderAlpha = loopCounter_ / 10 % 2;
  			int x2 = x - 1 - borderAlpha;
  			int y2 = y - 1 - borderAlpha;
  			int w = 34 + borderAlpha * 2;
  			int h = 34 + borderAlpha * 2;
  			Lib.FillBox(g, x2, y2, w, h, new int[]{Color(64, 140, 255, 255), Color(148, 191, 255, 255), 0});
  		}
  	}

  	private void ItemBoxListBgRender(Graphics g, int index, int x, int y)
  	{
  		// Only the first cell of each row draws the background, and it spans the whole 217 px row.
  		// With a width of 5, indexes 0, 5 and 10 draw it.
  		if (index % scrollList_.GetWidth() != 0) {
  			return;
  		}
  		DrawItemBoxListBg(g, x - 5, y - 4);
  	}

  	private void DrawItemBoxListBg(Graphics g, int x, int y)
  	{
  		Lib.FillBox(g, x, y, 217, 40, AppData.ColorWhite);
  		int x2 = x + 2;
  		int y2 = y + 3;
  		Lib.FillBox(g, x2, y2, 213, 34, new int[]{Color(130, 190, 185, 255), Color(195, 247, 243, 255)});
  	}

  	private int GetGetEventType(ItemData item)
  	{
  		// Maps item types 15, 11, 10, 9 and 8 to get-event types 2, 0, 1, 4 and 3. Every other
  		// type gives -1, which UseItem treats as unusable.
  		switch (item.type_) {
  		case 15:
  			return 2;
  		case 11:
  			return 0;
  		case 10:
  			return 1;
  		case 9:
  			return 4;
  		case 8:
  			return 3;
  		default:
  			return -1;
  		}
  	}

  	private void UseItem(ItemData item)
  	{
  		int getEventType = GetGetEventType(item);
  		if (getEventType == -1) {
  			Log.Println("UseItem: 取得イベントの種類が不明");
  			return;
  		}
  		// A useNum of zero or less does nothing. Otherwise stock is reduced first and the use
  		// event is pushed, then one Lib.Random(item.value_) roll is added up per unit used. Three
  		// units give the sum of three rolls as the amount in the get event.
  		Action<int> useItem = delegate (int useNum) {
  			if (useNum > 0) {
  				item.SubStock(useNum);
  				Push(MakeEvent(15, item.name_, new int[]{getEventType, item.id_}, false));
  				int num = 0;
  				for (int j = 0; j < useNum; j++) {
  					num += Lib.Random(item.value_);
  				}
  				SubForm subForm = MakeGetEvent(getEventType, -1, num, false);
  				subForm.winFlag_ = 2;
  				subForm.bool1_ = true;
  				Push(subForm);
  			}
  		};
  		// One item in stock, or an item without flag 4, is used once immediately. Otherwise a
  		// count selector opens and its callback runs the same closure.
  		if (item.GetStock() == 1 || !item.Check(4)) {
  			useItem.Invoke(1);
  		} else {
  			Push(CreateItemUseNumSelect(item), delegate (int useNum) {
  				useItem(useNum);
  			});
  		}
  	}

  	private void DrawHighscoreButton(Graphics g, string str, int x, int y, int index)
  	{
  		Lib.FillBox(g, x, y, 74, 66, new int[]{Color(149, 163, 139, 255), Color(238, 238, 238, 255), Color(208, 236, 188, 255)});
  		g.SetColor(AppData.ColorBlack);
  		TextLayout.Draw(g, str, x, y, 74, 66, AppData.ColorBlack, 4, 34);
  		// Each button registers the touch value 131072 ORed with its index, so the value differs
  		// per button by the index alone.
  		GameView.AddTouch(g, 3, x, y, 74, 66, 131072 | index);
  	}

  	private void DrawMapSelectBox(Graphics g, int x, int y, int index)
  	{
  		// maps_[0] is compared with each map's id to mark the current one, and a null maps_[0]
  		// simply skips that marker.
  		MapData data = apdat_.mapList_[index];
  		Map m = apdat_.maps_[0];
  		// A closed map shows only a dark overlay and lock icon. An open map shows its image, a new
  		// badge when it has no save, and its yearly rank when it does.
  		if (!data.IsOpen()) {
  			Lib.FillAlpha(g, Lib.BLACK, x, y, 60, 85);
  			apdat_.resCom_.DrawSebAnchor(g, x + 30, y + 42, 62, 34);
  		} else {
  			Extensions.DrawSebImg(apdat_.resCom2_, g, x, y, 64, data.imgId_, 0, -1);
  			bool exists = apdat_.SaveDataExists(index);
  			if (!exists) {
  				apdat_.resCom_.DrawSebAnchor(g, x + 30, y + 4, 65, 2);
  			}
  			if (m != null && m.dataId_ == data.id_) {
  				apdat_.resCom_.DrawSebAnchor(g, x + 30, y + 20, 66, 2);
  			}
  			if (exists) {
  				Property property = apdat_.sysSave_.pros[index];
  				int rank = property.ints[5];
  				// Any rank above 100 is shown as the out-of-ranking text instead of a number.
  				string rankStr = (rank > 100) ? "圏外" : LT("<0>位", rank);
  				g.SetColor(AppData.ColorWhite);
  				g.DrawString(LT("年間 <0>", rankStr), x + 30, y + 73, 2);
  			}
  		}
  		if (index == select_) {
  			apdat_.resCom_.DrawSeb(g, x + 27, y + 17 + loopCounter_ / 10 % 2, 0);
  		}
  		// The touch area is registered for closed maps as well as open ones, using the same 131072
  		// | index value scheme.
  		GameView.AddTouch(g, 24, x, y, 60, 85, 131072 | index, TouchOption.Create().Margin(0, 0, 0, 0));
  	}

  	/// <summary>
  	/// Rebuilds ary2_ to line up with ary1_, one list per trader in the same order. Each list holds
  	/// label/value pairs for params 0, 1, 2 and 5 only when they are positive. A trader with none
  	/// of them positive gets an empty list.
  	/// </summary>
  	private void MakeTraderParamStrs()
  	{
  		ary2_ = new Vector();
  		foreach (TraderData trader in ary1_) {
  			int[] p = trader.params_;
  			int carSpeed = p[0];
  			int carCapacity = p[1];
  			int carCharge = p[2];
  			int carRent = p[5];
  			java.util.Vector<string[]> list = new java.util.Vector<string[]>();
  			if (carSpeed > 0) {
  				list.Add(new string[]{ChipModel.PARAM_NAMES[0], LT("+<0>%", carSpeed)});
  			}
  			if (carCapacity > 0) {
  				list.Add(new string[]{ChipModel.PARAM_NAMES[1], LT("+<0>", carCapacity)});
  			}
  			if (carCharge > 0) {
  				list.Add(new string[]{"利用", LT("+<0>%", carCharge)});
  			}
  			if (carRent > 0) {
  				list.Add(new string[]{ChipModel.PARAM_NAMES[5], LT("+<0>%", carRent)});
  			}
  			ary2_.Add(list);
  		}
  	}

  	/// <summary>
  	/// Passes the row index straight to DrawTraderBox, which draws the row at that index.
  	/// </summary>
  	private void TraderSelectListRender(Graphics g, int index, int x, int y)
  	{
  		DrawTraderBox(g, index, x, y);
  	}
  }
}
