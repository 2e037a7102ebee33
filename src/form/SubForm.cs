/*
 * Runs several small screens from one class: event popups, the settings screen, the manual, the
 * save message, news, a wait state and the main menu. Each mode has an Init, Update and Draw
 * method. Update returns a bool and leaves or stacks screens through Pop() and Push(). Static
 * factories such as MakeGetEvent, MakeNews and CreateWait build a preset instance. Fields such as
 * page_, frame_, select_, textLay_ and scrollList_ are reused by whichever mode is active. Event
 * mode picks its handlers by using eventType_ as an index into parallel tables, so those tables
 * must stay aligned.
 */
using System;

using ext.util;

using bririlin.common.cfg;
using bririlin.unity.graph;
using bririlin.unity.io;
using bririlin.unity.surface;
using bririlin.unity.ui;
using bririlin.unity.util;

using game;
using main;

namespace form
{
	/**
	 * 複数モード混在型サブループクラス
	 */
	public partial class SubForm : MyFormBase, java.lang.JRunnable
	{

		/// <summary>
		/// The title depends on type. Type 0 uses Comma(num), types 1 and 2 use the plain number,
		/// and types 3 to 5 use the name_ at index id in the car, chip or item table. Any other
		/// type keeps an empty title. For example, type 4 with id 7 gives chipModels_[7].name_. The
		/// message itself comes from GET_EVENT_MESSAGES[type].
		/// </summary>
		public static SubForm MakeGetEvent(int type, int id, int num, bool save = false)
		{
			string title = string.Empty;
			if (type == 0)
			{
				title = Comma(num);
			}
			if (type == 1)
			{
				title = string.Empty + num;
			}
			if (type == 2)
			{
				title = string.Empty + num;
			}
			if (type == 3)
			{
				data.CarModel model = AppData.GetInstance().carModels_[id];
				title = model.name_;
			}
			if (type == 4)
			{
				data.ChipModel model = AppData.GetInstance().chipModels_[id];
				title = model.name_;
			}
			if (type == 5)
			{
				data.ItemData model = AppData.GetInstance().itemData_[id];
				title = model.name_;
			}
			// The three arguments are passed to MakeEvent as {type, id, num}, in that order,
			// together with the save flag.
			int[] saves = new int[] { type, id, num };
			return MakeEvent(data.EventData.GET_EVENT_MESSAGES[type], title, saves, save);
		}

