/*
 * Event dialogs for SubForm, each built from up to three steps: an Init method that reads the
 * event's parameters from array1_ into shared fields (chara_, chipModel_, carModel_, mapData_,
 * gameObjects_, ary1_), an Update method that runs once per tick, and Draw methods that paint into
 * a dialog box whose top-left corner is (x, y). Most Update methods advance frame_ to a cap of 40,
 * four steps per tick while FIRE is held. A FIRE pulse once the cap is reached closes the form
 * through Pop. The Draw methods read frame_ to reveal text and use loopCounter_ for looping
 * animation. Draw methods that dereference chara_, chipModel_, carModel_, gameObjects_ or ary1_
 * depend on the matching Init having run first.
 */
using game;
using bririlin.unity.m3d4.util3d;
using bririlin.unity.ui;
using System;
using data;
using surface;

namespace form
{
	public partial class SubForm : MyFormBase, java.lang.JRunnable
	{

		private bool UpdateEventNormal ()
		{
			apdat_.resCom_.seb [47].Frame ();
			int count = 1;
			if (canvas_.CheckKeyState (MyKey.FIRE))
				count = 4;
			// Holding FIRE runs four steps per tick instead of one, so frame_ goes from 0 to 40 in
			// 10 ticks rather than 40. Closing needs a new FIRE pulse after the cap, which keeps
			// the held key from closing the dialog on its own.
			for (int i = 0; i < count; ++i) {
				frame_++;
				if (frame_ > 40) {
					frame_ = 40;
					if (canvas_.CheckKeyPulse (MyKey.FIRE))
						return Pop ();
				}
			}
			return true;
		}

		private void DrawEventText (bririlin.unity.ui.Graphics g, int x, int y)
		{
			x += 1;
			y += 132;
			g.SetColor (255, 255, 255);
			ext.util.Lib.FillBox (g, x, y, 228, 76, -1);
			// The clip height comes from Graph.Easing over frame_, with bounds 0 and 76 and a
			// length of 40. Because the Update methods stop frame_ at 40, the text box is
			// uncovered step by step and then stays fully shown.
			int draw_height = bririlin.unity.graph.Graph.Easing (0, 76, 40, frame_, 0);
			g.PushClip (x, y, 228, draw_height);
			bririlin.unity.ui.TextLayout.Draw (g, eventText_, x, y, 228, 76, ext.util.Lib.GetColorOfRGB (30, 30, 30), 6, 34);
			g.PopClip ();

			// While the text is still being revealed, touch mode 6 is registered. Once it is fully
			// shown, the page marker is drawn and touch mode 2 is used instead.
			if (frame_ < 40)
				surface.GameView.AddTouch (6);
			else {
				apdat_.resCom_.DrawSeb (g, x + DialogBoxWidth, y + 68, 47);
				GameView.AddTouch (2);
			}
		}

		private void DrawEventHappy (Graphics g, int x, int y)
		{
			float a = 0;
			// The vertical offset is built piecewise on loopCounter_: an ease from 20 to 0 over
			// counts 0–14, then 0 to 5 over 15–29, then 5 to -10 over 30–54, and a fixed -10 after
			// that. Each segment passes loopCounter_ minus its start, so every ease begins at step
			// 0.
			if (loopCounter_ < 15)
				a = bririlin.unity.graph.Graph.Easing (20, 0, 15, loopCounter_, 50);
			else if (loopCounter_ < 30)
				a = bririlin.unity.graph.Graph.Easing (0, 5, 15, loopCounter_ - 15, 50);
			else if (loopCounter_ < 55)
				a = bririlin.unity.graph.Graph.Easing (5, -10, 25, loopCounter_ - 30, 40);
			else
				a = -10;

			resEvent_.DrawSeb (
				g,
				x + 50,
				y + EventBgHeight + 13 + a,
				0, 0);
			resEvent_.DrawSeb (
				g,
				x + EventBgWidth - 50,
				y + EventBgHeight + 13 + a,
				0, 1);

		}

