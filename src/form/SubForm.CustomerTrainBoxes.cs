/*
 * Builds the rows that the building-info and item-parameter boxes draw, and draws the customer,
 * train-set and car-parameter boxes of SubForm's list dialogs. The Update methods rebuild ary1_,
 * ary2_ and ary3_ as fresh Vectors of string arrays, and the matching Draw methods read those rows
 * back by index, so an Update call must come before the draw that reads its array. Train-set boxes
 * sum car speed, capacity and affinities in DrawTrainParams and hand the totals to
 * DrawCarSetParams. Level unlocking pairs MakeCharaLevelUnlockDialog's confirmation with
 * UnlockCharaLevel, which pays and then unlocks. Many boxes animate off loopCounter_, toggling
 * every 10, 20 or 40 ticks.
 */
using UnityEngine;
using bririlin.unity.surface;
using bririlin.unity.ui;
using ext.util;
using data;
using game;
using surface;
using main;
using message;
using java.lang;
using java.util;
using Graphics = bririlin.unity.ui.Graphics;
namespace form {
	public partial class SubForm : MyFormBase ,JRunnable{

		/// <summary>
		/// Rebuilds ary1_ as four-string rows (mark, source, parameter name, signed value) for
		/// DrawBuildInfoListBox. ary1_ is replaced before the null check, so with no building_ the
		/// list is empty rather than stale. Rows are appended in a fixed order: affinities,
		/// neighbouring chip boosts, the two flag penalties, season bonus, trader bonuses, then the
		/// map attribute.
		/// </summary>
		private void UpdateBuildInfoCombinationStrs() {
			ary1_ = new Vector();
			if(building_ == null) return;

			foreach(int[] affinity in building_.affinityList_) {
				int affinityIndex = affinity[0];
				int category = affinity[1];
				data.AffinityData affinityData = apdat_.affinityData_[affinityIndex];
				// Affinities of effect type 5, like parameter index 5 in the loops below, are
				// listed only for rented buildings; the same IsRent test gates them throughout.
				if(affinityData.effectType_ == 5 && !building_.IsRent()) continue;
				ary1_.Add(new string[]{AffinityData.GetMark(affinityData), AffinityData.GetModelName(affinityData), AffinityData.GetEffect(affinityData), AffinityData.GetValueStr(affinityData, category)});
			}

			foreach(int chipId in building_.aroundParamUpChips_) {
				data.ChipModel model = apdat_.chipModels_[chipId];
				// Each chip adds one row per parameter with a positive increase; aroundParams_ of
				// {10,0,0,0,0,5} on a non-rented building gives a single "+10%" row for parameter
				// 0, because index 5 is skipped.
				for(int p = 0; p < 6; p++) {
					if(p == 5 && !building_.IsRent()) continue;
					int paramInc = model.aroundParams_[p];
					if(paramInc <= 0) continue;
					ary1_.Add(new string[]{"○", model.name_, ChipModel.PARAM_NAMES[p], "+" + paramInc + "%"});
				}
			}

			// A fixed -30% row per parameter, skipping 3 and 4, so four rows when rented (0, 1, 2,
			// 5) and three otherwise.
			if(building_.Check(1)) {
				for(int p = 0; p < 6; p++) {
					if(p == 3 || p == 4) continue;
					if(p == 5 && !building_.IsRent()) continue;
					ary1_.Add(new string[]{"×", "通りづらい", ChipModel.PARAM_NAMES[p], "-" + 30 + "%"});
				}
			}

			// Same -30% penalty but skipping parameters 1 and 4; the label depends on whether the
			// model's goodLocation_ is 0.
			if(building_.Check(2)) {
				for(int p = 0; p < 6; p++) {
					if(p == 1 || p == 4) continue;
					if(p == 5 && !building_.IsRent()) continue;
					ary1_.Add(new string[]{"×", building_.model_.goodLocation_ == 0 ? "ホーム相性" : "フロア相性", ChipModel.PARAM_NAMES[p], "-" + 30 + "%"});
				}
			}

			// The season bonus is read twice, applies only to the quality parameter, and is shown
			// with no percent sign, unlike the chip rows.
			if(building_.GetSeasonBonus() > 0) {
				ary1_.Add(new string[]{"○", "季節ボーナス", ChipModel.PARAM_NAMES[PARAM_QUALITY], "+" + building_.GetSeasonBonus()});
			}
			
			// Zero trader values are skipped; each other value is formatted through its
			// parameter's own PARAM_RATE_FORMATS entry, so rates and flat amounts can differ in
			// shape.
			for(int p = 0; p < 6; p++) {
				int traderParamInc = building_.GetTradersParam(p);
				if(traderParamInc == 0) continue;
				ary1_.Add(new string[]{"○", "業者ボーナス", ChipModel.PARAM_NAMES[p], "+" + LT(ChipModel.PARAM_RATE_FORMATS[p], traderParamInc)});
			}

			int BuildingAttributes = building_.GetMapAttributeValue();
			if(BuildingAttributes > 0) {
				// Map name and the attribute's label are passed joined by a tab, matching the two
				// placeholders in the template; the first and third columns stay empty.
				ary1_.Add(new string[]{"", LT("<0>の<1>値", apdat_.map_.GetMapData().name_ + "\t" + AppData.AttributeStrs[building_.model_.attribute_]), "", "+" + BuildingAttributes});
			}
		}

