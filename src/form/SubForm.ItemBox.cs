/*
 * Runs several modes of the sub form: an item list whose entries can be used, an equip-result
 * banner, a high score window, a map load transition, a trader picker, a train set banner, a
 * message box and a shop menu. Each mode has an Init, an Update that returns a bool (often the
 * result of Push or Pop) and a Draw. They share the form's fields, such as processStep_, frame_,
 * ary1_, select_, item_, dialog_ and value1_. Items that need a further choice store the pushed
 * dialog in dialog_, and a later UpdateItemBox call applies its result.
 */
using System; //< Math
using System.Collections; //< IEnumerable
using System.Collections.Generic; //< List

using java.lang; //< 環境に依存しない基本パッケージの取込（JavaLibrary）
using java.util; //< Vector, Hashtable, Collections, Date, Calendar, Random, ILikeMe

using ext.util; //< 便利ユーティリティ
using bririlin.unity; //< UnityEngineに依存しない基礎ライブラリ
using bririlin.unity.form; //< UnityEngineに依存しないフォーム構築システム
using bririlin.unity.graph; //< UnityEngineに依存しないグラフィクスライブラリ
using bririlin.unity.ui; //< UnityEngineに依存しないユーザーインターフェースライブラリ
using bririlin.unity.util; //< Property
using surface;