		private void DrawEventSad (Graphics g, int x, int y)
		{
			apdat_.DrawChara (
				g, x + 45, y + 100,
				91, 0, 28, 100);
			apdat_.DrawChara (
				g, x + 90, y + 100,
				91, 0, 34, 100);
			apdat_.DrawChara (
				g, x + 135, y + 100,
				91, 0, 37, 100);
			apdat_.DrawChara (
				g, x + 180, y + 100,
				91, 0, 38, 100);

			// The black alpha fill is drawn after the four characters and covers the whole
			// background, so it dims them.
			ext.util.Lib.FillAlpha (g, ext.util.Lib.BLACK, x, y, EventBgWidth, EventBgHeight);
		}

		private void InitEventNewCustomer ()
		{
			// array1_[0] holds an index into apdat_.characters_. DrawEventNewCustomer relies on
			// chara_ being set here.
			chara_ = apdat_.characters_ [(int)array1_ [0]];
		}

		private void DrawEventNewCustomer (Graphics g, int x, int y)
		{
			resEvent_.DrawSeb (g, x + 115, y + 9, 4);
			apdat_.DrawHuman (g, x + 115, y + 9 + 50, 6, loopCounter_, chara_, 100);
			apdat_.DrawChara (g, x + 35, y + 126, 41, loopCounter_, 34, 200);
			apdat_.DrawChara (g, x + EventBgWidth - 35, y + 126, 41, loopCounter_, 28, 200);
		}

		private void InitEventPresent ()
		{
			chara_ = apdat_.characters_ [(int)array1_ [0]];
		}

		private void DrawEventPresent (Graphics g, int x, int y)
		{
			apdat_.resGame_.DrawSeb (g, x + 115, y + 35, 8);
			resEvent_.DrawSeb (g, x + 115, y, 6);

			apdat_.DrawChara (
				g, x + 45, y + 116,
				43, loopCounter_, 28, 100);
			apdat_.DrawChara (
				g, x + 90, y + 116,
				38, loopCounter_, 37, 100);
			apdat_.DrawHuman (g, x + 133, y + 116, 2, loopCounter_, chara_, 100);

			apdat_.DrawFukidashi (g, "いつもありがとう", ext.util.Lib.GetColorOfRGB (44, 24, 15),
				x + 71, y + 68, 100, 20, 55, 34, false, 0);
		}

		private void InitEventRemovalRequest ()
		{
			// Sets the soft keys to labels 0 and 3. UpdateEventRemovalNormal watches soft label 3
			// as the cancel key.
			SetSoftLabel (main.AppData.softLabels_ [0], main.AppData.softLabels_ [3], null, null);
		}

		private bool UpdateEventRemovalNormal ()
		{
			// A new random chip model is picked on every update. The preview drawn in
			// DrawEventRemovalRequest therefore changes each tick.
			chipModel_ = (ChipModel)apdat_.chipModels_ [ext.util.Lib.Random (apdat_.chipModels_.Length)];


			if (canvas_.CheckKeyPulse (MyKey.FIRE)) {
				// Payment finishes asynchronously. The form closes only inside the PayCost
				// callback, so this update returns true and keeps the dialog open until that
				// callback runs.
				apdat_.PayCost ((int)RemovalRequestCost, 1, (paid) => {
					Pop ();
				});
				return true;
			}

			if (apdat_.IsPushSoftLabel (3))
				return Pop ();

			return true;
		}

