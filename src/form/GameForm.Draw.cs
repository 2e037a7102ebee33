/*
 * Draws one frame of the game form and picks the time-of-day colours and background music that go
 * with it. Each frame, Draw registers the view's drag touch and re-reads the view size. A size
 * change raises the static-render flag. Draw then clamps the zoom scale, sets the viewport, and
 * runs _draw. _draw paints the offscreen map image and then every overlay, in a fixed order,
 * inside one GL render block. Touches queued in touchQueue_ are registered only after that
 * painting, and the queue is emptied. errFunc_ and errLine_ track the drawing position, so a
 * thrown exception can report errLine_ in debug builds.
 */
using System;
using bririlin.common;
using bririlin.common.cfg;
using bririlin.unity.form;
using bririlin.unity.graph;
using bririlin.unity.surface;
using bririlin.unity.ui;
using bririlin.unity.util;
using main;
using game;
using data;
using surface;
using ext.util;

namespace form
{
	public partial class GameForm : MyFormBase
	{
		private void UpdateTimeZoneColor()
		{
			// Zone 5 never assigns lightAlpha_, so this reset leaves the light fully on for it;
			// every other zone overwrites it.
			this.lightAlpha_ = 255;
			int timeZone = this.apdat_.GetTimeZone();
			for (int index = 0; index < this.timeZoneColors_.Length; index++)
			{
				// Each colour set holds four key RGB rows (t[0] to t[3]); zones either hold one
				// key or ease between two neighbouring keys.
				int[][] t = this.TIME_ZONE_COLORS[index];
				switch (timeZone)
				{
				case 0:
				{
					// Zone 0 eases from key 3 back to key 0 over the hour starting at 21600
					// (6:00). For example, at 6:30 elapsed is 1800, halfway through the 3600 duration,
					// while the light fades from 255 toward 0.
					int elapsed = apdat_.save_.ints[13];
					elapsed -= 21600;
					int r = Graph.Easing(t[3][0], t[0][0], 3600, elapsed, 0);
					int g = Graph.Easing(t[3][1], t[0][1], 3600, elapsed, 0);
					int b = Graph.Easing(t[3][2], t[0][2], 3600, elapsed, 0);
					this.timeZoneColors_[index] = Color(r, g, b, 255);
					this.lightAlpha_ = Graph.Easing(255, 0, 3600, elapsed, 0);
					break;
				}
				// Zone 1 eases key 0 toward key 1 over the hour from 25200 (7:00); at 7:15,
				// elapsed is 900 of 3600.
				case 1:
				{
					int elapsed = apdat_.save_.ints[13];
					elapsed -= 25200;
					int r = Graph.Easing(t[0][0], t[1][0], 3600, elapsed, 0);
					int g = Graph.Easing(t[0][1], t[1][1], 3600, elapsed, 0);
					int b = Graph.Easing(t[0][2], t[1][2], 3600, elapsed, 0);
					this.timeZoneColors_[index] = Color(r, g, b, 255);
					this.lightAlpha_ = 0;
					break;
				}
				// Zone 2 holds key 1 unchanged, which is why IsBackColorChangeTimeZone reports no
				// change for it.
				case 2:
				{
					int r = t[1][0];
					int g = t[1][1];
					int b = t[1][2];
					this.timeZoneColors_[index] = Color(r, g, b, 255);
					this.lightAlpha_ = 0;
					break;
				}
				// Zone 3 eases key 1 toward key 2 from 57600 (16:00), with the light still off.
				case 3:
				{
					int elapsed = apdat_.save_.ints[13];
					elapsed -= 57600;
					int r = Graph.Easing(t[1][0], t[2][0], 3600, elapsed, 0);
					int g = Graph.Easing(t[1][1], t[2][1], 3600, elapsed, 0);
					int b = Graph.Easing(t[1][2], t[2][2], 3600, elapsed, 0);
					this.timeZoneColors_[index] = Color(r, g, b, 255);
					this.lightAlpha_ = 0;
					break;
				}
				// Zone 4 eases key 2 toward key 3 from 68400 (19:00) while the light fades in from
				// 0 to 255, the mirror of zone 0.
				case 4:
				{
					int elapsed = apdat_.save_.ints[13];
					elapsed -= 68400;
					int r = Graph.Easing(t[2][0], t[3][0], 3600, elapsed, 0);
					int g = Graph.Easing(t[2][1], t[3][1], 3600, elapsed, 0);
					int b = Graph.Easing(t[2][2], t[3][2], 3600, elapsed, 0);
					this.timeZoneColors_[index] = Color(r, g, b, 255);
					this.lightAlpha_ = Graph.Easing(0, 255, 3600, elapsed, 0);
					break;
				}
				case 5:
				{
					int r = t[3][0];
					int g = t[3][1];
					int b = t[3][2];
					this.timeZoneColors_[index] = Color(r, g, b, 255);
					break;
				}
				}
			}
		}