namespace form
{
	public partial class SubForm : MyFormBase, JRunnable
	{
/// <summary>
/// Each call first settles any pending dialog, then updates the list. FIRE only refreshes the
/// detail text for the selected item. CENTER acts on it: it uses the item in mode 0, or returns its
/// id in modes 1 and 2.
/// </summary>
bool UpdateItemBox()
	{
		if (dialog_ != null) {//ダイアログが表示されてるなら（Activityがあるなら）
			var dialog = dialog_;
			// dialog_ is cleared before its result is read, so each dialog is acted on once.
			dialog_ = null;
			if (item_ != null) {
				if (item_.type_ == 1) {
					if (dialog.result_ == 0) {//「はい」だったら
						// One item is spent before the effect. Cancelling spends nothing, because
						// only result_ 0 reaches this line.
						item_.SubStock(1);
						int floor = dialog.value1_;
						// rate is a percentage of each building's stock max. For example, stockMax
						// 200 with rate 30 adds 60. Integer division truncates, so stockMax 7 with
						// rate 10 adds 0.
						int rate = Lib.Random(item_.value_);
						// Only buildings whose chip is on the floor chosen in the dialog (its
						// value1_) are refilled.
						foreach (game.Building building in apdat_.map_.facilities_) {
							if (building.mapchip_.floor_ != floor) {
							} else {
								int stockMax = building.GetStockMax();
								if (stockMax > 0) {
									building.AddStock((stockMax * rate) / 100);
								}
							}
						}
						Push(MakeEvent(0, "イベント", LT("<0>の施設の在庫が回復しました！", apdat_.MakeFloorStr(apdat_.map_, floor, LT("B/F"))), false, "", null, false));
					}
				} else if (item_.type_ == 7 && dialog.result_ != -1) {//対象の顧客がいるなら
					item_.SubStock(1);
					// For type 7 the dialog's result_ is the chosen character index, and -1 means
					// nobody was chosen.
					int charaId = dialog.result_;
					data.Character chara = apdat_.characters_[charaId];
					data.CharaEventData.ExecEvent(chara.level_, chara.charaEvent_, charaId);
				}
				// item_ is cleared whether or not the dialog was accepted.
				item_ = null;
			}
		}
		apdat_.resCom_.seb[65].Frame();
		scrollList_.Update(true);
		if (canvas_.CheckKeyPulse(MyKey.FIRE)) {//決定が押されたら
			// Guards ElementAt(select_) against an empty list.
			if (ary1_.IsEmpty()) {
				return true;
			}
			textAry_ = MakeItemParamStrs(ary1_.ElementAt(select_) as data.ItemData);
		} else if (canvas_.CheckKeyPulse(Keys.CENTER)) {
			if (ary1_.IsEmpty()) {
				return true;
			}
			if (mode_ == 0) {
				data.ItemData item = ary1_.ElementAt(select_) as data.ItemData;
				item_ = item;
				// Types 0 and 12 do nothing here. DrawItemBox labels type 0 as equip-only.
				if (item.type_ == 0 || item.type_ == 12) {
					return true;
				}
				// Stock is checked before any type branch, so every branch below starts with at
				// least one item in stock.
				if (item.GetStock() <= 0) {
					apdat_.ExecEvent(12, null, "", -1);
					return true;
				}
				// Type 1 needs a floor first. Its effect is applied at the top of this method once
				// the floor dialog returns.
				if (item.type_ == 1) {
					if (apdat_.map_.facilities_.IsEmpty()) {
						apdat_.ExecEvent(31, null, "", -1);
						return true;
					}
					dialog_ = CreateAddFloor(1);
					return Push(dialog_);
				}
				// Type 2 works like type 1, but it refills every facility at once with no floor
				// filter.
				if (item.type_ == 2) {
					if (apdat_.map_.facilities_.IsEmpty()) {
						apdat_.ExecEvent(31, null, "", -1);
						return true;
					}
					item.SubStock(1);
					int rate = Lib.Random(item.value_);
					foreach (game.Building building in apdat_.map_.facilities_) {
						int stockMax = building.GetStockMax();
						if (stockMax > 0) {
							building.AddStock((stockMax * rate) / 100);
						}
					}
					Push(MakeEvent(0, "イベント", "全施設の在庫が回復しました！", false, "", null, false));
				} else {
					// Types 3 to 5 put the game form into chip select mode with this item, show an
					// assist popup and close every sub form. Each then fires its own event.
					if (item.type_ == 3) {
						apdat_.frmGame_.ChipSelectMode(item);
						game.PopupSystem.GetInstance().CreatePopup(game.Popup.Type.Assist, 28, "オススメする施設をタッチしてください", true, "", new object[0]);
						apdat_.PopAllSubForms();
						apdat_.ExecEvent(0x18, null, "", -1);
						return true;
					}
					if (item.type_ == 4) {
						apdat_.frmGame_.ChipSelectMode(item);
						game.PopupSystem.GetInstance().CreatePopup(game.Popup.Type.Assist, 28, "在庫∞にする施設をタッチしてください", true, "", new object[0]);
						apdat_.PopAllSubForms();
						apdat_.ExecEvent(0x1a, null, "", -1);
						return true;
					}
					if (item.type_ == 5) {
						apdat_.frmGame_.ChipSelectMode(item);
						game.PopupSystem.GetInstance().CreatePopup(game.Popup.Type.Assist, 28, "満足UPする施設をタッチしてください", true, "", new object[0]);
						apdat_.PopAllSubForms();
						apdat_.ExecEvent(0x1c, null, "", -1);
						return true;
					}
					// Type 6 follows the same pattern but fires no event and returns
					// PopAllSubForms' result.
					if (item.type_ == 6) {
						apdat_.frmGame_.ChipSelectMode(item);
						game.PopupSystem.GetInstance().CreatePopup(game.Popup.Type.Assist, 28, "レベルアップする施設をタッチしてください", true, "", new object[0]);
						return apdat_.PopAllSubForms();
					}
					// Type 7 needs a customer choice and is finished at the top of this method,
					// like type 1.
					if (item.type_ == 7) {
						dialog_ = CreateCustomerList(2);
						return Push(dialog_);
					}
					if (item.type_ == 8) {
						// Draws useNum random ids from car models whose state_ is 1, and
						// duplicates are allowed. At 10 or more, stock is added directly and one
						// summary event fires. Below 10, a header event and one get-event form per
						// draw are pushed instead. Either way, useNum items are spent.
						Action<int> useItem = delegate(int useNum)
						{
							if (useNum <= 0) {
								return;
							}
							Vector<data.CarModel> models = new Vector<data.CarModel>();
							foreach (data.CarModel carModel in apdat_.carModels_) {
								if (carModel.state_ == 1) {
									models.Add(carModel);
								}
							}
							int[] ids = new int[useNum];
							for (int i = 0; i < useNum; i++) {
								ids[i] = Lib.RandomElement(models).id_;
							}
							if (useNum >= 10) {
								foreach (int tempId in ids) {
									data.CarModel model = apdat_.carModels_[tempId];
									model.AddStock(1);
								}
								apdat_.ExecEvent(130, null, "", -1);
							} else {
								Push(MakeEvent(15, item.name_, new int[]{3, item.id_}, false));
								foreach (int getId in ids) {
									SubForm form = MakeGetEvent(3, getId, 1, false);
									form.winFlag_ = 2;
									form.bool1_ = true;
									Push((MyFormBase)form);
								}
							}
							item.SubStock(useNum);
						};
						// With one item left, or when Check(4) fails, a single use happens at
						// once. Otherwise a count selector is pushed, and its callback runs
						// useItem with the chosen count. A count of zero or less does nothing,
						// because of the guard in useItem.
						if (item.GetStock() == 1 || !item.Check(4)) {
							useItem(1);
						} else {
							Push(CreateItemUseNumSelect(item), delegate(int useNum)
							{
								useItem(useNum);
							});
						}
					} else if (item.type_ == 9) {
						// The candidates are non-null chip models with a non-zero state_ that are
						// neither infinite nor at their stock limit. If there are none, event 30
						// fires and nothing is spent.
						Vector<data.ChipModel> chipModels = new Vector<data.ChipModel>();
						foreach (data.ChipModel chipModel in apdat_.chipModels_) {
							if (chipModel != null && chipModel.state_ != 0 && !chipModel.IsInfinity() && !chipModel.IsStockLimit()) {
								chipModels.Add(chipModel);
							}
						}
						if (chipModels.IsEmpty()) {
							apdat_.ExecEvent(30, null, "", -1);
							return true;
						}
						Action<int> useItem = delegate(int useNum)
						{
							if (useNum <= 0) {
								return;
							}
							// usedNum counts the draws actually made. The loop stops early once
							// every candidate is full, and only usedNum items are spent. For
							// example, asking for 12 when candidates run out after 5 spends 5.
							int usedNum = 0;
							if (useNum >= 10) {
								for (int i = 0; i < useNum; i++) {
									usedNum++;
									int tempId = Lib.RandomElement(chipModels).id_;
									data.ChipModel model = apdat_.chipModels_[tempId];
									model.AddBuildStock(1);
									// A chip that reaches its limit is dropped from the candidate
									// list, so later draws skip it.
									if (model.IsStockLimit()) {
										chipModels.Remove(model);
									}
									if (chipModels.IsEmpty()) {
										break;
									}
								}
								apdat_.ExecEvent(131, null, "", -1);
							} else {
								Push(MakeEvent(15, item.name_, new int[]{4, item.id_}, false));
								// This path does not add stock here. extraStocks tracks pending
								// additions per chip id, and IsStockLimitIfAdd uses them to decide
								// when a chip is full. Ids double as indexes into
								// apdat_.chipModels_.
								int[] extraStocks = new int[apdat_.chipModels_.Length];
								for (int i = 0; i < useNum; i++) {
									usedNum++;
									int tempId = Lib.RandomElement(chipModels).id_;
									data.ChipModel model = apdat_.chipModels_[tempId];
									extraStocks[tempId]++;
									SubForm form = MakeGetEvent(4, tempId, 1, false);
									form.winFlag_ = 2;
									form.bool1_ = true;
									Push((MyFormBase)form);
									if (model.IsStockLimitIfAdd(extraStocks[tempId])) {
										chipModels.Remove(model);
									}
									if (chipModels.IsEmpty()) {
										break;
									}
								}
							}
							item.SubStock(usedNum);
						};
						if (item.GetStock() == 1 || !item.Check(4)) {
							useItem(1);
						} else {
							Push(CreateItemUseNumSelect(item), delegate(int useNum)
							{
								useItem(useNum);
							});
						}
					} else if (item.type_ == 10) {
						// Types 10, 11 and 15 share UseItem.
						UseItem(item);
					} else if (item.type_ == 11) {
						UseItem(item);
					} else if (item.type_ == 15) {
						UseItem(item);
					} else if (item.type_ == 18) {
						// Refused while fever is active or when the gauge will fill anyway.
						// Nothing is spent.
						if (apdat_.game_.IsFever() || apdat_.game_.WillFeverGaugeFull()) {
							apdat_.ExecEvent(132, null, "", -1);
							return true;
						}
						Action<int> useItem = delegate(int useNum)
						{
							if (useNum <= 0) {
								return;
							}
							int usedNum = 0;
							int totalGauge = 0;
							// gaugeLeft is the room left in the gauge, and random gains stop at
							// that room. For example, with rate 70, gaugeLeft is 30. Gains of 12,
							// 15 and 9 reach 36, which is clamped to 30 after three uses, so only
							// 3 are spent even if 5 were chosen.
							int gaugeLeft = 100 - apdat_.game_.GetFeverGaugeRate();
							for (int i = 0; i < useNum; i++) {
								usedNum++;
								totalGauge += Lib.Random(item.value_);
								if (totalGauge >= gaugeLeft) {
									totalGauge = gaugeLeft;
									break;
								}
							}
							apdat_.game_.AddFeverGaugeByPercentage(totalGauge);
							item.SubStock(usedNum);
							// The message reports usedNum, which may be less than the count
							// chosen.
							Push(CreateMessageBox(LT("<0>を<1>個使用しました。", item.name_ + "\t" + usedNum)));
						};
						if (item.GetStock() == 1 || !item.Check(4)) {
							useItem(1);
						} else {
							Push(CreateItemUseNumSelect(item), delegate(int useNum)
							{
								useItem(useNum);
							});
						}
					}
				}
			} else if (mode_ == 2 || mode_ == 1) {
				if (ary1_.IsEmpty()) {
					return Pop();
				}
				data.ItemData item = ary1_.ElementAt(select_) as data.ItemData;
				// In picker modes an out-of-stock item cannot be chosen.
				if (item.GetStock() <= 0) {
					apdat_.ExecEvent(12, null, "", -1);
					return true;
				}
				// The chosen id is handed back through result_ as the form closes.
				result_ = item.id_;
				return Pop();
			}
		}
		if (apdat_.IsPushSoftLabel(SOFT_LABEL_BACK)) {//バック表示中に前ページの左ソフトキーが押されたら
			return Pop();
		}
		return true;
	}