		private void InitEvent()
		{
			// Each table here, including array2_ and jingles below, has 16 entries indexed by
			// eventType_. Keep them in step when adding a type; an eventType_ outside 0..15 throws
			// on the first lookup.
			EventInitMethod[] eventInitializers = new EventInitMethod[] {
				new EventInitMethod(this.InitEventNormal),
				new EventInitMethod(this.InitEventNormal),
				new EventInitMethod(this.InitEventNewCustomer),
				new EventInitMethod(this.InitEventPresent),
			new EventInitMethod(this.InitEventRemovalRequest),
			new EventInitMethod(this.InitEventNormal),
			new EventInitMethod(this.InitEventOpening),
			new EventInitMethod(this.InitEventBuildingLevelUp),
			new EventInitMethod(this.InitEventRankingAchievement),
			new EventInitMethod(this.InitEventNewBuilding),
			new EventInitMethod(this.InitEventNewTrain),
			new EventInitMethod(this.InitEventNormal),
			new EventInitMethod(this.InitEventNormal),
			new EventInitMethod(this.InitEventRecruit),
			new EventInitMethod(this.InitEventUseItem),
			new EventInitMethod(this.InitEventMove)
		};

			EventUpdateMethod[] eventUpdaters = new EventUpdateMethod[] {
			new EventUpdateMethod(this.UpdateEventNormal),
			new EventUpdateMethod(this.UpdateEventNormal),
			new EventUpdateMethod(this.UpdateEventNormal),
			new EventUpdateMethod(this.UpdateEventNormal),
			new EventUpdateMethod(this.UpdateEventRemovalNormal),
			new EventUpdateMethod(this.UpdateEventResearchComplete),
			new EventUpdateMethod(this.UpdateEventOpening),
			new EventUpdateMethod(this.UpdateEventNormal),
			new EventUpdateMethod(this.UpdateEventNormal),
			new EventUpdateMethod(this.UpdateEventNewBuilding),
			new EventUpdateMethod(this.UpdateEventNewTrain),
			new EventUpdateMethod(this.UpdateEventNormal),
			new EventUpdateMethod(this.UpdateEventGet),
			new EventUpdateMethod(this.UpdateEventNormal),
			new EventUpdateMethod(this.UpdateEventUseItem),
			new EventUpdateMethod(this.UpdateEventMove)
		};

			EventRenderMethod[][] eventRendersAry = new EventRenderMethod[][] {
			new EventRenderMethod[] { new EventRenderMethod(this.DrawEventHappy), new EventRenderMethod(this.DrawEventText) },
			new EventRenderMethod[] { new EventRenderMethod(this.DrawEventSad), new EventRenderMethod(this.DrawEventText) },
			new EventRenderMethod[] { new EventRenderMethod(this.DrawEventNewCustomer), new EventRenderMethod(this.DrawEventText) },
			new EventRenderMethod[] { new EventRenderMethod(this.DrawEventPresent), new EventRenderMethod(this.DrawEventText) },
			new EventRenderMethod[] { new EventRenderMethod(this.DrawEventRemovalRequest) },
			new EventRenderMethod[] { new EventRenderMethod(this.DrawEventResearchCompelte), new EventRenderMethod(this.DrawEventText) },
			new EventRenderMethod[] { new EventRenderMethod(this.DrawEventOpening) },
			new EventRenderMethod[] { new EventRenderMethod(this.DrawEventBuildingLevelUp), new EventRenderMethod(this.DrawEventBuildingLevelUpText) },
			new EventRenderMethod[] { new EventRenderMethod(this.DrawEventRankingAchievement), new EventRenderMethod(this.DrawEventText) },
			new EventRenderMethod[] { new EventRenderMethod(this.DrawEventNewBuilding), new EventRenderMethod(this.DrawEventText) },
			new EventRenderMethod[] { new EventRenderMethod(this.DrawEventNewTrain), new EventRenderMethod(this.DrawEventText) },
			new EventRenderMethod[] { new EventRenderMethod(this.DrawEventNewTrain), new EventRenderMethod(this.DrawEventText) },
			new EventRenderMethod[] { new EventRenderMethod(this.DrawEventGet), new EventRenderMethod(this.DrawEventText) },
			new EventRenderMethod[] { new EventRenderMethod(this.DrawEventRecruit), new EventRenderMethod(this.DrawEventText) },
			new EventRenderMethod[] { new EventRenderMethod(this.DrawEventUseItem), new EventRenderMethod(this.DrawEventUseItemText) },
			new EventRenderMethod[] { new EventRenderMethod(this.DrawEventMove), new EventRenderMethod(this.DrawEventMoveText) }
		};

			EventInitializer = eventInitializers[eventType_];
			EventUpdater = eventUpdaters[eventType_];
			// EventRender is a multicast delegate, so the renderers in a row run in listed order.
			// In most rows a picture renderer is followed by a text renderer.
			foreach (EventRenderMethod er in eventRendersAry[eventType_])
			{
				EventRender += er;
			}

			// The resource file names are built from eventType_ passed through FormatString with
			// width 2 and fill '0', giving one image/seb file pair per event type.
			string imgFile = "img_" + StringUtil.FormatString(string.Empty + eventType_, 2, '0') + ".inf";
			string sebFile = "seb_" + StringUtil.FormatString(string.Empty + eventType_, 2, '0') + ".inf";
			resEvent_ = new ResourceManager(imgFile, sebFile, String.Empty, String.Empty, String.Empty, String.Empty, string.Empty);
			resEvent_.Load(RecordStore.ReadRecord(1, 1), 3);

			// array2_ holds the seb index that DrawEvent draws behind windowed events. Types 1 and
			// 15 use 1 and the rest use 2.
			array2_ = new int[] { 2, 1, 2, 2, 2, 2, 2, 2, 2, 2, 2, 2, 2, 2, 2, 1 };

			// The initializer runs only after resEvent_ is loaded, so it can draw on or query the
			// event resources.
			EventInitializer();

			// The jingle id is chosen per event type; types 4 and 14 store -1 instead of a jingle
			// number.
			int[] jingles = new int[] { 9, 10, 9, 9, -1, 9, 7, 9, 9, 6, 6, 7, 6, 9, -1, 9 };
			jingle_ = jingles[eventType_];
		}

		private bool UpdateEvent()
		{
			return EventUpdater();
		}

		private void DrawEvent(Graphics g)
		{
			// Full-screen events hand the renderers the origin. Windowed events first draw the
			// frame and background seb, then draw the renderers at the same (3, 28) offset.
			if (eventIsFullScreen_)
			{
				EventRender(g, 0, 0);
			}
			else
			{
				DrawWindow(g, eventTitle_, winFlag_);

				int x = 3;
				int y = 28;
				resEvent_.DrawSeb(g, x, y, array2_[eventType_]);

				EventRender(g, x, y);
			}
		}

