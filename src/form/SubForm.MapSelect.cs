/*
 * Drives four stacked screens: picking a map, the per-map action menu, the list of train-set
 * slots, and the editor for one train set. The map screen moves a cursor over a three-wide
 * scrolling strip. Confirming opens a menu form from CreateMapSelectMenu, and its options end in
 * PopAllSubForms followed by a CreateMapLoad push. The slot list opens CreateTrainSet, whose
 * editor edits a working copy of the cars and logs every stock change so a cancel can replay it
 * backwards. Each screen hands work to a child through dialog_ and, on a later update, takes and
 * clears dialog_ to act on its result; fields such as value1_, select_ and ary1_ mean different
 * things on each screen.
 */
using System;
using bririlin.unity.ui;
using bririlin.unity.surface;
using ext.util;
using System.Collections.Generic;
using data;
using surface;

namespace form
{
	/// <summary>
	/// サブフォーム
	/// </summary>
	public partial class SubForm : MyFormBase, java.lang.JRunnable
	{
		//**************************************************
		//マップ選択
		//**************************************************
		private bool UpdateMapSelect()
		{
			// dialog_ is cleared before its result is read, so each answer is handled once; a
			// result of 1 closes this screen, and any other result leaves it open.
			if (dialog_ != null)
			{
				SubForm dialog = dialog_;
				dialog_ = null;
				if (dialog.result_ == 1)
				{
					return Pop();
				}
			}
			
			apdat_.resCom_.seb[65].Frame();
			textLay_.Frame();
			int mapNum = apdat_.mapList_.Length;
			// max is the number of scroll positions for three visible boxes: with 5 maps, max is
			// 3, so scrollValue_ stays within 0..2.
			int max = mapNum - 3 + 1;
			// The window start and the cursor move together and are clamped or wrapped at the
			// ends. With 5 maps, scrollValue_ 2 and select_ 3, RIGHT gives 3 and 4; the window is
			// clamped back to 2. Another RIGHT gives select_ 5, which wraps both values to 0.
			if (canvas_.CheckKeyRepeat(MyKey.RIGHT))
			{
				scrollValue_++;
				select_++;
				if (scrollValue_ >= max)
				{
					if (select_ >= mapNum)
					{
						scrollValue_ = 0;
						select_ = 0;
					}
					else
					{
						scrollValue_ = max - 1;
					}
				}
			}
			else if (canvas_.CheckKeyRepeat(MyKey.LEFT))
			{
				// Mirror of the RIGHT case: from 0 and 0, LEFT wraps the window to max-1 and the
				// cursor to the last map.
				scrollValue_--;
				select_--;
				if (scrollValue_ < 0)
				{
					if (select_ < 0)
					{
						scrollValue_ = max - 1;
						select_ = mapNum - 1;
					}
					else
					{
						scrollValue_ = 0;
					}
				}
			}
			// The text is set and reset only when the cursor actually changes, not on every frame;
			// oldSelect_ is then updated for the next comparison.
			if (select_ != oldSelect_)
			{
				// ary1_ is read as holding one MapTextData per map index, in step with mapList_.
				textLay_.SetText(((MapTextData)ary1_.ElementAt(select_)).text_);
				textLay_.Reset();
			}
			oldSelect_ = select_;
			
			if (canvas_.CheckKeyPulse(MyKey.FIRE))
			{
				MapData mapData = apdat_.mapList_[select_];
				game.Map playingMap = apdat_.map_;
				// A map that is not open only runs event 17. The map already being played asks a
				// yes/no question instead of opening the menu.
				if (!mapData.IsOpen())
				{
					apdat_.ExecEvent(17);
					return true;
				}
				else if (playingMap != null && playingMap.dataId_ == mapData.id_)
				{
					dialog_ = MakeDialog("同じマップを\n引き続きプレイしますか?", ButtonHaiIIe, 0, "確認");
					return Push(dialog_);
				}
				else
				{
					// The menu codes index MapSelectMenuStrs and MapSelectMenuCharas and are acted
					// on in UpdateMapSelectMenu. With a save, the menu is code 2 (renew), or code
					// 3 (paid renew) when restartCostBilling_ is not -1, then code 1, then code 4.
					// Without a save it is code 0 or 5, then code 4.
					int[] menuTypes;
					if (apdat_.SaveDataExists(select_))
					{
						int firstOffset = 2;
						if (mapData.restartCostBilling_ != -1)
						{
							firstOffset = 3;
						}
						menuTypes = new int[] {firstOffset, 1, 4};
					}
					else if (bool2_)
					{
						menuTypes = new int[] {0, 4};
					}
					else
					{
						menuTypes = new int[] {5, 4};
					}
					// This form's bool1_ and bool2_ pass through as the menu's save and firstGame
					// flags.
					return Push(CreateMapSelectMenu(mapData.id_, menuTypes, bool1_, bool2_));
				}
			}
			else if (canvas_.CheckKeyPulse(33554432))
			{
				// This key opens the station-name input for the highlighted map without leaving
				// the screen.
				apdat_.ShowStationNameInputPanel(select_);
			}
			else if (apdat_.IsPushSoftLabel(3))
			{
				return Pop();
			}
			// Debug only: two keys cycle value1_ over every mapTextData_ entry and wrap both ways.
			// Adding max2 before the modulo keeps the result non-negative, so 0 steps back to
			// max2-1.
			if (bririlin.common.cfg.Config.DEBUG)
			{
				int max2 = apdat_.mapTextData_.Length;
				if (canvas_.CheckKeyRepeat(268435456))
				{
					value1_ = (value1_ + 1) % max2;
					textLay_.SetText(apdat_.mapTextData_[value1_].text_);
				}
				else if (canvas_.CheckKeyRepeat(134217728))
				{
					value1_ = (value1_ - 1 + max2) % max2;
					textLay_.SetText(apdat_.mapTextData_[value1_].text_);
				}
			}
			return true;
		}
		