		/// <summary>
		/// 背景の色と灯りの色が変わる時間帯である
		/// </summary>
		/// <returns></returns>
		public bool IsBackColorChangeTimeZone()
		{
			// When save flag ints[3] is 1, the colours are treated as static no matter the hour.
			if (this.apdat_.save_.ints[3] == 1)
			{
				return false;
			}
			// Each hour test marks the one-hour eased window of that zone in UpdateTimeZoneColor:
			// zone 0 from 6:00, zone 1 before 8:00, zone 3 before 17:00, zone 4 before 20:00.
			int timeZone = this.apdat_.GetTimeZone();
			if (timeZone == 0)
			{
				return this.apdat_.GetHour() > 5;
			}
			if (timeZone == 1)
			{
				return this.apdat_.GetHour() < 8;
			}
			if (timeZone == 2)
			{
				return false;
			}
			if (timeZone == 3)
			{
				return this.apdat_.GetHour() < 17;
			}
			if (timeZone == 4)
			{
				return this.apdat_.GetHour() < 20;
			}
			// Always false; zone 5, like zone 2, shows a fixed colour.
			return timeZone == 5 && false;
		}

		public void PlayBgm()
		{
			// Fever music takes priority over the season; seasons 0 and 1 use AME, and every other
			// season uses SUNNY.
			if (this.apdat_.game_.IsFever())
			{
				this.apdat_.PlayBgm(BgmType.KAMI);
				return;
			}
			if (this.apdat_.GetSeason() == 0 || this.apdat_.GetSeason() == 1)
			{
				this.apdat_.PlayBgm(BgmType.AME);
				return;
			}
			this.apdat_.PlayBgm(BgmType.SUNNY);
		}