		private void InitConfig()
		{
			pagesNum_ = 2;
			// Two pages of settings, with rendering delegated to DrawConfigListRender through
			// ScrollListElementRender.
			scrollList_ = new ScrollList(1, 8, 13, 13, 22, 0, 131072, 0, true).SetElementSize(220, 22).SetScrollBarOffset(2);
			ScrollListElementRender = new ScrollListElementRenderMethod(this.DrawConfigListRender);
		}

		private bool UpdateConfig()
		{
			// frame_ cycles 0..39. DrawConfig turns it into a 0..3 pixel arrow offset through
			// (frame_ % 40) / 10.
			frame_ = (frame_ + 1) % 40;

			scrollList_.Update(true);

			if (canvas_.CheckKeyRepeat(MyKey.UP))
			{
				// Adding the length before the modulo keeps the index non-negative. Pressing UP at
				// index 0 wraps to the last setting.
				select_ = (select_ - 1 + CONFIG_NAMES.Length) % CONFIG_NAMES.Length;
			}
			if (canvas_.CheckKeyRepeat(MyKey.DOWN))
			{
				select_ = (select_ + 1) % CONFIG_NAMES.Length;
			}

			// Stored values are first converted to a choice index. Reversed settings swap 0 and 1,
			// so a stored 1 shows as choice 0.
			int value = GetTouchValue(CONFIG_VALUES[select_], 0);
			if (CONFIG_VALUE_REVERSE[select_])
			{
				value = (value + 1) % 2;
			}
			// Setting 1 stores -1 for its first choice and an orientation value for the other. It
			// is collapsed here to index 0 or 1.
			if (select_ == 1)
			{
				if (value == -1)
				{
					value = 0;
				}
				else
				{
					value = 1;
				}
			}
			// The pre-key index is kept so that the setting is written back only when LEFT or
			// RIGHT actually changed it.
			int value0 = value;

			if (canvas_.CheckKeyRepeat(MyKey.LEFT))
			{
				// Choices wrap within CONFIG_VALUE_MAX. With a max of 3, LEFT from 0 gives (0 - 1
				// + 3) % 3 = 2.
				value = (value - 1 + CONFIG_VALUE_MAX[select_]) % CONFIG_VALUE_MAX[select_];
			}
			if (canvas_.CheckKeyRepeat(MyKey.RIGHT))
			{
				value = (value + 1) % CONFIG_VALUE_MAX[select_];
			}

			if (value0 != value)
			{
				// The index is converted back to its stored form by undoing the read steps in
				// reverse. Reversed settings swap 0 and 1 again. For setting 1, index 0 becomes -1
				// and index 1 becomes app_.GetOrientation().
				if (CONFIG_VALUE_REVERSE[select_])
				{
					value = (value + 1) % 2;
				}
				if (select_ == 1)
				{
					if (value == 0)
					{
						value = -1;
					}
					else
					{
						value = app_.GetOrientation();
					}
				}
				// Setting 4 also switches resFukidashi_ images on for 0 and off for 1, before the
				// new value is stored.
				if (select_ == 4)
				{
					if (value == 0)
					{
						apdat_.resFukidashi_.UseAllImages();
					}
					else
					{
						apdat_.resFukidashi_.UnuseAllImages();
					}
				}
				SetTouchValue(CONFIG_VALUES[select_], value);
                }

			if (canvas_.CheckKeyRepeat(33554432))
			{
				page_ = (page_ + 1) % pagesNum_;
			}
			else if (canvas_.CheckKeyRepeat(67108864))
			{
				page_ = (page_ - 1 + 2) % pagesNum_;
			}

			// Soft label 3 saves the system settings and closes the screen. A failed save is
			// logged only when PRINT is set, and the screen still pops.
			if (apdat_.IsPushSoftLabel(3))
			{
				try
				{
                    apdat_.SaveSystem();
				}
				catch (Exception e)
				{
					if (bririlin.common.cfg.Config.PRINT)
					{
						Log.Info(e);
					}
				}
				return Pop();
			}

			return true;
		}