	/// <summary>
	/// The header shows the item count. The detail box draws textAry_, which UpdateItemBox
	/// refreshes on FIRE. The button label depends on mode_ and, in mode 0, on whether the item is
	/// type 0.
	/// </summary>
	void DrawItemBox(Graphics g)
	{
		DrawWindow(g, LT("アイテム") + " " + LT("全<0>種", ary1_.Size()), NO_OFFSET);
		int x = 12;
		int y = 35;
		if (ary1_.IsEmpty()) {
			g.SetColor(main.AppData.ColorBlack);
			g.DrawString("アイテムがありません", 10, 50);
		} else {
			DrawScrollList(g, x, y);
			x = 7;
			y = 195;
			Lib.FillBox(g, x, y, 0xd9, 40, main.AppData.ColorWhite);
			data.ItemData item = ary1_.ElementAt(select_) as data.ItemData;
			DrawItemParamBox(g, x + 2, y + 3, item, textAry_);
			if (mode_ == 1 || mode_ == 2) {
				DrawButton(g, "決定", 71, 242, 94, 5, 0x10019, null);
			} else if (mode_ == 0) {
				string buttonText = "使う";
				if (item.type_ == 0) {
					buttonText = "装備専用です";
				}
				DrawButton(g, buttonText, 71, 242, 94, 5, 0x10019, null);
			}
		}
	}