		public override void Draw(Graphics g)
		{
			base.Draw(g);
			// Until the first touch on id 19 is seen, the drag area covers a 2000-square region
			// around the origin with flag 40. After that, it shrinks to the view rectangle. That
			// rectangle still holds the previous frame's size, because VIEW_W and VIEW_H are
			// updated only below.
			if (view_.CheckFirstTouch(19))
			{
				GameView.AddTouch(g, 19, -1000, -1000, 2000, 2000, 0, TouchOption.Drag(1, 1).Flag(40));
			}
			else
			{
				GameView.AddTouch(g, 19, VIEW_X, VIEW_Y, VIEW_W, VIEW_H, 0, TouchOption.Drag(1, 1));
			}
			VIEW_W = view_.GetGameWidth() - VIEW_X;
			VIEW_H = view_.GetGameHeight() - VIEW_Y;
			// A resize only flags the static render; oldWidth_ and oldHeight_ are then updated so
			// the flag is raised once per change.
			if (VIEW_W != this.oldWidth_ || VIEW_H != this.oldHeight_)
			{
				this.UpdateStaticRender();
			}
			this.oldWidth_ = VIEW_W;
			this.oldHeight_ = VIEW_H;
			this.errFunc_ = 2;
			this.errLine_ = 0;
			// The upper bound allows 40 points above GetScaleMax; with min 50 and max 200, a scale
			// of 300 is clamped to 240 and applied through SetScale.
			int scale = AppData.Clamp(this.scale_, this.GetScaleMin(), this.GetScaleMax() + 40);
			if (scale != this.scale_)
			{
				this.SetScale(scale);
			}
			apdat_.ChangeViewport();
			try
			{
				this._draw(g);
			}
			catch (Exception ex)
			{
				// errLine_ is logged only in debug builds; the exception is always rethrown, so
				// the queued touches below are skipped for that frame.
				if (Config.DEBUG)
				{
					Log.Info("errLine = " + this.errLine_, null);
				}
				throw ex;
			}
			// Each queued entry is an object array of eight items: a Graphics or null (meaning the
			// current g), six ints, and a TouchOption.
			foreach (object[] current in this.touchQueue_)
			{
				GameView.AddTouch((current[0] == null) ? g : ((Graphics)current[0]), (int)current[1], (int)current[2], (int)current[3], (int)current[4], (int)current[5], (int)current[6], (TouchOption)current[7]);
			}
			this.touchQueue_.Clear();
			main.Shortcut.RegisterTouches();
			g.SetOrigin(0, 0);
			this.errFunc_ = -1;
		}

		private void _draw(Graphics g)
		{
			// The call order sets the layering: the offscreen map goes first, and each later
			// overlay paints over the earlier ones.
			g.BeginGLRender(true);
			this.DrawOffscreen(g);
			this.DrawTopBar(g);
			this.DrawVisibleFloorButtons(g);
			this.DrawMailIcon(g);
			this.DrawMiniMenu(g);
			this.DrawBuildModeButtons(g);
			this.DrawTutorialFrame(g);
			this.DrawPopup(g);
			this.DrawMissionFrame(g);
			this.DrawCustomerLevelUp(g);
			this.DrawFareUpPopup(g);
			this.DrawFeverGauge(g);
			this.DrawFeverButton(g);
			this.DrawFeverMeter(g);
			this.DrawVipButton(g);
			this.DrawFrontCutButton(g);
			this.DrawBuildingInfo(g);
			this.DrawParticles(g);
			this.DrawCaptureButton(g);
			// Extra delegates registered in drawMethods_ run after the built-in overlays but
			// before the debug info, so they sit beneath it.
			foreach (DrawMethod t in this.drawMethods_)
			{
				t(g);
			}
			this.DrawDebugInfo(g);
			g.EndGLRender(false);
		}

		private void DrawOffscreen(Graphics g)
		{
			// Stretches the offscreen image into the view rectangle. GetLayoutMethod sizes that
			// image large enough for the minimum zoom scale.
			g.DrawScaledImage(offscreen_.Image, VIEW_X, VIEW_Y, VIEW_W, VIEW_H, VIEW_X, VIEW_Y, this.GetGameWidth(), this.GetGameHeight());
		}