		/**
		 * 画面描画
		 */
		private void DrawConfig(Graphics g)
		{
			DrawWindow(g, "設定", 1);
			DrawArrowLR(g, 14, 110 - 26, 18, 16, 25, 26, 2);
            
			int[] boxsize = new int[] { 0, 0, 0, 0, 0, 0, 24, 212, 104, 10 };
			// Row layout starts 10 pixels inside the box edges taken from boxsize through the
			// WNDRET_BOX_* indices. Value choices span ux to ax.
			int lx = boxsize[WNDRET_BOX_LEFT] + 10;
			int cy = boxsize[WNDRET_BOX_TOP] + 10;
            int ux = lx + 65; int ax = boxsize[WNDRET_BOX_RIGHT] - 15;
            int bx = 36;
			// Nine rows fit on a page. Page 0 shows settings 0..8 and page 1 shows 9..17, stopping
			// early at CONFIG_NAMES.Length.
			for (int i = page_ * 9; i < CONFIG_NAMES.Length; i++)
			{
				if (i > (page_ * 9 + 8))
				{
					break;
				}

				// bx is the selection highlight width in Japanese layout: 54 for settings 11 and
				// 12, 48 for setting 1 and 36 otherwise. Other languages use a fixed 56.
				if (i == 11 || i == 12)
				{
					bx = 54;
				}
				else if (i == 1)
				{
					bx = 48;
				}
				else
				{
					bx = 36;
				}

				if (select_ == i)
				{
					g.SetColor(159, 189, 255);
					if (Jp())
					{
						g.FillRect(lx - 1, cy - 1, bx + 2, 14);
					}
					else
					{
						g.FillRect(lx - 1, cy - 1, 56, 14);
					}
				}
				int x1 = lx + 30;
				// The touch area covers the row from well left of the name, and its value combines
				// 131072 with the row index i.
				surface.GameView.AddTouch(g, 7, -120, cy - 6, 120 + x1, 22, 131072 | i);
				g.SetColor(30, 30, 30);
				g.DrawString(CONFIG_NAMES[i], lx, cy);

				int t = GetTouchValue(CONFIG_VALUES[i], 0);
				if (CONFIG_VALUE_REVERSE[i])
				{
					t = (t + 1) % 2;
				}
				// Settings 11 and 12 are numeric. The value is drawn as text, with touch areas
				// carrying extended values 65552 and 65554 on the left and right. A drag area in
				// between uses CONFIG_VALUES[i] as its value.
				if (i == 11 || i == 12)
				{
					g.SetColor(main.AppData.ColorBlack);
					g.DrawString(t, ux - 12, cy, 4);
					surface.GameView.AddTouch(g, 23, x1, cy - 6, ux + 20 - x1, 22, 131072 | i, bririlin.unity.surface.TouchOption.Create().ExtendValues(65552));
					surface.GameView.AddTouch(g, 22, ax - 20, cy - 6, 240, 22, 131072 | i, bririlin.unity.surface.TouchOption.Create().ExtendValues(65554));
					surface.GameView.AddTouch(g, 21, ux + 25, cy - 6, ax - ux - 50, 22, CONFIG_VALUES[i], bririlin.unity.surface.TouchOption.Drag(g.GetOriginX() + ux + 25, g.GetOriginY(), ax - ux - 50, 0, 6, 0).Flag(4).ExtendValues(131072 | i));
				}
				else
				{
					int j;
					for (j = 0; j < CONFIG_VALUE_NAMES[i].Length; j++)
					{
						// The span ux..ax is divided into equal slots for the choices. The count
						// goes through ClampMin with 2, and pos[0] and pos[1] are the current
						// slot's edges.
						int[] pos = apdat_.GetEvenlyDivisionArea(ux, ax, 2, j, AppData.ClampMin(CONFIG_VALUE_NAMES[i].Length, 2));
						bool focus = false;
						// For setting 1, the first choice is focused when the stored value is -1
						// and the second for any other stored value.
						if (i == 1)
						{
							if (j == 0 && t == -1)
							{
								focus = true;
							}
							if (j == 1 && t != -1)
							{
								focus = true;
							}
						}
						else
						{
							if (t == j)
							{
								focus = true;
							}
						}

						if (focus)
						{
							// The highlight is centred on the slot midpoint, 48 wide or 24 with
							// three choices, plus padding. For slot [100, 160] at size 48, x = 100
							// + 30 - 26 - 1 = 103 and the width is 54.
							int size = 48;
							if (CONFIG_VALUE_NAMES[i].Length == 3)
							{
								size = 24;
							}

							g.SetColor(159, 189, 255);
							g.FillRect(pos[0] + (pos[1] - pos[0]) / 2 - (size + 4) / 2 - 1, cy - 1, size + 4 + 2, 14);
						}

						g.SetColor(30, 30, 30);
						if (i == 1 && j == 0)
						{
							// When ADMOB_ENABLE is set, the first choice of setting 1 is drawn
							// grey.
							if (GameDefines.ADMOB_ENABLE)
							{
								g.SetColor(128, 128, 128);
							}
						}
						g.DrawString(LT(CONFIG_VALUE_NAMES[i][j]), pos[0] + (pos[1] - pos[0]) / 2, cy, 2);
						int value;
						// The touch value uses the same stored encoding that UpdateConfig writes,
						// so a tap and a key press store identical values.
						if (i == 1)
						{
							if (j == 0)
							{
								value = -1;
							}
							else
							{
								value = app_.GetOrientation();
							}
						}
						else
						{
							value = j;
							if (CONFIG_VALUE_REVERSE[i])
							{
								value = (value + 1) % 2;
							}
						}
						// The first slot's touch area reaches back to x1 and the last slot's
						// extends 240 pixels right, so the row edges stay tappable. Middle slots
						// get their own width plus 2 pixels on each side.
						if (j == 0)
						{
							surface.GameView.AddTouch(g, 7, x1, cy - 6, pos[1] + 2 - x1, 22, Tv(CONFIG_VALUES[i], value), bririlin.unity.surface.TouchOption.Create().ExtendValues(131072 | i));
						}
						else if (j == CONFIG_VALUE_NAMES[i].Length - 1)
						{
							surface.GameView.AddTouch(g, 7, pos[0] - 2, cy - 6, 240, 22, Tv(CONFIG_VALUES[i], value), bririlin.unity.surface.TouchOption.Create().ExtendValues(131072 | i));
						}
						else
						{
							surface.GameView.AddTouch(g, 7, pos[0] - 2, cy - 6, pos[1] - pos[0] + 4, 22, Tv(CONFIG_VALUES[i], value), bririlin.unity.surface.TouchOption.Create().ExtendValues(131072 | i));
						}
					}
					// The arrows on each side shift by (frame_ % 40) / 10, which gives a 0..3
					// pixel pulse.
					apdat_.resCom_.DrawSeb(g, ux - 6 - (frame_ % 40) / 10 + 2, cy + 4 + 2 - 6, 8, 0, 0);
					apdat_.resCom_.DrawSeb(g, ax + (frame_ % 40) / 10 + 2, cy + 4 + 2 - 6, 8, 0, 1);
				}

				// Rows are 22 pixels apart, matching the touch area height.
				cy += 22;
			}
		}