	/// <summary>
	/// oldParams are the building's values taken before equipping, in the same six-slot order
	/// InitItemEquip builds: quality, stock max, charge, two zero slots and rent. oldAttributeValue
	/// is the attribute value from before.
	/// </summary>
	public static SubForm CreateItemEquip(data.ItemData item, game.Building building, int[] oldParams, int oldAttributeValue)
	{
		return new SubForm(TYPE_ITEM_EQUIP){item_ = item, building_ = building, array1_ = oldParams, value1_ = oldAttributeValue};
	}

	void InitItemEquip()
	{
		processStep_ = 0;
		// Slots 3 and 4 are fixed at 0, so their difference is never positive unless an old value
		// was negative.
		int[] newParams = new int[]{building_.GetQuality(true), building_.GetStockMax(), building_.GetCharge(), 0, 0, building_.GetRent()};
		int[] diffs = new int[6];
		for (int i = 0; i < 6; i++) {
			diffs[i] = newParams[i] - array1_[i];
		}
		ary1_ = new Vector();
		for (int i = 0; i < 6; i++) {
			// The rent row is shown only for buildings that rent, and the charge row only when the
			// model's rewardType_ is 1.
			if (i == 5 && !building_.IsRent()) {
				continue;
			}
			if (i == 2 && building_.model_.rewardType_ != 1) {
				continue;
			}
			if (diffs[i] > 0) {
				// Each row holds three strings: name, new value and "(+diff)", and rent is
				// formatted with YEN. For example, quality going from 40 to 45 gives a "(+5)" row.
				ary1_.Add(new string[]{data.ChipModel.PARAM_NAMES[i], i == 5 ? data.ChipModel.PARAM_PREFIXES[i] + YEN("万", newParams[i]) : LT(data.ChipModel.PARAM_FORMATS[i], newParams[i]), i == 5 ? LT("(+<0>)", YEN("万", diffs[i])) : LT("(+<0>)", diffs[i])});
			}
		}
		// When no listed parameter rose, the banner falls back to a single-string row for an
		// attribute gain. That row appears only if the model has an attribute and its value
		// increased. If ary1_ stays empty, DrawItemEquip shows a no-effect line.
		if (ary1_.IsEmpty()) {
			int attribute = building_.model_.attribute_;
			int newAttributeValue = building_.GetAttributeValue();
			int oldAttributeValue = value1_;
			int diff = newAttributeValue - oldAttributeValue;
			if (attribute > 0 && diff > 0) {
				string attributeIcon = "<pic=" + main.AppData.ATTRIBUTE_PIC_KEYS[attribute] + ">";
				ary1_.Add(new string[]{LT("<0> +<1>", attributeIcon + "\t" + diff)});
			}
		}
	}