		/// <summary>
		/// 描画
		/// </summary>
		/// <param name="g">グラフィックス</param>
		private void DrawMapSelect(Graphics g)
		{
			
			// The title shows the cursor as a 1-based index over pagesNum_.
			DrawWindow(g, LT("地域のマップ") + " " + (select_ + 1) + "/" + pagesNum_, 0);
			
			int x = 5;
			int y = 28;
			ext.util.Lib.FillBox(g, x, y, 226, 48, new [] { Color(191, 235, 255, 255), Color(78, 147, 181, 255) }); 
			
			int headerX = x + 3;
			int headerY = y + 3;
			ext.util.Lib.FillBox(g, headerX, headerY, 220, 20, new [] { Color(53, 74, 87, 255), Color(235, 249, 255, 255) });
			
			MapData mapData = apdat_.mapList_[select_];
			g.SetColor(main.AppData.ColorBlack);
			g.DrawString("駅名", headerX + 19, headerY + 4);
			g.DrawString(apdat_.GetStationName(select_), headerX + 110, headerY + 4, 2);
			
			apdat_.resCom_.DrawSeb(g, headerX + 174, headerY + 2, 61);
			// The touch area is laid over sprite 61 at the same position, with wide margins.
			GameView.AddTouch(g, 5, headerX + 174, headerY + 2, 28, 16, 65561, TouchOption.Create().Margin(20, 20, 10, 20));
			
			g.SetColor(main.AppData.ColorWhite);
			g.DrawString(LF(", -15"), mapData.name_, x + 70, y + 29, 2);
			g.DrawString(LF(", -25"), "人口", x + 127, y + 29);
			g.DrawString(LF(", +5"), LT("<0>人", Comma(apdat_.GetSysGame(mapData.id_).ints[11])), x + 157, y + 29);
			// The clip confines the animated character to a 14x22 box beside the population text.
			g.PushClip(x + 207, y + 25, 14, 22);
			apdat_.DrawChara(g, x + 213, y + 52, 39, loopCounter_, 28, 100);
			g.PopClip();
			
			g.PushFont(10);
			
			x = 2;
			y = 78;
			g.SetColor(57, 108, 135);
			g.DrawLine(x, y + 1, x + 232, y + 1, 1);
			ext.util.Lib.FillGradationRectV(g, x, y + 1, 232, 56, Color(117, 162, 185, 255), Color(80, 149, 185, 255), 3);
			ext.util.Lib.FillBox(g, x, y + 57, 232, 3, Color(45, 169, 106, 255));
			ext.util.Lib.FillBox(g, x, y + 60, 232, 24, Color(129, 90, 38, 255));
			
			g.SetColor(57, 108, 135);
			g.DrawLine(x, y + 86 - 1, x + 232, y + 86 - 1, 1);
			
			// The three boxes sit 61px apart and show maps scrollValue_ through scrollValue_+2.
			for (int j = 0; j < 3; j++)
			{
				int x2 = x + 25 + j * 61;
				int y2 = y;
				int value = scrollValue_ + j;
				DrawMapSelectBox(g, x2, y2, value);
			}
			DrawArrowLR(g, y + 43, 200, 86, 32, 16, 18, 0);
			
			x = 5;
			y = 165;
			
			MapTextData mapTextData;
			// In debug builds the shown resident text follows the debug cycler value1_ rather than
			// the selected map.
			if (bririlin.common.cfg.Config.DEBUG)
			{
				mapTextData = apdat_.mapTextData_[value1_];
			}
			else
			{
				mapTextData = ary1_.ElementAt(select_) as MapTextData;
			}
			ext.util.Lib.FillBox(g, x, y, 226, 48, new [] { Color(191, 235, 255, 255), Color(78, 147, 181, 255) }); 
			int boxX = x + 3;
			int boxY = y - 1;
			apdat_.DrawFukidashi(g, boxX, boxY, 220, 34, 201, 34, false, 0);
			textLay_.Draw(g, boxX + (Jp() ? 0 : 3), boxY + 2);
			if (bririlin.common.cfg.Config.DEBUG)
			{
				// loopCounter_/10%2 alternates between 0 and 1 every ten frames, so the debug
				// arrows shift by one pixel outward and back.
				GameView.AddTouch(g, 25, 10 - loopCounter_ / 10 % 2 * 1, boxY + 58, apdat_.resCom_.seb[8], 3, 27, TouchOption.Create().Margin(30, 10, 20, 20));
				GameView.AddTouch(g, 25, 225 + loopCounter_ / 10 % 2 * 1, boxY + 58, apdat_.resCom_.seb[8], 1, 28, TouchOption.Create().Margin(10, 20, 20, 20));
				g.SetColor(main.AppData.ColorBlack);
				g.DrawString(value1_ + "/" + (apdat_.mapTextData_.Length - 1), x + 20, boxY + 57);
			}
			
			apdat_.DrawHumanImg(g, x + 212, y + 50, 2, loopCounter_, mapTextData.charaImg_, 100, -1);
			
			g.SetColor(main.AppData.ColorWhite);
			g.DrawString("住民の声", x + 113 - 3, y + 35, 4);
			g.DrawString(mapTextData.name_, x + 113 + 3, y + 35);
			
			g.PopFont();
			DrawButton(g, "決定", x + 66, y + 49, 94, 0, 0, null);
			GameView.AddTouch(g, 3, x + 66, y + 49, 94, 24, 65556);
			ext.util.Lib.DrawTextBox(g, "ﾏｯﾌﾟﾎﾞｰﾅｽ 条件:年間ﾗﾝｸ1位", main.AppData.ColorWhite, 1, 241, 234, 21, new [] { main.AppData.ColorWhite, Color(207, 138, 57, 255) });
			
			DrawCarIcon(g, 2, 237, mapData.rankingBonusCar_);
		}
		
