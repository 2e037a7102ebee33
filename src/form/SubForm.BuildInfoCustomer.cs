/*
 * Builds, updates and draws several SubForm screens: facility information, customer details, a
 * customer list grouped by generation, and map-selection setup. Each screen is created by a static
 * factory that sets its mode fields. The matching Init then fills the shared tables (textTable_,
 * ary1_, ary2_, aryList_, scrollList_) that the Update and Draw methods read every frame. Dialog
 * results come back through dialog_: Update reads it once, clears it, and acts on the dialog's
 * result_ before handling keys.
 */
using System;
using System.Linq;

using main;

using data;

using bririlin.unity.ui;
using bririlin.unity.surface;
using bririlin.unity.util;

using ext.util;

using game;
using form;
using surface;

namespace form
{

	public partial class SubForm : MyFormBase, java.lang.JRunnable
	{

		void DrawBuildInfo(Graphics g)
		{
			// Check 16 on the chip model selects between two layouts. The full layout has a
			// thumbnail, stats panel, equipment slots and pages. The narrow layout has only a wide
			// thumbnail and a name box.
			bool showQuality = chipModel_.Check(16);
			string title = LT("施設の情報");
			if(showQuality)	title += " " + (page_ + 1) + " / " + pagesNum_;
			DrawWindow(g, title, 1);
			int x;
			int y;
			if (page_ == 0)
			{
				int width;
				x = 4;
				y = 29;
				width = showQuality ? 100 : 228;
				Lib.FillGradationRect2(g, x, y, width, 85, Lib.GetColorOfRGB(169, 169, 157), Lib.GetColorOfRGB(247, 246, 233), Lib.GetColorOfRGB(219, 219, 203));
				g.PushClip(x + 1, y + 1, width - 2, 83);
				int chipSize = 100;
				int up = 0;
				// Scaling: a 1x1 model is drawn at 100% and raised 5 pixels, a model with a side
				// of 2 is drawn at 100%, and anything else at 50%.
				if (chipModel_.sizeWidth_ == 1 && chipModel_.sizeHeight_ == 1)
				{
					chipSize = 100;
					up = 5;
				}
				else if (chipModel_.sizeWidth_ == 2 || chipModel_.sizeHeight_ == 2)
				{
					chipSize = 100;
				}
				else
				{
					chipSize = 50;
				}
				// Centres the chip by subtracting its scaled 30-pixel half width and 29-pixel
				// height. For example, at 50% with width 100, x is 4 + 50 - 15 = 39.
				DrawScaledChipModel(g, chipModel_, (x + width / 2 - 30 * chipSize / 100), (y + 85 - 29 * chipSize / 100 - (3 + up)), chipSize);
				g.PopClip();
				if (showQuality)
				{
					DrawAttributeIcon(g, chipModel_.attribute_, x + 2, y + 2);
					if (building_ != null && building_.GetAttributeValue() > 0)
					{
						apdat_.DrawNumImage(g, building_.GetAttributeValue(), 52, x + 20, y + 5, 1, false, 100);
					}
					if (building_ != null && building_.trader_ != null)
					{
						DrawRankStars(g, x + 64, y + 4, building_.trader_.rank_, 3, 0);
					}
					// The charge bubble blinks: it shows while loopCounter_/40 is even (40 frames
					// on, 40 off) and bobs by one pixel every 10 frames.
					if (building_ != null && building_.model_.rewardType_ == 1 && building_.GetCharge() > 0 && loopCounter_ / 40 % 2 == 0)
					{
						int iy = loopCounter_ / 10 % 2;
						apdat_.resCom_.DrawSeb(g, x + 50, y + 38 + iy, 113);
						g.PushFont(10);
						g.SetColor(64, 64, 64);
						g.DrawString(LT("利用<0>円～", Comma(building_.GetCharge())), x + 50, y + 38 - 17 + iy, 2);
						g.PopFont();
					}
					string str = LT("Lv<0>/<1>", chipModel_.level_ + "\t" + chipModel_.levelMax_);
					g.SetColor(255, 255, 255);
					g.DrawStringBold(str, (x + width / 2), y + 70, Lib.GetColorOfRGB(67, 68, 67), 2);
					// x and y are reassigned to the stats panel to the right of the thumbnail.
					x = 105;
					y = 29;
					Lib.FillBox(g, x, y, 120, 85, new int[] { Lib.GetColorOfRGB(210, 211, 211), Lib.GetColorOfRGB(86, 86, 86) });
					Lib.FillBox(g, (x + 2), y + 63, 116, 20, Color(64, 64, 64, 255));
					g.SetColor(main.AppData.DEF_COLOR_WHITE);
					g.PushFont(10);
					if (mapchip_ != null)
					{
						MapData md = apdat_.mapList_[map_.dataId_];
						// The floor text is built from apdat_.map_ and the chip's own floor.
						g.DrawString(apdat_.MakeFloorStr(apdat_.map_, mapchip_.floor_, LT("B/F")), (x + 6), (y + 8));
					}
					g.DrawString(chipModel_.name_, (x + 30), (y + 8));
					if (building_ != null)
					{
						g.DrawString(LT("#<0>", building_.GetBuildNo()), (x + 116), (y + 8), 4);
					}
					// A placed building shows live values, such as stock out of its maximum;
					// without a building, the model's base values are shown.
					string[][] strArray;
					if (building_ != null)
					{
						string rewardMaxStr = Comma(building_.GetRewardMax());
						// In English, reward type 1 is formatted through YEN with the 円 unit
						// instead of as a plain count.
						if (En() && building_.GetRewardType() == 1) rewardMaxStr = YEN("円", building_.GetRewardMax());
						strArray = new string[][] {
							new string[] { "品質", string.Empty + building_.GetQuality(true)},
							new string[] { "在庫", building_.GetStock() + "/" + building_.GetStockMax()},
							new string[] { "賃料/月", YEN("万", building_.GetRent())},
							new string[] { "満タン", rewardMaxStr}
						};
					}
					else
					{
						string rewardMaxStr = Comma(chipModel_.rewardMax_);
						if (En() && chipModel_.rewardType_ == 1) rewardMaxStr = YEN("円", chipModel_.rewardMax_);
						strArray = new string[][] {
							new string[] { "品質", string.Empty + chipModel_.GetQuality()},
							new string[] { "在庫", string.Empty + chipModel_.GetStockMax()},
							new string[] { "賃料/月", YEN("万", chipModel_.GetRent())},
							new string[] { "満タン", rewardMaxStr}
						};
					}
					g.SetColor(131, 255, 83);
					for (int i = 0; i < strArray.Length; i++)
					{
						int tx = x + 5;
						int ty = y + 22 + i * 14;
						string s = strArray[i][0];
						string s2 = strArray[i][1];
						// Row 3 (the full-tank value) is pushed down 5 pixels and gets an icon
						// chosen by rewardType_, drawn before its label.
						if (i == 3)
						{
							ty += 5;
							apdat_.resGame_.DrawSeb(g, tx - 1, ty - 4, 36, chipModel_.rewardType_);
							g.DrawString(s, tx + 17, ty - 1);
						}
						else
						{
							g.DrawString(s, tx, ty);
						}
						// Values end at tx+111, and the returned width lets row 2 place its icon
						// just left of the drawn number.
						int wx = apdat_.DrawNumImage(g, s2, 26, (tx + 111), ty, 4, false, 100);
						if (i == 2)
						{
							apdat_.resCom_.DrawSebAnchor(g, (tx + 111) - wx - 3, ty - 1, 34, 4);
						}
					}
					g.PopFont();
				}
				x = 4;
				y = 115;
				int bwidth2 = showQuality ? 221 : 228;
				Lib.FillBox(g, x, y, bwidth2, 107, new int[] { Lib.GetColorOfRGB(249, 249, 249), Lib.GetColorOfRGB(221, 221, 221) });
				g.PushFont(10);
				if (showQuality)
				{
					// Ten slots in two rows of five, 32 pixels apart across and 33 down. For
					// example, slot 7 is column 2, row 1: tx = x+2+64, ty = y+4+33.
					for (int i = 0; i < 10; i++)
					{
						int tx = x + 2 + (i % 5) * 32;
						int ty = y + 4 + (i) / 5 * 33;
						// Without a building, every slot reads as empty (-1).
						int item = -1;
						if (building_ != null)
						{
							item = building_.equipmentSlots_[i];
						}
						if (item == -1)
						{
							Lib.FillBox(g, tx, ty, 32, 32, Lib.GetColorOfRGB(108, 108, 108));
							int ww = chipModel_.GetEquipmentMax();
							if (building_ != null) ww = building_.GetEquipmentMax();
							// Only empty slots below the equipment maximum get the frame and a
							// touch; higher empty slots stay plain grey. Touch ids carry the slot
							// index in the low bits with 131072 set.
							if (i < ww)
							{
								g.SetColor(60, 134, 76);
								g.DrawRect2(tx, ty, 32, 32);
								g.SetColor(209, 247, 242);
								g.DrawString("空き", (tx + 16), ty + 16, 34);
								GameView.AddTouch(g, 11, tx, ty, 32, 32, 131072 | i, TouchOption.Create().Margin(0, 0, 0, 0));
							}
						}
						else
						{
							DrawItemIcon(g, apdat_.itemData_[item], tx, ty, false, false, false, false);
							// A filled slot at or past the current maximum is dimmed and labelled,
							// but it still gets a touch.
							if (i >= building_.GetEquipmentMax())
							{
								Lib.FillAlpha(g, Lib.BLACK, tx, ty, 32, 32);
								Lib.FillBox(g, (tx), ty + 10, 32, 11, Lib.GetColorOfRGB(156, 169, 175));
								g.SetColor(main.AppData.DEF_COLOR_BLACK);
								g.DrawString("枠不足", tx + 16, ty + 10 + 5, 34);
							}
							if (i == select_ && item_ != null)
							{
								DrawCursorRect(g, tx, ty, 32, 32);
							}
							GameView.AddTouch(g, 11, tx, ty, 32, 32, 131072 | i, TouchOption.Create().Margin(0, 0, 0, 0));
						}
					}
					g.PopFont();
					Lib.FillBox(g, x + 163, y + 4, 57, 65, new int[] { Lib.GetColorOfRGB(241, 254, 252), Lib.GetColorOfRGB(171, 227, 245) });
					g.PushFont(10);
					g.SetColor(0, 0, 0);
					g.DrawStringBold("そうび", x + 163 + 28, y + 4 + 3, main.AppData.DEF_COLOR_WHITE, 2);
					for (int i = 0; i < ary2_.Size(); i++)
					{
						int tx = x + 163 + 3;
						int ty = y + 4 + 16 + i * 12;
						// On this screen ary2_ holds string pairs: the label is drawn at the left,
						// and the value 51 pixels further right.
						string[] ss = (ary2_.ElementAt(i) as string[]);
						g.SetColor(80, 86, 253);
						g.DrawString(ss[0], tx, ty);
						g.SetColor(46, 46, 46);
						g.DrawString(ss[1], tx + 51, ty, 4);
					}
					Lib.FillBox(g, x + 1, y + 70, 219, 33, new int[] { main.AppData.DEF_COLOR_WHITE, Lib.GetColorOfRGB(187, 229, 215) });
					// The level line appears only for models that can level up and that name the
					// character whose use drives the level.
					if (chipModel_.levelMax_ > 1 && chipModel_.levelTermChara_ != -1)
					{
						if (chipModel_.level_ >= chipModel_.levelMax_)
						{                         //b最大レベルに達したら
							g.SetColor(45, 45, 45);
							g.DrawString("レベルは最大です。", x + 109, y + 70 + 12, 2);
						}
						else
						{
							Character chara = apdat_.characters_[chipModel_.levelTermChara_];
							apdat_.DrawHuman(g, x + 1 + 16, y + 70 + 31, 1, loopCounter_, chara, 100, -1);
							g.SetColor(45, 45, 45);
							Lib.DrawString2(g, LT("<0> があと<co=ff1e1e><1>回</co>利用でレベルアップ", chara.name_ + "\t" + Comma(chipModel_.remainingUseCountToLevelUp_)), x + 1 + 26, y + 70 + 1, 188, 31, 34);
						}
					}
				}
				else
				{
					int ox = x + 2;
					int oy = y + 3;
					Lib.FillBox(g, ox, oy, 224, 101, Color(108, 108, 108, 255));
					g.SetColor(main.AppData.ColorWhite);
					if (mapchip_ != null)
					{
						MapData md = apdat_.mapList_[map_.dataId_];
						g.DrawString(apdat_.MakeFloorStr(apdat_.map_, mapchip_.floor_, LT("B/F")), ox + 55, oy + 18);
					}
					g.DrawString(chipModel_.name_, ox + 78, oy + 18);
					if (building_ != null)
					{
						g.DrawString(LT("#<0>", building_.GetBuildNo()), ox + 154, oy + 18);
					}
					g.DrawString("レベルは最大です", ox + 112, oy + 55, 2);
				}
				g.PopFont();
				// When item_ is set, its parameter box is drawn over the lower panel.
				if (item_ != null)
				{
					DrawItemParamBox(g, item_, x, y + 70);
				}
			}
			else if (page_ == 1)
			{
				g.SetColor(50, 50, 50);
				// Page 1 reuses the scroll list for the affinity entries.
				g.DrawString("周辺設備からの相性", winW_ / 2, 32, 2);
				x = 4;
				y = 48;
				Lib.FillBox(g, x, y, 221, 174, new int[] { Lib.GetColorOfRGB(255, 255, 255), Lib.GetColorOfRGB(221, 221, 221) });
				DrawScrollList(g, (x + 13), (y + 8));
			}
			x = winW_ / 2;
			y = 224;
			g.SetColor(45, 45, 45);
			g.DrawString(chipModel_.explain_, x, y, 2);
			if(showQuality)
			{
				// The full layout adds a page scrollbar and, above and below the window, arrows
				// with wide touch margins.
				GameView.AddTouch(g, 13, 226, 29, 6, 195, 917504, TouchOption.Create(pagesNum_, 1, 917504).Flag(2));
				apdat_.resCom_.DrawSeb(g, winW_ / 2, -1, 49, loopCounter_, 0);
				apdat_.resCom_.DrawSeb(g, winW_ / 2, winH_ + 1, 49, loopCounter_, 1);
				GameView.AddTouch(g, 6, winW_ / 2 - 14, -11, 28, 11, 65553, TouchOption.Create(2).Margin(120, 120, 120, 10));
				GameView.AddTouch(g, 6, winW_ / 2 - 14, winH_ + 1, 28, 11, 65555, TouchOption.Create(2).Margin(120, 120, 10, 120));
			}
			if (showQuality)
			{
				// The tenant button appears only for a rented building that is not yet wanted and
				// is not under construction.
				if (building_ != null && building_.IsRent() && !building_.IsWanted())
				{
					if (!building_.IsConstructing())
					{
						DrawTenantWantedButton(g, 0, 241);
					}
				}
			}
		}
		