		private void DrawEventRemovalRequest (Graphics g, int x, int y)
		{
			resEvent_.DrawSeb (g, x + 115, y + 9, 4);
			if (chipModel_ != null) {
				// The preview is clipped to a 64×64 window. The model is drawn at scale 50 with an
				// offset that places it inside that window.
				g.ClipRect (x + 115 - 32 + 3, y + 9 + 3, 64, 64, true);
				DrawScaledChipModel (g, chipModel_, x + 115 - 15, y + 9 + 3 + 64 - 15 - 1, 50);
				g.PopClip ();
			}
			apdat_.resBody_.DrawSeb (g, x + 199, y + 117, 6, loopCounter_);
			apdat_.DrawFukidashi (g, "どきどき", ext.util.Lib.GetColorOfRGB (44, 24, 15),
				x + 199 - 28, y + 117 - 30 - 16, 50,
				20, 20, 34, false, 0);


			int drawX = x + 23;
			int drawY = y + 159;
			// The clip is only 30×17 pixels, so only the top part of the character above drawY
			// shows.
			g.PushClip (drawX - 15, drawY - 27, 30, 17);
			apdat_.DrawChara (g, drawX, drawY, 38, 0, 28, 100);
			g.PopClip ();


			string label = "費用";
			string separator = ": ";
			// The cost is formatted with Comma and joined to the label. The result is drawn
			// centred on the dialog's middle at x + 115.
			string value = Comma (RemovalRequestCost);
			string total = label + separator + value;
			Font font = g.GetFont ();
			int width = font.StringWidth (total);
			g.SetColor (45, 45, 45);
			drawX = x + 115;
			drawY = y + 134;
			g.DrawString (total, drawX, drawY, 2);

			drawX = x + 1;
			drawY = y + 151;
			ext.util.Lib.FillBox (g, drawX, drawY, 228, 57, ext.util.Lib.GetColorOfRGB (237, 237, 237));

			g.SetColor (45, 45, 45);
			g.DrawString ("立ち退きを依頼します", drawX + 114, drawY + 8, 2);

			drawX = x + 115 - 47;
			drawY = y + 151 + 29;
			DrawButton (g, "決定", drawX, drawY, 94, 0);
			// The touch region matches the 94×24 button drawn at the same position.
			GameView.AddTouch (g, 3, drawX, drawY, 94, 24, 131072);
		}


		private bool UpdateEventResearchComplete ()
		{
			apdat_.resCom_.seb [47].Frame ();
			int count = 1;
			if (canvas_.CheckKeyState (MyKey.FIRE))
				count = 4;
			for (int i = 0; i < count; ++i) {
				// array1_[0] holds the stage. Stage 0 shows the completion scene; stage 1 shows
				// the result, chosen by array1_[1]. Moving to stage 1 resets frame_ to 0 so the
				// text reveal starts again.
				if (array1_ [0] == 0) {
					frame_++;
					if (frame_ > 40) {
						frame_ = 40;
						if (canvas_.CheckKeyPulse (MyKey.FIRE)) {
							frame_ = 0;
							if (array1_ [1] == 0)
								eventText_ = LT ("新しい設備「<0>」を発見!", "うどん屋");
							else if (array1_ [1] == 1)
								eventText_ = LT ("", 10);
							array1_ [0] = 1;
							// Returning right away stops the remaining fast-forward steps of this
							// tick from also running in stage 1.
							return true;
						}
					}
				} else if (array1_ [0] == 1) {
					frame_++;
					if (frame_ > 40) {
						frame_ = 40;
						if (canvas_.CheckKeyPulse (MyKey.FIRE)) {
							return Pop ();
						}
					}
				}
			}
			return true;
		}