		/// <summary>
		/// Rebuilds ary2_ as label/value pairs of equipment bonuses. Stock, charge and rent rows
		/// appear only when the building also has a positive stock maximum, charge or rent, so
		/// bonuses with nothing to act on are hidden.
		/// </summary>
		private void UpdateBuildInfoEquipmentParamStrs() {
			ary2_ = new Vector();

			if(building_ == null) return;

			int paramEquipmentQuality = building_.GetEquipmentParam(PARAM_QUALITY);
			int paramEquipmentStock = building_.GetEquipmentParam(PARAM_STOCK);
			int paramEquipmentCharge = building_.GetEquipmentParam(PARAM_CHARGE);
			int paramEquipmentRent = building_.GetEquipmentParam(PARAM_RENT);
			if(paramEquipmentQuality > 0) ary2_.Add(new string[]{"品質", LT("+<0>%", paramEquipmentQuality)});
			if(paramEquipmentStock > 0 && building_.GetStockMax() > 0) ary2_.Add(new string[]{"在庫", LT("+<0>", paramEquipmentStock)});
			if(paramEquipmentCharge > 0 && building_.GetCharge() > 0) ary2_.Add(new string[]{"利用", LT("+<0>%", paramEquipmentCharge)});
			if(paramEquipmentRent > 0 && building_.GetRent() > 0) ary2_.Add(new string[]{"賃料", LT("+<0>%", paramEquipmentRent)});
		}

		/// <summary>
		/// Rebuilds ary3_ for DrawItemParamBox from the item's own four rates; building_ serves
		/// only as a presence check, and item is read after it, so a null item returns quietly when
		/// building_ is null.
		/// </summary>
		private void UpdateItemParamStrs(data.ItemData item) {
			ary3_ = new Vector();

			if(building_ == null) return;

			int paramQuality = item.paramQualityRate_;
			int paramStock = item.paramStock_;
			int paramCharge = item.paramChargeRate_;
			int paramRent = item.paramRentRate_;
			if(paramQuality > 0) ary3_.Add(new string[]{ChipModel.PARAM_NAMES[PARAM_QUALITY], LT("+<0>%", paramQuality)});
			if(paramStock > 0) ary3_.Add(new string[]{ChipModel.PARAM_NAMES[PARAM_STOCK], LT("+<0>", paramStock)});
			if(paramCharge > 0) ary3_.Add(new string[]{ChipModel.PARAM_NAMES[PARAM_CHARGE], LT("+<0>%", paramCharge)});
			if(paramRent > 0) ary3_.Add(new string[]{ChipModel.PARAM_NAMES[PARAM_RENT], LT("+<0>%", paramRent)});
		}

		/// <summary>
		/// Stars sit 11 px plus padding apart, frame 0 for the first rank entries and frame 1 for
		/// the rest; rank 2 of max 5 gives two filled and three empty stars at x, x+11 up to x+44.
		/// </summary>
		private void DrawRankStars(Graphics g, int x, int y, int rank, int max, int padding = 0) {
			for(int i = 0; i < max; i++) {
				apdat_.resCom_.DrawSeb(g, x+i*(11+padding), y, Res.SEB_GALLERY_ITEM_RANK, (i<rank ? 0 : 1));
			}
		}

		/// <summary>
		/// index must lie within ary1_ as last built by UpdateBuildInfoCombinationStrs; the value
		/// column is right-aligned at x+188.
		/// </summary>
		private void DrawBuildInfoListBox(Graphics g, int index, int x, int y) {
			string[] strs = ((string[])ary1_.ElementAt(index));
			g.SetColor(100, 100, 100);
			g.DrawString(strs[0], x, y);
			g.DrawString(strs[1], x+16, y);
			g.SetColor(24, 80, 243);
			g.DrawString(strs[2], x+112, y);
			g.SetColor(100, 100, 100);
			g.DrawString(strs[3], x+188, y, RIGHT|VCENTER);
		}