		/// <summary>
		/// The factory sets chara_ and mode_; mode 1 adds the target-change button and lets the
		/// fire key close with result 0.
		/// </summary>
		public static SubForm CreateCustomerInfo(Character chara, int mode)
		{
			return new SubForm(19) { chara_ = chara, mode_ = mode };
		}

		void InitCustomerInfo()
		{
			// Six label/value pairs, which DrawCustomerInfo lays out two per row.
			textTable_ = new string[][]{
				new string[] { "好み", main.AppData.AttributeStrs[chara_.attribute_] },
				new string[] { "所持金", YEN(chara_.GetMoney()) },
				new string[] { "EXP", chara_.exp_  + "/" + chara_.GetLevelExp() },
				new string[] { "体力", string.Empty + chara_.GetHp() },
				new string[] { "財産", "<pic=money>" + YEN("万", chara_.GetProperty()) },
				new string[] { "満足基準", string.Empty + chara_.GetSatisfactionToExp() },
			};

			CharaEventData ced = apdat_.charaEventData_[chara_.charaEvent_];
			java.util.Vector<string[]> v = new java.util.Vector<string[]>();
			for (int i = 0; i < ced.script_.Length; i++)
			{
				// Empty script entries are skipped, so rows exist only for events with text. A row
				// is marked achieved once the character's level reaches the value in EVENT_LEVELS
				// at the same index.
				if (ced.script_[i].Length == 0) continue;
				int level = CharaEventData.EVENT_LEVELS[i];
				v.Add(new string[] { (chara_.level_ >= level ? "達成" : string.Empty), LT("", level), ced.GetEventText(i) });
			}
			textTable2_ = v.ToArray();

			// The scroll list covers every event row, each 206 by 9 pixels, and DrawCustomerPlan
			// draws them.
			scrollList_ = new ext.util.ScrollList(1, 7, textTable2_.Length, textTable2_.Length, 9, 5, 131072, 27, true)
					.SetElementSize(206, 9);
			ScrollListElementRender = DrawCustomerPlan;

		}

