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
		private void DrawTrainSet(bririlin.unity.ui.Graphics g)
		{
			int baseX;
			int num;
			int num2 = this.ary1_.Size();
			bool flag = num2 >= this.value2_;
			int num3 = this.value2_ - (num2 - 1);
			if (flag)
			{
				data.CarModel lastCar = this.ary1_.LastElement() as data.CarModel;
				if (lastCar.id_ == data.CarModel.IdDummy)
				{
					flag = false;
				}
				else
				{
					num3--;
				}
			}
			base.DrawWindow(g, MyFormBase.LT("車両の編成") + " " + MyFormBase.LT("", (long)num3), 1);
			if (this.apdat_.IsCostSale(2))
			{
				this.DrawSeb(g, 4, 5, 3, 107);
			}
			baseX = 5;
			num = TYPE_RESEARCH_MENU;
			Lib.FillBox(g, baseX + 1, num + 1, 224, 148, MyFormBase.Color(198, 209, 138, 255));
			g.PushClip((float)(baseX + 1), (float)(num + 1), 224f, 148f);
			for (int k = 0; k < 2; k++)
			{
				for (int i = -1; i < 10; i++)
				{
					int x = baseX + i * 24;
					int y = num + TYPE_MAIL + i * 12 - k * 24;
					this.apdat_.resCom_.DrawSeb(g, (float)x, (float)y, 73);
				}
			}
			for (int j = 0; j < num2; j++)
			{
				int num4 = baseX + TYPE_RANKING_BONUS + (j - this.value3_) * TYPE_YEARLY_REPORT;
				int num5 = num + TYPE_RANKING_BONUS + (j - this.value3_) * 22;
				int place = 1;
				data.CarModel carModel = this.ary1_.ElementAt(j) as data.CarModel;
				bool flag3 = carModel.Check(4);
				if (flag)
				{
					place = game.Car.GetPlaceInTrainSet(j, num2, 3, flag3);
				}
				else
				{
					place = game.Car.GetPlaceInTrainSet(j, num2 - 1, 3, flag3);
				}
				this.apdat_.DrawCar(g, num4, num5, carModel.seb_, place, carModel, TYPE_MAP_LOAD);
				this.apdat_.DrawNumImage(g, (long)(j + 1), 77, num4 - TYPE_MAP_LEVEL_UP, num5 - 20, 1, false, SHOP_SELECT_MENU_SIZE);
				if (j == this.select_)
				{
					this.apdat_.resGame2_.DrawSeb(g, (float)(num4 - 10), (float)(num5 - 34 + this.loopCounter_ / 10 % 2), 5, 0);
				}
				if (j == 0)
				{
					this.apdat_.resCom_.DrawSeb(g, (float)(num4 - TYPE_TOWN_DEVELOP_CONFIRM), (float)(num5 - 13), 108);
				}
				this.apdat_.resCom_.DrawSeb(g, (float)(num4 - 19), (float)(num5 - 21 + this.loopCounter_ / 10 % 2), 128, this.array1_[carModel.id_]);
				surface.GameView.AddTouch(g, 24, num4 - TYPE_YEARLY_REPORT, num5 - TYPE_HIGHSCORE, 40, TYPE_TRAIN_SET_APPLY, 131072 | j, bririlin.unity.surface.TouchOption.Create().Margin(0, 0, 0, 0));
			}
			g.PopClip();
			if (num2 > 4)
			{
				this.apdat_.resCom_.DrawSeb(g, (float)(baseX + 30 - this.loopCounter_ / 10 % 2 * 2), (float)(num + 72 - this.loopCounter_ / 10 % 2), 72, 0);
				this.apdat_.resCom_.DrawSeb(g, (float)(baseX + 162 + this.loopCounter_ / 10 % 2 * 2), (float)(num + 40 + this.loopCounter_ / 10 % 2), 72, 1);
				surface.GameView.AddTouch(g, 6, baseX + 30, num + 72, TYPE_MAIL, 19, 65552, bririlin.unity.surface.TouchOption.Create().Margin(120, 20, 20, 30));
				surface.GameView.AddTouch(g, 6, baseX + 162, num + 40, TYPE_MAIL, 19, 65554, bririlin.unity.surface.TouchOption.Create().Margin(20, 120, 30, 20));
			}
			g.PushFont(MyFormBase.Jp() ? 12 : 10);
			{
				int num6 = baseX + 76;
				int y9 = num;
				Lib.FillBox(g, num6, y9, 150, 21, new int[]
				{
					MyFormBase.Color(207, 192, 163, 255), 
					MyFormBase.Color(231, 237, 231, 255)
				});
				g.SetColor(AppData.ColorBlack);
				if (this.trainSet_ != null && this.trainSet_.platformNo_ != -1 && this.trainSet_.floor_ != -1)
				{
					g.DrawString(this.apdat_.MakeFloorStr(this.apdat_.map_, this.trainSet_.floor_, MyFormBase.LT("B/F")), (float)(num6 + 4), (float)(y9 + 5));
					g.DrawString(MyFormBase.LT("<0>番線", (long)(this.trainSet_.platformNo_ + 1)), (float)(num6 + 21), (float)(y9 + 5));
				}
				else
				{
					g.DrawString("未配置", (float)(num6 + 4), (float)(y9 + 5));
				}
				string text;
				if (this.trainSet_ != null)
				{
					text = this.trainSet_.name_;
				}
				else
				{
					text = game.TrainManager.GetInstance().MakeTrainSetName();
				}
				g.DrawString(text, (float)(num6 + 71), (float)(y9 + 5));
			}
			g.PopFont();
			data.CarModel carModel2 = this.ary1_.ElementAt(this.select_) as data.CarModel;
			if (carModel2.id_ != data.CarModel.IdDummy)
			{
				int num7 = baseX;
				int num8 = num + 111;
				Lib.FillBox(g, num7, num8, 150, TYPE_CAMERA_MOVE, new int[]
				{
					MyFormBase.Color(207, 192, 163, 255), 
					MyFormBase.Color(231, 237, 231, 255)
				});
				if (this.select3_ == 0)
				{
					this.DrawCarParams(g, num7 + 4, num8 + 3, carModel2, this.array1_[carModel2.id_]);
				}
				else
				{
					this.DrawTrainParams(g, num7 + 4, num8 + 3, this.ary1_, true, this.trainSet_);
				}
				this.DrawCarParamSwitchBox(g, num7 + 1, num8 - 14);
			}
			g.SetColor(184, 184, 184);
			g.DrawRect2(baseX, num, 226f, 150f);
			baseX = 5;
			num = 180;
			int outlineFrame = this.GetSelectCarFrame(carModel2);
			this.DrawCarBox(g, baseX, num, carModel2, true, outlineFrame);
			baseX = TYPE_RANKING_BONUS;
			num = 180;
			this.DrawScrollList(g, baseX, num);
			DrawButton(g, "外す", 22, 242, 94, 5, 65564, null);
			DrawButton(g, "編成完了", 126, 242, 94, 5, 65561, null);
		}
		public static SubForm CreateTrainSetConfirm(int beforeCarModelId, int afterCarModelId, int maxCarsNum, java.util.Vector cars, int changeIndex, game.TrainSet trainSet)
		{
			return new SubForm(25)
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
			data.CarModel carModel = this.apdat_.carModels_[this.value1_];
			data.CarModel carModel2 = this.apdat_.carModels_[this.value2_];
			int num = (this.trainSet_ == null) ? -1 : this.trainSet_.platformNo_;
			int groundUnderAffinity = this.apdat_.GetGroundUnderAffinity(this.value1_, num);
			int groundUnderAffinity2 = this.apdat_.GetGroundUnderAffinity(this.value2_, num);
			int num2 = carModel2.GetSpeed(groundUnderAffinity2) - carModel.GetSpeed(groundUnderAffinity);
			int num3 = carModel2.GetCapacity(true, groundUnderAffinity2) - carModel.GetCapacity(true, groundUnderAffinity);
			java.util.Vector<data.CarModel> vector = new java.util.Vector<data.CarModel>();
			for (int i = 0; i < this.ary1_.Size(); i++)
			{
				if (i == this.value5_)
				{
					vector.Add(carModel2);
				}
				else
				{
					data.CarModel carModel3 = this.ary1_.ElementAt(i) as data.CarModel;
					vector.Add(carModel3);
				}
			}
			if (this.value5_ >= this.ary1_.Size())
			{
				vector.Add(carModel2);
			}
			int num4 = 0;
			int num5 = 0;
			for (int j = 0; j < vector.Size(); j++)
			{
				data.CarModel carModel4 = vector.ElementAt(j);
				if (!carModel4.Check(1))
				{
					int groundUnderAffinity3 = this.apdat_.GetGroundUnderAffinity(carModel4.id_, num);
					num4 += carModel4.GetSpeed(groundUnderAffinity3);
					if (!carModel4.Check(4) || j != 0)
					{
						num5 += carModel4.GetCapacity(true, groundUnderAffinity3);
					}
				}
			}
			int[][] array = ext.util.Lib.CreateDoubleArray<int>(3, 2, 0);
			if (this.trainSet_ != null && this.trainSet_.platformNo_ != -1)
			{
				int[][] routeAffiniies = this.apdat_.map_.GetRouteAffiniies(this.trainSet_.platformNo_);
				if (routeAffiniies != null)
				{
					for (int k = 0; k < routeAffiniies.Length; k++)
					{
						for (int l = 0; l < routeAffiniies[k].Length; l++)
						{
							array[k][l] += routeAffiniies[k][l];
						}
					}
				}
			}
			foreach (data.CarModel current in vector)
			{
				if (!current.Check(1))
				{
					int groundUnderAffinity4 = this.apdat_.GetGroundUnderAffinity(current.id_, num);
					int[][] customerAffinity = current.GetCustomerAffinity(groundUnderAffinity4);
					for (int i = 0; i < array.Length; i++)
					{
						for (int j = 0; j < array[i].Length; j++)
						{
							array[i][j] += customerAffinity[i][j];
						}
					}
				}
			}
			this.doubleArray_ = new int[][]
			{
				new int[]
				{
					carModel2.GetSpeed(groundUnderAffinity2), 
					carModel2.GetCapacity(true, groundUnderAffinity2)
				}, 
				new int[]
				{
					num4, 
					num5
				}
			};
			this.tripleArray_ = new int[][][]
			{
				carModel2.GetCustomerAffinity(groundUnderAffinity2), 
				array
			};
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
					num2.ToString("+#;-#;#"), 
					num3.ToString("+#;-#;#")
				}
			};
		}
		private bool UpdateTrainSetConfirm()
		{
			this.apdat_.resCom_.seb[107].Frame();
			if (this.canvas_.CheckKeyPulse(1048576))
			{
				data.CarModel carModel = this.apdat_.carModels_[this.value2_];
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
			int num = this.ary1_.Size();
			bool flag = num >= this.value3_;
			int num2 = this.value3_ - (num - 1);
			if (flag)
			{
				data.CarModel carModel = this.ary1_.ElementAt(num - 1) as data.CarModel;
				if (carModel.id_ != data.CarModel.IdDummy)
				{
					num2--;
				}
			}
			base.DrawWindow(g, "車両の入替え", 1);
			if (this.apdat_.IsSeason(2))
			{
				this.apdat_.resCom_.DrawSeb(g, (float)5, (float)6, 107);
			}
			g.PushFont(10);
			data.CarModel carModel2 = this.apdat_.carModels_[this.value1_];
			data.CarModel carModel3 = this.apdat_.carModels_[this.value2_];
			this.apdat_.DrawCar(g, x + 70, y + 82, carModel2.seb_, 2, carModel2, TYPE_MAP_LOAD);
			g.SetColor(AppData.ColorWhite);
			g.DrawStringBold(MyFormBase.LT("Lv<0>", (long)carModel2.level_), (float)(x + TYPE_SHOP_SELECT), (float)(y + 79), AppData.ColorBlack, 2);
			this.apdat_.DrawCar(g, x + 193, y + 82, carModel3.seb_, 2, carModel3, TYPE_MAP_LOAD);
			g.SetColor(AppData.ColorWhite);
			g.DrawStringBold(MyFormBase.LT("Lv<0>", (long)carModel3.level_), (float)(x + 182), (float)(y + 79), AppData.ColorBlack, 2);
			int num3 = (carModel3.GetStock() > 0) ? 78 : 111;
			this.apdat_.DrawNumImage(g, "×" + carModel3.GetStock(), num3, x + 199, y + 34, 1, false, SHOP_SELECT_MENU_SIZE);
			for (int i = 0; i < 3; i++)
			{
				this.apdat_.resCom_.DrawSeb(g, (float)(x + SHOP_SELECT_MENU_SIZE + i * 12), (float)(y + TYPE_HIGHSCORE), TYPE_FACILITY_LIST);
			}
			this.DrawCarParamSwitchBox(g, 13 + (MyFormBase.Jp() ? 74 : TYPE_ENTRANCE_LOAD), 84);
			Lib.FillBox(g, 13, DLGID_TRAIN_SET_CONFIRM, 210, CoinShopBoxWidth, new int[]
			{
				MyFormBase.Color(185, 185, 185, 255), 
				AppData.ColorWhite
			});
			int[] array = new int[]
			{
				AppData.ColorBlue, 
				AppData.ColorBlack, 
				AppData.ColorBlue
			};
			int[][] array2 = new int[][]
			{
				new int[]
				{
					TYPE_ITEM_USE_NUM_SELECT, 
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
				string[] array3 = this.textTable_[i];
				int[] array4 = array2[i];
				for (int j = 0; j < array3.Length; j++)
				{
					g.SetColor(array[i]);
					if (array3[j].StartsWith("-"))
					{
						g.SetColor(AppData.ColorRed);
					}
					string s = array3[j];
					if (i == 1)
					{
						s = MyFormBase.LT(s, (long)this.doubleArray_[this.select3_][j]);
					}
					g.DrawString(s, (float)(13 + array4[0]), (float)(103 + j * 16), array4[1]);
				}
			}
			g.SetColor(AppData.ColorBlue);
			g.DrawString("相性", 19f, 136f);
			int num4 = (this.trainSet_ == null) ? -1 : this.trainSet_.platformNo_;
			int groundUnderAffinity = this.apdat_.GetGroundUnderAffinity(this.value1_, num4);
			int groundUnderAffinity2 = this.apdat_.GetGroundUnderAffinity(this.value2_, num4);
			int[][] array5 = this.tripleArray_[this.select3_];
			for (int k = 0; k < 3; k++)
			{
				int num5 = TYPE_BALANCE_REPORT;
				int num6 = 134 + k * 23;
				int[] array6 = array5[k];
				int num7 = carModel3.GetCustomerAffinity(groundUnderAffinity2)[k][0];
				int num8 = carModel3.GetCustomerAffinity(groundUnderAffinity2)[k][1];
				if (!carModel2.Check(1))
				{
					num7 -= carModel2.GetCustomerAffinity(groundUnderAffinity)[k][0];
					num8 -= carModel2.GetCustomerAffinity(groundUnderAffinity)[k][1];
				}
				this.DrawAffinityListBox(g, num5 + 1, num6 + 1, k, 0, array6[0], num7);
				this.DrawAffinityListBox(g, num5 + 1 + 84, num6 + 1, k, 1, array6[1], num8);
				g.SetColor(156, 183, 219);
				g.DrawRect2(num5, num6, 170f, 24f);
			}
			g.PopFont();
			if (carModel3.GetStock() <= 0)
			{
				DrawButtonBase(g, x = TYPE_BALANCE_REPORT, y = 210, 156);
				this.apdat_.resCom_.DrawSeb(g, (float)(x + 9), (float)(y + 5), 34);
				this.apdat_.DrawNumImage(g, MyFormBase.YEN("万", (long)carModel3.GetPrice()), 26, x + 25, y + 7, 1, false, SHOP_SELECT_MENU_SIZE);
				g.SetColor(TYPE_MAP_LOAD, TYPE_MAP_LOAD, TYPE_MAP_LOAD);
				g.DrawStringBold(MyFormBase.LF(", -15"), "購入", (float)(x + 122), (float)(y + 12), Lib.GetColorOfRGB(215, 215, 215), TYPE_MAIL);
				surface.GameView.AddTouch(g, 3, x, y, 156, 24);
			}
			else
			{
				x = 71;
				y = 210;
				DrawButton(g, "決定", x, y, 94, 0, 0, null);
				surface.GameView.AddTouch(g, 3, x, y, 94, 24);
			}
			this.apdat_.DrawChara(g, 24, 235, TYPE_TARGET_CUSTOMER_SELECT, this.loopCounter_, 34, SHOP_SELECT_MENU_SIZE);
			this.apdat_.DrawChara(g, 213, 235, TYPE_CAMERA_MOVE, this.loopCounter_, 34, SHOP_SELECT_MENU_SIZE);
			if (this.apdat_.IsSeason(2))
			{
				this.DrawSaleBox(g, 7, 241);
			}
		}
		public static SubForm CreateTrainPlace(game.TrainSet trainSet)
		{
			SubForm form = new SubForm(26);
			form.trainSet_ = trainSet;
			return form;
		}
		private void InitTrainPlace()
		{
			game.Map map = this.apdat_.maps_[0];
			game.TrainManager instance = game.TrainManager.GetInstance();
			this.ary1_ = new java.util.Vector();
			foreach (game.Platform current in map.platforms_)
			{
				this.ary1_.Add(current);
			}
			game.TrainSet[] array = new game.TrainSet[this.ary1_.Size()];
			for (int i = 0; i < array.Length; i++)
			{
				game.Platform platform = this.ary1_.ElementAt(i) as game.Platform;
				array[i] = game.TrainManager.GetInstance().SearchTrainSet(platform.platformNo_);
			}
			this.array1_ = MakeTrainSetUpperUnderAffinities(array);
			int num = this.ary1_.Size();
			this.scrollList_ = new ext.util.ScrollList(1, 3, num, num, TYPE_LOBI, 1, 131072, 0, true).SetElementSize(220, TYPE_LOBI).SetScrollBarOffset(2).SetListAreaHeightMax(131);
			this.ScrollListElementRender = new SubForm.ScrollListElementRenderMethod(this.DrawTrainPlaceListBoxRender);
		}
		private bool UpdateTrainPlace()
		{
			this.scrollList_.Update(true);
			if (this.canvas_.CheckKeyPulse(1048576))
			{
				game.Platform platform = this.ary1_.ElementAt(this.select_) as game.Platform;
				if (platform.Route == -1)
				{
					return true;
				}
				game.TrainManager instance = game.TrainManager.GetInstance();
				game.TrainSet trainSet = instance.SearchTrainSet(platform.platformNo_);
				if (trainSet == null)
				{
					this.trainSet_.BindPlatform(platform);
				}
				else
				{
					if ((object)trainSet == (object)this.trainSet_)
					{
						return true;
					}
					trainSet.UnbindPlatform();
					this.trainSet_.BindPlatform(platform);
				}
				this.apdat_.UpdateFareRange();
				this.Pop();
				return this.Push(base.CreateMessageBox(MyFormBase.LT("<0>を<1>番線に配置しました。\n次の発車から反映されます。", this.trainSet_.name_ + "\t" + (platform.platformNo_ + 1))));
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
			y = TYPE_RESEARCH_MENU;
			this.DrawTrainSetBox(g, x, y, -1, this.trainSet_, MyFormBase.Color(DLGID_EXIT, 213, 209, 255), false);
			int elementWidth = this.scrollList_.GetElementWidth();
			string text = MyFormBase.LT("入替え先");
			g.SetColor(TYPE_MESSAGE_BOX, TYPE_HIGHSCORE, 247);
			g.DrawString(text, (float)(x + elementWidth / 2), 90f, 2);
			int num = g.GetFont(null).StringWidth(text);
			int num2 = (elementWidth - num - 10) / 2;
			g.DrawLine(5f, 95f, (float)(5 + num2), 95f, 1f);
			g.DrawLine((float)(5 + num2 + 5 + num + 5), 95f, (float)(5 + num2 + 5 + num + 5 + num2), 95f, 1f);
			x = 5;
			y = 101;
			this.DrawScrollList(g, x, y);
			g.PopFont();
			x = 18;
			y = 242;
			this.apdat_.DrawFukidashi(g, "何番線に配置しましょう", MyFormBase.Color(117, 116, 116, 255), x, y, 202, 19, 158, 34, false, 0);
			this.apdat_.DrawChara(g, x + 166, y + TYPE_BALANCE_REPORT, TYPE_CAMERA_MOVE, this.loopCounter_, TYPE_RESEARCH, SHOP_SELECT_MENU_SIZE);
		}
		public static SubForm CreateRouteSelect(game.Platform platform)
		{
			return new SubForm(TYPE_ROUTE_SELECT){platform_ = platform};
		}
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
			int num = this.ary1_.Size();
			this.scrollList_ = new ext.util.ScrollList(1, 5, num, num, 40, 1, 131072, 0, true).SetElementSize(218, 40);
			this.ScrollListElementRender = new SubForm.ScrollListElementRenderMethod(this.DrawRouteSelectListBoxRender);
			if (this.platform_ == null)
			{
				this.apdat_.ExecEvent(TYPE_TRAIN_SET_APPLY, null, string.Empty, -1);
				return;
			}
			this.apdat_.ExecEvent(117, null, string.Empty, -1);
		}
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
						this.canvas_.KeyClick(1048576);
					}
				}
				else
				{
					if (subForm.result_ == 0)
					{
						data.RouteData routeData = this.ary1_.ElementAt(this.select_) as data.RouteData;
						routeData.new_ = false;
						routeData.ResetPeriodMonth();
						this.platform_.Route = routeData.id_;
						game.TrainManager instance = game.TrainManager.GetInstance();
						if (instance.SearchTrainSet(this.platform_.platformNo_) == null)
						{
							game.Map map = this.apdat_.maps_[0];
							int num = instance.SearchEmptyTrainSetSlot();
							if (num == -1)
							{
								this.apdat_.ExecEvent(18, null, string.Empty, -1);
								return true;
							}
							game.TrainSet trainSet = instance.CreateTrainSet(num, new data.CarModel[]
							{
								this.apdat_.carModels_[0]
							});
							trainSet.BindPlatform(this.platform_);
						}
						this.apdat_.UpdateFareRange();
						this.apdat_.PopAllSubForms();
						this.apdat_.frmGame_.UpdateStaticRender();
						this.Push(MakeEvent(5, routeData.name_, null, false));
						this.apdat_.ExecEvent(TYPE_MESSAGE_BOX, null, string.Empty, -1);
						return true;
					}
					if (!this.bool1_)
					{
						this.platform_ = null;
					}
				}
			}
			this.scrollList_.Update(true);
			if (this.canvas_.CheckKeyPulse(1048576))
			{
				data.RouteData routeData2 = this.ary1_.ElementAt(this.select_) as data.RouteData;
				if (routeData2.state_ == 0)
				{
					return true;
				}
				int num2 = game.TrainManager.GetInstance().SearchPlatformNoOfRoute(routeData2.id_);
				if (num2 != -1)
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
			base.DrawWindow(g, MyFormBase.LT("接続する路線") + "    " + MyFormBase.LT("路線ﾎﾟｲﾝﾄ") + " " + this.apdat_.save_.ints[TYPE_RESEARCH_MENU], 0);
			x = 6;
			y = 30;
			this.DrawScrollList(g, x, y);
			x = 44;
			y = 241;
			g.PushFont(10);
			for (int i = 0; i < 3; i++)
			{
				this.DrawGenerationBox(g, x + i * TYPE_ITEM_EQUIP, y, i);
			}
			g.PopFont();
		}
		private void InitResearch()
		{
			game.ResearchManager.GetInstance().UpdateResearchList(false);
			int num = 10;
			this.scrollList_ = new ext.util.ScrollList(1, 4, num, num, TYPE_MAP_LOAD, 1, 131072, 0, true).SetElementSize(222, TYPE_MAP_LOAD).SetScrollBarOffset(1).SetListAreaHeightMax(179);
			this.ScrollListElementRender = new SubForm.ScrollListElementRenderMethod(this.ResearchListBoxRender);
			this.apdat_.ExecEvent(TYPE_SHOP_SELECT, null, string.Empty, -1);
		}
		private bool UpdateResearch()
		{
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
			if (this.canvas_.CheckKeyPulse(1048576))
			{
				if (this.OpenResearcherRecruitBox())
				{
					return true;
				}
				game.ResearchManager instance2 = game.ResearchManager.GetInstance();
				int openSlotsNum = instance2.GetOpenSlotsNum();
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
				if (researcher.GetCharacter().newEmploy_)
				{
					researcher.GetCharacter().newEmploy_ = false;
					return true;
				}
				if (researcher.IsRunning())
				{
					data.ResearchData research = researcher.GetResearch();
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
			y = TYPE_RESEARCH;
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
		private void InitResearchMenu()
		{
			this.researcher_ = game.ResearchManager.GetInstance().GetResearcher(this.value1_);
			this.apdat_.ExecEvent(TYPE_RANKING_BONUS, null, string.Empty, this.researcher_.GetCharacter().id_);
		}
		private bool UpdateResearchMenu()
		{
			if (this.dialog_ != null)
			{
				SubForm subForm = this.dialog_;
				this.dialog_ = null;
				if (subForm.dialogId_ == DLGID_LAYOFF && subForm.result_ == 1)
				{
					game.ResearchManager.GetInstance().RemoveResearcher(this.value1_);
					this.Pop();
					data.Character character = this.researcher_.GetCharacter();
					this.apdat_.ExecEvent(20, null, character.name_, -1);
					return this.Push(this.MakeTalkForm(character.talks_[2], character.id_, string.Empty));
				}
			}
			if (this.canvas_.CheckKeyPulse(1048576))
			{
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
					this.apdat_.ExecEvent(DLGID_TRAIN_SET_CONFIRM, null, string.Empty, -1);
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
			x = TYPE_RESEARCH;
			y = TYPE_TRAIN_DEVELOP_CONFIRM;
			string[] array = new string[]
			{
				main.AppData.ResearchStrs[0],
				main.AppData.ResearchStrs[1],
				main.AppData.ResearchStrs[2],
				"ﾚﾍﾞﾙｱｯﾌﾟ"
			};
			for (int i = 0; i < 2; i++)
			{
				for (int j = 0; j < 2; j++)
				{
					int num = x + j * DLGID_SPEED_UP;
					int num2 = y + i * DLGID_24H_AD;
					int num3 = j + i * 2;
					this.apdat_.resCom2_.DrawSeb(g, (float)num, (float)num2, TYPE_BACKGROUND_LOAD);
					if (num3 != 3)
					{
						game.ResearchManager instance = game.ResearchManager.GetInstance();
						this.apdat_.DrawNumberCircle(g, num - 6, num2 - 6, instance.GetNumUnlockedResearchOf(num3), SHOP_SELECT_MENU_SIZE);
					}
					g.SetColor(AppData.ColorBlack);
					g.DrawString(array[num3], (float)(num + 40), (float)(num2 + 11), 2);
					this.apdat_.resCom2_.DrawSebAnchor(g, (float)(num + 40), (float)(num2 + TYPE_ITEM_BUY), 115, num3, 34);
					if (num3 == 3)
					{
						this.apdat_.DrawHuman(g, num + 40, num2 + TYPE_PAY_COST, 2, this.loopCounter_, this.researcher_.GetCharacter(), SHOP_SELECT_MENU_SIZE, -1);
					}
					surface.GameView.AddTouch(g, 3, num, num2, 80, 80, 131072 | num3);
				}
			}
			DrawButton(g, "入れ替える", TYPE_RESEARCH, 208, 80, 3, 131076, null);
			DrawButton(g, "解雇", 123, 208, 80, 3, 131077, null);
			this.DrawSkillBox(g, 6, 241, this.researcher_);
		}
		public static SubForm CreateBuildInvest(int researcherIndex)
		{
			return new SubForm(30){value1_ = researcherIndex};
		}
	}
}