		/// <summary>
		/// Reads ary3_, so UpdateItemParamStrs must run for the same item first.
		/// </summary>
		private void DrawItemParamBox(Graphics g, data.ItemData item, int x, int y) {
			Lib.FillBox(g, x, y, 221, 52, new int[]{AppData.ColorWhite, Color(0, 0, 0, 192)});
			DrawItemIcon(g, item, x+3, y+11, false, false, false, true);
			g.PushFont(10);
			g.SetColor(AppData.ColorWhite);
			g.DrawString(item.name_, x+37, y+26, 32);
			for(int i = 0, size = ary3_.Size(); i < size; i++) {
				string[] strs = (string[])ary3_.ElementAt(i);
				string l = strs[0];
				string r = strs[1];
				// Rows are 14 px apart and centred on y+26: the first sits at y+26-(size-1)*7, so
				// three rows land at y+12, y+26 and y+40.
				int dx = x+109, dy = y+26-(size-1)*7+i*14;
				g.DrawString(l, dx, dy, 32);
				g.DrawString(r, dx+60, dy, 36);
			}
			g.PopFont();

			DrawCancelButton(g, x+194, y+16, CLOSE_DIALOG);
		}

		/// <summary>
		/// The Touch.EXEC area matches the 94x24 button base and is registered under Keys.CENTER.
		/// </summary>
		private void DrawTenantWantedButton(Graphics g, int x, int y) {
			DrawButtonBase(g, x, y, 94);
			apdat_.resCom_.DrawSeb(g, x+3, y+5, Res.SEB_COST_SMALL);
			apdat_.DrawNumImage(g, 50, 52, x+18, y+7, 1, false, 100);
			g.PushFont(10);
			g.SetColor(AppData.ColorBlack);
			g.DrawString("ﾃﾅﾝﾄ再募集", x+39, y+12, 32);
			g.PopFont();
			GameView.AddButton(g, Touch.EXEC, x, y, 94, 24, 3, 147, 0, 0, Keys.CENTER, null);
		}

		/// <summary>
		/// A null chara draws only a grey empty box; otherwise the level, lock overlay and touch
		/// area, figure, badges, footer and season mark are layered in that order.
		/// </summary>
		private void DrawCustomerBox(Graphics g, int x, int y, Character chara, int index = 0) {
			if(chara == null) {
				Lib.FillBox(g, x, y, CHARACTER_BOX_WIDTH, CHARACTER_BOX_HEIGHT, new int[]{
					Lib.GetColorOfRGB(109, 116, 103),
					Lib.GetColorOfRGB(84, 93, 82),
				});
			} else {
				Lib.FillBox(g, x, y, CHARACTER_BOX_WIDTH, CHARACTER_BOX_HEIGHT, new int[]{
					Lib.GetColorOfRGB(211, 249, 253),
					Lib.GetColorOfRGB(74, 174, 255),
				});
				g.SetColor(AppData.DEF_COLOR_WHITE);
				g.PushFont(10);
				// At max level the label alternates every 40 ticks of loopCounter_ between a rank
				// icon and the numeric level.
				if(chara.IsMaxLevel()) {
					if(loopCounter_ / 40 % 2 == 0) {
						g.DrawString(LT("Lv"), x + 3, y + 5);
						apdat_.resCom_.DrawSeb(g, x + 15, y + 5, Res.SEB_BUILDING_RANK);
					} else {
						g.DrawString(LT("Lv") + " " + chara.level_, x + 20, y + 5, Graphics.RIGHT);
					}
				} else {
					g.DrawString(LT("Lv") + " " + chara.level_, x + 20, y + 5, Graphics.RIGHT);
				}
				g.PopFont();
				if(chara.IsLevelLocked()) {
					apdat_.resCom_.DrawSeb(g, x+1, y+1, 62);
					apdat_.resCom_.DrawSeb(g, x+10, y+3+loopCounter_/10%2, 135);
					// The unlock touch area is clipped to the scroll list's visible band, from
					// 49 to 49 + GetAreaHeight(). A box 10 px above the
					// top gets a touch area 10 px shorter, starting at 49.
					int releasedX = x, releasedY = y, releasedWidth = CHARACTER_BOX_WIDTH, releasedHeight = CHARACTER_BOX_HEIGHT;
					if(releasedY < 49) {
						releasedY = 49;
						releasedHeight = AppData.Clamp(CHARACTER_BOX_HEIGHT - (49 - y), 0, CHARACTER_BOX_HEIGHT);
					} else if(releasedY > 49+scrollList_.GetAreaHeight() - releasedHeight) {
						releasedY = AppData.Clamp(releasedY, 49, 49 + scrollList_.GetAreaHeight());
						releasedHeight = AppData.Clamp(49 + scrollList_.GetAreaHeight() - releasedY, 0, CHARACTER_BOX_HEIGHT);
					}
					// A zero height registers no touch; the touch value combines 131072 by OR with
					// index.
					if(releasedHeight > 0) GameView.AddTouch(g, Touch.UNLOCK_CHARA_LEVEL, releasedX, releasedY, releasedWidth, releasedHeight, 131072 | index, TouchOption.Create(8).Keys(33554432).Margin(0, 0, 0, 0));
				}
				apdat_.DrawHuman(g, x+20, y+30, 5, loopCounter_, chara, 100, -1);
				if(chara.isResidents_) apdat_.resCom_.DrawSeb(g, x+1, y+31, Res.SEB_RESIDENT);
				if(chara.IsRecruit()) apdat_.resCom_.DrawSeb(g, x+1, y+20, Res.SEB_CL_RECRUIT);
				DrawCustomerBoxFooter(g, x, y, chara);
				// In-season characters get the season image; others show the season name as text
				// instead.
				if(apdat_.IsSeason(chara.season_)) apdat_.resCom_.DrawSeb(g, (float)(x+(Jp() ? 26 : 25)), (float)(y+20), Res.SEB_CL_SEASON, chara.season_);
				else {
					g.SetColor(AppData.ColorWhite);
					g.DrawString(AppData.SEASON_STRS[chara.season_], (x+40)-3, y+90-25, RIGHT|VCENTER);
				}
				if(chara.new_) apdat_.resCom_.DrawSeb(g, x+1, y+30, Res.SEB_NEW_MARK);
			}
		}