		bool UpdateCustomerInfo()
		{
			SubForm dialog = dialog_;
			if (dialog != null)
			{
				dialog_ = null;	//b何も決定できなくする
				switch (dialog.dialogId_)
				{
					case DLGID_CHARA_LEVEL_UNLOCK:
						// Only result 0 from the level-unlock dialog unlocks this character's
						// level.
						if (dialog.result_ == 0)
						{
							UnlockCharaLevel(chara_.id_, true, null);
						}
						break;
				}
			}
			scrollList_.Update(true);
			// Key 33554432 closes with result 0, but only in mode 1; key 67108864 opens the
			// level-unlock dialog; soft label 3 closes with result 1.
			if (canvas_.CheckKeyPulse(33554432))
			{
				if (mode_ == 1)
				{
					return Pop(0);
				}
			}
			else if (canvas_.CheckKeyPulse(67108864))
			{
				dialog_ = MakeCharaLevelUnlockDialog(chara_.id_);
				return Push(dialog_);
			}
			if (apdat_.IsPushSoftLabel(3))
			{
				return Pop(1);
			}
			return true;
		}

		void DrawCustomerInfo(Graphics g)
		{
			DrawWindow(g, "お客さん情報", 1);
			int x, y;
			x = 52;
			y = 31;
			g.SetColor(main.AppData.DEF_COLOR_BLACK);
			// LF layout strings apply only outside Japanese.
			g.DrawString(LF("9, +5, +2"), chara_.name_, x, y, 2);

			x = (Jp() ? 139 : 129);
			y = 31;
			apdat_.resCom_.DrawSeb(g, x, y, 58, chara_.generation_);
			int up = 14;
			string prefix = Character.GENERATION_STRS[chara_.generation_];
			// Generation 3 is drawn with its raw label at a 14-pixel offset; the other generations
			// are translated through LT and shifted 24 pixels.
			if (chara_.generation_ != 3)
			{
				up = 24;
				prefix = LT("", prefix);
			}
			g.DrawString(LF("9, -1, +2"), prefix, x + up, y);

			g.PushFont(10);
			x = 45;
			y = 47;
			int bwidth = 181;
			int bheight = 54;
			Lib.FillBox(g, x, y, bwidth, bheight, new int[] { Lib.GetColorOfRGB(255, 255, 255), Lib.GetColorOfRGB(211, 211, 211) });
			for (int i = 0; i < textTable_.Length; i++)
			{
				// Two columns 88 pixels apart, with rows 14 pixels apart; for example, entry 3 is
				// column 1, row 1. Even entries use anchor 2 at +50, odd entries anchor 4 at +81.
				int tx = x + 5 + (i % 2) * 88;
				int ty = y + 9 + (i / 2) * 14;
				string[] ss = textTable_[i];
				g.SetColor(0, 60, 255);
				g.DrawString(ss[0], tx, ty);
				int shift = (Jp() && i == 0) ? 0 : 3;
				g.SetColor(main.AppData.DEF_COLOR_BLACK);
				g.DrawString(ss[1], (i % 2 == 0 ? tx + shift + 50 : tx + shift + 81), ty, (i % 2 == 0 ? 2 : 4));

				if (i == 0) DrawAttributeIcon(g, chara_.attribute_, tx + 23, ty - 3);
				else if (i == 1) apdat_.resCom_.DrawSeb(g, tx - 14, ty - 1, 122, 0);
				else if (i == 3) apdat_.resCom_.DrawSeb(g, tx - 15, ty - 1, 122, 1);
				else if (i == 5) apdat_.resCom_.DrawSeb(g, tx - 14, ty - 1, 50, 0, 0);
			}

			x = 6;
			y = 47;
			DrawCustomerBox(g, x, y, chara_, 0);


			x = 6;
			y = 103;
			bwidth = 220;
			bheight = 120;
			Lib.FillBox(g, x, y, bwidth, bheight, new int[] { Lib.GetColorOfRGB(171, 171, 171), Lib.GetColorOfRGB(255, 255, 255) });
			int tx2 = x + 2;
			int ty2 = y + 2;
			Lib.FillBox(g, tx2, ty2, 216, 16, new int[] { Lib.GetColorOfRGB(131, 165, 185), Lib.GetColorOfRGB(191, 231, 255) });
			g.SetColor(main.AppData.DEF_COLOR_BLACK);
			g.DrawString(LT("<0>の予定", chara_.name_), (tx2 + 108), ty2 + 8, 34);
			DrawScrollList(g, (x + 4), (y + 21));

			x = winW_ / 2;
			y = 230;
			g.SetColor(main.AppData.DEF_COLOR_BLACK);
			g.DrawString2(LF(", , -5"), chara_.text_, x, y, 2);
			g.PopFont();

			bool showTargetButton = mode_ == 1;
			bool showLevelUnlockButton = chara_.IsLevelLocked();
			if (showTargetButton)
			{
				// When both buttons show, they sit side by side at x 10 and 123; a single button
				// is placed at 67.
				int yy = (showLevelUnlockButton ? 123 : 67);
				DrawButton(g, "ターゲット変更", yy, 241, 103, 5, 65561, TouchOption.Create().Margin(10, 10, 10, 10));
			}
			if (showLevelUnlockButton)
			{
				int xx = (showTargetButton ? 10 : 67);
				DrawButton(g, "レベル上限アップ", xx, 241, 103, 5, 65562, TouchOption.Create().Margin(10, 10, 10, 10));
			}

		}