		private void DrawTopBar(Graphics g)
		{
			// When another form is on top, the whole bar shifts up 20 px; the matching PopOrigin
			// at the end uses the same test.
			if (!this.apdat_.IsTopForm(this))
			{
				g.PushOrigin(0, -20, false);
			}
			this.apdat_.DrawSebScale(g, VIEW_W, 0, this.apdat_.resCom_.seb[5], 0, 128, 50);
			// ints[13] holds seconds since midnight; 45000 gives hour 12 and minute 30.
			int time = this.apdat_.save_.ints[13];
			int hour = time / 3600;
			int minute = time / 60 % 60;
			Matrix matrix = new Matrix();
			// The minute hand turns 6 degrees per minute, so 30 minutes is 180 degrees.
			matrix.SetRotate(minute * 6, 1.5f, 9f);
			g.PushMatrix(matrix);
			this.apdat_.DrawSebScale(g, VIEW_W - 114, 10, this.apdat_.resCom_.seb[57], 0, 50);
			g.PopMatrix();
			// The hour hand turns half a degree per minute of the day; 3:30 gives 210 * 6 / 12 =
			// 105 degrees. Hours past 12 wrap naturally past 360.
			matrix.SetRotate((hour * 60 + minute) * 6 / 12, 1.5f, 9f);
			g.PushMatrix(matrix);
			this.apdat_.DrawSebScale(g, VIEW_W - 114, 10, this.apdat_.resCom_.seb[57], 1, 50);
			g.PopMatrix();
			// Minutes are zero-padded to two digits, so 7:05 is shown rather than 7:5.
			this.apdat_.DrawNumImage(g, string.Concat(new object[]
			{
				hour,
				":",
				StringUtil.FormatString("" + minute, 2, '0')
			}), 23, VIEW_W - 76, 1, 4, false, 50);
			this.apdat_.DrawNumImage(g, LT("<0>人", this.apdat_.map_.TotalCustomers()), 143, VIEW_W - 74, 11, 4, false, 50);
			// The year and ints[10] are stored from zero, so both are shown plus one.
			this.apdat_.DrawNumImage(g, this.apdat_.GetYear() + 1, 22, VIEW_W - 50, 4, 4, false, 50);
			this.apdat_.DrawNumImage(g, this.apdat_.save_.ints[10] + 1, 22, VIEW_W - 23, 4, 4, false, 50);
			this.apdat_.DrawSebScale(g, VIEW_W - 1 - 15, 2, this.apdat_.resCom_.seb[120], this.apdat_.save_.ints[9], 50);
			long money = this.apdat_.GetMoney();
			// A negative balance switches to number set 121 instead of 6.
			int numberSet = (money >= 0L) ? 6 : 121;
			int amountWidth = this.apdat_.DrawNumImage(g, Jp() ? YEN("万", money) : YEN("万", money), numberSet, VIEW_W - 1, 22, 4, true, 50);
			// DrawNumImage returns the drawn width of the right-aligned amount, so the currency
			// icon lands 3 px left of its leftmost digit.
			this.apdat_.DrawSebScale(g, VIEW_W - 3 - amountWidth - 11, 22, this.apdat_.resCom_.seb[21], 0, 11, 11);
			this.apdat_.DrawNumImage(g, Comma(this.apdat_.GetPoint()), 6, VIEW_W - 51, 37, 4, false, 50);
			this.apdat_.DrawNumImage(g, Comma(this.apdat_.sysSave_.ints[16]), 6, VIEW_W - 1, 37, 4, false, 50);
			if (!this.apdat_.IsTopForm(this))
			{
				g.PopOrigin();
			}
		}

		private int GetFloorButtonScale()
		{
			// Setting ints[29] at 0 selects the larger 150 percent floor buttons; any other value
			// selects 100 percent.
			if (apdat_.sysSave_.ints[29] == 0)
			{
				return 150;
			}
			return 100;
		}

		private void DrawVisibleFloorButtons(Graphics g)
		{
			if (this.state_ == STATE_CAPTURE)
			{
				return;
			}
			Map map = this.apdat_.map_;
			int floorsNum = map.floor_.Length;
			int fBsc = this.GetFloorButtonScale();
			int y = 83;
			// At 150 percent, each row is 14 * 150 / 100 = 21 px tall.
			int rowHeight = 14 * fBsc / 100;
			// Walks floors from the top down and stacks only floors in state 2; three such floors
			// at 150 percent end with y at 83 + 63 = 146.
			for (int i = floorsNum - 1; i >= 0; i--)
			{
				if (map.GetFloorState(i) == 2)
				{
					this.DrawVisibleFloorToggleButton(g, i, VIEW_W, y);
					y += rowHeight;
				}
			}
			this.apdat_.resGame_.DrawSebScaleLine(g, VIEW_W, y, 12, 7, 1, fBsc);
			// The extra button below the last floor row has a fixed 25 by 14 touch area that does
			// not scale.
			GameView.AddButton(g, 2, VIEW_W - 25, y, 25, 14, 9, 12, 7, 0, -1, new int[]
			{
				20,
				0,
				0,
				10
			});
		}