		/// <summary>
		/// The gender icon is drawn only in the two character-selection dialog types.
		/// </summary>
		private void DrawCustomerBoxFooter(Graphics g, int x, int y, Character chara) {
			if(type_ == TYPE_PRODUCTION_DIALOG_SELECT_CHARACTER || type_ == TYPE_PUB_VALUE_SELECT_CHARACTER) apdat_.resCom_.DrawSeb(g, (float)(x+2), (float)(y+30), Res.SEB_GEN_MALE, chara.gender_);
		}

		/// <summary>
		/// A non-empty first column marks a penalty row: it is drawn in red and the other columns
		/// under subtractive blending at 128, which is reset afterwards so later drawing is not
		/// affected.
		/// </summary>
		private void DrawCustomerPlan(Graphics g, int index, int x, int y) {
			string[] colStrs = textTable2_[index];
			bool penalty = colStrs[0].Length > 0;
			if(penalty) {
				g.SetColor(AppData.ColorRed);
				g.DrawString(colStrs[0], x, y);
				g.SetRenderMode(BLEND_SUBTRACT, 128);
			}
			g.SetColor(0, 60, 255);
			g.DrawString(LF(", +27"), colStrs[1], x+34, y);
			g.SetColor(AppData.ColorBlack);
			g.DrawString(LF(", +7"), colStrs[2], x+80, y);
			if(penalty) {
				g.SetRenderMode();
			}
		}

		/// <summary>
		/// index selects from the current page's list, aryList_[page_].
		/// </summary>
		private void DrawCustomerListBoxRender(Graphics g, int index, int x, int y) {
			Character chara = (Character)(aryList_[page_].ElementAt(index));
			DrawCustomerListBox(g, index, x, y, chara);
		}

