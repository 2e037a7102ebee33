/*
 * Draws the reusable pieces of the SubForm screens: facility rows, several button styles, item,
 * car, currency and attribute icons, a culled scroll list, arrows, sale banners, speech bubbles
 * and text helpers. Most button and arrow helpers register a touch area with surface.GameView
 * right after drawing, using the same coordinates, so drawing and hit testing stay aligned.
 * Animation comes from the shared loopCounter_ (blinking cursors, bobbing bubbles, window easing),
 * and layout depends on winType_, mode_ and scrollList_. Font and clip pushes are always popped
 * within the same method, so graphics state is restored for the caller.
 */
#define RELEASE
#define RELEASE_UNITY
#define GP_REVIEW
#define OS_ANDROID
#define GP
#define NO_LINE
#define USE_SHARE_DATA
using bririlin.unity;
using bririlin.unity.surface;
using bririlin.unity.ui;
using bririlin.unity.util;
using ext.util;
using game;
using main;
using data;
using form;
using java;
using System;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using Graphics = bririlin.unity.ui.Graphics;

namespace form
{
	public partial class SubForm : MyFormBase, java.lang.JRunnable
	{
		/// <summary>
		/// Draws a 216x36 row for one building: a framed box, a preview of its chip model at half
		/// scale inside a 50x32 inset, the floor label, build number and name. Mode 0 adds the
		/// visitor count and equipment slots, mode 1 adds the rent, and any other mode draws only
		/// the common part.
		/// </summary>
		private void DrawFacilityBox(Graphics g, int x, int y, Building facility)
		{
			ChipModel model = facility.model_;
			FillBox(g, x, y, 216, 36, Color(193, 193, 193, 255), AppData.ColorWhite);
			int x2 = x + 2;
			int y2 = y + 2;
			FillBox(g, x2, y2, 50, 32, Color(184, 204, 185, 255));
			// The clip keeps the scaled model inside the inset; it must be matched by the PopClip
			// below so later drawing is not clipped.
			g.ClipRect(x2, y2, 50, 32);
			DrawScaledChipModel(g, model, x2 + 25 - 15, y2 + 32 - 14, 50);
			g.PopClip();
			g.SetColor(AppData.ColorBlack);
			int floor = facility.mapchip_.floor_;
			apdat_.resGame_.DrawSeb(g, x + 1, y + 24, 11, apdat_.map_.GetFloorLabelFrame(floor));
			g.DrawString(LT("#<0>", facility.GetBuildNo()), x + 78, y + 6, 4);
			g.DrawString(model.name_, x + 85, y + 6);
			if (mode_ == 0)
			{
				g.PushFont(10);
				g.SetColor(AppData.ColorLightGray);
				g.DrawString("利用", x + 56, y + 25);
				g.DrawString(LT("<0>人", facility.GetVisitorCount()), x + 83, y + 25);
				g.PopFont();
				DrawFacilityEquipmentSlots(g, facility, model, x + 115, y + 25);
			}
			else if (mode_ == 1)
			{
				// DrawNumImage returns the drawn width, and the number is anchored at x + 213, so
				// the icon is placed 3 pixels beyond the number's far edge whatever its digit
				// count.
				int width = apdat_.DrawNumImage(g, YEN("万", facility.GetRent()), 26, x + 213, y + 22, 4, false, 100);
				apdat_.resCom_.DrawSebAnchor(g, x + 213 - width - 3, y + 20, 34, 4);
			}
		}
		
		/// <summary>
		/// Draws the characters from two consecutive seb ids, sebId + 1 and sebId + 2, spread
		/// around x by padding; for example, padding 40 puts them at x - 20 and x + 20, and an odd
		/// padding such as 5 rounds down to x - 2 and x + 2.
		/// </summary>
		private void DrawSideCharas(Graphics g, int x, int y, int padding, int sebId, int frame, int imgId)
		{
			apdat_.DrawChara(g, x - padding / 2, y, sebId + 1, frame, imgId, 100);
			apdat_.DrawChara(g, x + padding / 2, y, sebId + 2, frame, imgId, 100);
		}
		
		/// <summary>
		/// Builds a button of width w from three frames of seb 32: a left cap, frame 1 stretched to
		/// w - 4 by 24, and a right cap at x + w - 2. For w = 94 the middle spans 90 pixels. It is
		/// static and uses AppData.GetInstance, so it needs no SubForm instance.
		/// </summary>
		private static void DrawButtonBase(Graphics g, int x, int y, int w)
		{
			AppData appData = AppData.GetInstance();
			appData.resCom_.DrawSeb(g, x, y, 32, 0);
			appData.DrawSebScale(g, x + 2, y, appData.resCom_.seb[32], 1, w - 4, 24);
			appData.resCom_.DrawSeb(g, x + 2 + w - 4, y, 32, 2);
		}