		private void DrawVisibleFloorToggleButton(Graphics g, int floor, int x, int y)
		{
			Map map = this.apdat_.map_;
			MapData mapData = this.apdat_.mapList_[map.dataId_];
			// Subtracting -2 adds 2, so floor 0 of a map whose bottomFloor_ is 1 uses frame 3.
			int frame = mapData.bottomFloor_ + floor - -2;
			int fBsc = this.GetFloorButtonScale();
			bool visible = this.visibleFloor_[floor];
			this.apdat_.resGame_.DrawSebScaleLine(g, x, y, 12, frame, (!visible) ? 0 : 1, fBsc);
			if (this.state_ == STATE_EXPAND)
			{
				// Hidden floors draw a narrower button (18 instead of 25), so the expand mark
				// shifts to stay beside it.
				int buttonWidth = (!visible) ? 18 : 25;
				buttonWidth = buttonWidth * fBsc / 100;
				int markWidth = 28 * fBsc / 100;
				// At 150 percent, a visible floor gives 37 + 42 - 4 = 75 px left of x.
				// loopCounter_ / 10 % 2 makes the mark bob by 1 px every ten frames.
				int markX = x - buttonWidth - markWidth + 4 + this.loopCounter_ / 10 % 2;
				int markY = y;
				this.apdat_.resGame_.DrawSebScale(g, markX, markY, 57, 0, fBsc);
				int numDx = -9 * fBsc / 100;
				int numDy = 2 * fBsc / 100;
				// Only expand modes 0 and 1 show a count; any other mode shows the mark alone.
				if (this.expandMode_ == 0)
				{
					this.apdat_.DrawNumImage(g, map.GetExpandableAreaNum(floor), 26, markX + markWidth + numDx, markY + numDy, 4, false, fBsc);
				}
				else if (this.expandMode_ == 1)
				{
					this.apdat_.DrawNumImage(g, map.GetAddableAreaNum(floor), 26, markX + markWidth + numDx, markY + numDy, 4, false, fBsc);
				}
			}
			game.TutorialManager instance = game.TutorialManager.GetInstance();
			if (instance.IsTutoring() && instance.GetTargetType() == 3)
			{
				int dx = -33 * fBsc / 100;
				int dy = 7 * fBsc / 100;
				this.apdat_.resCom_.DrawSebScale(g, x + dx, y + dy, 4, this.loopCounter_, fBsc);
			}
			// The floor index is OR'ed into the low bits of the touch option; the 30 by 14 touch
			// area does not follow the button scale.
			GameView.AddTouch(g, 3, x - 30, y, 30, 14, 1507328 | floor);
		}