		private void InitManual()
		{
			int menuNum = apdat_.manuals_.Length;
			int id = 1;
			// Only the manuals before the last one are used, and each contributes texts_[1].
			// DrawManual shows the final page index as the about screen instead of its text.
			menuNum = apdat_.manuals_.Length - 1;
			textAry_ = new string[menuNum];
			for (int i = 0; i < textAry_.Length; i++)
			{
				data.Manual manual = apdat_.manuals_[i];
				textAry_[i] = manual.texts_[id];
			}

			textLay_ = new TextLayout();
			textLay_.SetSize(Jp() ? 180 : 200, Jp() ? 172 : 192);
			textLay_.SetLineSpace(4);
			textLay_.SetColor(main.AppData.ColorBlack);
			textLay_.SetText(textAry_[page_]);
			textLay_.Flush();

			// Each row describes one animated train: [0] x, [1] y offset, [2] speed (positive
			// moves right), [3] frame counter, [4] mode (1 = scripted stop) and [5] car count.
			doubleArray_ = new int[][] {
				new int[] { -36, 53, Lib.Random(3, 10), 0, 0, Lib.Random(1, 15) },
				new int[] { 216, 64, Lib.Random(-10, -3), 0, 0, Lib.Random(1, 15) }
			};
		}

		/**
		 * 時間経過
		 */
		private bool UpdateManual()
		{
			// The trains animate only while the final, about page is shown.
			if (page_ == textAry_.Length - 1)
			{
				foreach (int[] args in doubleArray_)
				{
					// In mode 1, args[3] sets the phase. From 0 to 99 the train eases in to its
					// stop point, from 100 to 199 it bobs by 1 pixel every 10 frames, and from 200
					// on it eases out past the far edge. For example, args[3] = 115 gives y = 53 +
					// (11 % 2) = 54.
					if (args[4] == 1)
					{
						if (args[2] > 0)
						{
							if (args[3] < 100)
							{
								args[0] = Graph.Easing(-36, 56, 100, args[3], 100);
							}
							else if (args[3] >= 100 && args[3] < 200)
							{
								args[1] = 53 + (args[3] / 10 % 2);
							}
							else
							{
								args[0] = Graph.Easing(56, 216 + args[5] * 36, 100, args[3] - 200, -100);
								args[1] = 53;
							}
						}
						else
						{
							if (args[3] < 100)
							{
								args[0] = Graph.Easing(216, 150, 100, args[3], 100);
							}
							else if (args[3] >= 100 && args[3] < 200)
							{
								args[1] = 64 + args[3] / 10 % 2;
							}
							else
							{
								args[0] = Graph.Easing(150, -36 - args[5] * 36, 100, args[3] - 200, -100);
								args[1] = 64;
							}
						}
					}
					else
					{
						// Mode 0 trains just move at their constant speed.
						args[0] += args[2];
					}
					args[3]++;

					// A train respawns only after all of its cars are off screen, which takes
					// args[5] * 36 extra pixels. Respawning picks a new speed, mode and car count
					// and resets the frame counter.
					if (args[0] >= 216 + args[5] * 36 && args[2] > 0)
					{
						args[0] = -36;
						args[2] = Lib.Random(3, 10);
						args[3] = 0;
						args[4] = Lib.Choose(20, 1, 0);
						args[5] = Lib.Random(1, 15);
					}
                    else if (args[0] <= -36 - args[5] * 36 && args[2] < 0)
                    {
                        args[0] = 216;
                        args[2] = Lib.Random(-10, -3);
                        args[3] = 0;
                        args[4] = Lib.Choose(20, 1, 0);
                        args[5] = Lib.Random(1, 15);
                    }
                }
            }

            frame_ = (frame_ + 1) % 20;

			int pageOld = page_;
			// FIRE or RIGHT moves forward and LEFT moves back, both wrapping. The text layout is
			// rebuilt only when the page actually changes.
			if (canvas_.CheckKeyPulse(MyKey.FIRE) || canvas_.CheckKeyRepeat(MyKey.RIGHT))
			{
				page_ = (page_ + 1) % textAry_.Length;
			}
			else if (canvas_.CheckKeyRepeat(MyKey.LEFT))
			{
				page_ = (page_ - 1 + textAry_.Length) % textAry_.Length;
			}
			if (pageOld != page_)
			{
				textLay_.SetText(textAry_[page_]);
				textLay_.Flush();
			}

			if (apdat_.IsPushSoftLabel(3, 1048576))
			{
				return Pop();
			}

			return true;
		}