	/// <summary>
	/// Step 0 counts four frames (1 to 4), resets frame_ and waits in step 1 for FIRE. Step 2
	/// counts frames again and pops once frame_ passes 3. The reset keeps both animations the same
	/// length.
	/// </summary>
	bool UpdateItemEquip()
	{
		if (processStep_ == 0) {
			frame_++;
			if (frame_ > 3) {//フレームに応じて動かす
				frame_ = 0;
				processStep_ = 1;
			}
		} else if (processStep_ == 1) {
			if (canvas_.CheckKeyPulse(MyKey.FIRE)) {
				processStep_ = 2;
			}
		} else if (processStep_ == 2) {
			frame_++;
			if (frame_ > 3) {//フレームに応じて動かす
				return Pop();
			}
		}
		return true;
	}

	void DrawItemEquip(Graphics g)
	{
		main.AppData.SetOffsetPosCenter(g, 225, 48);
		int y = 0;
		int a = 255;
		// Step 0 slides the panel from y -10 to 0 while fading in. Step 2 slides it to 10 while
		// fading out. Step 1 stays opaque at 0.
		if (processStep_ == 0) {
			y = Graph.Easing(-10, 0, 3, frame_, -100);
			a = Graph.Easing(0, 255, 3, frame_, -100);
		} else if (processStep_ == 2) {
			y = Graph.Easing(0, 10, 3, frame_, -100);
			a = Graph.Easing(255, 0, 3, frame_, -100);
		}
		g.SetRenderMode(1, a);
		Lib.FillBox(g, 0, y, 225, 48, new int[]{Color(130, 154, 255, 255), main.AppData.ColorWhite, Color(48, 97, 199, 255)});
		g.SetColor(main.AppData.ColorWhite);
		g.DrawStringBold(LT("<0> をセット", item_.name_), 112, y + 8, main.AppData.ColorBlack, 2);
		int size = ary1_.Size();
		if (size == 0) {
			g.DrawStringBold("効果がありませんでした", 112, y + 25, main.AppData.ColorBlack, 2);
		} else {
			string[] temp = ary1_.ElementAt(0) as string[];
			// A lone one-string row is the attribute fallback, so it is centred like the title.
			if (size == 1 && temp.Length == 1) {
				g.DrawStringBold(temp[0], 112, y + 25, main.AppData.ColorBlack, 2);
			} else {
				for (int i = 0; i < size; i++) {
					string[] str = ary1_.ElementAt(i) as string[];
					// Entries are 80 px apart and centred on x 112: with size 3 they sit at 32,
					// 112 and 192.
					int x = 112 - (size - 1) * 80 / 2 + i * 90 - i * 10;
					int winY = y + 25;
					g.SetColor(main.AppData.ColorWhite);
					g.DrawStringBold(str[0], x, winY, main.AppData.ColorBlack, 4);
					g.DrawStringBold(str[1], x + 5, winY, main.AppData.ColorBlack);
					g.SetColor(main.AppData.ColorYellow);
					// The yellow difference starts 2 px after the measured width of the value
					// text.
					g.DrawStringBold(str[2], x + 5 + Lib.StringWidth(g, str[1]) + 2, winY, main.AppData.ColorBlack);
				}
			}
		}
		// Restores the default render mode after the alpha-blended panel.
		g.SetRenderMode();
		GameView.AddTouch(2);
	}

	void InitHighscore()
	{
	}

	/// <summary>
	/// Choice 0 fires event 99 and pushes SubForm(6), then the ranking form on top of it. Choice 1
	/// closes the window.
	/// </summary>
	bool UpdateHighscore()
	{
		if (canvas_.CheckKeyPulse(MyKey.FIRE)) {//決定が押されたら
			if (select_ == 0) {
				apdat_.ExecEvent(99, null, "", -1);
				Push(new SubForm(6));
				return Push(CreateLobi(1, lobi.MyLobi.RANKING_NUMBER_PLAY_POINT));
			}
			if (select_ == 1) {
				return Pop();
			}
		}
		if (apdat_.IsPushSoftLabel(SOFT_LABEL_BACK)) {//バック表示中に前ページの左ソフトキーが押されたら
			return Pop();
		}
		return true;
	}