		private void DrawEventResearchCompelte (Graphics g, int x, int y)
		{
			if (array1_ [0] == 0) {
				resEvent_.DrawSeb (g, x + 115, y + 9, 4);
				apdat_.DrawChara (g, x + 115, y + 9 + 51, 38, loopCounter_, 34, 100);
				apdat_.DrawFukidashi (g, "うまくできた", main.AppData.ColorBlack,
					x + 115 - 40, y + 9 + 5 + loopCounter_ / 10 % 2, 82, 21, 49, 34, true, 0);
				apdat_.DrawChara (g, x + 35, y + 126, 41, loopCounter_, 34, 200);
				apdat_.DrawChara (g, x + EventBgWidth - 35, y + 126, 41, loopCounter_, 28, 200);
			} else if (array1_ [0] == 1) {

				if (array1_ [1] == 0) {
					resEvent_.DrawSeb (g, x + 115, y + 9, 4);
					chipModel_ = apdat_.chipModels_ [172];
					int scale = 100;
					// Models larger than one tile in either direction are drawn at half size. At
					// scale 50 the draw point is x + 115 - 15 and y + 76 - 14, using integer
					// division (29 × 50 / 100 = 14). At scale 100 it is x + 85 and y + 47.
					if (chipModel_.sizeWidth_ > 1 || chipModel_.sizeHeight_ > 1)
						scale = 50;
					g.ClipRect (x + 115 - 32, y + 9 + 3, 64, 64, true);
					DrawScaledChipModel (g, chipModel_,
						x + 115 - 30 * scale / 100,
						y + 9 + 3 + 64 - 29 * scale / 100,
						scale);
					g.PopClip ();
					apdat_.DrawFukidashi (g, "新発見", main.AppData.ColorBlack,
						x + 115 - 40, y + 9 + 5 - 13 + loopCounter_ / 10 % 2, 82, 21, 49, 34, true, 0);
					apdat_.DrawChara (g, x + 35, y + 126, 41, loopCounter_, 34, 200);
					apdat_.DrawChara (g, x + EventBgWidth - 35, y + 126, 41, loopCounter_, 28, 200);
				} else if (array1_ [1] == 1) {
					for (int i = 0; i < 10; ++i) {
						// The ten item icons form a 5-by-2 grid. For example, i = 7 lands in
						// column 2 and row 1, at x + 35 + 66 and y + 27 + 35.
						int drawX = x + 35 + i % 5 * 33;
						int drawY = y + 27 + i / 5 * 35;
						DrawItemIcon (g, apdat_.itemData_ [i], drawX, drawY, false, true, false, true);
					}
				}
			}

		}

		private void InitEventOpening ()
		{
			// Positions and speeds are fixed-point values where 4096 is one pixel. y_ starts near
			// -163840, about 40 pixels above the top, so every object falls in from off-screen.
			gameObjects_ = new GameObject[128];
			for (int i = 0; i < gameObjects_.Length; ++i) {
				gameObjects_ [i] = new GameObject ();
				GameObject gameObject = gameObjects_ [i];
				gameObject.x_ = main.AppData.Random (1064960) - 40960;
				gameObject.y_ = main.AppData.Random (30) - 163840;
				gameObject.speed_ = main.AppData.Random (24576) + 4096;
				gameObject.sebLine_ = main.AppData.Random (5);
				gameObject.sebFrame_ = main.AppData.Random (resEvent_.seb [3].GetMaxFrame ());
			}
		}


		private bool UpdateEventOpening ()
		{
			int gameHeight = view_.GetGameHeight ();
			for (int i = 0; i < gameObjects_.Length; ++i) {
				GameObject gameObject = gameObjects_ [i];
				// Objects already below the game area are skipped, so they stop moving and stop
				// animating.
				if ((gameObject.y_ / 4096) > gameHeight)
					continue;
				// The fall speed is scaled by the square of the sine of the animation frame. This
				// gives a repeating pulse that is never negative, so objects never move upward.
				float rate = FastMath.Sin (gameObject.sebFrame_ * 8 * 2);
				gameObject.y_ += (int)(gameObject.speed_ * rate * rate);

				// Faster objects animate faster: speed_ 8192 advances sebFrame_ by 8192 / 4096 / 2
				// + 1 = 2. When it passes maxFrame it wraps by subtracting maxFrame; for example,
				// 12 with a maxFrame of 10 becomes 2.
				gameObject.sebFrame_ += gameObject.speed_ / 4096 / 2 + 1;
				int maxFrame = resEvent_.seb [3].GetMaxFrame () - 1;
				if (gameObject.sebFrame_ > maxFrame)
					gameObject.sebFrame_ -= maxFrame;
			}
			if (canvas_.CheckKeyPulse (MyKey.FIRE))
				return Pop ();
			return true;
		}