		/**
		 * 画面描画
		 */
		private void DrawManual(Graphics g)
		{
			DrawWindow(g, LT("遊び方") + " " + (page_ + 1) + " / " + textAry_.Length, 0);
			DrawArrowLR(g, 14, 210 - 26, 18, 16, 16, 18, 0);

			Lib.FillBox(g, 7, 32, 222, 202, Lib.GetColorOfRGB(229, 228, 226));

			// The about page draws a clipped panel. Trains are drawn car by car 31 pixels apart,
			// trailing behind their direction of travel.
			if (page_ == textAry_.Length - 1)
			{
				g.SetColor(main.AppData.ColorBlack);
				g.DrawString("このゲームについて", 120, 70, 2);

				g.SetColor(135, 209, 254);
				g.DrawRect2(10, 89, 216, 64);
				g.ClipRect(11, 90, 214, 62, true);
				apdat_.resCom2_.DrawSeb(g, 11, 90, 101);

				foreach (int[] args in doubleArray_)
				{
					if (args[2] > 0)
					{
						for (int i = 0; i < args[5]; i++)
						{
							int x = 10 + args[0] - i * 31;
							int y = 88 + args[1];
							apdat_.resCom2_.DrawSeb(g, x, y, 104, 1);
						}
					}
					else
					{
						for (int i = args[5] - 1; i >= 0; i--)
						{
							int x = 10 + args[0] + i * 31;
							int y = 88 + args[1];
							apdat_.resCom2_.DrawSeb(g, x, y, 104, 2);
						}
					}
				}

				// PopClip restores the clip set by ClipRect above, before the text below is drawn.
				g.PopClip();

				g.SetColor(main.AppData.ColorBlack);
				// A trial suffix is added when TRIAL_VERSION is set.
				g.DrawString(LT("箱庭シティ鉄道") + (bririlin.common.cfg.Config.TRIAL_VERSION ? " " + LT("体験版") : string.Empty), 120, 162, 2);
				g.DrawString("(C)サンプル工房", 120, 178, 2);

				surface.GameView.AddTouch(2, bririlin.unity.surface.TouchOption.Create(2));
			}
			else
			{
				textLay_.Draw(g, Jp() ? 28 : 18, Jp() ? 47 : 37);
                surface.GameView.AddTouch(2, bririlin.unity.surface.TouchOption.Create(2));
			}
		}

		private void InitSave()
		{
			text_ = "ゲームセーブ中";
			selectButtons_ = new string[] { "了解" };
		}