		/// <summary>
		/// Draws the detail panel to the right of the customer box, then the box itself at x, then
		/// divider lines and overlays.
		/// </summary>
		private void DrawCustomerListBox(Graphics g, int index, int x, int y, Character chara) {
			g.PushFont(10);
			int cx, cy;
			int width = COL_WIDTH, height = ROW_HEIGHT;
			cx = x+39;
			cy = y;
			Lib.FillBox(g, cx, cy, width, height, new int[]{
				Lib.GetColorOfRGB(255, 255, 255),
				Lib.GetColorOfRGB(211, 211, 211)
			});
			if(chara != null) {
				// In the production selection dialog the name, preference and EXP view stays
				// fixed; elsewhere it alternates every 40 ticks with the target month, yearly
				// count and generation view.
				if(type_ == TYPE_PRODUCTION_DIALOG_SELECT_CHARACTER || loopCounter_ / 40 % 2 == 0) {
					if(En()) g.PushFont(9);
					g.SetColor(AppData.DEF_COLOR_BLACK);
					g.DrawString(chara.name_, cx+width/2, cy+4, CENTER);
					if(En()) g.PopFont();

					g.SetColor(15, 124, 245);
					g.DrawString("好み", cx+3, cy+23);
					DrawAttributeIcon(g, chara.attribute_, cx+31, cy+19);
					apdat_.DrawNumImage(g, 2, 52, cx+49, cy+22, 1, false, 100);
					g.SetColor(15, 124, 245);
					g.DrawString("EXP", cx+3, cy+39);
					g.SetColor(AppData.ColorBlack);
					g.DrawString(chara.exp_ + "/" + chara.GetLevelExp(), cx+44, cy+39, Graphics.RIGHT);
				
				} else {
					int targetNumber = apdat_.GetTargetCustomerMonth(chara.id_);
					g.SetColor(AppData.ColorBlack);
					// The stored month is zero-based, so a value of 0 is shown as month 1.
					g.DrawString(LT("設定<0>ヶ月目", (targetNumber+1)), cx+3, cy+4);
					g.SetColor(15, 124, 245);
					g.DrawString("降車", cx+3, cy+23);
					g.DrawString("/年", cx+36, cy+23, RIGHT|VCENTER);
					g.SetColor(AppData.ColorBlack);
					g.DrawString(LF(", -6"), Comma(chara.getDownNumYearly_), cx+52, cy+23, RIGHT|VCENTER);
					apdat_.resCom_.DrawSeb(g, (float)(cx+2), (float)(cy+37), Res.SEB_CL_GENERATION, chara.generation_);
					// The generation 3 label is shifted left, by 15 px in Japanese and 22 px
					// otherwise.
					int genCompX = chara.generation_ == 3 ? (Jp() ? -15 : -22) : 0;
					g.SetColor(AppData.DEF_COLOR_BLACK);
					g.DrawString(Character.GENERATION_STRS[chara.generation_], cx+24+genCompX, cy+40);
				}
			}
			cx = x;
			DrawCustomerBox(g, cx, cy, chara, index);
			if(chara == null) {
				Lib.FillAlpha(g, Lib.BLACK, x, y+18, 107, 16);
				g.SetColor(AppData.ColorWhite);
				g.DrawString("未設定", x+60, y+18+8, CENTER | TOP);
			}
			g.SetColor(103, 103, 103);
			g.DrawLine(x, y+96, x+108, y+96, 1.0f);
			g.DrawLine(x+107, y+1, x+107, y+95, 1.0f);
			g.SetColor(233, 233, 233);
			g.DrawLine(x, y+56, x+108, y+56, 1.0f);
			g.PopFont();
			// In mode 1 of the production dialog, customers already targeted are dimmed and
			// labelled over the whole box.
			if(type_ == TYPE_PRODUCTION_DIALOG_SELECT_CHARACTER && mode_ == 1 && chara != null && apdat_.IsTargetCustomer(chara.id_)) {
				Lib.FillAlpha(g, Lib.BLACK, x, y, 107, 95);
				g.SetColor(AppData.ColorWhite);
				g.DrawStringBold("選択済み", x+60, y+47, AppData.ColorBlack, CENTER | TOP);
			}
			// Drawing a character sets deleteNew_, so each row that gets drawn flags its new mark.
			if(chara != null) chara.deleteNew_ = true;
		}

		/// <summary>
		/// Static, so it reads AppData's singleton instead of apdat_. The dialog shows the current
		/// and next lock level and the cost for the current level, is tagged
		/// DLGID_CHARA_LEVEL_UNLOCK so its result can be told apart, and fires the open event.
		/// </summary>
		private static SubForm MakeCharaLevelUnlockDialog(int charaId) {
			data.Character chara = AppData.GetInstance().characters_[charaId];
			SubForm form = MakeDialog(LT("レベルの上限をアップします\nLv<0> → Lv<1>", chara.level_ + "\t" + chara.GetNextLockLevel()), "<pic=lamp>" + data.Character.GetLevelUnlockCost(chara.level_), 0, "メッセージ");
			form.dialogId_ = DLGID_CHARA_LEVEL_UNLOCK;
			AppData.GetInstance().ExecEvent(message.Event.TYPE_OPEN_CHARACTER_LEVEL_UNLOCK_DIALOG, null, string.Empty, -1);
			return form;
		}
		
		/// <summary>
		/// The cost comes from chara.level_ before unlocking; UnlockLevel, the optional CUSTOM
		/// event and unlockedMethod all run only inside PayCost's callback.
		/// </summary>
		private void UnlockCharaLevel(int charaId, bool execEvent = true, System.Action unlockedMethod = null) {
			data.Character chara = apdat_.characters_[charaId];
			apdat_.PayCost(Character.GetLevelUnlockCost(chara.level_), 0, (bool paid) => {
				chara.UnlockLevel();
				if(execEvent) {
					Push(MakeEvent(Event.CUSTOM, string.Empty, null, false));
				}
				if(unlockedMethod != null) unlockedMethod();
			});
		}