		//**************************************************
		//マップセレクトメニュ
		//**************************************************
		public static SubForm CreateMapSelectMenu(int mapDataId, int[] menus, bool save, bool firstGame)
		{
			// value1_ carries the map id that the menu later passes to CreateMapLoad,
			// GetStationName and GetSysGame.
			SubForm form = new SubForm(22);
			form.value1_ = mapDataId;
			form.selectMenuList_ = menus;
			form.bool1_ = save;
			form.bool2_ = firstGame;
			return form;
		}
		
		private void InitMapSelectMenu()
		{
			// With three or more options the cursor starts on the second tile; for a saved map's
			// menu this is code 1.
			if (selectMenuList_.Length >= 3)
			{
				select_ = 1;
			}
			// A menu containing the paid-renew code pushes a BillingForm right away. The break
			// ensures only one is pushed even if the code repeats.
			foreach (int number in selectMenuList_)
			{
				if (number == 3)
				{
                    Push(new system.form.BillingForm(6));
                    break;
				}
			}
		}
		
		private bool UpdateMapSelectMenu()
		{
			// billingForm_ is taken and cleared first. Only a completed type-3 purchase proceeds:
			// it sets ints[1] of the map's system game data to -1, saves, clears all sub-forms and
			// starts a load with true as the third argument.
			if (billingForm_ != null)
			{
                system.form.BillingForm billingForm = billingForm_;
				billingForm_ = null;
				if (billingForm.type_ == 3 && billingForm.purchased_)
				{
					apdat_.GetSysGame(value1_).ints[1] = -1;
					apdat_.SaveSystem();
					apdat_.PopAllSubForms();
					return Push(CreateMapLoad(value1_, bool1_, true, bool2_));
				}
			}
			
			if (dialog_ != null)
			{
				SubForm dialog = dialog_;
				dialog_ = null;
				// Codes 2 and 3 show the same message. dialogId_ decides whether a confirmed renew
				// loads straight away (DLGID_RENEW) or first pays restartCostCoin_ through
				// PayCost.
				if (dialog.dialogId_ == DLGID_RENEW)
				{
					if (dialog.result_ == 1)
					{
						apdat_.PopAllSubForms();
						return Push(CreateMapLoad(value1_, bool1_, true, bool2_));
					}
				}
				else if (dialog.dialogId_ == DLGID_RENEW_PAY)
				{
					if (dialog.result_ == 1)
					{
						MapData mapData = apdat_.mapList_[value1_];
						// The reset and load run inside the PayCost callback, which ignores its
						// argument, so they happen only when PayCost invokes it.
						apdat_.PayCost(mapData.restartCostCoin_, 2, (paid) =>
						{
							apdat_.GetSysGame(value1_).ints[1] = -1;
							apdat_.SaveSystem();
							apdat_.PopAllSubForms();
							Push(CreateMapLoad(value1_, bool1_, true, bool2_));
						});
					}
				}
			}
			
			// The cursor wraps around the option count in both directions.
			if (canvas_.CheckKeyRepeat(MyKey.RIGHT))
			{
				select_ = (select_ + 1) % selectMenuList_.Length;
			}
			else if (canvas_.CheckKeyRepeat(MyKey.LEFT))
			{
				select_ = (select_ - 1 + selectMenuList_.Length) % selectMenuList_.Length;
			}
			
			if (canvas_.CheckKeyPulse(MyKey.FIRE))
			{
				int option = selectMenuList_[select_];
				// Options 0 and 5 and both renew paths pass true as CreateMapLoad's third
				// argument; option 1 passes false. PopAllSubForms comes first so the load form
				// replaces the whole sub-form stack.
				if (option == 0)
				{
					apdat_.PopAllSubForms();
					return Push(CreateMapLoad(value1_, bool1_, true, bool2_));
				}
				else if (option == 1)
				{
					apdat_.PopAllSubForms();
					return Push(CreateMapLoad(value1_, bool1_, false, bool2_));
				}
				else if (option == 2)
				{
					dialog_ = MakeDialog(LT("<0>を最初から\nつくり直します", apdat_.GetStationName(value1_)), ButtonHaiIIe, 0, "メッセージ");
					dialog_.dialogId_ = DLGID_RENEW;
					return Push(dialog_);
				}
				else if (option == 3)
				{
					dialog_ = MakeDialog(LT("<0>を最初から\nつくり直します", apdat_.GetStationName(value1_)), ButtonHaiIIe, 0, "メッセージ");
					dialog_.dialogId_ = DLGID_RENEW_PAY;
					return Push(dialog_);
				}
				else if (option == 4)
				{
					// Option 4 opens the station-name panel and keeps the menu open.
					apdat_.ShowStationNameInputPanel(value1_);
				}
                else if (option == 5)
                {
                    apdat_.PopAllSubForms();
                    return Push(CreateMapLoad(value1_, bool1_, true, bool2_));
                }
			}
			else if (apdat_.IsPushSoftLabel(3))
			{
				return Pop();
			}
			return true;
		}
		