		private bool UpdateSave()
		{
			// State 0 only advances to 1, so SaveGame runs on the following update rather than the
			// first one.
			if (saveState_ == 0)
			{
				saveState_ = 1;
			}
			else if (saveState_ == 1)
			{
				try
				{
					apdat_.SaveGame();
					text_ = "ゲームセーブ完了";
				}
				catch (Exception e)
				{
					if (bririlin.common.cfg.Config.PRINT)
					{
						Log.Error(e);
					}
					// The failure message includes apdat_.saveLine_ and the exception text.
					text_ = "セーブに失敗しました【" + apdat_.saveLine_ + "】" + e;
				}
				// Success and failure both reach state 2, which is the only state where DrawSave
				// shows the button and soft label 3 can close the screen.
				saveState_ = 2;
			}
			else if (saveState_ == 2)
			{
				if (apdat_.IsPushSoftLabel(3, 1048576))
				{
					return Pop();
				}
			}
			return true;
		}

		/**
		 * 画面描画
		 */
		private void DrawSave(Graphics g)
		{
			DrawWindow(g, "メッセージ", 0);

			int x = 8;
			int y = 33;
            Lib.FillBox(g, x, y, DialogBoxWidth, DialogBoxHeight, new int[] { Lib.GetColorOfRGB(197, 205, 219), Lib.GetColorOfRGB(245, 251, 247) });
			DialogTextRender(g, x, y);

			if (saveState_ == 2)
			{
				int n = selectButtons_.Length;
				// Buttons are 94 wide on a 120 pitch, so the row width is 120n - 26. With one
				// button that is 94, centred on WINDOW_SIZES[1][0].
				int allwidth = 120 * n - 26;

				x = (AppData.WINDOW_SIZES[1][0] - allwidth) / 2;
				y = 114;
				for (int i = 0; i < n; i++)
				{
					int x0 = x + 120 * i;
					int y0 = y;
					DrawButton(g, selectButtons_[i], x0, y0, 94, 0, 0, null);
				}
				surface.GameView.AddTouch(2);
			}
		}

		public static SubForm MakeNews(int id, string arg, Mail mail = null)
		{
			AppData apdat = AppData.GetInstance();
			data.News news = apdat.news_[id];
			string text = apdat.Replace(news.text_, arg);

			// The news form is mode 7. Its text layout is 220 wide, so the page count can be
			// computed here rather than in InitNews.
			SubForm form = new SubForm(7);
			form.x_ = 0;
			form.y_ = 0;
			form.select_ = 0;
			form.text_ = text;
			form.newsTitle_ = news.title_;
			form.textLay_ = new TextLayout(false, false);
			form.textLay_.SetSize(220, 125);
			form.textLay_.SetColor(Graphics.GetColorOfRGB(37, 35, 54));
			form.textLay_.SetLineSpace(6);
			form.textLay_.SetAnchor(17);
			form.textLay_.SetText(text);
			form.textLay_.Flush();

			form.page_ = 0;
			// Each page holds 7 lines of 18 pixels. A layout height of 150 gives ((156 / 18) + 6)
			// / 7 = (8 + 6) / 7 = 2 pages.
			form.pagesNum_ = ((form.textLay_.GetHeight() + 6) / 18 + 6) / 7;

			form.mail_ = mail;
			return form;
		}

		private void InitNews()
		{ }

		private bool UpdateNews()
		{
			// dialog_ is cleared once read, so the confirm result is handled once. A result of 1
			// runs the mail's script, removes the mail and closes the news.
			if (dialog_ != null)
			{
				SubForm form = dialog_;
				dialog_ = null;

				if (form.result_ == 1)
				{
					MailManager.ExecScript(mail_, false);
					MailManager.RemoveMail(mail_);
					return Pop();
				}
			}

			frame_ = (frame_ + 1) % 20;

			if (canvas_.CheckKeyRepeat(MyKey.RIGHT))
			{
				page_ = (page_ + 1 + pagesNum_) % pagesNum_;
			}
			else if (canvas_.CheckKeyRepeat(MyKey.LEFT))
			{
				page_ = (page_ - 1 + pagesNum_) % pagesNum_;
			}
			else if (canvas_.CheckKeyPulse(MyKey.FIRE) || (bririlin.common.cfg.Config.DEBUG_CMD && canvas_.CheckKeyState(64)))
			{
				// FIRE, or key state 64 when DEBUG_CMD is set, moves to the next page and closes
				// the screen after the last page.
				page_++;
				if (page_ >= pagesNum_)
				{
					return Pop();
				}
			}
			else if (canvas_.CheckKeyPulse(33554432))
			{
				// The delete confirmation is pushed, and its result is read through dialog_ when
				// this form updates again.
				dialog_ = MakeDialog("ニュースを削除しますか？", ButtonHaiIIe, 0, "確認");
				return Push(dialog_);
			}
			else if (apdat_.IsPushSoftLabel(3))
			{
				return Pop();
			}
			return true;
		}