		private void DrawBuildModeButtons(Graphics g)
		{
			if (!this.apdat_.IsTopForm(this) || (this.state_ != STATE_BUILD && this.state_ != STATE_BUILD_ROAD && this.state_ != STATE_REPLACE && this.state_ != STATE_DESTRUCT))
			{
				return;
			}
			g.PushOrigin(0, 0, false);
			Seb seb = this.apdat_.resGame2_.seb[2];
			// Sprite entries 4 and 5 are halved to get each button's drawn width and height.
			int maxFrame = seb.GetMaxFrame();
			// This code assumes the sprite has no more frames than the three shortcuts rows, because
			// shortcuts is indexed by frame.
			int[] widths = new int[seb.GetMaxFrame()];
			int[] heights = new int[seb.GetMaxFrame()];
			for (int i = 0; i < maxFrame; i++)
			{
				widths[i] = seb.GetSprite(i, 0)[4] / 2;
				heights[i] = seb.GetSprite(i, 0)[5] / 2;
			}
			int totalWidth = 0;
			for (int i = 0; i < maxFrame; i++)
			{
				totalWidth += widths[i];
			}
			// Centres the button row; heights[0] alone sets the vertical spot 25 px above the
			// bottom edge.
			int x = (VIEW_W - totalWidth) / 2;
			int y = VIEW_H - heights[0] - 25;
			if (this.apdat_.IsPortrait())
			{
				y -= 35;
			}
			// Each row pairs a shortcut type with the extra argument passed to AddShortcut for the
			// button at that frame.
			int[][] shortcuts = new int[][]
			{
				new int[]
				{
					0,
					2
				},
				new int[]
				{
					1,
					1
				},
				new int[]
				{
					2,
					20
				}
			};
			ChipModel chipModel = this.apdat_.chipModels_[this.buildNo_];
			for (int i = 0; i < maxFrame; i++)
			{
				int width = widths[i];
				global::main.Shortcut.Type type = (global::main.Shortcut.Type)shortcuts[i][0];
				global::main.Shortcut.AddShortcut(g, type, x, y, shortcuts[i][1], false, null);
				x += width;
			}
			g.PopOrigin();
		}

		private void DrawPopup(Graphics g)
		{
			if (this.state_ == STATE_CAPTURE || !this.apdat_.IsTopForm(this))
			{
				return;
			}
			// The popup baseline starts at the bottom edge. It is lifted for portrait and for an
			// active mission frame, and moved by the building-info offset. In road building, it is
			// pinned to VIEW_H - 65 regardless.
			int y = VIEW_H;
			if (this.apdat_.IsPortrait())
			{
				y -= 35;
			}
			if (this.IsBuildingInfoShow())
			{
				y += this.GetBuildingInfoOffsetY();
			}
			if (this.state_ == STATE_MAIN && game.MissionManager.GetInstance().IsChallenging())
			{
				y -= 32;
			}
			if (this.state_ == STATE_BUILD_ROAD)
			{
				y = VIEW_H - 65;
			}
			PopupSystem.GetInstance().Draw(g, y);
		}

		public void DrawMissionFrame(Graphics g)
		{
			if (this.state_ != STATE_MAIN || !this.apdat_.IsTopForm(this))
			{
				return;
			}
			MissionManager instance = MissionManager.GetInstance();
			if (!instance.IsChallenging())
			{
				return;
			}
			// Centres the 240 px mission frame and nudges it 8 px right.
			int x = (view_.GetGameWidth() - 240) / 2 + 8;
			int y = view_.GetGameHeight() - 32;
			if (this.apdat_.IsPortrait())
			{
				y -= 35;
			}
			if (this.IsBuildingInfoShow())
			{
				y += this.GetBuildingInfoOffsetY();
			}
			this.apdat_.resCom_.DrawSeb(g, x, y, 131);
			g.PushFont(10);
			instance.DrawProgressGauge(g, x + 15, y + 4);
			// The returned width of the month/day text places the icon 1 px after it.
			int dateWidth = this.apdat_.DrawNumImage(g, string.Concat(new object[]
			{
				this.apdat_.GetRealMonth(),
				"/",
				this.apdat_.GetRealDay()
			}), 133, x + 5, y + 1, 1, false, 100);
			this.apdat_.resCom_.DrawSeb(g, x + 5 + dateWidth + 1, y + 1, 132);
			g.SetColor(AppData.ColorWhite);
			g.DrawString(instance.MakeTodayMissionTermText(), x + 113, y + 18, 2);
			g.PopFont();
			this.apdat_.resCom_.DrawSeb(g, x + 222, y - 3, 134);
			// A close button sits at the frame's top-right corner, 7 by 7 px.
			GameView.AddButton(g, 0, x + 222, y - 3, 7, 7, 3, 134, 0, 0, -1, null);
		}