		public static SubForm CreateCustomerList(int mode)
		{
			return new SubForm(20) { mode_ = mode };
		}

		void InitCustomerList()
		{
			pagesNum_ = 4;
			// Only characters with state 1 and type 1 are listed. aryList_ splits them into four
			// pages by generation 0-3, so a character of any other generation appears on no page.
			ary2_ = apdat_.characters_.Where(c => c.state_ == 1 && c.type_ == 1).ToVector();
			aryList_ = new java.util.Vector[pagesNum_];
			for (int i = 0; i < aryList_.Length; i++)
			{
				aryList_[i] = new java.util.Vector();
				foreach (Character chara in ary2_)
				{
					if (chara.generation_ == i)
					{
						aryList_[i].Add(chara);
					}
				}
			}
			// value1_ counts all listed characters and value2_ is the first map's customer total;
			// both are printed at the foot of the list.
			value1_ = ary2_.Size();          //b発見した数

			game.Map map = apdat_.maps_[0];
			value2_ = map.TotalCustomers();       //b滞在客の数

			ary1_ = apdat_.MakeLevelUnlockableCharacters(Lib.VectorToArray<Character>(ary2_));	//b上限突破可能なキャラクター

			// The scroll list is sized for the current page: two columns, three visible rows, and
			// cells of 109 by 56 pixels.
			int num = aryList_[page_].Size();
			scrollList_ = new ext.util.ScrollList(2, 3, num, num, 56, 0, 131072, 0, true).SetElementSize(109, 56)
					.SetScrollBarOffset(2);
			ScrollListElementRender = DrawCustomerListBoxRender;
			// On opening, mode 0 and mode 1 each fire their own event; mode 2 fires none.
			if (mode_ == 0)
			{//b客一覧
				apdat_.ExecEvent(70, null, string.Empty, -1);
			}
			else if (mode_ == 1)
			{
				apdat_.ExecEvent(65, null, string.Empty, -1);
			}
		}