		public static void DrawButton(Graphics g, string str, int x, int y, int w, int touchId = 0, int touchValue = 0, TouchOption touchOption = null)
		{
			DrawButtonBase(g, x, y, w);
			g.SetColor(50, 50, 50);
			// The width is measured on the full label before any tag is removed, so both halves
			// below are placed around the width of the whole string.
			int strWidth = ext.util.Lib.StringWidth(g, str);
			// If the label holds a tag such as "<...>", the first match is drawn on its own to the
			// left, and Replace removes every occurrence of that same text from the bold part.
			Match match = Regex.Match(str, "<[^>]*>");
			if (match.Success)
			{
				string value = match.Value;
				str = str.Replace(value, string.Empty);
				g.DrawString(value, x + w / 2 - strWidth / 2, y + 12, 32);
			}
			g.DrawStringBold(str, x + w / 2 + strWidth / 2, y + 12, ext.util.Lib.GetColorOfRGB(215, 215, 215), 36);
			// A touchId of 0 means a button drawn with no hit area; otherwise the area covers the
			// full width and 24 pixels of height.
			if (touchId != 0)
			{
				surface.GameView.AddTouch(g, touchId, x, y, w, 24, touchValue, touchOption);
			}
		}

		
		/// <summary>
		/// Takes the button size from entries 4 and 5 of frame 0 of the sprite, and lays out the
		/// text in that box with 4 pixels cut from the top and bottom. The touch height stays 24
		/// whatever the sprite height.
		/// </summary>
		private void DrawButton2(Graphics g, string str, int x, int y, int seb, int color, int touchId = 0, int touchValue = 0, TouchOption touchOption = null)
		{
			int[] sprite = apdat_.resCom_.seb[seb].GetSprite(0, 0);
			int buttonW = sprite[4];
			int buttonH = sprite[5];
			apdat_.resCom_.DrawSeb(g, x, y, seb);
			g.SetColor(50, 50, 50);
			TextLayout.Draw(g, str, x, y + 4, buttonW, buttonH - 8, color, 2, 34);
			if (touchId != 0)
			{
				surface.GameView.AddTouch(g, touchId, x, y, buttonW, 24, touchValue, touchOption);
			}
		}
		
		/// <summary>
		/// Draws a normal button, then a character clipped to a 14x15 window that starts 18 pixels
		/// left of where the centred text begins. The width is measured with the current font on
		/// the full string, so a tagged label shifts the character.
		/// </summary>
		private void DrawButtonWithChara(Graphics g, string str, int x, int y, int w, data.Character chara, int touchId = 0, int touchValue = 0, TouchOption touchOption = null)
		{
			DrawButton(g, str, x, y, w, touchId, touchValue, touchOption);
			int strWidth = g.GetFont(null).StringWidth(str);
			int x2 = x + (w - strWidth) / 2 - 10;
			g.ClipRect(x2 - 8, y + 5, 14, 15);
			apdat_.DrawHuman(g, x2, y + 30, 1, 0, chara, 100);
			g.PopClip();
		}

		/// <summary>
		/// Repeats the DrawButtonBase layout at a fixed width of 94, then adds icon seb 55, the
		/// coin count at x + 17 and the label at x + 60. The touch area is registered without a
		/// TouchOption.
		/// </summary>
		private void DrawCoinButton(Graphics g, string str, int coinNum, int x, int y, int touchId = 0, int touchValue = 0)
		{
			apdat_.resCom_.DrawSeb(g, x, y, 32, 0);
			apdat_.DrawSebScale(g, x + 2, y, apdat_.resCom_.seb[32], 1, 90, 24);
			apdat_.resCom_.DrawSeb(g, x + 2 + 94 - 4, y, 32, 2);
			apdat_.resCom_.DrawSeb(g, x + 5, y + 4, 55);
			apdat_.DrawNumImage(g, coinNum, 26, x + 17, y + 12, 1, false, 100);
			g.SetColor(50, 50, 50);
			g.DrawStringBold(str, x + 60, y + 12, ext.util.Lib.GetColorOfRGB(215, 215, 215), 34);
			if (touchId != 0)
			{
				surface.GameView.AddTouch(g, touchId, x, y, 94, 24, touchValue);
			}
		}
		