	void DrawHighscore(Graphics g)
	{
		DrawWindow(g, "ハイスコア", NO_OFFSET);
		int sebX = 3;
		int sebY = 29;
		apdat_.resCom2_.DrawSeb(g, sebX, sebY, 103);
		int tableX = sebX + 18;
		int tableY = sebY + 20;
		Lib.FillBox(g, tableX, tableY, 0xc2, 48, new int[]{Color(170, 170, 170, 0xc0), Color(0xff, 0xff, 0xff, 0xc0)});
		g.SetColor(main.AppData.ColorYellow);
		g.DrawStringBold("年間スコア", tableX + 97, tableY + 5, main.AppData.ColorDarkGray, 2);
		g.PushFont(16);
		g.SetColor(main.AppData.ColorBlack);
		g.DrawString(LT("<0>pt", Comma(apdat_.GetHighScore())), tableX + 97, tableY + 25, 2);
		g.PopFont();
		// Two characters stand on each side of the score table at mirrored x offsets.
		apdat_.DrawChara(g, sebX + 24, sebY + 115, 38, loopCounter_, 34, 100);
		apdat_.DrawChara(g, sebX + 46, sebY + 115, 38, loopCounter_, 34, 100);
		apdat_.DrawChara(g, sebX + 182, sebY + 115, 44, loopCounter_, 37, 100);
		apdat_.DrawChara(g, sebX + 204, sebY + 115, 44, loopCounter_, 38, 100);
		sebY = 165;
		DrawHighscoreButton(g, "閉じる", (winW_ - 74) / 2, sebY, 1);
	}

	/// <summary>
	/// value1_ is the save slot id. bool1_ makes InitMapLoad start at step 0, which pushes
	/// SubForm(6) first. bool2_ forces a new game, and bool3_ is passed to NewGame.
	/// </summary>
	public static SubForm CreateMapLoad(int mapDataId, bool save, bool newGame, bool firstGame)
	{
		return new SubForm(TYPE_MAP_LOAD){value1_ = mapDataId, bool1_ = save, bool2_ = newGame, bool3_ = firstGame};
	}

	void InitMapLoad()
	{
		processStep_ = bool1_ ? 0 : 1;
	}

	/// <summary>
	/// Step 1 fades to black over 10 frames and removes the title form. Step 2 rebuilds the game
	/// while the screen is black. Step 3 fades back in and pops. frame_ is not reset between steps
	/// 1 and 2, but it is reset before step 3.
	/// </summary>
	bool UpdateMapLoad()
	{
		if (processStep_ == 0) {
			processStep_ = 1;
			return Push(new SubForm(6));
		} else if (processStep_ == 1) {
			frame_++;
			if (frame_ > 10) {
				formMan_.RemoveForm(apdat_.frmTitle_);
				processStep_ = 2;
			}
		} else if (processStep_ == 2) {
			formMan_.RemoveForm(apdat_.frmGame_);
			apdat_.AllInit();
			Property prop = apdat_.sysSave_.pros[value1_];
			// A slot whose ints[1] is -1 is also started as a new game. If NewGame fails, every
			// form is removed and an error message is pushed.
			if (bool2_ || prop.ints[1] == -1) {
				if (!apdat_.NewGame(value1_, bool3_)) {
					formMan_.RemoveAllForms();
					return Push("ゲームの開始に失敗しました");
				}
			} else {
				// The chosen slot is recorded in currentSaveSlot_ and sysSave_.ints[6] and saved
				// before loading. The game is then loaded from ints[6].
				main.AppData.currentSaveSlot_ = value1_;
				apdat_.sysSave_.ints[6] = value1_;
				apdat_.SaveSystem();
				apdat_.AllInit();
				apdat_.InitGameData();
				apdat_.LoadGame(apdat_.sysSave_.ints[6], null);
				apdat_.OnGameLoaded();
			}
			// Runs on both paths, so the map chips match the current season before the game form
			// is pushed back.
			apdat_.ChangeMapChipResource(apdat_.GetSeason());
			formMan_.Push(this, apdat_.frmGame_, true);
			processStep_ = 3;
			frame_ = 0;
		} else if (processStep_ == 3) {
			frame_++;
			if (frame_ > 10) {
				Pop();
			}
		}
		return true;
	}

	void DrawMapLoad(Graphics g)
	{
		// Step 0 draws nothing. Steps 1 and 3 ease the black overlay's alpha up and down over 10
		// frames. Step 2 shows a full black screen with the loading text.
		if (processStep_ == 1) {
			g.SetOrigin(0, 0);
			int a = Graph.Easing(0, 0xff, 10, frame_, -100);
			Lib.FillAlpha(g, Lib.BLACK, 0, 0, view_.GetGameWidth(), view_.GetGameHeight(), a);
		} else if (processStep_ == 2) {
			g.SetOrigin(0, 0);
			Lib.FillBox(g, 0, 0, view_.GetGameWidth(), view_.GetGameHeight(), Color(0, 0, 0, 0xff));
			main.AppData.SetOffsetPosCenter(g, 180, 80);
			apdat_.resCom2_.DrawSeb(g, 0, 0, 105);
			g.SetColor(main.AppData.ColorWhite);
			g.DrawStringBold("ただいま読み込み中…", 90, 90, main.AppData.ColorBlack, 2);
		} else if (processStep_ == 3) {
			g.SetOrigin(0, 0);
			int a = Graph.Easing(0xff, 0, 10, frame_, 80);
			Lib.FillAlpha(g, Lib.BLACK, 0, 0, view_.GetGameWidth(), view_.GetGameHeight(), a);
		}
	}