		/// <summary>
		/// 描画
		/// </summary>
		/// <param name="g">グラフィックス</param>
		private void DrawMapSelectMenu(Graphics g)
		{
			main.AppData.SetOffsetPosCenter(g, winW_, 80);
			g.PushFont(10);
			
			int offsetX, offsetY;
			int menuLen = selectMenuList_.Length;
			// Each tile is 80px wide, with a 14px gap only when there are fewer than three
			// options. sumWidth drops the trailing gap: two options give 2*94-14=174, and three
			// give 240. The row is then centred in winW_.
			int width2 = menuLen < 3 ? 14 : 0;
			int width3 = 80 + width2;
			int sumWidth = menuLen * width3 - width2;
			offsetX = (winW_ - sumWidth) / 2;
			offsetY = 0;
			for (int i = 0; i < menuLen; i++)
			{
				int x = offsetX + i * width3;
				int y = offsetY;
				int noMenu = selectMenuList_[i];
				apdat_.resCom2_.DrawSeb(g, (float)x, (float)y, 63);
				string obtainMenu = MapSelectMenuStrs[noMenu];
				// Codes 4 and 5 fill the placeholder with the station name, and code 3 fills it
				// with the restart coin price. Other codes convert <br> to line breaks before the
				// split.
				if (noMenu == 4 || noMenu == 5)
				{
					obtainMenu = LT(obtainMenu, apdat_.GetStationName(value1_));
				}
				else if (noMenu == 3)
				{
					obtainMenu = LT(obtainMenu, apdat_.GetMapRestartCoinPrice(value1_));
				}
				else
				{
					obtainMenu = LT(obtainMenu).Replace("<br>", "\n");
				}
				string[] lines = bririlin.unity.util.StringUtil.Split(obtainMenu.Replace("<br>", "\n"), "\n");
				// The first baseline rises as lines are added (32, 24, then 16), and lines are
				// 18px apart.
				int stringY = 32;
				if (lines.Length == 2)
				{
					stringY = 24;
				}
				else if (lines.Length == 3)
				{
					stringY = 16;
				}
				g.SetColor(main.AppData.ColorWhite);
				for (int k = 0; k < lines.Length; k++)
				{
					g.DrawStringBoldStartsWithPictgraph(lines[k], x + 40, y + stringY + k * 18, Color(124, 116, 65, 255), 2);
				}
				// An entry of -1 in the first slot means no character. Otherwise the next two
				// values offset the drawing and the fourth is added to 35. Only the selected tile
				// animates.
				int[] array = MapSelectMenuCharas[noMenu];
				if (array[0] != -1)
				{
					apdat_.DrawChara(g, x + array[1], y + array[2], 35 + array[3], (i == select_) ? loopCounter_ : 0, array[0], 100);
				}
				// The selected tile gets a marker that bobs one pixel every ten frames; the others
				// are dimmed with black alpha.
				if (i == select_)
				{
					apdat_.resCom_.DrawSeb(g, x + 40, y + 9 + loopCounter_ / 10 % 2, 0);
				}
				else
				{
					ext.util.Lib.FillAlpha(g, ext.util.Lib.BLACK, x, y, 80, 80);
				}
				// OR-ing the tile index into the touch value gives each tile a distinct value.
				GameView.AddTouch(g, 3, x, y, 80, 80, 131072 | i);
			}
			g.PopFont();
		}
		
		
		//**************************************************
		//列車編成選択
		//**************************************************
		private void InitTrainSetSelect()
		{
			// The list holds up to 30 entries, matching the 30 shown in the window title.
			array1_ = MakeTrainSetUpperUnderAffinities(game.TrainSetManager.GetInstance().trainSetSlots_);
			const int max = 30;
			scrollList_ = new ScrollList(1, 4, max, max, 60, 1, 131072, 0, true).SetElementSize(220, 60).SetScrollBarOffset(2).SetListAreaHeightMax(199);
			ScrollListElementRender = DrawTrainSetListBoxRender;
			apdat_.ExecEvent(105);
		}
		