		private void DrawCancelButton(Graphics g, int x, int y, int key = 22)
		{
			apdat_.resCom_.DrawSeb(g, x, y, 33);
			// Always registers touch id 5 on a 22x22 area widened by 20 pixels on each side. The
			// value ORs 65536 with key, so a key below 65536 keeps the two parts apart.
			surface.GameView.AddTouch(g, 5, x, y, 22, 22, 65536 | key, TouchOption.Create().Margin(20, 20, 20, 20));
		}
		
		/// <summary>
		/// With focus set, the sprite is drawn under render mode (0, 128) and the text is grey;
		/// otherwise the text is black. The touch area is 96x30 with a 10-pixel margin.
		/// </summary>
		private void DrawInvestButton(Graphics g, string str, int x, int y, bool focus, int touchId = 0, int touchValue = 0)
		{
			if (focus)
			{
				g.SetRenderMode(0, 128);
			}
			apdat_.resCom_.DrawSeb(g, x, y, 85);
			if (focus)
			{
				// Calling SetRenderMode with no arguments right after the sprite stops the focus
				// mode from affecting the text and later drawing.
				g.SetRenderMode();
			}
			if (focus)
			{
				g.SetColor(189, 189, 189);
			}
			else
			{
				g.SetColor(AppData.ColorBlack);
			}
			g.DrawString(str, x + 48, y + 15, 34);
			if (touchId != 0)
			{
				surface.GameView.AddTouch(g, touchId, x, y, 96, 30, touchValue, TouchOption.Create().Margin(10, 10, 10, 10));
			}
		}
		
		/// <summary>
		/// Draws a chip model's first sprite scaled by a percentage. A null model draws nothing. A
		/// model with flag 32768 instead draws seb 0 of resGame2_ at a fixed 60x29, ignoring scale
		/// and the chosen frame.
		/// </summary>
		private void DrawScaledChipModel(Graphics g, ChipModel model, int x, int y, int scale)
		{
			if (model == null)
			{
				return;
			}
			Seb seb = apdat_.resChip_.seb[model.seb_];
			int[] sprite = seb.GetSprite(0, 0);
			// The sprite's width and height are scaled by scale / 100 with
			// integer division, so they round down.
			int w = sprite[4] * scale / 100;
			// Example: a sprite 60 wide at scale 50 gives 30, and one 45 wide gives 22.
			int h = sprite[5] * scale / 100;
			int frame = 0;
			// Without flag 8192 the frame comes from ClampMax over 2 and the last frame index;
			// type 7 then overrides it to 2.
			if (!model.Check(8192))
			{
				frame = AppData.ClampMax(2, seb.GetMaxFrame() - 1);
			}
			if (model.type_ == 7)
			{
				frame = 2;
			}
			if (model.Check(32768))
			{
				Seb seb2 = apdat_.resGame2_.seb[0];
				apdat_.DrawSebScale(g, x, y, seb2, 0, 60, 29);
			}
			else
			{
				apdat_.DrawSebScale(g, x, y, seb, frame, w, h);
			}
		}
		
		private void DrawAttributeIcon(Graphics g, int attribute, int x, int y)
		{
			// Attributes are 1-based: attribute 3 draws frame 2, and attribute 0 or below draws
			// nothing.
			int frame = attribute - 1;
			if (frame < 0)
			{
				return;
			}
			apdat_.resCom_.DrawSeb(g, x, y, 56, frame);
		}
		
		private void DrawItemIcon(Graphics g, data.ItemData item, int x, int y, bool drawsStock = false, bool darkNoStock = true, bool darkNoMoney = false, bool newMark = true)
		{
			// icon_ indexes a 10-column grid of 32x32 cells in image 45; icon_ 23 reads column 3,
			// row 2, which is source (96, 64).
			g.DrawImage(apdat_.resCom2_.img[45], x, y, item.icon_ % 10 * 32, item.icon_ / 10 * 32, 32, 32);
			if (drawsStock)
			{
				apdat_.DrawNumImage(g, "×" + item.GetStock(), 99, x + 31, y + 24, 4, false, 100);
			}
			// The dark overlay appears when the stock is zero (on by default) or, if darkNoMoney
			// is set, when CheckPoint rejects the price.
			if ((darkNoStock && item.GetStock() == 0) || (darkNoMoney && !apdat_.CheckPoint(item.GetPrice())))
			{
				ext.util.Lib.FillAlpha(g, ext.util.Lib.BLACK, x, y, 32, 32);
			}
			if (newMark && item.new_)
			{
				apdat_.resCom_.DrawSeb(g, x + 1, y + 1, 65);
			}
			// This is set on every call, even when newMark is false and no mark was drawn.
			item.deleteNew_ = true;
		}
		