		private void DrawTutorialFrame(Graphics g)
		{
			if (this.state_ != STATE_MAIN || !this.apdat_.IsTopForm(this))
			{
				return;
			}
			TutorialManager instance = TutorialManager.GetInstance();
			if (!instance.IsTutoring())
			{
				return;
			}
			int y = view_.GetGameHeight() - 56;
			if (this.apdat_.IsPortrait())
			{
				y -= 35;
			}
			int popupsNum = PopupSystem.GetInstance().GetPopupsNum();
			if (!MissionManager.GetInstance().IsChallenging())
			{
				// Without an active mission, one popup fewer is counted, never below zero.
				popupsNum = main.AppData.ClampMin(popupsNum - 1, 0);
			}
			if (this.IsBuildingInfoShow())
			{
				y += this.GetBuildingInfoOffsetY();
			}
			// Each counted popup raises the tutorial frame 24 px, keeping it above the popup
			// stack.
			y -= popupsNum * 24;
			instance.Draw(g, (view_.GetGameWidth() - 240) / 2 + 10, y);
		}

		private void DrawCustomerLevelUp(Graphics g)
		{
			if (this.state_ != STATE_MAIN || !this.apdat_.IsTopForm(this))
			{
				return;
			}
			this.apdat_.DrawCustomerLevelUpPopup(g);
		}

		private void DrawFareUpPopup(Graphics g)
		{
			if (this.state_ != STATE_MAIN || !this.apdat_.IsTopForm(this))
			{
				return;
			}
			this.apdat_.DrawFareUpPopup(g);
		}

		public void DrawFeverGauge(Graphics g)
		{
			if (this.state_ == STATE_CAPTURE)
			{
				return;
			}
			int gameWidth = view_.GetGameWidth();
			int y = 50;
			this.apdat_.game_.DrawFeverGauge(g, gameWidth, y);
		}

		public void DrawFeverButton(Graphics g)
		{
			if (this.state_ == STATE_CAPTURE)
			{
				return;
			}
			int x = view_.GetGameWidth() - 58 + 7;
			int y = 60;
			if (this.apdat_.game_.IsFeverTimeZone())
			{
				// During the fever time zone, the button bobs 1 px every ten frames.
				y += this.loopCounter_ / 10 % 2;
			}
			this.apdat_.game_.DrawFeverButton(g, x, y);
		}

		public void DrawFeverMeter(Graphics g)
		{
			if (this.state_ != STATE_MAIN || !this.apdat_.IsTopForm(this))
			{
				return;
			}
			int x = (view_.GetGameWidth() - 100) / 2;
			int y = 55;
			this.apdat_.game_.DrawFeverMeter(g, x, y);
		}

		public void DrawParticles(Graphics g)
		{
			if (this.state_ != STATE_MAIN || !this.apdat_.IsTopForm(this))
			{
				return;
			}
			ParticleSystem.GetInstance().Draw(g);
		}

		public void DrawCaptureButton(Graphics g)
		{
			// The shutter button is offered only in capture state and vanishes once captured_ is
			// set.
			if (this.captured_ || this.state_ != STATE_CAPTURE || !this.apdat_.IsTopForm(this))
			{
				return;
			}
			int x = (view_.GetGameWidth() - 94) / 2;
			int y = view_.GetGameHeight() - 24 - 2;
			SubForm.DrawButton(g, "撮影", x, y, 94, 5, 65556, TouchOption.Create().Margin(10, 10, 10, 10));
		}