		private bool UpdateTrainSetSelect()
		{
			if (dialog_ != null)
			{
				SubForm dialog = dialog_;
				dialog_ = null;
				// Dialog type 3 is the two-choice prompt opened for an existing set: result 0
				// opens its editor, and result 1 opens placement. A returning form of type 24 is
				// the editor itself, so array1_ is rebuilt because the sets may have changed.
				if (dialog.dialogType_ == 3)
				{
					if (dialog.result_ == 0)
					{
						dialog_ = CreateTrainSet(select_);
						return Push(dialog_);
					}
					else if (dialog.result_ == 1)
					{
						return Push(CreateTrainPlace(game.TrainManager.GetInstance().GetTrainSet(select_)));
					}
				}
				else if (dialog.type_ == 24)
				{
					array1_ = MakeTrainSetUpperUnderAffinities(game.TrainSetManager.GetInstance().trainSetSlots_);
				}
			}
			scrollList_.Update(true);
			
			if (canvas_.CheckKeyPulse(MyKey.FIRE))
			{
				game.TrainManager manager = game.TrainManager.GetInstance();
				game.TrainSet trainSet = manager.GetTrainSet(select_);
				// An empty slot can be filled only if it is slot 0 or the slot before it already
				// holds a set, so sets fill the slots in order.
				if (trainSet == null)
				{
					if (select_ == 0 || manager.GetTrainSet(select_ - 1) != null)
					{
						dialog_ = CreateTrainSet(select_);
						return Push(dialog_);
					}
				}
				else
				{
					dialog_ = MakeDialog(3, "", LT("編成を変える\t配置する"), 0, "確認", trainSet);
					return Push(dialog_);
				}
			}
			else if (apdat_.IsPushSoftLabel(3))
			{
				// Leaving counts the first map's platforms whose Route is not -1. If fewer train
				// sets are running, a warning is pushed and this screen stays open.
				game.Map map = apdat_.maps_[0];
				int pNum = 0;
				foreach (game.Platform platform in map.platforms_)
				{
					if (platform.Route != -1) pNum++;
				}
				int tNum = game.TrainManager.GetInstance().CountRunningTrainSets();
				if (tNum < pNum)
				{
					return Push(MakeDialog(1, "電車がないホームがあります。\n車輌を配置してください。", "了解", 0, "確認", null));
				}
				else
				{
					return Pop();
				}
			}
			return true;
		}
		