		/// <summary>
		/// Orientation 0 fills rows of `width` columns and scrolls vertically, with the scroll bar
		/// to the right. Any other value fills columns of `height` rows and scrolls horizontally,
		/// with the bar below. Elements wholly outside the visible range are skipped before
		/// rendering and before their touch areas are added, and the clip pushed before the loop is
		/// popped after it.
		/// </summary>
		private void DrawScrollList(Graphics g, int x, int y)
		{
			int elementWidth = this.scrollList_.elementWidth;
			int elementHeight = this.scrollList_.elementHeight;
			int columnStep = elementWidth + this.scrollList_.GetColumnSpace();
			int elementHeight2 = this.scrollList_.GetElementHeight();
			int width = this.scrollList_.GetWidth();
			int height = this.scrollList_.GetHeight();
			// The full width is every column step minus one trailing column space, plus margin[1];
			// for example, element 50, space 4, 3 columns and margin 2 give 54 * 3 - 4 + 2 = 160.
			int listWidth = columnStep * width - this.scrollList_.GetColumnSpace() + this.scrollList_.GetMargin()[1];
			int areaHeight = this.scrollList_.GetAreaHeight();
			int orientation = this.scrollList_.Orientation;
			if (orientation == 0)
			{
				this.scrollList_.DrawScrollBar(g, x + listWidth + this.scrollList_.scrollBarOffset, y);
			}
			else
			{
				this.scrollList_.DrawScrollBar(g, x, y + areaHeight + this.scrollList_.scrollBarOffset);
			}
			this.scrollList_.AddAreaTouch(g, x, y, listWidth);
			this.scrollList_.ClipRect(g, x, y, listWidth);
			int scroll = this.scrollList_.GetScroll();
			for (int i = 0; i < this.scrollList_.elementsNum; i++)
			{
				int elementX;
				int elementY;
				if (orientation == 0)
				{
					// Row-major: with 3 columns, i = 7 sits in column 1, row 2, and the scroll
					// offset moves only y.
					elementX = x + i % width * columnStep;
					elementY = y + i / width * elementHeight2 + scroll;
					// Culling uses elementHeight for the element's extent but GetElementHeight for
					// the row pitch, so the two may differ.
					if (elementY > y + areaHeight || elementY + elementHeight < y)
					{
						continue;
					}
				}
				else
				{
					// Column-major: with 2 rows, i = 5 sits in column 2, row 1, and the scroll
					// offset moves only x.
					elementX = x + i / height * columnStep + scroll;
					elementY = y + i % height * elementHeight2;
					if (elementX > x + listWidth || elementX + elementWidth < x)
					{
						continue;
					}
				}
				this.ScrollListElementRender(g, i, elementX, elementY);
				if (orientation == 0)
				{
					// The visible area's start and extent go with each element's touch so it can
					// be limited to the shown region.
					this.scrollList_.AddElementTouch(g, elementX, elementY, elementWidth, elementHeight, y, areaHeight, i, this.scrollList_.GetTouchOptionFlag());
				}
				else
				{
					this.scrollList_.AddElementTouchHorizontal(g, elementX, elementY, elementWidth, elementHeight, x, listWidth, i, this.scrollList_.GetTouchOptionFlag());
				}
			}
			this.scrollList_.PopClip(g);
		}
		
		/// <summary>
		/// Draws two animated arrows at the window centre plus or minus w / 2, using the width of
		/// WINDOW_SIZES for winType_. Bit 16 of touchAnchor registers two 120x27 halves at the top
		/// with wide margins. Otherwise bit 32 registers 24-wide strips at the left edge and at
		/// winW_ - 24, centred on y. With neither bit set, no touch area is added.
		/// </summary>
		private void DrawArrowLR(Graphics g, int y, int w, int h, int touchAnchor, int leftKey = 16, int rightKey = 18, int touchFlag = 0)
		{
			int windowWidth = AppData.WINDOW_SIZES[this.winType_][0];
			apdat_.resCom_.DrawSeb(g, windowWidth / 2 - w / 2, y, 40, this.loopCounter_, 0);
			apdat_.resCom_.DrawSeb(g, windowWidth / 2 + w / 2, y, 40, this.loopCounter_, 1);
			if (BitUtil.Check(touchAnchor, 16))
			{
				surface.GameView.AddTouch(g, 6, 0, 0, 120, 27, 65536 | leftKey, TouchOption.Create(touchFlag).Margin(120, 120, 120, 20));
				surface.GameView.AddTouch(g, 6, 120, 0, 120, 27, 65536 | rightKey, TouchOption.Create(touchFlag).Margin(120, 120, 120, 20));
				return;
			}
			if (BitUtil.Check(touchAnchor, 32))
			{
				surface.GameView.AddTouch(g, 6, 0, y - h / 2, 24, h, 65536 | leftKey, TouchOption.Create(touchFlag).Margin(120, 20, 0, 0));
				surface.GameView.AddTouch(g, 6, this.winW_ - 24, y - h / 2, 24, h, 65536 | rightKey, TouchOption.Create(touchFlag).Margin(20, 120, 0, 0));
			}
		}
		