		private void DrawEventOpening (Graphics g, int x, int y)
		{
			// The opening scene ends the dialog window and draws over the full game area from
			// origin (0, 0). The two PushOrigin calls are matched by the two PopOrigin calls at
			// the end.
			view_.EndWindow ();
			g.PushOrigin (0, 0, false);

			int sp_w = view_.GetGameWidth ();
			int sp_h = view_.GetGameHeight ();

			g.SetColor (127, 213, 255);
			g.FillRect (x, y, sp_w, sp_h);
			resEvent_.DrawSebAnchor (g, sp_w / 2, sp_h, 11, 66);
			// Centres a 240-pixel-wide layout; for example, a game width of 320 gives an x origin
			// of 40.
			g.PushOrigin ((sp_w - 240) / 2, 0, false);
			int dx = x + 24;
			int dy = y + 19;

			resEvent_.DrawSeb (g, dx, dy, 10);

			// Japanese text is drawn as one DrawString2 call. Other languages go through
			// TextLayout so the text wraps within a 194×42 box.
			if (Jp ()) {
				g.SetColor (117, 82, 115);
				g.DrawString2 (eventText_, dx + 97, dy + 21, 34);
			} else {
				TextLayout.Draw (g, eventText_, dx, dy, 194, 42, ext.util.Lib.GetColorOfRGB (117, 82, 115), 0, 34);
			}

			apdat_.DrawChara (g, x + 100, sp_h - 67, 43, loopCounter_, 28, 100);
			apdat_.DrawChara (g, x + 123, sp_h - 67, 38, loopCounter_, 37, 100);
			apdat_.DrawChara (g, x + 146, sp_h - 67, 38, loopCounter_, 38, 100);
			for (int i = 0; i < 4; ++i) {
				// Neighbouring characters in each row are offset by 10 animation counts through (i
				// % 2) * 10, so they do not move in step.
				apdat_.DrawChara (g, x + 11 + i * 17, sp_h - 56, 43, loopCounter_ + (i % 2) * 10, 34, 100);
				apdat_.DrawChara (g, x + 178 + i * 17, sp_h - 56, 44, loopCounter_ + (i % 2) * 10, 34, 100);
			}


			resEvent_.DrawSebAnchor (g, x + 120, sp_h - 65, 9, 66);

			for (int i = 0; i < gameObjects_.Length; ++i) {
				GameObject gameObject = gameObjects_ [i];
				if ((gameObject.y_ / 4096) > sp_h)
					continue;
				float rate = FastMath.Sin (gameObject.sebFrame_ * 8 * 2);
				float rate2 = FastMath.Cos (gameObject.sebFrame_ * 8 * 2);
				// Horizontal sway follows the cosine of the frame. Its amplitude is (4 -
				// speed_/4096 + 1) * 5, so speed_ 4096 gives 20 pixels and faster objects sway
				// less; at speed_/4096 = 6 the amplitude is -5, which flips the sway's direction.
				int dx2 = (gameObject.x_ / 4096) + (int)(-rate2 * ((4 - gameObject.speed_ / 4096 + 1) * 5));
				int dy2 = (gameObject.y_ / 4096) + (int)(rate * rate * 5);
				ext.util.Lib.DrawSebLine (g, resEvent_, dx2, dy2, 3, gameObject.sebFrame_, gameObject.sebLine_);
			}

			g.PopOrigin ();

			GameView.AddTouch (2);

			g.PopOrigin ();
		}

		private void InitEventBuildingLevelUp ()
		{
			int chipModelId = (int)array1_ [0];
			ChipModel chipModel = apdat_.chipModels_ [chipModelId];
			ary1_ = new java.util.Vector ();
			for (int i = 0; i < 6; ++i) {
				// Parameter 2 is listed only for models whose rewardType_ is 1.
				if (i == 2 && chipModel.rewardType_ != 1)
					continue;
				// Each parameter is compared at the previous level and the current level. Only
				// positive gains become rows, so unchanged parameters are not shown.
				int beforeValue = chipModel.GetParam (i, chipModel.level_ - 1);
				int afterValue = chipModel.GetParam (i);
				int addValue = afterValue - beforeValue;
				if (addValue > 0) {
					// In English, parameter 5 and its gain are both shown multiplied by 10.
					if (En () && i == 5) {
						afterValue *= 10;
						addValue *= 10;
					}
					string name = ChipModel.PARAM_NAMES [i];
					string prefix = ChipModel.PARAM_PREFIXES [i] + Comma (afterValue);
					string unit = LT (ChipModel.PARAM_UNITS [i]);
					string addValueStr = "+" + addValue;
					// Each row is stored as name, prefix with the formatted value, localised unit,
					// and "+gain". DrawEventBuildingLevelUpText reads them back in that same
					// order.
					ary1_.Add (new string[] {
						name, prefix, unit, addValueStr
					});
				}
			}
		}