		private void DrawTrainSetSelect(Graphics g)
		{
			DrawWindow(g, LT("車両の編成") + " " + game.TrainManager.GetInstance().CountTrainStock() + "/" + 30 + " " + LT("車両") , 0);
			
			int x = 6;
			int y = 29;
			DrawScrollList(g, x, y);
			DrawPlatformSetNumBox(g, 6, 241);
		}
		
		//**************************************************
		//列車編成
		//**************************************************
		public static SubForm CreateTrainSet(int depotIndex)
		{
			// value1_ is the slot index that InitTrainSet and the commit path pass to the train
			// manager.
			SubForm subForm = new SubForm(24);
			subForm.value1_ = depotIndex;
			return subForm;
		}
		
		/// <summary>
		/// value2_ is the map's car limit. ary1_ copies the current cars and, while under the
		/// limit, gets an IdDummy entry as an open slot. ary2_ holds the candidate models whose
		/// Check(1) fails and whose state_ is non-zero. ary4_ starts as an empty change log.
		/// </summary>
		private void InitTrainSet()
		{
			game.Map map = apdat_.maps_[0];
			value2_ = map.GetMapData().carNumMax_;
			value3_ = 0;
			game.TrainManager manager = game.TrainManager.GetInstance();
			ary1_ = new java.util.Vector();
			trainSet_ = manager.GetTrainSet(value1_);
			if (trainSet_ != null)
			{
				data.CarModel[] array = trainSet_.ToArray();
				foreach (data.CarModel model in array)
				{
					ary1_.Add(model);
				}
			}
			if (ary1_.Size() < value2_)
			{
				ary1_.Add(apdat_.carModels_[data.CarModel.IdDummy]);
			}
			map_ = apdat_.maps_[0];
			ary2_ = new java.util.Vector();
			foreach (data.CarModel model2 in apdat_.carModels_)
			{
				if (model2.Check(1)) continue;
				if (model2.state_ == 0) continue;
				ary2_.Add(model2);
			}
			ary4_ = new java.util.Vector();
			int platformNo = trainSet_ == null ? -1 : trainSet_.platformNo_;
			int[] array2 = new int[apdat_.carModels_.Length];
			for (int k = 0; k < array2.Length; k++)
			{
				array2[k] = apdat_.carModels_[k].id_;
			}
			array1_ = apdat_.GetGroundUnderAffinities(array2, platformNo, false, true);
			// The cursor starts on the last slot, and value3_ scrolls so it falls inside the four
			// visible slots: six entries give select_ 5 and value3_ 2.
			select_ = ary1_.Size() - 1;
			value3_ = main.AppData.ClampMin(select_ - 4 + 1, 0);
			
			int max = ary2_.Size();
			scrollList_ = new ScrollList(4, 1, max, max, 51, 0, 786432, 1, true).SetOrientation(1).SetElementSize(50, 51).SetScrollBarOffset(1).SetListAreaWidthMax(175).SetListAreaOffsetY(-14).SetListAreaHeightMax(65);
			ScrollListElementRender = CarBoxListRender;
			apdat_.ExecEvent(49);
		}
		