		private void DrawAffinityBox(Graphics g, int x, int y, int generation, int gender, int affinity)
		{
			apdat_.resCom_.DrawSeb(g, x, y, 71);
			// The frame combines both values, for example generation 1 and gender 1 give frame 3.
			apdat_.resCom_.DrawSeb(g, x, y + 8, 74, generation * 2 + gender);
			int width = apdat_.DrawNumImage(g, affinity, 99, x + 20, y + 1, 4, true, 100);
			apdat_.resCom_.DrawSebAnchor(g, x + 20 - width - 2, y + 1, 69, 4);
		}
		
		private string MakeFloorStr(game.Map map, int floor, string prefix, string suffix)
		{
			// Joins the localized prefix and suffix with "/" into one format for
			// AppData.MakeFloorStr.
			return apdat_.MakeFloorStr(map, floor, LT(prefix) + "/" + LT(suffix));
		}
		
		private string MakeFloorStr2(int floor)
		{
			if (Jp())
			{
				return MakeFloorStr(apdat_.map_, floor, "地下", "階");
			}
			// The label number is the map's bottomFloor_ plus the floor index, with non-negative
			// results raised by one so no floor 0 appears. With bottomFloor_ -2, index 0 gives
			// basement 2 and index 2 gives floor 1.
			MapData mapData = apdat_.mapList_[apdat_.map_.dataId_];
			int floorNo = mapData.bottomFloor_ + floor;
			if (floorNo >= 0)
			{
				floorNo++;
			}
			// The prefix depends on the ground floor index, not on the sign of floorNo.
			if (floor >= apdat_.map_.GetGroundFloorIndex())
			{
				return LT("階") + " " + floorNo;
			}
			return LT("地下") + " " + LT("階") + " " + Math.Abs(floorNo);
		}
		
		private void DrawStringArray(Graphics g, string[] strs, int x, int y, int step, int color, int anchor, int fontSize = 12)
		{
			g.PushFont(fontSize);
			g.SetColor(color);
			for (int i = 0; i < strs.Length; i++)
			{
				string text = strs[i];
				// An empty or null entry is skipped but still uses its step, so the other lines
				// stay at their index positions.
				if (text == null || text.Length == 0)
				{
					continue;
				}
				g.DrawString(text, x, y + i * step, anchor);
			}
			g.PopFont();
		}
		
		private void DrawStringArray(Graphics g, string[] strs, int x, int y, int step, int[] colors, int anchor, int fontSize = 12)
		{
			g.PushFont(fontSize);
			for (int i = 0; i < strs.Length; i++)
			{
				string text = strs[i];
				if (text == null || text.Length == 0)
				{
					continue;
				}
				// colors must have an entry for every non-empty string index.
				g.SetColor(colors[i]);
				g.DrawString(text, x, y + i * step, anchor);
			}
			g.PopFont();
		}
		
		private void DrawValueStrArray(Graphics g, long[] values, string str, int x, int y, int step, int plusColor, int minusColor, int anchor)
		{
			for (int i = 0; i < values.Length; i++)
			{
				long value = values[i];
				// Zero counts as positive and gets plusColor. This overload pushes no font, so it
				// uses the current one.
				if (value >= 0L)
				{
					g.SetColor(plusColor);
				}
				else
				{
					g.SetColor(minusColor);
				}
				g.DrawString(LT(str, Comma(value)), x, y + i * step, anchor);
			}
		}
		
		private void DrawValueStrArray(Graphics g, int[] values, string[] formats, int x, int y, int step, int color, int anchor)
		{
			g.SetColor(color);
			for (int i = 0; i < values.Length; i++)
			{
				// formats must have at least as many entries as values.
				g.DrawString(LT(formats[i], Comma(values[i])), x, y + i * step, anchor);
			}
		}
		