		private void DrawVipButton(Graphics g)
		{
			if (this.state_ != STATE_MAIN || !this.apdat_.IsTopForm(this))
			{
				return;
			}
			Map map = this.apdat_.map_;
			Human human = map.SearchVip();
			if (human == null)
			{
				return;
			}
			int floorsNum = map.floor_.Length;
			int fBsc = this.GetFloorButtonScale();
			int bottomMargin = 14 * fBsc / 100;
			// Places the VIP button below the floor buttons, counting every floor plus the
			// trailing button row; 4 floors at 100 percent give 83 + 14 * 5 + 5 = 158.
			int y = 83 + bottomMargin * (floorsNum + 1) + 5;
			int x = VIEW_W;
			this.apdat_.resGame_.DrawSebAnchor(g, x, y, 68, 4);
			// Clips the character to the 40 by 23 button face so it does not spill outside the
			// frame.
			g.ClipRect(x - 40, y, 40f, 23f, true);
			this.apdat_.DrawHuman(g, x - 9, y + 28, 2, 0, human.GetCharacter(), 100, -1);
			g.PopClip();
			GameView.AddButton(g, 3, x - 40, y, 40, 26, 9, 68, 0, 0, -1, new int[]
			{
				10,
				0,
				0,
				10
			});
		}

		private void DrawFrontCutButton(Graphics g)
		{
			if ((this.state_ != STATE_BUILD && this.state_ != STATE_BUILD_ROAD && this.state_ != STATE_REPLACE && this.state_ != STATE_DESTRUCT) || !this.apdat_.IsTopForm(this))
			{
				return;
			}
			// Frame 1 shows the front-cut toggle as on, frame 0 as off; the same frame is passed
			// to the button.
			int frame = (this.isFrontCut_ ? 1 : 0);
			g.PushOrigin(0, 0, false);
			this.apdat_.resGame2_.DrawSeb(g, 2f, 2f, 69, frame);
			GameView.AddButton(g, 4, 2, 2, 32, 32, 19, 69, frame, 0, -1, null);
			g.PopOrigin();
		}

		private void DrawPinchScaleForDebug(Graphics g)
		{
			if (this.formMan_.IsPause())
			{
				return;
			}
			if (GamePad.GetInstance().hide_)
			{
				return;
			}
			if (!Config.DEBUG)
			{
				return;
			}
			// In debug builds, the scale stays on screen while pinching and while pinchScaleFrame_
			// is below 40. isPinch_ is cleared on every draw that shows it.
			if (!this.isPinch_ && this.pinchScaleFrame_ >= 40)
			{
				return;
			}
			this.isPinch_ = false;
			g.ClearClip();
			g.SetRenderMode(1, 128, 128);
			g.SetColor(0, 0, 0);
			g.FillRect(0f, 14f, 25f, 14f);
			g.SetRenderMode();
			g.SetColor(255, 255, 255);
			g.DrawString(this.scale_ + "%", 25f, 15f, 4);
		}

		private void DrawTouchedPosForDebug(Graphics g)
		{
			if (!Config.DEBUG)
			{
				return;
			}
			if (this.touchedChip_ == null)
			{
				return;
			}
			g.PushFont(10);
			g.SetColor(AppData.ColorWhite);
			// Builds floor, (x, y), land id and model name of the touched chip into one line.
			string text = string.Concat(new object[]
			{
				this.touchedChip_.floor_,
				", (",
				this.touchedChip_.xi_,
				", ",
				this.touchedChip_.yi_,
				"), ",
				this.touchedChip_.landId_,
				", ",
				this.touchedChip_.GetModel().name_
			});
			g.DrawStringBold(text, 0f, view_.GetGameHeight() - 20, AppData.ColorBlack);
			g.PopFont();
		}

		public void UpdateStaticRender()
		{
			// Only raises the flag; no rendering happens in this call.
			this.isUpdateStaticRender_ = true;
		}

		private void GetLayoutMethod(out int width, out int height, out Image.Format format, out Image.Filter filterMode)
		{
			// Sizes the offscreen image to cover the view at the minimum zoom; a 480 px game width
			// at scale minimum 50 gives 480 * 100 / 50 + 1 = 961.
			width = view_.GetGameWidth() * 100 / GetScaleMin() + 1;
			height = view_.GetGameHeight() * 100 / GetScaleMin() + 1;
			// RGB24 carries no alpha channel, and Point filtering keeps scaled pixels sharp
			// instead of blending them.
			format = Image.Format.RGB24;
			filterMode = Image.Filter.Point;
		}
	}
}