		private void DrawEventBuildingLevelUp (Graphics g, int x, int y)
		{
			resEvent_.DrawSeb (g, x + 115, y + 9, 4);

			int chipModelId = array1_ [0];
			chipModel_ = apdat_.chipModels_ [chipModelId];
			int scale = 100;
			// Uses the same half-size rule and offsets as the research result preview.
			if (chipModel_.sizeWidth_ > 1 || chipModel_.sizeHeight_ > 1)
				scale = 50;
			g.ClipRect (x + 115 - 32, y + 9 + 3, 64, 64, true);
			DrawScaledChipModel (g, chipModel_,
				x + 115 - 30 * scale / 100,
				y + 9 + 3 + 64 - 29 * scale / 100,
				scale);
			g.PopClip ();

			apdat_.resCom2_.DrawSebAnchor (g, x + 115, y - 2, 87, 2);
			int wx = x + 75;
			int wy = y + 83;
			ext.util.Lib.FillBox (g, wx, wy, 80, 20, new int[] {
				Color (55, 86, 15, 255), Color (182, 232, 120, 255), Color (138, 198, 100, 255)
			});

			g.SetColor (main.AppData.ColorBlack);
			g.DrawString (LT ("Lv<0>", chipModel_.level_), wx + 40, wy + 10, 34);

			int charaId = chipModel_.levelTermChara_;

			// In Japanese the character stands further left (27 instead of 36).
			apdat_.DrawHuman (g, x + (Jp () ? 27 : 36), y + 126, 1, loopCounter_, charaId);
			DrawFukidashi (g, "よく使ったよ", x + 36, y + 100 + loopCounter_ / 10 % 2, Color (39, 81, 129, 255));
			apdat_.DrawChara (g, x + EventBgWidth - 35, y + 126, 41, loopCounter_, 28, 100);
		}

		private void DrawEventBuildingLevelUpText (Graphics g, int x, int y)
		{
			int chipModelId = array1_ [0];
			ChipModel chipModel = apdat_.chipModels_ [chipModelId];
			x += 1;
			y += 132;
			ext.util.Lib.FillBox (g, x, y, 228, 76, main.AppData.ColorWhite);
			int draw_height = bririlin.unity.graph.Graph.Easing (0, 76, 40, frame_, 0);
			g.PushClip (x, y, 228, draw_height);
			g.PushFont (10);

			g.SetColor (main.AppData.ColorBlack);
			g.DrawString (LT ("<0>がLv<1>になりました！", chipModel.name_ + "\t" + chipModel.level_), x + 114, y + 8, 2);
			int cx = x + 21;
			int cy = y + 28;
			for (int i = 0; i < ary1_.Size (); ++i) {
				string[] ary = ary1_.ElementAt (i) as string[];
				string name = ary [0];
				string prefix = ary [1];
				string unit = ary [2];
				string addValue = ary [3];
				// Rows fill two columns 105 pixels apart, with 14 pixels per line. For example,
				// entry 3 goes in the right column on the second line.
				int dx = cx + (i % 2) * 105;
				int dy = cy + (i / 2) * 14;

				g.SetColor (main.AppData.ColorBlue);
				g.DrawString (name, dx, dy);
				g.SetColor (main.AppData.ColorBlack);
				g.DrawString (prefix, dx + 66, dy, 4);
				g.DrawString (unit, dx + 66, dy);

				g.SetColor (main.AppData.ColorYellow);
				g.DrawStringBold (addValue, dx + 90, dy, main.AppData.ColorBlack, 2);
			}
			g.PopFont ();
			g.PopClip ();

			if (frame_ < 40)
				GameView.AddTouch (6);
			else {
				apdat_.resCom_.DrawSeb (g, x + DialogBoxWidth, y + 68, 47);
				GameView.AddTouch (2);
			}
		}