		bool UpdateCustomerList()
		{
			SubForm dialog = dialog_;
			if (dialog != null)
			{
				dialog_ = null;	//b何も決定できなくする
				switch (dialog.dialogId_)
				{
					case DLGID_CHARA_LEVEL_UNLOCK:
						if (dialog.result_ == 0)
						{
							// select_ indexes the current page's vector, so the highlighted
							// character is the one unlocked.
							Character chara = (aryList_[page_].ElementAt(select_) as Character);
							UnlockCharaLevel(chara.id_, true, () =>
								{//b再取得
									// After the unlock, the batch-unlockable list is rebuilt from
									// ary2_ so that the batch button reflects the change.
									ary1_ = apdat_.MakeLevelUnlockableCharacters(Lib.VectorToArray<Character>(ary2_));
								});
						}
						break;
				}
			}
			// The counter wraps to 0 when it reaches int.MaxValue, so it never overflows.
			frame_ = (frame_ + 1) % int.MaxValue;
			apdat_.resCom_.seb[65].Frame();
			int locus = scrollList_.Update(true);
			bool setList = false;
			// The scroll list's return bits turn the page, and pages wrap; for example, stepping
			// back from page 0 gives (0-1+4)%4 = 3.
			if (BitUtil.Check(locus, 262144))
			{
				page_ = (page_ + 1) % pagesNum_;
				setList = true;
			}
			else if (BitUtil.Check(locus, 65536))
			{
				page_ = (page_ - 1 + pagesNum_) % pagesNum_;
				setList = true;
			}
			if (setList)
			{
				// After a page change, the list is resized to the new page's count and scrolled
				// back to the top.
				scrollList_.SetElementsNum(aryList_[page_].Size());
				scrollList_.SetElementsMaxNum(aryList_[page_].Size());
				scrollList_.ResetScroll();
			}
			if (canvas_.CheckKeyPulse(MyKey.FIRE))
			{
				// An empty page ignores the key, because ElementAt(select_) would have nothing to
				// return.
				if (aryList_[page_].IsEmpty()) return true;
				Character chara = (aryList_[page_].ElementAt(select_) as Character);
				// Mode 0 opens the details and clears the new flag. Mode 1 returns the picked id
				// unless that character is already a target. Mode 2 levels the character up,
				// unless it is at maximum level or locked.
				if (mode_ == 0)
				{//b客一覧
					chara.new_ = false;
					return Push(CreateCustomerInfo(chara, 0));
				}
				else if (mode_ == 1)
				{//b客を一人変える
					if (apdat_.IsTargetCustomer(chara.id_)) return true;
					return Pop(chara.id_);
				}
				else if (mode_ == 2)
				{//bレベルアップ
					if (chara.IsMaxLevel()) return Push("最大レベルに達しています");
					if (chara.IsLevelLocked())
					{
						dialog_ = MakeCharaLevelUnlockDialog(chara.id_);
						return Push(dialog_);
					}
					chara.LevelUp(false, false);
					// The level-up message is pushed before this form pops with the character's
					// id.
					Push(CreateMessageBox(LT("お客さんがレベルアップ\n<0>がLv<1>になりました！", chara.name_ + "\t" + chara.level_)));
					return Pop(chara.id_);
				}
			}
			else if (canvas_.CheckKeyPulse(33554432))
			{
				if (aryList_[page_].IsEmpty()) return true;
				Character chara = (aryList_[page_].ElementAt(select_) as Character);
				dialog_ = MakeCharaLevelUnlockDialog(chara.id_);
				return Push(dialog_);
			}
			else if (canvas_.CheckKeyPulse(67108864))	//b一括解除可能
			{
				if (ary1_.IsEmpty()) return true;
				// The total cost is the sum of GetLevelUnlockCost over each character's current
				// level; for example, characters at levels 10 and 20 cost cost(10) + cost(20).
				int p2 = ary1_.Select(c => (c as Character).level_).Sum(Character.GetLevelUnlockCost);
				return Push(MakeDialog(LT("<0>人の上限をUPします。\n費用 <pic=lamp><1>", ary1_.Size() + "\t" + p2), "了解", 0, "メッセージ"), result =>
					{
						if (result == 0)
						{
							// On result 0, every listed character is unlocked without individual
							// prompts. The list is then emptied, so the batch button is drawn with
							// its flag false, and event form 18 is pushed.
							ary1_.Select(c => (c as Character).id_).ForEach(id =>
								{
									UnlockCharaLevel(id, false, null);
								});
							ary1_.RemoveAllElements();
							Push(MakeEvent(18, string.Empty, null, false));
						}
					});
			}
			else if (apdat_.IsPushSoftLabel(3))
			{
				// Closing pops with the current result_ in mode 0 and with -1 in modes 1 and 2.
				if (mode_ == 0)
				{//b客一覧
					return Pop();
				}
				else if (mode_ == 1)
				{
					return Pop(-1);
				}
				else if (mode_ == 2)
				{
					return Pop(-1);
				}
			}
			return true;
		}