		/**
		 * 画面描画
		 */
		private void DrawNews(Graphics g)
		{
			DrawWindow(g, LT("はこにわ通信") + " " + (page_ + 1) + " / " + pagesNum_, 0);
			if (pagesNum_ > 1)
			{
				DrawArrowLR(g, 14, 210 - 26, 18, 16, 16, 18, 0);
			}

			int x = 11;
			int y = 28;
			apdat_.resCom2_.DrawSeb(g, x, y, 48);

			x = 2;
			y = 73;
			Lib.FillBox(g, x, y, 232, 21, new int[] { Lib.GetColorOfRGB(195, 195, 195), Lib.GetColorOfRGB(248, 248, 248) });
			g.SetColor(131, 131, 131);
			g.DrawString(newsTitle_, x + 116, y + 10, 34);

			x = 2;
			y = 96;
			Lib.FillBox(g, x, y, 232, 140, new int[] { Lib.GetColorOfRGB(195, 195, 195), Lib.GetColorOfRGB(248, 248, 248) });
			// The layout takes the current graphics scale and font size so that its line
			// measurement matches what is drawn. The offset page_ * 126 scrolls to the current
			// 7-line page.
			textLay_.SetGraphicsScale(g.GetScale());
			textLay_.SetFontSize(g.GetFont(null).GetSize());
			textLay_.Draw(g, x + 6, y + 7, page_ * 18 * 7);
			surface.GameView.AddTouch(2, bririlin.unity.surface.TouchOption.Create(2));

			DrawButton(g, "削除する", 20, 241, 94, 5, 65561, bririlin.unity.surface.TouchOption.Create().Margin(10, 10, 10, 10));
			DrawButton(g, "閉じる", 20 + 104, 241, 94, 5, 65558, bririlin.unity.surface.TouchOption.Create().Margin(10, 10, 10, 10));
		}

		public static SubForm CreateWait(int wait)
		{
			// Mode 8 form with wait_ set.
			return new SubForm(8)
			{
				wait_ = wait
			};
		}

		private void InitWait()
		{ }

		/**
		 * 時間経過
		 */
		private bool UpdateWait()
		{
			// The wait screen counts value1_ down each update and pops once it reaches zero or
			// less.
			value1_--;
			if (value1_ <= 0)
			{
				return Pop();
			}
			return true;
		}

		/**
		 * 画面描画
		 */
		private void DrawWait(Graphics g)
		{ }

		//-----------------
		// 初期化
		//-----------------

		/**
		 * メインメニュー作成
		 */
		private void AddMainMenu(int[] menus, bool clear = true)
		{
			// With clear, menus_ is reallocated to the exact length. Without it, entries are
			// overwritten from index 0 in the existing array, which must be at least as long as
			// menus.
			if (clear)
			{
				menus_ = new int[menus.Length];
			}

			for (int i = 0; i < menus.Length; i++)
			{
				menus_[i] = menus[i];
			}
		}

		private void AddSubMenu(int[] menus, bool clear = true)
		{
			if (clear)
			{
				subMenus_ = new int[menus.Length];
			}

			for (int i = 0; i < menus.Length; i++)
			{
				subMenus_[i] = menus[i];
			}
		}

		private void AddMenu(ref int[] menus, int menuId)
		{
			// A null array is treated as empty. The array is copied into one that is one element
			// longer, and the caller's variable is replaced through ref.
			if (menus == null)
			{
				menus = new int[0];
			}
			int[] newMenus = new int[menus.Length + 1];
			if (menus.Length > 0)
			{
				java.lang.JSystem.Arraycopy(menus, 0, newMenus, 0, menus.Length);
			}
			newMenus[menus.Length] = menuId;
			menus = newMenus;
		}

		private void InitMainMenu()
		{
			focus_ = 0;
			// Totals are read once when the menu opens: customers, property, average quality and
			// the monthly income subtotal.
			value1_ = apdat_.map_.TotalCustomers();
			value2_ = apdat_.TotalProperty();
			value3_ = apdat_.map_.AverageQuality();
			game.BalanceRecordManager brm = game.BalanceRecordManager.GetInstance();
			longValue1_ = brm.ComputeIncomeSubtotal(game.BalanceRecordPeriod.Monthly);

			AddMainMenu(MAIN_MENU, true);
			// The submenu shown depends on select_, and the scroll list is sized to its length.
			AddSubMenu(SUB_MENU[select_], true);

			UpdateSoftLabel();
			scrollList_ = new ScrollList(1, 5, subMenus_.Length, subMenus_.Length, 36, 2, 786432, 0, true);
		}
	}
}