		private void InitEventRankingAchievement ()
		{
			// A null or empty array1_ leaves mapData_ unchanged. The Draw method then skips the
			// map panel if mapData_ is null.
			if(array1_ != null && array1_.Length > 0)
				mapData_ = apdat_.mapList_ [array1_ [0]];
		}

		private bool UpdateEventRankingAchievement ()
		{
			// No frame counting or input handling happens here, so this update never closes the
			// form itself.
			return true;
		}

		private void DrawEventRankingAchievement (Graphics g, int x, int y)
		{
			apdat_.DrawHuman (g, x + 92, y + 103, 1, loopCounter_, 8);
			apdat_.DrawHuman (g, x + 138, y + 103, 2, loopCounter_, 8);
			apdat_.DrawHuman (g, x + 69, y + 107, 1, loopCounter_, 8);
			apdat_.DrawHuman (g, x + 161, y + 107, 2, loopCounter_, 8);

			resEvent_.DrawSeb (g, x + 50, y + EventBgHeight, 0, 0);
			resEvent_.DrawSeb (g, x + EventBgWidth - 50, y + EventBgHeight, 0, 1);
			if (mapData_ != null) {
				ext.util.Extensions.DrawSebImg (apdat_.resCom2_, g, x + 85, y + 12, 64, mapData_.imgId_);
				apdat_.resCom_.DrawSeb (g, x + 85 + 17, y + 12 + 3, 65);
				g.SetColor (88, 172, 216);
				g.DrawLine (x + 85, y + 12, x + 85, y + 12 + 84, 1);
				int fillX = x;
				int fillY = y + 103;
				// A dark strip 19 pixels high behind the map caption keeps the white bold text
				// readable.
				ext.util.Lib.FillAlpha (g, ext.util.Lib.BLACK, fillX, fillY, EventBgWidth, 19);

				g.SetColor (main.AppData.ColorWhite);
				g.DrawStringBold (LT ("新しいマップ <0>", mapData_.name_), fillX + 115, fillY + 3, main.AppData.ColorBlack, 2);
			}
		}

		private void InitEventNewBuilding ()
		{
			chipModel_ = apdat_.chipModels_ [array1_ [0]];
		}

		private bool UpdateEventNewBuilding ()
		{
			apdat_.resCom_.seb [47].Frame ();
			int count = 1;
			if (canvas_.CheckKeyState (MyKey.FIRE))
				count = 4;
			for (int i = 0; i < count; ++i) {
				frame_++;
				if (frame_ > 40) {
					frame_ = 40;
					if (canvas_.CheckKeyPulse (MyKey.FIRE))
						return Pop ();
				}
			}
			return true;
		}

		private void DrawEventNewBuilding (Graphics g, int x, int y)
		{
			resEvent_.DrawSeb (g, x + 115, y + 9, 4);

			int scale = 100;
			if (chipModel_.sizeWidth_ > 1 || chipModel_.sizeHeight_ > 1)
				scale = 50;
			g.ClipRect (x + 115 - 32, y + 9 + 3, 64, 64, true);
			DrawScaledChipModel (g, chipModel_,
				x + 115 - 30 * scale / 100,
				y + 9 + 3 + 64 - 29 * scale / 100,
				scale);
			g.PopClip ();
			// array1_[1] selects the bubble text: 0 uses the first message, any other value uses
			// the second.
			string fukidasiText = array1_ [1] == 0 ? "新発見" : "追加!";
			apdat_.DrawFukidashi (g, fukidasiText, main.AppData.ColorBlack,
				x + 115 - 40, y + 9 + 5 - 13 + loopCounter_ / 10 % 2, 82, 21, 49, 34, true, 0);
			apdat_.DrawChara (g, x + 35, y + 126, 41, loopCounter_, 34, 200);
			apdat_.DrawChara (g, x + EventBgWidth - 35, y + 126, 41, loopCounter_, 28, 200);
		}