		private void DrawLines(Graphics g, int numLines, int x, int y, int width, int step, int color)
		{
			g.SetColor(color);
			// A numLines of zero or less draws nothing.
			for (int i = 0; i < numLines; i++)
			{
				int lineY = y + i * step;
				g.DrawLine(x, lineY, x + width, lineY, 1f);
			}
		}
		
		private void DrawString(Graphics g, string str, int x, int y, int anchor = 0)
		{
			g.DrawString(str, x, y, anchor);
		}
		
		private void DrawString(Graphics g, string str, int x, int y, int anchor, int color)
		{
			g.SetColor(color);
			g.DrawString(str, x, y, anchor);
		}
		
		private void DrawString(Graphics g, string str, int x, int y, int w, int h, int anchor)
		{
			Lib.DrawString2(g, str, x, y, w, h, anchor);
		}
		
		private void DrawString(Graphics g, string str, int x, int y, int w, int h, int anchor, int color)
		{
			g.SetColor(color);
			Lib.DrawString2(g, str, x, y, w, h, anchor);
		}
		
		private void DrawStringBold(Graphics g, string str, int x, int y, int outlineColor, int anchor = 0)
		{
			g.DrawStringBold(str, x, y, outlineColor, anchor);
		}
		
		private void DrawStringBold(Graphics g, string str, int x, int y, int outlineColor, int anchor, int color)
		{
			g.SetColor(color);
			g.DrawStringBold(str, x, y, outlineColor, anchor);
		}
		
		/// <summary>
		/// Moves the point back before drawing: bit 2 by w / 2 or bit 4 by w, then bit 32 by h / 2
		/// or bit 64 by h. The same anchor is then passed on. Example: anchor 34 with w 100, h 20
		/// moves x by -50 and y by -10.
		/// </summary>
		private void DrawStringBold(Graphics g, string str, int x, int y, int w, int h, int outlineColor, int anchor = 0)
		{
			if (BitUtil.Check(anchor, 2))
			{
				x -= w / 2;
			}
			else if (BitUtil.Check(anchor, 4))
			{
				x -= w;
			}
			if (BitUtil.Check(anchor, 32))
			{
				y -= h / 2;
			}
			else if (BitUtil.Check(anchor, 64))
			{
				y -= h;
			}
			g.DrawStringBold(str, x, y, outlineColor, anchor);
		}
		
		/// <summary>
		/// Moves the point forward instead: bit 2 adds w / 2, bit 4 adds w minus the measured
		/// string width, bit 32 adds h / 2 and bit 64 adds h minus the font height. Example: anchor
		/// 34 with w 100, h 20 moves x by +50 and y by +10.
		/// </summary>
		private void DrawStringBold(Graphics g, string str, int x, int y, int w, int h, int outlineColor, int anchor, int color)
		{
			if (BitUtil.Check(anchor, 2))
			{
				x += w / 2;
			}
			else if (BitUtil.Check(anchor, 4))
			{
				x += w - g.GetFont(null).StringWidth(str);
			}
			if (BitUtil.Check(anchor, 32))
			{
				y += h / 2;
			}
			else if (BitUtil.Check(anchor, 64))
			{
				y += h - g.GetFont(null).GetHeight();
			}
			g.SetColor(color);
			g.DrawStringBold(str, x, y, outlineColor, anchor);
		}
		
		private void FillBox(Graphics g, int x, int y, int w, int h, params int[] colors)
		{
			Lib.FillBox(g, x, y, w, h, colors);
		}
		
		private void DrawWindow(Graphics g, string title, int flag = 0)
		{
			int offset = 0;
			int alpha = 255;
			// Only window types 0 to 2 animate, easing the offset from 15 to 0 and the alpha from
			// 0 to 255 with loopCounter_. Other types draw at rest and fully opaque.
			if (this.winType_ == 0 || this.winType_ == 1 || this.winType_ == 2)
			{
				offset = bririlin.unity.graph.Graph.Easing(15, 0, 5, this.loopCounter_, 80);
				alpha = bririlin.unity.graph.Graph.Easing(0, 255, 5, this.loopCounter_, 80);
			}
			apdat_.DrawWindow(g, this.winType_, title, offset, alpha, flag);
		}
		
		private void DrawSeb(Graphics g, int x, int y, int res, int seb)
		{
			// res picks which resource manager supplies the seb.
			apdat_.GetResourceManager(res).DrawSeb(g, x, y, seb);
		}
		