		/// <summary>
		/// When disabled, the button is dimmed and registers no touch.
		/// </summary>
		private void DrawCharaLevelPackageUnlockButton(Graphics g, int x, int y, bool enabled) {
			DrawButtonBase(g, x, y, 94);
			apdat_.resCom_.DrawSeb(g, x+5, y+5, Res.SEB_COST_SMALL);
			g.SetColor(AppData.ColorBlack);
			g.DrawString(LF("8, -5, +2, 32"), "一括", x+25, y+12, 32);
			apdat_.resCom_.DrawSeb(g, x+49, y+4, 62);
			apdat_.resCom_.DrawSeb(g, x+32+2, y+6+loopCounter_/10%2, 135);
			if(enabled == true) {
				GameView.AddButton(g, Touch.EXEC, x, y, 94, 24, 3, 147, 0, 0, Keys.PURCHASE_HIGHSPEED_MODE, null);
			} else {
				Lib.FillAlpha(g, Lib.BLACK, x, y, 94, 24);
			}
		}

		private void DrawTrainSetListBoxRender(Graphics g, int index, int x, int y) {
			DrawTrainSetBox(g, index, x, y, Color(141, 225, 122, 255));
			// The tutorial arrow bobs by 1 px every 10 ticks on the first row while the tutorial
			// targets menu 8.
			if(index == 0 && game.TutorialManager.GetInstance().GetTargetMenu() == 8) {
				apdat_.resCom_.DrawSeb(g, x + 70 + loopCounter_ / 10 % 2, y + 21, Res.SEB_BUTTON_ARROW_F);
			}
		}

		/// <summary>
		/// In the search dialog an empty slot is darkened when the slot above is also empty, so
		/// only the first empty slot stays bright: with sets in 0 and 1, slot 2 is bright and slot
		/// 3 dark. Index 0 is never darkened.
		/// </summary>
		private void DrawTrainSetBox(Graphics g, int index, int x, int y, int trainBgColor) {
			game.TrainManager tm = TrainManager.GetInstance();
			game.TrainSet set = tm.GetTrainSet(index);
			bool dark = false;
			if(type_ == TYPE_TRAIN_SETTING_DIALOG_TRAIN_SET_SEARCH && set == null && index > 0) {
				game.TrainSet upperSet = tm.GetTrainSet(index - 1);
				if(upperSet == null) {
					dark = true;
				}
			}
			DrawTrainSetBox(g, x, y, index, set, trainBgColor, dark);
		}

		/// <summary>
		/// Handles three states: blank (null set), not placed (platformNo_ of -1, dimmed and
		/// labelled in red) and placed (bonus flash, arrival interval, floor and platform). An
		/// index of -1 skips the search mark.
		/// </summary>
		private void DrawTrainSetBox(Graphics g, int x, int y, int index, game.TrainSet trainSet, int trainBgColor, bool dark = false) {
			bool blank = trainSet == null;
			bool notPlaced = !blank && trainSet.platformNo_ == -1;
			if(blank) {
				Lib.FillBox(g, x, y, 220, 60, new int[]{
					Color(167, 171, 163, 255),
					Color(213, 218, 213, 255),
				});
			} else {
				Lib.FillBox(g, x, y, 220, 60, new int[]{
					Color(167, 171, 163, 255),
					Color(231, 231, 231, 255),
				});
			}
			int L = x+1;
			int T = y+1;
			if(blank) {
				Lib.FillBox(g, L, T, 70, 50, Color(173, 173, 173, 255));
				apdat_.resCom_.DrawSeb(g, L+6, T+26, Res.SEB_CROSS);
			} else {
				Lib.FillBox(g, L, T, 70, 50, trainBgColor);
				if(notPlaced) Lib.FillAlpha(g, Lib.BLACK, L, T, 70, 50);
				// The thumbnail uses the first car of the set.
				CarModel carModel = trainSet[0];
				apdat_.DrawCar(g, L+1, T+17, carModel.seb_, 2, carModel, 100);
				if(index != -1) {
					// array1_[index] picks the search mark's frame, so index must be within
					// array1_.
					apdat_.resCom_.DrawSeb(g, (float)(L+14), (float)(T+21+loopCounter_/10%2), Res.SEB_VS_SEARCH, array1_[index]);
				}
				if(!notPlaced) {
					if(game.TrainSetManager.GetInstance().IsBonusTrainSet(trainSet) && loopCounter_ / 20 % 2 == 0) {
						apdat_.resCom_.DrawSebAnchor(g, (float)(L+14), (float)T, Res.SEB_BONUS, CENTER);
					}
					// The interval is shown only for platforms with a route; Route -1 means none.
					game.Platform platform = apdat_.map_.GetPlatform(trainSet.platformNo_);
					if(platform.Route != -1) {
						data.RouteData outRouteData = apdat_.routeData_[platform.Route];
						// The interval goes from frames to time to minutes, then through ClampMin
						// with 40 before display.
						int trainAppearanceIntervalFrame = game.TrainManager.GetInstance().GetTrainAppearanceIntervalFrame(trainSet, outRouteData);
						int trainAppearanceIntervalTime = Lib.ConvertFrameToTime(trainAppearanceIntervalFrame);
						int trainAppearanceIntervalMinute = Lib.ConvertTimeToMinute(trainAppearanceIntervalTime);
						trainAppearanceIntervalMinute = main.AppData.ClampMin(trainAppearanceIntervalMinute, 40);
						g.PushFont(10);
						g.SetColor(AppData.ColorBlack);
						g.DrawStringBold("間隔約", L+1, T+51-2, AppData.ColorWhite);
						// The number is right-aligned just left of the minute unit, whose width is
						// measured first.
						g.DrawStringBold(""+trainAppearanceIntervalMinute, L+70-2-Lib.StringWidth(g, "分"), T+51-2, AppData.ColorWhite, RIGHT|VCENTER);
						g.DrawStringBold("分", L+70-1, T+51-2, AppData.ColorWhite, RIGHT|VCENTER);
						g.PopFont();
					}
				}
			}
			if(blank) {
				g.SetColor(76, 76, 76);
				g.DrawString("新しく車両を編成する", x+146, y+24, CENTER);
			}
			int cx = x + 70+1;
			int cy = y + 1;
			if(!blank) {
				if(notPlaced) {
					g.SetColor(AppData.ColorRed);
					g.DrawString(LF("8, , +3"), "未配置", cx+3, cy+5);
				} else {
					game.Map map = apdat_.maps_[0];
					g.SetColor(AppData.DEF_COLOR_BLACK);
					// The floor label is built from maps_[0] while the platform above comes from
					// map_.
					g.DrawString(LF("8, , +3"), apdat_.MakeFloorStr(map, trainSet.floor_, LT("B/F")), cx+3, cy+5);
					g.DrawString(LF("8, , +3"), LT("<0>番線", (trainSet.platformNo_ + 1)), cx+20, cy+5);
				}
				g.SetColor(AppData.DEF_COLOR_BLACK);
				g.DrawString(LF("8, -2, +3"), trainSet.name_, cx+71, cy+5);
				DrawTrainParams(g, cx+3, cy+20, trainSet, true);
			}
			// The dark overlay is drawn last so it covers the whole box.
			if(dark) Lib.FillAlpha(g, Lib.BLACK, x, y, 220, 60);
		}