		private void InitEventNewTrain ()
		{
			carModel_ = apdat_.carModels_ [array1_ [0]];
		}

		private bool UpdateEventNewTrain ()
		{
			apdat_.resCom_.seb [47].Frame ();
			int count = 1;
			if (canvas_.CheckKeyState (MyKey.FIRE))
				count = 4;
			for (int i = 0; i < count; ++i) {
				frame_++;
				if (frame_ > 40) {
					frame_ = 40;
					if (canvas_.CheckKeyPulse (MyKey.FIRE))
						return Pop ();
				}
			}
			return true;
		}

		private void DrawEventNewTrain (Graphics g, int x, int y)
		{
			resEvent_.DrawSeb (g, x + 115, y + 9, 4);
			// The car is drawn at scale 50 using its own seb, centred near the dialog's middle.
			apdat_.DrawCar (g, x + 9 + 49 + 72, y + 3 + 62 - 4 + 6, carModel_.seb_, 2, carModel_, 50);
			string fukidasiText = array1_ [1] == 0 ? "新発見" : "追加!";
			apdat_.DrawFukidashi (g, fukidasiText, main.AppData.ColorBlack,
				x + 115 - 40, y + 9 + 5 - 13 + loopCounter_ / 10 % 2, 82, 21, 49, 34, true, 0);
			apdat_.DrawChara (g, x + 35, y + 126, 41, loopCounter_, 34, 200);
			apdat_.DrawChara (g, x + EventBgWidth - 35, y + 126, 41, loopCounter_, 28, 200);
		}

		private bool UpdateEventGet ()
		{
			apdat_.resCom_.seb [47].Frame ();
			int count = 1;
			if (canvas_.CheckKeyState (MyKey.FIRE))
				count = 4;
			for (int i = 0; i < count; ++i) {
				frame_++;
				if (frame_ > 40) {
					frame_ = 40;
					if (canvas_.CheckKeyPulse (MyKey.FIRE)) {
						// array1_ holds the reward type, the target id and the amount. Type 0 is
						// money, 1 coins, 2 points; 3, 4 and 5 add stock to a car model, a chip
						// model's build stock or an item, each chosen by id. Other types grant
						// nothing. The reward is applied only on the closing FIRE pulse, not when
						// the dialog opens.
						int type = (int)array1_ [0];
						int id = (int)array1_ [1];
						int num = (int)array1_ [2];
						if (type == 0)
							apdat_.AddMoney (num, false);
						else if (type == 1)
							apdat_.AddCoin (num);
						else if (type == 2)
							apdat_.AddPoint (num, false);
						else if (type == 3) {
							CarModel carModel = apdat_.carModels_ [id];
							carModel.AddStock (num);
						} else if (type == 4) {
							ChipModel chipModel = apdat_.chipModels_ [id];
							chipModel.AddBuildStock (num);
						} else if (type == 5) {
							ItemData itemData = apdat_.itemData_ [id];
							itemData.AddStock (num);
						}
						// When save_ is set, SubForm(6) is pushed before this form returns Pop.
						if (save_)
							Push (new SubForm (6));
						return Pop ();
					}
				}
			}
			return true;
		}

		private void DrawEventGet (Graphics g, int x, int y)
		{
			int type = (int)array1_ [0];
			int id = (int)array1_ [1];
			resEvent_.DrawSeb (g, x + 115, y + 9, 4);
			DrawGetObj (g, type, id, x + 115, y + 9);
			apdat_.DrawChara (g, x + 35, y + 126, 41, loopCounter_, 34, 200);
			apdat_.DrawChara (g, x + EventBgWidth - 35, y + 126, 41, loopCounter_, 28, 200);

			// When bool1_ is set, a white fill fades over the scene, its alpha easing from 255
			// down to 0 across the first 10 values of frame_.
			if (bool1_) {
				int alpha = bririlin.unity.graph.Graph.Easing (255, 0, 10, frame_, -100);
				ext.util.Lib.FillAlpha (g, main.AppData.ColorWhite, x, y, EventBgWidth, EventBgHeight, alpha);
			}

		}

	}
}