		private void DrawSeb(Graphics g, int x, int y, int res, int seb, int frame)
		{
			apdat_.GetResourceManager(res).DrawSeb(g, x, y, seb, frame);
		}
		
		private void DrawSebAnchor(Graphics g, int x, int y, int res, int seb, int anchor)
		{
			apdat_.GetResourceManager(res).DrawSebAnchor(g, x, y, seb, anchor);
		}
		
		private void DrawSebAnchor(Graphics g, int x, int y, int res, int seb, int frame, int anchor)
		{
			apdat_.GetResourceManager(res).DrawSebAnchor(g, x, y, seb, frame, anchor);
		}
		
		private void DrawSaleBox(Graphics g, int x, int y)
		{
			// Both overloads read the season from save_.ints[9], so the banner text and the seb
			// 106 frame always match.
			int season = apdat_.save_.ints[9];
			DrawSaleBox(g, LT("<0>の 50%OFF セール中!", AppData.SEASON_STRS[season]), x, y);
		}
		
		private void DrawSaleBox(Graphics g, string str, int x, int y)
		{
			FillBox(g, x, y, 222, 24, AppData.ColorWhite, Color(235, 134, 51, 255));
			g.SetColor(AppData.ColorWhite);
			g.DrawString(str, x + 48, y + 12, 32);
			// The season icon is drawn last, over the box's left end; the text starts at x + 48 to
			// leave room for it.
			apdat_.resCom_.DrawSeb(g, x, y, 106, apdat_.save_.ints[9]);
		}
		
		public static void DrawFukidashi(Graphics g, string str, int x, int y, int color)
		{
			AppData.GetInstance().DrawFukidashiImg(g, str, x, y, color);
		}
		
		public static void DrawFukidashiOLD(Graphics g, string str, int x, int y, int color)
		{
			// Draws bubble seb 113 with the text 12 pixels above its point, in font 10.
			AppData.GetInstance().resCom_.DrawSeb(g, x, y, 113);
			g.PushFont(10);
			g.SetColor(color);
			g.DrawString(str, x, y - 12, 34);
			g.PopFont();
		}
		
		/// <summary>
		/// Returns seb 112 when the matching check (currency 1 money, 0 point, 2 coin) rejects the
		/// price, and 26 otherwise. Any other currency always returns 26. For coins the price is
		/// cast to int.
		/// </summary>
		private int GetPriceSeb(long price, int currency)
		{
			if (currency == 1)
			{
				if (!apdat_.CheckMoney(price))
				{
					return 112;
				}
				return 26;
			}
			else if (currency == 0)
			{
				if (!apdat_.CheckPoint(price))
				{
					return 112;
				}
				return 26;
			}
			else
			{
				if (currency != 2)
				{
					return 26;
				}
				if (!apdat_.CheckCoin((int)price))
				{
					return 112;
				}
				return 26;
			}
		}

		private void DrawCursorRect(Graphics g, int x, int y, int w, int h)
		{
			// The cursor alternates every 10 counts: for 0 to 9 it is 1 pixel larger on every
			// side, for 10 to 19 normal size. The two nested rectangles give a 2-pixel border.
			if (this.loopCounter_ / 10 % 2 == 0)
			{
				x--;
				y--;
				w += 2;
				h += 2;
			}
			g.SetColor(70, 255, 15);
			g.DrawRect2(x, y, w, h);
			g.DrawRect2(x + 1, y + 1, w - 2, h - 2);
		}
		
		private void DrawCurrencyIcon(Graphics g, int currency, int x, int y, int anchor = 0)
		{
			// currency must be a valid index into CURRENCY_ICONS.
			apdat_.resCom_.DrawSebAnchor(g, x, y, AppData.CURRENCY_ICONS[currency], anchor);
		}
		
		private void DrawAssistFukidashi(Graphics g, string text, int x, int y, int w, int h, int anchor, int assistOfy = 0)
		{
			// The bubble bobs 1 pixel on the same 10-count cycle, and the character stands below
			// its right side, offset by assistOfy.
			apdat_.DrawFukidashi(g, text, AppData.ColorBlack, x, y + this.loopCounter_ / 10 % 2, w, h, w - 18, anchor, false, 0);
			apdat_.DrawChara(g, x + w - 11, y + h + 19 + assistOfy, 39, this.loopCounter_, 28, 100);
		}
		
		
		private void DrawNoInvestFukidashi(Graphics g, int x, int y)
		{
			this.DrawAssistFukidashi(g, "投資のお話しは現在ありません。\n条件を見てみましょう。", x, y, 217, 41, 32, 0);
		}
		
