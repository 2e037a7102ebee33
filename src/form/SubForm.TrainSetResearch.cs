/*
 * Draws and runs several SubForm screens: editing a train set's lineup of cars, confirming a car
 * swap with its stat changes and an optional purchase, placing a train set on a platform, choosing
 * a route for a platform, and managing research slots and one researcher's menu. Each screen
 * follows the same pattern. A static Create method stores its inputs in shared fields, Init
 * derives display data, Update reacts to key pulses and returns whether the form stays active, and
 * Draw renders from those fields. The generic fields (value1_, value2_, ary1_, select_, select3_
 * and others) mean different things on each screen, so their meaning must be read from that
 * screen's own Create and Init. A dialog is stored in dialog_ and pushed; a later Update call
 * reads its result_ or dialogId_ and clears dialog_ before handling normal input.
 */
using System;
using System.Linq;
using UnityEngine;
using bririlin;
using Lib = ext.util.Lib;
using AppData = main.AppData;
namespace form
{
	public partial class SubForm : MyFormBase, java.lang.JRunnable
	{
		/// <summary>
		/// Renders the lineup editor. Here value2_ is the maximum car count, ary1_ holds the cars
		/// (its last entry may be the dummy model), value3_ is the first visible car and select_ is
		/// the highlighted car.
		/// </summary>
		private void DrawTrainSet(bririlin.unity.ui.Graphics g)
		{
			int baseX;
			int baseY;
			int carsNum = this.ary1_.Size();
			bool isFull = carsNum >= this.value2_;
			// Counts the room left, treating one entry as the trailing placeholder. With value2_ =
			// 6 and 4 entries it is 6 - 3 = 3. With 6 entries it is 1, which drops to 0 below when
			// the last entry is a real car.
			int freeSlots = this.value2_ - (carsNum - 1);
			// A full list whose last entry is the dummy is treated as not full, so the placement
			// below keeps leaving that entry out.
			if (isFull)
			{
				data.CarModel lastCar = this.ary1_.LastElement() as data.CarModel;
				if (lastCar.id_ == data.CarModel.IdDummy)
				{
					isFull = false;
				}
				else
				{
					freeSlots--;
				}
			}
			base.DrawWindow(g, LT("車両の編成") + " " + LT("", freeSlots), 1);
			if (this.apdat_.IsCostSale(2))
			{
				this.DrawSeb(g, 4, 5, 3, 107);
			}
			baseX = 5;
			baseY = 29;
			Lib.FillBox(g, baseX + 1, baseY + 1, 224, 148, Color(198, 209, 138, 255));
			// Clips to the interior so tiles and scrolled cars that reach past the 224 by 148 area
			// are cut off; the PopClip after the car loop must stay paired with this.
			g.PushClip(baseX + 1, baseY + 1, 224f, 148f);
			// Tiles the ground diagonally, 24 pixels right and 12 down per step, in two rows 24
			// pixels apart. Starting i at -1 puts the first tile at x = -19, so the left edge is
			// covered.
			for (int k = 0; k < 2; k++)
			{
				for (int i = -1; i < 10; i++)
				{
					int x = baseX + i * 24;
					int y = baseY + 32 + i * 12 - k * 24;
					this.apdat_.resCom_.DrawSeb(g, (float)x, (float)y, 73);
				}
			}
			for (int j = 0; j < carsNum; j++)
			{
				// Cars step 43 right and 22 down along the diagonal, shifted so that car value3_
				// lands at (61, 85). Cars before value3_ move up-left and are clipped.
				int carX = baseX + 56 + (j - this.value3_) * 43;
				int carY = baseY + 56 + (j - this.value3_) * 22;
				int place = 1;
				data.CarModel carModel = this.ary1_.ElementAt(j) as data.CarModel;
				bool single = carModel.Check(4);
				// The car's position in the set is computed over the real cars only; when the list
				// is not full, passing carsNum - 1 leaves out the trailing entry.
				if (isFull)
				{
					place = game.Car.GetPlaceInTrainSet(j, carsNum, 3, single);
				}
				else
				{
					place = game.Car.GetPlaceInTrainSet(j, carsNum - 1, 3, single);
				}
				this.apdat_.DrawCar(g, carX, carY, carModel.seb_, place, carModel, 50);
				this.apdat_.DrawNumImage(g, j + 1, 77, carX - 42, carY - 20, 1, false, 100);
				if (j == this.select_)
				{
					// loopCounter_ / 10 % 2 flips between 0 and 1 every ten frames, which gives
					// the cursor and labels a one-pixel bob.
					this.apdat_.resGame2_.DrawSeb(g, carX - 10, carY - 34 + this.loopCounter_ / 10 % 2, 5, 0);
				}
				if (j == 0)
				{
					this.apdat_.resCom_.DrawSeb(g, carX - 37, carY - 13, 108);
				}
				this.apdat_.resCom_.DrawSeb(g, carX - 19, carY - 21 + this.loopCounter_ / 10 % 2, 128, this.array1_[carModel.id_]);
				// Each car gets its own touch code by ORing its index j into the constant, so a
				// tap identifies which car was touched.
				surface.GameView.AddTouch(g, 24, carX - 43, carY - 49, 40, 52, 131072 | j, bririlin.unity.surface.TouchOption.Create().Margin(0, 0, 0, 0));
			}
			g.PopClip();
			// Scroll arrows and their touch areas appear only when there are more than four cars.
			// The arrows shift two pixels outward on alternate phases, and the wide margins make
			// the tap zones larger than the 32 by 19 sprite.
			if (carsNum > 4)
			{
				this.apdat_.resCom_.DrawSeb(g, baseX + 30 - this.loopCounter_ / 10 % 2 * 2, baseY + 72 - this.loopCounter_ / 10 % 2, 72, 0);
				this.apdat_.resCom_.DrawSeb(g, baseX + 162 + this.loopCounter_ / 10 % 2 * 2, baseY + 40 + this.loopCounter_ / 10 % 2, 72, 1);
				surface.GameView.AddTouch(g, 6, baseX + 30, baseY + 72, 32, 19, 65552, bririlin.unity.surface.TouchOption.Create().Margin(120, 20, 20, 30));
				surface.GameView.AddTouch(g, 6, baseX + 162, baseY + 40, 32, 19, 65554, bririlin.unity.surface.TouchOption.Create().Margin(20, 120, 30, 20));
			}
			g.PushFont(MyFormBase.Jp() ? 12 : 10);
			{
				int boxX = baseX + 76;
				int boxY = baseY;
				Lib.FillBox(g, boxX, boxY, 150, 21, new int[]
				{
					MyFormBase.Color(207, 192, 163, 255), 
					MyFormBase.Color(231, 237, 231, 255)
				});
				g.SetColor(AppData.ColorBlack);
				// The floor and platform label appears only when the set exists and both platform
				// and floor are set. platformNo_ is zero-based, so platform 0 is shown as 1.
				if (this.trainSet_ != null && this.trainSet_.platformNo_ != -1 && this.trainSet_.floor_ != -1)
				{
					g.DrawString(this.apdat_.MakeFloorStr(this.apdat_.map_, this.trainSet_.floor_, LT("B/F")), boxX + 4, boxY + 5);
					g.DrawString(LT("<0>番線", this.trainSet_.platformNo_ + 1), boxX + 21, boxY + 5);
				}
				else
				{
					g.DrawString("未配置", boxX + 4, boxY + 5);
				}
				string name;
				if (this.trainSet_ != null)
				{
					name = this.trainSet_.name_;
				}
				else
				{
					// With no train set yet, a name is generated from TrainManager for display
					// only; nothing here stores it.
					name = game.TrainManager.GetInstance().MakeTrainSetName();
				}
				g.DrawString(name, boxX + 71, boxY + 5);
			}
			g.PopFont();
			// select_ must index a valid entry of ary1_. The parameter panel is skipped for the
			// dummy, but the car box below is still drawn with this model.
			data.CarModel selectedModel = this.ary1_.ElementAt(this.select_) as data.CarModel;
			if (selectedModel.id_ != data.CarModel.IdDummy)
			{
				int paramX = baseX;
				int paramY = baseY + 111;
				Lib.FillBox(g, paramX, paramY, 150, 39, new int[]
				{
					MyFormBase.Color(207, 192, 163, 255), 
					MyFormBase.Color(231, 237, 231, 255)
				});
				// select3_ switches the panel between the selected car's parameters (0) and the
				// whole set's parameters (any other value).
				if (this.select3_ == 0)
				{
					this.DrawCarParams(g, paramX + 4, paramY + 3, selectedModel, this.array1_[selectedModel.id_]);
				}
				else
				{
					this.DrawTrainParams(g, paramX + 4, paramY + 3, this.ary1_, true, this.trainSet_);
				}
				this.DrawCarParamSwitchBox(g, paramX + 1, paramY - 14);
			}
			g.SetColor(184, 184, 184);
			g.DrawRect2(baseX, baseY, 226f, 150f);
			// baseX and baseY are reused as the origin of the lower row: the selected car box at x
			// 5 and the scroll list at x 56.
			baseX = 5;
			baseY = 180;
			int outlineFrame = this.GetSelectCarFrame(selectedModel);
			this.DrawCarBox(g, baseX, baseY, selectedModel, true, outlineFrame);
			baseX = 56;
			baseY = 180;
			this.DrawScrollList(g, baseX, baseY);
			DrawButton(g, "外す", 22, 242, 94, 5, 65564, null);
			DrawButton(g, "編成完了", 126, 242, 94, 5, 65561, null);
		}
		/// <summary>
		/// Packs the swap inputs into the generic fields. value1_ and value2_ are the old and new
		/// car model ids, value3_ is the maximum car count, value5_ is the index being replaced and
		/// ary1_ is the current lineup. Init, Update and Draw for this screen read the fields with
		/// these meanings.
		/// </summary>
		public static SubForm CreateTrainSetConfirm(int beforeCarModelId, int afterCarModelId, int maxCarsNum, java.util.Vector cars, int changeIndex, game.TrainSet trainSet)
		{
			return new SubForm(TYPE_TRAIN_SET_CONFIRM)
			{
				value1_ = beforeCarModelId, 
				value2_ = afterCarModelId, 
				value3_ = maxCarsNum, 
				ary1_ = cars, 
				value5_ = changeIndex, 
				trainSet_ = trainSet
			};
		}
		private void InitTrainSetConfirm()
		{
			// Both ids index carModels_ directly, so they must be valid. Speed and capacity use
			// each model's ground affinity for the set's platform, with -1 as the platform when
			// there is no set.
			data.CarModel beforeModel = this.apdat_.carModels_[this.value1_];
			data.CarModel afterModel = this.apdat_.carModels_[this.value2_];
			int platformNo = (this.trainSet_ == null) ? -1 : this.trainSet_.platformNo_;
			int groundUnderAffinity = this.apdat_.GetGroundUnderAffinity(this.value1_, platformNo);
			int groundUnderAffinity2 = this.apdat_.GetGroundUnderAffinity(this.value2_, platformNo);
			// These differences become the third text row; for example, a new speed of 120 against
			// an old one of 100 gives +20.
			int speedDiff = afterModel.GetSpeed(groundUnderAffinity2) - beforeModel.GetSpeed(groundUnderAffinity);
			int capacityDiff = afterModel.GetCapacity(true, groundUnderAffinity2) - beforeModel.GetCapacity(true, groundUnderAffinity);
			// Builds the lineup as it would be after the swap, putting afterModel in place of the
			// car at value5_.
			java.util.Vector<data.CarModel> newCars = new java.util.Vector<data.CarModel>();
			for (int i = 0; i < this.ary1_.Size(); i++)
			{
				if (i == this.value5_)
				{
					newCars.Add(afterModel);
				}
				else
				{
					data.CarModel carModel3 = this.ary1_.ElementAt(i) as data.CarModel;
					newCars.Add(carModel3);
				}
			}
			// An index at or past the end appends the new car instead; with 3 cars and value5_ = 3
			// the result has 4 cars.
			if (this.value5_ >= this.ary1_.Size())
			{
				newCars.Add(afterModel);
			}
			int speedSum = 0;
			int capacitySum = 0;
			for (int j = 0; j < newCars.Size(); j++)
			{
				data.CarModel carModel4 = newCars.ElementAt(j);
				// Cars for which Check(1) holds add nothing to the speed, capacity or affinity
				// totals. A first car for which Check(4) holds adds speed but not capacity.
				if (!carModel4.Check(1))
				{
					int groundUnderAffinity3 = this.apdat_.GetGroundUnderAffinity(carModel4.id_, platformNo);
					speedSum += carModel4.GetSpeed(groundUnderAffinity3);
					if (!carModel4.Check(4) || j != 0)
					{
						capacitySum += carModel4.GetCapacity(true, groundUnderAffinity3);
					}
				}
			}
			// The affinity totals form a 3 by 2 grid that starts at zero and, when the set is
			// placed, is seeded with the route affinities of its platform.
			int[][] affinities = Lib.CreateDoubleArray<int>(3, 2, 0);
			if (this.trainSet_ != null && this.trainSet_.platformNo_ != -1)
			{
				int[][] routeAffinities = this.apdat_.map_.GetRouteAffinities(this.trainSet_.platformNo_);
				if (routeAffinities != null)
				{
					for (int k = 0; k < routeAffinities.Length; k++)
					{
						for (int l = 0; l < routeAffinities[k].Length; l++)
						{
							// These loops follow routeAffinities' own lengths, so it must fit
							// within 3 by 2. The car loop below follows this grid's lengths, so
							// each customer affinity must be at least 3 by 2.
							affinities[k][l] += routeAffinities[k][l];
						}
					}
				}
			}
			foreach (data.CarModel current in newCars)
			{
				if (!current.Check(1))
				{
					int groundUnderAffinity4 = this.apdat_.GetGroundUnderAffinity(current.id_, platformNo);
					int[][] customerAffinity = current.GetCustomerAffinity(groundUnderAffinity4);
					for (int i = 0; i < affinities.Length; i++)
					{
						for (int j = 0; j < affinities[i].Length; j++)
						{
							affinities[i][j] += customerAffinity[i][j];
						}
					}
				}
			}
			// Index 0 holds the new car alone and index 1 the totals for the whole lineup.
			// select3_ later picks which one is drawn, and tripleArray_ below is arranged the same
			// way.
			this.doubleArray_ = new int[][]
			{
				new int[]
				{
					afterModel.GetSpeed(groundUnderAffinity2), 
					afterModel.GetCapacity(true, groundUnderAffinity2)
				}, 
				new int[]
				{
					speedSum, 
					capacitySum
				}
			};
			this.tripleArray_ = new int[][][]
			{
				afterModel.GetCustomerAffinity(groundUnderAffinity2), 
				affinities
			};
			// The rows are drawn as columns: labels, value templates filled from doubleArray_, and
			// signed differences. The format "+#;-#;#" gives "+20" for 20, "-5" for -5 and an
			// empty string for 0.
			this.textTable_ = new string[][]
			{
				new string[]
				{
					"速度", 
					"最大乗客数"
				}, 
				new string[]
				{
					"<0>", 
					"<0>人"
				}, 
				new string[]
				{
					speedDiff.ToString("+#;-#;#"), 
					capacityDiff.ToString("+#;-#;#")
				}
			};
		}
		/// <summary>
		/// Handles the swap confirmation. The form pops with result 0 when the swap is accepted and
		/// with 1 when it is backed out through soft label 3.
		/// </summary>
		private bool UpdateTrainSetConfirm()
		{
			this.apdat_.resCom_.seb[107].Frame();
			if (this.canvas_.CheckKeyPulse(MyKey.FIRE))
			{
				data.CarModel carModel = this.apdat_.carModels_[this.value2_];
				// With no stock, the car must be bought first. PayCost runs the callback, which
				// adds the car to stock, stores the amount in value4_ and the payment kind in
				// value6_ (1 when paid, 2 for the coin-proxy amount), and only then pops with 0.
				// Returning true keeps the form open until that happens.
				if (carModel.GetStock() <= 0)
				{
					this.apdat_.PayCost(carModel.GetPrice(), 1, delegate(bool paid)
					{
						carModel.AddStock(1);
						if (paid)
						{
							this.value4_ = carModel.GetPrice();
							this.value6_ = 1;
						}
						else
						{
							this.value4_ = this.apdat_.GetMoneyProxyCoin(carModel.GetPrice());
							this.value6_ = 2;
						}
						this.Pop(0);
					});
					return true;
				}
				return this.Pop(0);
			}
			else
			{
				// These two key pulses set select3_ to 0 or 1, switching every panel between the
				// single car and the whole lineup.
				if (this.canvas_.CheckKeyPulse(67108864))
				{
					this.select3_ = 0;
				}
				else if (this.canvas_.CheckKeyPulse(134217728))
				{
					this.select3_ = 1;
				}
				else if (this.apdat_.IsPushSoftLabel(3))
				{
					return this.Pop(1);
				}
				return true;
			}
		}
		private void DrawTrainSetConfirm(bririlin.unity.ui.Graphics g)
		{
			int x = 0;
			int y = 0;
			int carsNum = this.ary1_.Size();
			bool isFull = carsNum >= this.value3_;
			int freeSlots = this.value3_ - (carsNum - 1);
			if (isFull)
			{
				data.CarModel carModel = this.ary1_.ElementAt(carsNum - 1) as data.CarModel;
				if (carModel.id_ != data.CarModel.IdDummy)
				{
					freeSlots--;
				}
			}
			base.DrawWindow(g, "車両の入替え", 1);
			if (this.apdat_.IsSeason(2))
			{
				this.apdat_.resCom_.DrawSeb(g, 5, 6, 107);
			}
			g.PushFont(10);
			data.CarModel beforeModel = this.apdat_.carModels_[this.value1_];
			data.CarModel afterModel = this.apdat_.carModels_[this.value2_];
			this.apdat_.DrawCar(g, x + 70, y + 82, beforeModel.seb_, 2, beforeModel, 50);
			g.SetColor(AppData.ColorWhite);
			g.DrawStringBold(LT("Lv<0>", beforeModel.level_), x + 54, y + 79, AppData.ColorBlack, 2);
			this.apdat_.DrawCar(g, x + 193, y + 82, afterModel.seb_, 2, afterModel, 50);
			g.SetColor(AppData.ColorWhite);
			g.DrawStringBold(LT("Lv<0>", afterModel.level_), x + 182, y + 79, AppData.ColorBlack, 2);
			// Picks a different number sprite set when the stock is zero or less.
			int numSeb = (afterModel.GetStock() > 0) ? 78 : 111;
			this.apdat_.DrawNumImage(g, "×" + afterModel.GetStock(), numSeb, x + 199, y + 34, 1, false, 100);
			for (int i = 0; i < 3; i++)
			{
				this.apdat_.resCom_.DrawSeb(g, x + 100 + i * 12, y + 49, 68);
			}
			this.DrawCarParamSwitchBox(g, 13 + (Jp() ? 74 : 64), 84);
			Lib.FillBox(g, 13, 97, 210, 110, new int[]
			{
				MyFormBase.Color(185, 185, 185, 255), 
				AppData.ColorWhite
			});
			int[] colors = new int[]
			{
				AppData.ColorBlue, 
				AppData.ColorBlack, 
				AppData.ColorBlue
			};
			// Each entry gives a column's x offset from 13 and the alignment argument for
			// DrawString, one per textTable_ row, so labels, values and differences line up in
			// three columns.
			int[][] columns = new int[][]
			{
				new int[]
				{
					67, 
					2
				}, 
				new int[]
				{
					113, 
					1
				}, 
				new int[]
				{
					154, 
					2
				}
			};
			for (int i = 0; i < this.textTable_.Length; i++)
			{
				string[] texts = this.textTable_[i];
				int[] column = columns[i];
				for (int j = 0; j < texts.Length; j++)
				{
					g.SetColor(colors[i]);
					// Any text starting with "-" is drawn in red, which marks negative
					// differences. Zero differences are empty strings and draw nothing.
					if (texts[j].StartsWith("-"))
					{
						g.SetColor(AppData.ColorRed);
					}
					string s = texts[j];
					// Only the template row is filled in, using the value that select3_ picks from
					// doubleArray_.
					if (i == 1)
					{
						s = LT(s, this.doubleArray_[this.select3_][j]);
					}
					g.DrawString(s, 13 + column[0], 103 + j * 16, column[1]);
				}
			}
			g.SetColor(AppData.ColorBlue);
			g.DrawString("相性", 19f, 136f);
			int platformNo = (this.trainSet_ == null) ? -1 : this.trainSet_.platformNo_;
			int groundUnderAffinity = this.apdat_.GetGroundUnderAffinity(this.value1_, platformNo);
			int groundUnderAffinity2 = this.apdat_.GetGroundUnderAffinity(this.value2_, platformNo);
			// The boxes show totals chosen from tripleArray_ by select3_. The change shown beside
			// each is always new model minus old model, and the old model's share is left out when
			// Check(1) holds, matching how Init skips such cars.
			int[][] affinities = this.tripleArray_[this.select3_];
			for (int k = 0; k < 3; k++)
			{
				int boxX = 41;
				int boxY = 134 + k * 23;
				int[] affinity = affinities[k];
				int maleChange = afterModel.GetCustomerAffinity(groundUnderAffinity2)[k][0];
				int femaleChange = afterModel.GetCustomerAffinity(groundUnderAffinity2)[k][1];
				if (!beforeModel.Check(1))
				{
					maleChange -= beforeModel.GetCustomerAffinity(groundUnderAffinity)[k][0];
					femaleChange -= beforeModel.GetCustomerAffinity(groundUnderAffinity)[k][1];
				}
				this.DrawAffinityListBox(g, boxX + 1, boxY + 1, k, 0, affinity[0], maleChange);
				this.DrawAffinityListBox(g, boxX + 1 + 84, boxY + 1, k, 1, affinity[1], femaleChange);
				g.SetColor(156, 183, 219);
				g.DrawRect2(boxX, boxY, 170f, 24f);
			}
			g.PopFont();
			// With no stock, this draws a purchase button showing the price; otherwise it draws a
			// plain confirm button. Both register the same touch code 3.
			if (afterModel.GetStock() <= 0)
			{
				// x and y are assigned inside the call, so the sprite, price and label that follow
				// use the button's origin.
				DrawButtonBase(g, x = 41, y = 210, 156);
				this.apdat_.resCom_.DrawSeb(g, x + 9, y + 5, 34);
				this.apdat_.DrawNumImage(g, YEN("万", afterModel.GetPrice()), 26, x + 25, y + 7, 1, false, 100);
				g.SetColor(50, 50, 50);
				g.DrawStringBold(LF(", -15"), "購入", x + 122, y + 12, Lib.GetColorOfRGB(215, 215, 215), 32);
				surface.GameView.AddTouch(g, 3, x, y, 156, 24);
			}
			else
			{
				x = 71;
				y = 210;
				DrawButton(g, "決定", x, y, 94, 0, 0, null);
				surface.GameView.AddTouch(g, 3, x, y, 94, 24);
			}
			this.apdat_.DrawChara(g, 24, 235, 38, this.loopCounter_, 34, 100);
			this.apdat_.DrawChara(g, 213, 235, 39, this.loopCounter_, 34, 100);
			if (this.apdat_.IsSeason(2))
			{
				this.DrawSaleBox(g, 7, 241);
			}
		}
		public static SubForm CreateTrainPlace(game.TrainSet trainSet)
		{
			SubForm form = new SubForm(TYPE_TRAIN_PLACE);
			form.trainSet_ = trainSet;
			return form;
		}
		/// <summary>
		/// Lists every platform of the first map in ary1_ and builds a parallel array holding the
		/// train set bound to each platform, with null where there is none. The affinity table for
		/// the list rows is derived from that array.
		/// </summary>
		private void InitTrainPlace()
		{
			game.Map map = this.apdat_.maps_[0];
			game.TrainManager instance = game.TrainManager.GetInstance();
			this.ary1_ = new java.util.Vector();
			foreach (game.Platform current in map.platforms_)
			{
				this.ary1_.Add(current);
			}
			game.TrainSet[] trainSets = new game.TrainSet[this.ary1_.Size()];
			for (int i = 0; i < trainSets.Length; i++)
			{
				game.Platform platform = this.ary1_.ElementAt(i) as game.Platform;
				trainSets[i] = game.TrainManager.GetInstance().SearchTrainSet(platform.platformNo_);
			}
			this.array1_ = MakeTrainSetUpperUnderAffinities(trainSets);
			int platformsNum = this.ary1_.Size();
			// The list has one row per platform, each 220 by 60, and its visible area is capped at
			// 131 pixels.
			this.scrollList_ = new ext.util.ScrollList(1, 3, platformsNum, platformsNum, 60, 1, 131072, 0, true).SetElementSize(220, 60).SetScrollBarOffset(2).SetListAreaHeightMax(131);
			this.ScrollListElementRender = new SubForm.ScrollListElementRenderMethod(this.DrawTrainPlaceListBoxRender);
		}
		private bool UpdateTrainPlace()
		{
			this.scrollList_.Update(true);
			if (this.canvas_.CheckKeyPulse(MyKey.FIRE))
			{
				game.Platform platform = this.ary1_.ElementAt(this.select_) as game.Platform;
				// A platform with no route (Route == -1) cannot take a train, and choosing the
				// set's current platform does nothing.
				if (platform.Route == -1)
				{
					return true;
				}
				game.TrainManager instance = game.TrainManager.GetInstance();
				game.TrainSet trainSet = instance.SearchTrainSet(platform.platformNo_);
				// A platform used by another set is first freed by unbinding that set, and then
				// this set is bound, so two sets do not end up sharing it through this path.
				if (trainSet == null)
				{
					this.trainSet_.BindPlatform(platform);
				}
				else
				{
					if (trainSet == this.trainSet_)
					{
						return true;
					}
					trainSet.UnbindPlatform();
					this.trainSet_.BindPlatform(platform);
				}
				// Fares are recalculated after the change. This form is popped before the message
				// box is pushed, so the message takes its place.
				this.apdat_.UpdateFareRange();
				this.Pop();
				// The set name and the one-based platform number are passed together as a single
				// tab-joined argument for the two placeholders.
				return this.Push(CreateMessageBox(LT("<0>を<1>番線に配置しました。\n次の発車から反映されます。", this.trainSet_.name_ + "\t" + (platform.platformNo_ + 1))));
			}
			else
			{
				if (this.apdat_.IsPushSoftLabel(3))
				{
					return this.Pop();
				}
				return true;
			}
		}
		private void DrawTrainPlace(bririlin.unity.ui.Graphics g)
		{
			int x = 0;
			int y = 0;
			base.DrawWindow(g, "車両の配置", 0);
			g.PushFont(10);
			x = 5;
			y = 29;
			this.DrawTrainSetBox(g, x, y, -1, this.trainSet_, Color(98, 213, 209, 255), false);
			int elementWidth = this.scrollList_.GetElementWidth();
			string title = MyFormBase.LT("入替え先");
			g.SetColor(53, 49, 247);
			g.DrawString(title, x + elementWidth / 2, 90f, 2);
			int titleWidth = g.GetFont(null).StringWidth(title);
			// Splits the width left after the title and 10 pixels of gaps between two lines. With
			// the 220 element width and a 40 pixel title, each line is 85 pixels, running from 5
			// to 90 and from 140 to 225.
			int lineWidth = (elementWidth - titleWidth - 10) / 2;
			g.DrawLine(5f, 95f, 5 + lineWidth, 95f, 1f);
			g.DrawLine(5 + lineWidth + 5 + titleWidth + 5, 95f, 5 + lineWidth + 5 + titleWidth + 5 + lineWidth, 95f, 1f);
			x = 5;
			y = 101;
			this.DrawScrollList(g, x, y);
			g.PopFont();
			x = 18;
			y = 242;
			this.apdat_.DrawFukidashi(g, "何番線に配置しましょう", MyFormBase.Color(117, 116, 116, 255), x, y, 202, 19, 158, 34, false, 0);
			this.apdat_.DrawChara(g, x + 166, y + 41, 39, this.loopCounter_, 28, 100);
		}
		public static SubForm CreateRouteSelect(game.Platform platform)
		{
			return new SubForm(TYPE_ROUTE_SELECT){platform_ = platform};
		}
		/// <summary>
		/// Lists routes whose state_ is nonzero or that have found points on the current map's id.
		/// bool1_ records whether a platform was given up front, so a cancelled confirmation clears
		/// platform_ only when the platform was picked on this screen.
		/// </summary>
		private void InitRouteSelect()
		{
			int id = this.apdat_.map_.GetMapData().id_;
			this.ary1_ = new java.util.Vector();
			foreach (data.RouteData current in this.apdat_.routeData_)
			{
				if (current.state_ != 0 || current.foundRoutePoints_[id] != 0)
				{
					this.ary1_.Add(current);
				}
			}
			this.bool1_ = (this.platform_ != null);
			int routesNum = this.ary1_.Size();
			this.scrollList_ = new ext.util.ScrollList(1, 5, routesNum, routesNum, 40, 1, 131072, 0, true).SetElementSize(218, 40);
			this.ScrollListElementRender = new SubForm.ScrollListElementRenderMethod(this.DrawRouteSelectListBoxRender);
			// A different event runs depending on whether the screen was opened for a known
			// platform.
			if (this.platform_ == null)
			{
				this.apdat_.ExecEvent(52, null, string.Empty, -1);
				return;
			}
			this.apdat_.ExecEvent(117, null, string.Empty, -1);
		}
		/// <summary>
		/// Handles a returned dialog first, then list input. Without a platform, FIRE opens a
		/// platform picker; its result sets platform_, and KeyClick simulates FIRE so the FIRE
		/// branch runs again with the platform known and opens the yes/no dialog.
		/// </summary>
		private bool UpdateRouteSelect()
		{
			this.apdat_.resCom_.seb[65].Frame();
			if (this.dialog_ != null)
			{
				SubForm subForm = this.dialog_;
				this.dialog_ = null;
				if (subForm.type_ == TYPE_PLATFORM_SELECT)
				{
					if (subForm.result_ != -1)
					{
						this.platform_ = this.apdat_.map_.GetPlatform(subForm.result_);
						this.canvas_.KeyClick(MyKey.FIRE);
					}
				}
				else
				{
					// Result 0 accepts. The route is marked as not new, its period is reset and it
					// is assigned to the platform, all before any train set work.
					if (subForm.result_ == 0)
					{
						data.RouteData routeData = this.ary1_.ElementAt(this.select_) as data.RouteData;
						routeData.new_ = false;
						routeData.ResetPeriodMonth();
						this.platform_.Route = routeData.id_;
						game.TrainManager instance = game.TrainManager.GetInstance();
						// A platform without a set gets a new set, made of car model 0, in the
						// first free slot, and the set is bound to it. With no free slot, event 18
						// runs and the screen stays open while the route stays assigned.
						if (instance.SearchTrainSet(this.platform_.platformNo_) == null)
						{
							game.Map map = this.apdat_.maps_[0];
							int slot = instance.SearchEmptyTrainSetSlot();
							if (slot == -1)
							{
								this.apdat_.ExecEvent(18, null, string.Empty, -1);
								return true;
							}
							game.TrainSet trainSet = instance.CreateTrainSet(slot, new data.CarModel[]
							{
								this.apdat_.carModels_[0]
							});
							trainSet.BindPlatform(this.platform_);
						}
						this.apdat_.UpdateFareRange();
						// All subforms are popped and the static render is refreshed, so the map
						// shows the new route before the announcement event is pushed.
						this.apdat_.PopAllSubForms();
						this.apdat_.frmGame_.UpdateStaticRender();
						this.Push(MakeEvent(5, routeData.name_, null, false));
						this.apdat_.ExecEvent(53, null, string.Empty, -1);
						return true;
					}
					// Any other result leaves the route unset; platform_ is cleared only when it
					// came from the platform picker.
					if (!this.bool1_)
					{
						this.platform_ = null;
					}
				}
			}
			this.scrollList_.Update(true);
			if (this.canvas_.CheckKeyPulse(MyKey.FIRE))
			{
				data.RouteData routeData2 = this.ary1_.ElementAt(this.select_) as data.RouteData;
				// Routes listed only because of found points (state_ 0) cannot be chosen, nor can
				// a route that a platform already serves.
				if (routeData2.state_ == 0)
				{
					return true;
				}
				int platformNo = game.TrainManager.GetInstance().SearchPlatformNoOfRoute(routeData2.id_);
				if (platformNo != -1)
				{
					return true;
				}
				if (this.platform_ != null)
				{
					this.dialog_ = MakeDialog(MyFormBase.LT("<0>を設定しますか？", routeData2.name_), "はい\tいいえ", 1, "確認");
					return this.Push(this.dialog_);
				}
				this.dialog_ = new SubForm(TYPE_PLATFORM_SELECT);
				return this.Push(this.dialog_);
			}
			else
			{
				if (this.apdat_.IsPushSoftLabel(3))
				{
					return this.Pop();
				}
				return true;
			}
		}
		private void DrawRouteSelect(bririlin.unity.ui.Graphics g)
		{
			int x = 0;
			int y = 0;
			// The title appends the value of save_.ints[29] after the points label.
			base.DrawWindow(g, LT("接続する路線") + "    " + LT("路線ﾎﾟｲﾝﾄ") + " " + this.apdat_.save_.ints[29], 0);
			x = 6;
			y = 30;
			this.DrawScrollList(g, x, y);
			x = 44;
			y = 241;
			g.PushFont(10);
			for (int i = 0; i < 3; i++)
			{
				this.DrawGenerationBox(g, x + i * 48, y, i);
			}
			g.PopFont();
		}
		/// <summary>
		/// Refreshes the research list, then builds a fixed ten-row list with rows of 222 by 50 and
		/// a height cap of 179 pixels.
		/// </summary>
		private void InitResearch()
		{
			game.ResearchManager.GetInstance().UpdateResearchList(false);
			int rowsNum = 10;
			this.scrollList_ = new ext.util.ScrollList(1, 4, rowsNum, rowsNum, 50, 1, 131072, 0, true).SetElementSize(222, 50).SetScrollBarOffset(1).SetListAreaHeightMax(179);
			this.ScrollListElementRender = new SubForm.ScrollListElementRenderMethod(this.ResearchListBoxRender);
			this.apdat_.ExecEvent(54, null, string.Empty, -1);
		}
		private bool UpdateResearch()
		{
			// The speed-up confirmation spends a flat 5 coins to finish the stored researcher's
			// research at once. The slot dialog (id 94) spends GetOpenSlotCoinCost and adds a
			// slot. Either shortage runs the not-enough event and ends this update.
			if (this.dialog_ != null)
			{
				SubForm subForm = this.dialog_;
				this.dialog_ = null;
				if (subForm.dialogId_ == DLGID_SPEED_UP)
				{
					if (subForm.result_ == 0)
					{
						if (this.apdat_.CheckCoin(5))
						{
							this.apdat_.SubCoin(5);
							this.apdat_.ExecEvent(19, null, string.Empty, -1);
							game.ResearchManager.GetInstance().CompleteResearch(subForm.researcher_);
							return true;
						}
						this.apdat_.ExecNotEnoughEvent(2);
						return true;
					}
				}
				else if (subForm.dialogId_ == 94 && subForm.result_ == 0)
				{
					game.ResearchManager instance = game.ResearchManager.GetInstance();
					int openSlotCoinCost = instance.GetOpenSlotCoinCost();
					if (this.apdat_.CheckCoin(openSlotCoinCost))
					{
						this.apdat_.SubCoin(openSlotCoinCost);
						instance.AddSlot();
					}
					else
					{
						this.apdat_.ExecNotEnoughEvent(2);
						return true;
					}
				}
			}
			this.scrollList_.Update(true);
			if (this.canvas_.CheckKeyPulse(MyKey.FIRE))
			{
				// A pending researcher recruit box takes precedence over any row action.
				if (this.OpenResearcherRecruitBox())
				{
					return true;
				}
				game.ResearchManager instance2 = game.ResearchManager.GetInstance();
				int openSlotsNum = instance2.GetOpenSlotsNum();
				// Rows below openSlotsNum are slots, the row at openSlotsNum offers buying another
				// slot, and rows past it do nothing. With 3 open slots, row 3 buys a slot and rows
				// 4 to 9 do nothing.
				game.Researcher researcher = instance2.GetResearcher(this.select_);
				if (this.select_ == openSlotsNum)
				{
					this.dialog_ = MakeDialog("研究員枠を増やしますか？", string.Concat(new object[]
					{
						"[c",
						instance2.GetOpenSlotCoinCost(),
						"]",
						MyFormBase.LT("追加")
					}), 0, "確認");
					this.dialog_.dialogId_ = 94;
					return this.Push(this.dialog_);
				}
				if (this.select_ > openSlotsNum)
				{
					return true;
				}
				if (researcher == null)
				{
					return this.Push(SubForm.CreateRecruitSelect(this.select_));
				}
				// A newly hired researcher's first tap only clears the newEmploy_ flag. Later taps
				// open the speed-up dialog while research is running, and otherwise open the
				// researcher's menu.
				if (researcher.GetCharacter().newEmploy_)
				{
					researcher.GetCharacter().newEmploy_ = false;
					return true;
				}
				if (researcher.IsRunning())
				{
					data.ResearchData research = researcher.GetResearch();
					// The 5 shown in the dialog matches the 5 coins charged when it is accepted.
					// The researcher is stored on the dialog so the result handler knows whose
					// research to finish.
					this.dialog_ = MakeDialog(5, MyFormBase.LT("研究中の「<0>」を\nすぐ完成させますか？", research.name_), string.Concat(new object[]
					{
						"[c",
						5,
						"]",
						MyFormBase.LT("すぐ完成")
					}), 0, "確認", null);
					this.dialog_.dialogId_ = DLGID_SPEED_UP;
					this.dialog_.researcher_ = researcher;
					return this.Push(this.dialog_);
				}
				return this.Push(SubForm.CreateResearchMenu(this.select_));
			}
			else
			{
				// Backing out closes the screen only when no recruit box opened instead.
				if (this.apdat_.IsPushSoftLabel(3) && !this.OpenResearcherRecruitBox())
				{
					return this.Pop();
				}
				return true;
			}
		}
		private void DrawResearch(bririlin.unity.ui.Graphics g)
		{
			int x = 0;
			int y = 0;
			base.DrawWindow(g, "研究投資", 0);
			x = 7;
			y = 28;
			for (int i = 0; i < 3; i++)
			{
				int boxX = x + i * 74;
				int boxY = y;
				this.DrawResearchTypeNumBox(g, boxX, boxY, i);
			}
			x = 4;
			y = 57;
			this.DrawScrollList(g, x, y);
			this.DrawTotalSalary(g, 6, 241);
		}
		public static SubForm CreateResearchMenu(int slotIndex)
		{
			return new SubForm(TYPE_RESEARCH_MENU){value1_ = slotIndex};
		}
		/// <summary>
		/// value1_ is the slot index. The slot must hold a researcher, since its character is read
		/// right away.
		/// </summary>
		private void InitResearchMenu()
		{
			this.researcher_ = game.ResearchManager.GetInstance().GetResearcher(this.value1_);
			this.apdat_.ExecEvent(56, null, string.Empty, this.researcher_.GetCharacter().id_);
		}
		private bool UpdateResearchMenu()
		{
			if (this.dialog_ != null)
			{
				SubForm subForm = this.dialog_;
				this.dialog_ = null;
				// Layoff is confirmed by result 1, unlike the other dialogs here, which accept on
				// 0. After removal the menu is popped, and the character is read from the
				// still-held researcher_ to show its talks_[2] entry.
				if (subForm.dialogId_ == DLGID_LAYOFF && subForm.result_ == 1)
				{
					game.ResearchManager.GetInstance().RemoveResearcher(this.value1_);
					this.Pop();
					data.Character character = this.researcher_.GetCharacter();
					this.apdat_.ExecEvent(20, null, character.name_, -1);
					return this.Push(this.MakeTalkForm(character.talks_[2], character.id_, string.Empty));
				}
			}
			if (this.canvas_.CheckKeyPulse(MyKey.FIRE))
			{
				// The three investment menus are blocked once there are eight or more popups, and
				// event 133 runs instead.
				if (this.select_ == 0 || this.select_ == 1 || this.select_ == 2)
				{
					if (game.PopupSystem.GetInstance().GetPopupsNum() >= 8)
					{
						this.apdat_.ExecEvent(133, null, string.Empty, -1);
						return true;
					}
				}
				if (this.select_ == 0)
				{
					return this.Push(SubForm.CreateTrainDevelop(this.value1_));
				}
				if (this.select_ == 1)
				{
					return this.Push(SubForm.CreateBuildInvest(this.value1_));
				}
				if (this.select_ == 2)
				{
					return this.Push(SubForm.CreateTownDevelop(this.value1_));
				}
				if (this.select_ == 3)
				{
					return this.Push(SubForm.CreateResearcherLevelUp(this.researcher_));
				}
				if (this.select_ == 4)
				{
					return this.Push(SubForm.CreateRecruitSelect(this.value1_));
				}
				if (this.select_ == 5)
				{
					this.apdat_.ExecEvent(97, null, string.Empty, -1);
					this.dialog_ = MakeDialog(MyFormBase.LT("<0>を\n解雇しますか?", this.researcher_.GetCharacter().name_), ButtonHaiIIe, 0, "確認");
					this.dialog_.dialogId_ = DLGID_LAYOFF;
					return this.Push(this.dialog_);
				}
			}
			else if (this.apdat_.IsPushSoftLabel(3))
			{
				return this.Pop();
			}
			return true;
		}
		private void DrawResearchMenu(bririlin.unity.ui.Graphics g)
		{
			int x = 0;
			int y = 0;
			base.DrawWindow(g, "研究投資", 1);
			x = 28;
			y = 35;
			string[] menuNames = new string[]
			{
				main.AppData.ResearchStrs[0],
				main.AppData.ResearchStrs[1],
				main.AppData.ResearchStrs[2],
				"ﾚﾍﾞﾙｱｯﾌﾟ"
			};
			// Draws a 2 by 2 grid of tiles 95 pixels apart across and 87 down. menu = j + i * 2
			// numbers them 0 and 1 across the top and 2 and 3 below, matching the select_ branches
			// in UpdateResearchMenu.
			for (int i = 0; i < 2; i++)
			{
				for (int j = 0; j < 2; j++)
				{
					int boxX = x + j * 95;
					int boxY = y + i * 87;
					int menu = j + i * 2;
					this.apdat_.resCom2_.DrawSeb(g, boxX, boxY, 63);
					// Tiles 0 to 2 show how many research items of that kind are unlocked; tile 3
					// shows the researcher instead.
					if (menu != 3)
					{
						game.ResearchManager instance = game.ResearchManager.GetInstance();
						this.apdat_.DrawNumberCircle(g, boxX - 6, boxY - 6, instance.GetNumUnlockedResearchOf(menu), 100);
					}
					g.SetColor(AppData.ColorBlack);
					g.DrawString(menuNames[menu], boxX + 40, boxY + 11, 2);
					this.apdat_.resCom2_.DrawSebAnchor(g, boxX + 40, boxY + 46, 115, menu, 34);
					if (menu == 3)
					{
						this.apdat_.DrawHuman(g, boxX + 40, boxY + 62, 2, this.loopCounter_, this.researcher_.GetCharacter(), 100, -1);
					}
					// Tile taps use 131072 | menu. The two buttons below use 131076 and 131077,
					// which equal 131072 | 4 and 131072 | 5 and line up with the replace and
					// layoff branches.
					surface.GameView.AddTouch(g, 3, boxX, boxY, 80, 80, 131072 | menu);
				}
			}
			DrawButton(g, "入れ替える", 28, 208, 80, 3, 131076, null);
			DrawButton(g, "解雇", 123, 208, 80, 3, 131077, null);
			this.DrawSkillBox(g, 6, 241, this.researcher_);
		}
		/// <summary>
		/// Stores the researcher slot index in value1_ for the build investment screen.
		/// </summary>
		public static SubForm CreateBuildInvest(int researcherIndex)
		{
			return new SubForm(TYPE_BUILD_INVEST){value1_ = researcherIndex};
		}
	}
}