		/// <summary>
		/// Passes one car's ground-adjusted speed, capacity and affinities straight to
		/// DrawCarSetParams.
		/// </summary>
		private void DrawCarParams(Graphics g, int x, int y, CarModel model, int groundUnderAffinity) {
			DrawCarSetParams(g, x, y, model.GetSpeed(groundUnderAffinity), model.GetCapacity(true, groundUnderAffinity), model.GetCustomerAffinity(groundUnderAffinity));
		}

		/// <summary>
		/// Sums all non-dummy cars in the Vector; route affinities are added first only when
		/// requested and the set is placed. A null trainSet is accepted: ground affinity then uses
		/// platform -1 and no route bonus is added.
		/// </summary>
		private void DrawTrainParams(Graphics g, int x, int y, Vector cars, bool addsRouteAffinity, game.TrainSet trainSet) {
			int speed = 0;
			int capacity = 0;
			// A 3x2 grid: a route value of 1 at [0][0] plus two cars each giving 2 there totals 5.
			int[][] affinities = Lib.CreateDoubleArray<int>(3, 2, 0);
			int[][] routeAffinities = null;
			if(addsRouteAffinity && trainSet != null && trainSet.platformNo_ != -1) {
				routeAffinities = apdat_.map_.GetRouteAffinities(trainSet.platformNo_);
				if(routeAffinities != null) {
					for(int i = 0; i < affinities.Length; i++) {
						for(int j = 0; j < affinities[i].Length; j++) {
							affinities[i][j] += routeAffinities[i][j];
						}
					}
				}
			}
			for(int i = 0; i < cars.Size(); i++) {
				data.CarModel model = ((data.CarModel)cars.ElementAt(i));
				if(model.Check(data.CarModel.FLAG_DUMMY)) continue;
				int groundUnderAffinity = apdat_.GetGroundUnderAffinity(model.id_, trainSet == null ? -1 : trainSet.platformNo_);
				speed += model.GetSpeed(groundUnderAffinity);
				capacity += model.GetCapacity(true, groundUnderAffinity);
				for(int j = 0; j < affinities.Length; j++) for(int k = 0; k < affinities[j].Length; k++) {
					affinities[j][k] += model.GetCustomerAffinity(groundUnderAffinity)[j][k];
				}
			}
			DrawCarSetParams(g, x, y, speed, capacity, affinities);
		}