	public static SubForm CreateTraderSelect(game.Building building)
	{
		return new SubForm(TYPE_TRADER_SELECT){building_ = building};
	}

	/// <summary>
	/// Lists only traders whose type_ matches the building model's traderType_, with one row per
	/// trader. Event 38 fires when the list opens.
	/// </summary>
	void InitTraderSelect()
	{
		ary1_ = new Vector();
		foreach (data.TraderData trader in apdat_.traders_) {
			if (trader.type_ == building_.model_.traderType_) {
				ary1_.Add(trader);
			}
		}
		MakeTraderParamStrs();
		int size = ary1_.Size();
		scrollList_ = new ScrollList(1, 3, size, size, 39, 1, 0x20000, 0, true).SetElementSize(219, 39).SetScrollBarOffset(1);
		ScrollListElementRender += TraderSelectListRender;
		apdat_.ExecEvent(38, null, "", -1);
	}

	bool UpdateTraderSelect()
	{
		scrollList_.Update(true);
		if (canvas_.CheckKeyPulse(MyKey.FIRE)) {
			data.TraderData trader = ary1_.ElementAt(select_) as data.TraderData;
			// Only a trader whose id is in the building's appliedTraders_ can be picked. Other
			// presses are ignored.
			if (!building_.appliedTraders_.Contains(trader.id_)) {
				return true;
			}
			building_.trader_ = trader;
			// Picking a trader restarts construction at the model's buildWait_ and clears every
			// application before the static render is redrawn.
			building_.buildMaxWait_ = building_.model_.buildWait_;
			building_.buildWait_ = building_.model_.buildWait_;
			building_.appliedTraders_.RemoveAllElements();
			apdat_.frmGame_.UpdateStaticRender();
			return Pop();
		}
		if (apdat_.IsPushSoftLabel(SOFT_LABEL_BACK)) {//バック表示中に前ページの左ソフトキーが押されたら
			return Pop();
		}
		return true;
	}

	void DrawTraderSelect(Graphics g)
	{
		DrawWindow(g, "業者の選択", YES_OFFSET);
		int x = 3;
		int y = 29;
		Lib.FillBox(g, x, y, 230, 0x55, new int[]{Color(0xa9, 0xa9, 0x9d, 0xff), Color(0xeb, 0xea, 0xd7, 0xff)});
		data.ChipModel chipModel = building_.model_;
		g.ClipRect(x + 1, y + 1, 228, 83, true);
		// Models one chip wide are drawn at size 100 and others at 50. The image is clipped to the
		// header panel.
		int imgSize = chipModel.sizeWidth_ == 1 ? 100 : 50;
		DrawScaledChipModel(g, chipModel, x + 115 - 15, y + 58, imgSize);
		g.PopClip();
		g.SetColor(main.AppData.ColorWhite);
		g.DrawStringBold(chipModel.name_, x + 115, y + 5, main.AppData.ColorBlack, 2);
		g.SetColor(main.AppData.ColorWhite);
		g.DrawStringBold(LT("申請 <0>件", building_.appliedTraders_.Size()), x + 115, y + 69, main.AppData.ColorBlack, 2);
		DrawScrollList(g, 7, 116);
	}

	public static SubForm CreateTrainSetApply(game.TrainSet trainSet)
	{
		return new SubForm(TYPE_TRAIN_SET_APPLY){trainSet_ = trainSet};
	}

	void InitTrainSetApply()
	{
		processStep_ = 0;
	}

	/// <summary>
	/// Uses the same three-step slide-in, wait and slide-out sequence as UpdateItemEquip.
	/// </summary>
	bool UpdateTrainSetApply()
	{
		if (processStep_ == 0) {
			frame_++;
			if (frame_ > 3) {//フレームに応じて動かす
				frame_ = 0;
				processStep_ = 1;
			}
		} else if (processStep_ == 1) {
			if (canvas_.CheckKeyPulse(MyKey.FIRE)) {
				processStep_ = 2;
			}
		} else if (processStep_ == 2) {
			frame_++;
			if (frame_ > 3) {//フレームに応じて動かす
				return Pop();
			}
		}
		return true;
	}