		void DrawCustomerList(Graphics g)
		{
			int x, y;
			DrawWindow(g, LT("客一覧") + " " + (page_ + 1) + "/" + pagesNum_, 0);
			x = winW_ / 2;
			y = 32;
			apdat_.resCom_.DrawSeb(g, x - 66, y, 58, page_);
			g.SetColor(main.AppData.DEF_COLOR_BLACK);
			string prefix = Character.GENERATION_STRS[page_];
			// Generation 3 keeps its raw label here as well, matching DrawCustomerInfo.
			if (page_ != 3) prefix = LT("", prefix);
			g.DrawString(prefix, x, y, 2);

			if (pagesNum_ > 1)
			{
				DrawArrowLR(g, y + 6 , 148, 18, 16, 16, 18, 0);
			}

			// An empty page shows a notice instead of the list.
			if (aryList_[page_].IsEmpty())
			{
				DrawAssistFukidashi(g, "まだ発見されていません…", 40, 113, 164, 24, 34, 0);
			}
			else
			{
				x = 6;
				y = 49;
				DrawScrollList(g, x, y);
			}
			g.SetColor(main.AppData.DEF_COLOR_BLACK);
			x = 47;
			y = 222;
			g.DrawString(LF(", -10"), "発見", x, y);
			g.DrawString(LF(", +5"), LT("", value1_), (x + 55), y, 4);
			x = 119;
			g.DrawString(LF(", +10"), "滞在中", x, y);
			g.DrawString(LT("", value2_), (x + 67), y, 4);
			DrawCharaLevelPackageUnlockButton(g, 71, 241, !ary1_.IsEmpty());
		}