		private bool UpdateTrainSet()
		{
			apdat_.resCom_.seb[65].Frame();
			int listSize = ary1_.Size();
			int max = listSize - 4 + 1;
			bool scroll = listSize > 4;
			if (dialog_ != null)
			{
				SubForm dialog = dialog_;
				dialog_ = null;
				if (dialog.dialogId_ == DLGID_TRAIN_SET_CONFIRM)
				{
					// Result 0 confirms the swap. Stocks move only when the model differs, and the
					// log records new id, old id, price and billing id. Filling the last slot
					// while under value2_ appends a fresh IdDummy and advances the clamped scroll:
					// with limit 6 and 4 entries, editing slot 3 gives 5 entries, select_ 4 and
					// value3_ 1.
					if (dialog.result_ == 0)
					{
						data.CarModel model = ary1_.ElementAt(select_) as data.CarModel;
						data.CarModel model2 = ary2_.ElementAt(select2_) as data.CarModel;
						ary1_.SetElementAt(model2, select_);
						if (model2.id_ != model.id_)
						{
							model.AddStock(1);
							model2.SubStock(1);
							ary4_.Add(new [] { model2.id_, model.id_, dialog.value4_, dialog.value6_});
						}
						if (select_ == ary1_.Size() - 1)
						{
							if (ary1_.Size() < value2_)
							{
								ary1_.Add(apdat_.carModels_[data.CarModel.IdDummy]);
								select_ = ary1_.Size() - 1;
								listSize = ary1_.Size();
								max = listSize - 4 + 1;
								scroll = listSize > 4;
								if (scroll)
								{
									value3_++;
									if (value3_ >= max)
									{
										value3_ = max - 1;
									}
								}
							}
						}
					}
				}
				else if (dialog.dialogId_ == 96)
				{
					// Result 1 of the discard prompt replays ary4_ to undo each stock change. An
					// id of -1 skips that model, and a positive price is refunded as money for
					// billing id 1 or as coins for id 2. The log is then cleared and the editor
					// closes.
					if (dialog.result_ == 1)
					{
						foreach (int[] value in ary4_)
						{
							int model2Index = value[0];
							int model1Index = value[1];
							int restorePrice = value[2];
							int restoreBillingId = value[3];
							data.CarModel model21 = (model2Index == -1) ? null : apdat_.carModels_[model2Index];
							data.CarModel model11 = (model1Index == -1) ? null : apdat_.carModels_[model1Index];
							if (model21 != null)
							{
								model21.AddStock(1);
							}
							if (model11 != null)
							{
								model11.SubStock(1);
							}
							if (restorePrice > 0)
							{
								if (restoreBillingId == 1)
								{
									apdat_.AddMoney(restorePrice, false);
								}
								else if (restoreBillingId == 2)
								{
									apdat_.AddCoin(restorePrice);
								}
								if (model21 != null)
								{
									model21.SubStock(1);
								}
							}
						}
						ary4_.RemoveAllElements();
						return Pop();
					}
				}
			}
			
			apdat_.resCom_.seb[107].Frame();
			scrollList_.Update(true);
			
			// Same wrap-and-clamp stepping as the map strip, but with four visible slots, and only
			// when there are more than four.
			if (scroll)
			{
				if (canvas_.CheckKeyRepeat(MyKey.RIGHT))
				{
					value3_++;
					select_++;
					if (value3_ >= max)
					{
						if (select_ >= listSize)
						{
							value3_ = 0;
							select_ = 0;
						}
						else
						{
							value3_ = max - 1;
						}
					}
				}
				else if (canvas_.CheckKeyRepeat(MyKey.LEFT))
				{
					value3_--;
					select_--;
					if (value3_ < 0)
					{
						if (select_ < 0)
						{
							value3_ = max - 1;
							select_ = listSize - 1;
						}
						else
						{
							value3_ = 0;
						}
					}
				}
			}
			
			if (canvas_.CheckKeyPulse(MyKey.FIRE))
			{
				data.CarModel model = ary1_.ElementAt(select_) as data.CarModel;
				data.CarModel model2 = ary2_.ElementAt(select2_) as data.CarModel;
				// Picking the model already in the slot does nothing; any other pick clears its
				// new_ flag and asks for confirmation.
				if (model2.id_ == model.id_) return true;
				model2.new_ = false;
				dialog_ = CreateTrainSetConfirm(model.id_, model2.id_, value2_, ary1_, select_, trainSet_);
				dialog_.dialogId_ = DLGID_TRAIN_SET_CONFIRM;
				return Push(dialog_);
			}
			else if (canvas_.CheckKeyPulse(33554432))
			{
				game.TrainManager manager = game.TrainManager.GetInstance();
				apdat_.ExecEvent(51);
				// A list holding only the IdDummy entry removes the existing set, or just closes
				// when there was none. Otherwise the first IdDummy entry is dropped, the set is
				// created or updated, fares are refreshed, and the apply form is pushed before
				// this form pops.
				if (ary1_.Size() == 1 && (ary1_.FirstElement() as data.CarModel).id_ == data.CarModel.IdDummy)
				{
					if (trainSet_ == null)
					{
						return Pop();
					}
					manager.RemoveTrainSet(trainSet_);
					return Pop();
				}
				foreach (data.CarModel model3 in ary1_)
				{
					if (model3.id_ == data.CarModel.IdDummy)
					{
						ary1_.Remove(model3);
						break;
					}
				}
				data.CarModel[] array = new data.CarModel[ary1_.Size()];
				for (int i = 0; i < array.Length; i++)
				{
					array[i] = ary1_.ElementAt(i) as data.CarModel;
				}
				if (trainSet_ == null)
				{
					trainSet_ = manager.CreateTrainSet(value1_, array);
				}
				else
				{
					trainSet_.ChangeCarModelIds(array);
				}
				apdat_.UpdateFareRange();
				Push(CreateTrainSetApply(trainSet_));
				data.CarModel model4 = (array.Length == 0) ? null : array[0];
				if (model4 != null && model4.Check(4))
				{
					// Event 129 is queued only when the first car's Check(4) holds.
					apdat_.ExecDelayEvent(129);
				}
				return Pop();
			}
			else if (canvas_.CheckKeyPulse(67108864))
			{
				select3_ = 0;
			}
			else if (canvas_.CheckKeyPulse(134217728))
			{
				select3_ = 1;
			}
			else if (canvas_.CheckKeyPulse(268435456))
			{
				// A slot whose model passes Check(1) cannot be removed. If the list was full and
				// its last entry fails Check(1), the first model passing Check(1) is appended to
				// keep an open slot; otherwise the cursor and scroll step back by one where
				// possible.
				data.CarModel model = ary1_.ElementAt(select_) as data.CarModel;
				if (model.Check(1)) return true;
				bool max5 = ary1_.Size() == value2_ && !(ary1_.ElementAt(value2_ - 1) as data.CarModel).Check(1);
				ary1_.RemoveElementAt(select_);
				if (max5)
				{
					foreach (data.CarModel model4 in apdat_.carModels_)
					{
						if (model4.Check(1))
						{
							ary1_.Add(model4);
							break;
						}
					}
				}
				else
				{
					if (select_ >= ary1_.Size())
					{
						select_--;
					}
					if (value3_ > 0)
					{
						value3_--;
					}
				}
				model.AddStock(1);
				// Removals are logged with -1 as the new id, so a cancel only takes back the stock
				// returned here.
				ary4_.Add(new [] { -1, model.id_, 0, -1});

			}
			else if (apdat_.IsPushSoftLabel(20))
			{
				// Soft label 20 asks before discarding; the answer arrives through dialog id 96
				// above.
				dialog_ = MakeDialog("変更せずに戻りますか？", ButtonHaiIIe, 0, "メッセージ");
				dialog_.dialogId_ = 96;
				return Push(dialog_);
			}
			return true;
		}
	}
}