		private void DrawCarIcon(Graphics g, int x, int y, int carId)
		{
			CarModel carModel = this.apdat_.carModels_[carId];
			// iconU_ and iconV_ pick a 40x24 cell in image 96; U 2 and V 1 read source (80, 24).
			g.DrawImage(this.apdat_.resCom2_.img[96], x, y, carModel.iconU_ * 40, carModel.iconV_ * 24, 40, 24);
		}
		
		private int DrawCostNumImage(Graphics g, int currency, int cost, int seb, int x, int y, int anchor = 17)
		{
			// The cost is drawn comma-formatted with the icon 2 pixels beyond its far edge and 3
			// pixels higher. The width is returned for the caller's layout.
			int width = this.apdat_.DrawNumImage(g, Comma(cost), seb, x, y, anchor, false, 100);
			this.apdat_.resCom_.DrawSebAnchor(g, x - width - 2, y - 3, AppData.CURRENCY_ICONS[currency], 4);
			return width;
		}
		
		private void DrawItemParamBox(Graphics g, int x, int y, data.ItemData item, string[] paramStrs)
		{
			FillBox(g, x, y, 213, 34, Color(130, 190, 185, 255), Color(195, 247, 243, 255));
			this.DrawItemIcon(g, item, x + 1, y + 1, false, false, false, false);
			g.PushFont(10);
			g.SetColor(AppData.ColorBlack);
			g.DrawString(item.name_, x + 36, y + 5);
			int textX = x + 36 + Lib.StringWidth(g, item.name_) + 10;
			int textY = y + 5;
			// Parameter strings follow the name on one row, each 10 pixels after the previous
			// one's width in font 10.
			foreach (string text in paramStrs)
			{
				g.DrawString(text, textX, textY);
				textX += Lib.StringWidth(g, text) + 10;
			}
			// The extra smaller font in English is popped only when it was pushed, so the final
			// PopFont always matches the first push.
			if (En())
			{
				g.PushFont(9);
			}
			g.SetColor(130, 195, 186);
			g.DrawString(item.explain_, x + 35 + 89, y + 18, 2);
			if (En())
			{
				g.PopFont();
			}
			g.PopFont();
		}
		
		/// <summary>
		/// Clears newEmploy_ on every researcher in the open slots, skipping empty ones, and
		/// returns true if any flag was set. A second call therefore returns false until new hires
		/// appear.
		/// </summary>
		private bool OpenResearcherRecruitBox()
		{
			ResearchManager instance = ResearchManager.GetInstance();
			int openSlotsNum = instance.GetOpenSlotsNum();
			bool result = false;
			for (int i = 0; i < openSlotsNum; i++)
			{
				Researcher researcher = instance.GetResearcher(i);
				if (researcher != null && researcher.GetCharacter().newEmploy_)
				{
					researcher.GetCharacter().newEmploy_ = false;
					result = true;
				}
			}
			return result;
		}

		/// <summary>
		/// Draws a 94-wide button with bold text centred at x + 47, and registers it through
		/// AddButton with key instead of AddTouch.
		/// </summary>
		private void DrawTextButton(Graphics g, string text, int x, int y, int key)
		{
			SubForm.DrawButtonBase(g, x, y, 94);
			g.SetColor(AppData.ColorBlack);
			g.DrawStringBold(text, x + 47, y + 12, Color(215, 215, 215, 255), 34);
			surface.GameView.AddButton(g, 0, x, y, 94, 24, 3, 147, 0, 0, key, null);
		}

		//施設装備スロットの描画
		public static void DrawFacilityEquipmentSlots(Graphics g, Building facility, ChipModel model, int x, int y) {
			// With facility null, the slot count comes from model and every slot uses frame 0.
			// Otherwise the facility supplies the count, and any slot whose equipmentSlots_ entry
			// is not -1 uses frame 1. Slots are 10 pixels apart, so 3 slots sit at x, x + 10 and x
			// + 20.
			AppData appData = AppData.GetInstance();
			int maximum = facility == null ? model.GetEquipmentMax() : facility.GetEquipmentMax();
			for (int i = 0; i < maximum; i++)
			{
				int x2 = x + i * 10;
				int y2 = y;
				int frame = 0;
				if (facility != null && facility.equipmentSlots_[i] != -1)
				{
					frame = 1;
				}
				appData.resCom_.DrawSeb(g, x2, y2, 118, frame);
			}
		}
	}
	
}