		/// <summary>
		/// Mirrors the Vector overload for a TrainSet but counts every car with no dummy skip;
		/// trainSet must be non-null because its Length is read in the loop.
		/// </summary>
		private void DrawTrainParams(Graphics g, int x, int y, game.TrainSet trainSet, bool addsRouteAffinity) {
			int speed = 0;
			int capacity = 0;
			int[][] affinities = Lib.CreateDoubleArray<int>(3, 2, 0);
			int[][] routeAffinities = null;
			if(addsRouteAffinity && trainSet != null && trainSet.platformNo_ != -1) {
				routeAffinities = apdat_.map_.GetRouteAffinities(trainSet.platformNo_);
				if(routeAffinities != null) {
					for(int i = 0; i < affinities.Length; i++) {
						for(int j = 0; j < affinities[i].Length; j++) {
							affinities[i][j] += routeAffinities[i][j];
						}
					}
				}
			}
			for(int i = 0; i < trainSet.Length; i++) {
				data.CarModel model = trainSet[i];
				int groundUnderAffinity = apdat_.GetGroundUnderAffinity(model.id_, trainSet == null ? -1 : trainSet.platformNo_);
				speed += model.GetSpeed(groundUnderAffinity);
				capacity += model.GetCapacity(true, groundUnderAffinity);
				for(int j = 0; j < affinities.Length; j++) for(int k = 0; k < affinities[j].Length; k++) {
					affinities[j][k] += model.GetCustomerAffinity(groundUnderAffinity)[j][k];
				}
			}
			DrawCarSetParams(g, x, y, speed, capacity, affinities);
		}

		/// <summary>
		/// Six affinity cells sit 20 px apart, cell i mapping to row i/2 and column i%2, so i=3
		/// reads [1][1]. Cells with values of zero or below are dimmed.
		/// </summary>
		private void DrawCarSetParams(Graphics g, int x, int y, int maxSpeed, int maxCapacity, int[][] affinities) {
			g.PushFont(10);
			g.SetColor(52, 133, 255);
			g.DrawString("速度", x, y);
			g.SetColor(AppData.ColorBlack);
			// Non-Japanese layouts shift these columns right by 13 and 5 px.
			g.DrawString(maxSpeed, x+44+(Jp() ? 0 : 13), y, RIGHT|VCENTER);
			g.SetColor(52, 133, 255);
			g.DrawString("最大乗客数", x+60+(Jp() ? 0 : 5), y);
			g.SetColor(AppData.ColorBlack);
			g.DrawString(LT("<0>人", (maxCapacity)), x+60+80, y, RIGHT|VCENTER);
			g.SetColor(52, 133, 255);
			g.DrawString("相性", x, y+12);
			int requestAffinityX = x+22, requestAffinityY = y+12;
			for(int i = 0; i < 6; i++) {
				int xx = requestAffinityX+i*20;
				int yy = requestAffinityY;
				int latitude = i / 2;
				int longitude = i % 2;
				int affinityValue = affinities[latitude][longitude];
				DrawAffinityBox(g, xx, yy, latitude, longitude, affinityValue);
				if(affinityValue <= 0) Lib.FillAlpha(g, Lib.BLACK, xx, yy, 20, 11*2);
			}
			g.PopFont();
		}

		/// <summary>
		/// Shows running train sets over the platform count of maps_[0].
		/// </summary>
		private void DrawPlatformSetNumBox(Graphics g, int x, int y) {
			Lib.FillBox(g, x, y, 224, 18, new int[]{
				Color(63, 106, 125, 255),
				Color(255, 255, 255, 255),
				Color(112, 151, 163, 255),
			});
			game.Map map = apdat_.maps_[0];
			int platformNum = map.platforms_.Size();
			int trainSetNum = TrainManager.GetInstance().CountRunningTrainSets();
			g.PushFont(10);
			g.SetColor(AppData.ColorWhite);
			g.DrawString("ﾎｰﾑ設定", x+111, y+9, 36);
			g.DrawString(trainSetNum + "/" + platformNum, x+132, y+9, 32);
			g.PopFont();
		}

		/// <summary>
		/// For each set, keeps the first nonzero ground-under affinity of its cars, so {0,-2,3}
		/// gives -2; all zeros, an empty result, a null set or a missing platform leave 0.
		/// </summary>
		private int[] MakeTrainSetUpperUnderAffinities(TrainSet[] trainSets) {
			int[] affinities = new int[trainSets.Length];
			for(int i = 0; i < trainSets.Length; i++) {
				game.TrainSet trainSet = trainSets[i];
				if(trainSet == null) continue;
				Platform platform = apdat_.map_.GetPlatform(trainSets[i].platformNo_);
				if(platform == null) continue;
				int[] affs = apdat_.GetGroundUnderAffinities(trainSet.carModelIds_, platform.platformNo_, false, true);
				foreach(int aff in affs) {
					affinities[i] = aff;
					if(aff != 0) break;
				}
			}
			return affinities;
		}
	}
}