		public static SubForm CreateMapSelect(bool save, bool firstGame)
		{
			// bool1_ carries the save flag and bool2_ the first-game flag.
			return new SubForm(21) { bool1_ = save, bool2_ = firstGame };
		}

		void InitMapSelect()
		{
			// One page per entry in mapList_.
			pagesNum_ = apdat_.mapList_.Length;
			ary1_ = new java.util.Vector();
			foreach(MapData mapData in apdat_.mapList_)
			{
				// An empty station name is filled from the map's default.
				if (apdat_.GetStationName(mapData.id_).Equals(string.Empty))
				{
					apdat_.SetStationName(mapData.id_, mapData.stationName_);
				}
				int[] sint = apdat_.GetSysGame(mapData.id_).ints;
				// Slot 11 of the map's system ints holds a population value. Zero is seeded from
				// the map data; for the current map with a loaded save, it is refreshed from
				// save_.ints[18].
				if (sint[11] == 0)
				{
					sint[11] = mapData.population_;
				}
				else
				{
					if (apdat_.save_ != null && mapData.id_ == apdat_.map_.GetMapData().id_) sint[11] = apdat_.save_.ints[15 + 3];
				}
				int times;
				// times is -1 when no save exists for the map, and otherwise the stored ints[2]
				// plus one. It selects the candidate map texts, and one is picked at random for
				// each map.
				if (!apdat_.SaveDataExists(mapData.id_))
				{
					times = -1;
				}
				else
				{
					Property cprop = apdat_.GetSysGame(mapData.id_);
					times = cprop.ints[2] + 1;
				}
				java.util.Vector<MapTextData> v = apdat_.MakeMapTextVector(mapData.mapTexts_, times);
				ary1_.Add(Lib.RandomElement<MapTextData>(v));
			}
			textLay_ = new TextLayout();
			// Japanese uses a 220-pixel text width and speed 1000; other languages use
			// DialogBoxWidth and 1500.
			textLay_.SetSize((Jp() ? (220) : DialogBoxWidth), 29);
			textLay_.SetFontSize(10);
			textLay_.SetAnchor(34);
			textLay_.SetColor(main.AppData.ColorBlack);
			textLay_.SetLineSpace(3);
			textLay_.SetSpeed((Jp() ? 1000 : 1500));
			// The first map's chosen text is shown initially.
			textLay_.SetText(((MapTextData)ary1_.FirstElement()).text_);
			value1_ = 0;
		}
	}
}