	void DrawTrainSetApply(Graphics g)
	{
		main.AppData.SetOffsetPosCenter(g, 225, 48);
		int y = 0;
		int a = 255;
		if (processStep_ == 0) {
			y = Graph.Easing(-10, 0, 3, frame_, -100);
			a = Graph.Easing(0, 255, 3, frame_, -100);
		} else if (processStep_ == 2) {
			y = Graph.Easing(0, 10, 3, frame_, -100);
			a = Graph.Easing(255, 0, 3, frame_, -100);
		}
		g.SetRenderMode(1, a);
		Lib.FillBox(g, 0, y, 225, 48, new int[]{Color(130, 154, 255, 255), main.AppData.ColorWhite, Color(48, 97, 199, 255)});
		// The floor label is always built from maps_[0].
		game.Map m = apdat_.maps_[0];
		string floorString = apdat_.MakeFloorStr(m, trainSet_.floor_, LT("B/F"));
		// platformNo_ is zero-based and shown plus one. A value of -1 selects the
		// unplaced-vehicles message instead.
		string platformNo = "" + (trainSet_.platformNo_ + 1);
		g.SetColor(main.AppData.ColorWhite);
		if (trainSet_.platformNo_ == -1) {
			g.DrawStringBold("未配置の車両の編成が完了しました。", 112, y + 24, main.AppData.ColorBlack, 34);
		} else {
			g.DrawStringBold(LT("<0> <1>番線の編成が完了しました", floorString + "\t" + platformNo), 112, y + 8, main.AppData.ColorBlack, 2);
			g.DrawStringBold("次の発車から反映されます。", 112, y + 26, main.AppData.ColorBlack, 2);
		}
		g.SetRenderMode();
		GameView.AddTouch(2);
	}

	public static SubForm CreateMessageBox(string text)
	{
		return new SubForm(TYPE_MESSAGE_BOX){text_ = text};
	}

	void InitMessageBox()
	{
		// The text is localized first, and any "<br>" is then split into separate lines along with
		// real newlines.
		textAry_ = LT(text_).Replace("<br>", "\n").Split('\n');
		processStep_ = 0;
	}

	bool UpdateMessageBox()
	{
		if (processStep_ == 0) {
			frame_++;
			if (frame_ > 3) {//フレームに応じて動かす
				frame_ = 0;
				processStep_ = 1;
			}
		} else if (processStep_ == 1) {
			if (canvas_.CheckKeyPulse(MyKey.FIRE)) {
				processStep_ = 2;
			}
		} else if (processStep_ == 2) {
			frame_++;
			if (frame_ > 3) {//フレームに応じて動かす
				return Pop();
			}
		}
		return true;
	}

	void DrawMessageBox(Graphics g)
	{
		main.AppData.SetOffsetPosCenter(g, 225, 48);
		int y = 0;
		int a = 255;
		if (processStep_ == 0) {
			y = Graph.Easing(-10, 0, 3, frame_, -100);
			a = Graph.Easing(0, 255, 3, frame_, -100);
		} else if (processStep_ == 2) {
			y = Graph.Easing(0, 10, 3, frame_, -100);
			a = Graph.Easing(255, 0, 3, frame_, -100);
		}
		g.SetRenderMode(1, a);
		Lib.FillBox(g, 0, y, 225, 48, new int[]{Color(130, 154, 255, 255), main.AppData.ColorWhite, Color(48, 97, 199, 255)});
		g.SetColor(main.AppData.ColorWhite);
		int len = textAry_.Length;
		for (int i = 0; i < len; i++) {
			// Lines are 15 px apart around y + 24. For example, three lines sit at offsets 10, 25
			// and 40.
			g.DrawStringBold(LF("10, , +1"), textAry_[i], 112, y + 24 - (len - 1) * 7 + i * 15, main.AppData.ColorBlack, 34);
		}
		g.SetRenderMode();
		GameView.AddTouch(2);
	}

	void InitShopSelect()
	{
		apdat_.ExecEvent(111, null, "", -1);
	}

	/// <summary>
	/// Choice 0 opens only after event 207 has run. Otherwise event 13 fires and this menu stays.
	/// Both choices pop this menu before pushing the next form, so the new form replaces it.
	/// </summary>
	bool UpdateShopSelect()
	{
		if (canvas_.CheckKeyPulse(MyKey.FIRE)) {//決定が押されたら
			if (select_ == 0) {
				if (!apdat_.IsExecutedEvent(207)) {
					apdat_.ExecEvent(13, null, "", -1);
					return true;
				}
				Pop();
				return Push(new SubForm(16));
			}
			if (select_ == 1) {
				Pop();
				return Push(new SubForm(17));
			}
		}
		if (apdat_.IsPushSoftLabel(SOFT_LABEL_BACK)) {//バック表示中に前ページの左ソフトキーが押されたら
			return Pop();
		}
		return true;
	}
}

}
