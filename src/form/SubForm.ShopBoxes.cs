/*
 * Draws the small boxes and short animated scenes that SubForm shows: icons for an obtained
 * object, chip-model previews, the recruit, use-item and move events, configuration rows, build
 * tabs and build boxes, and item and coin shop boxes. Init methods load the character or item from
 * array1_ into shared fields, and the Update methods advance frame_ and the value fields that the
 * matching Draw methods read, so each Init must run before its Update and Draw. Update methods
 * take one step per call, or four while FIRE is held, and return Pop's result when the scene ends.
 * Many Draw methods register touch regions with GameView.AddTouch while drawing, so hit areas
 * follow the drawn layout.
 */
namespace form
{
    using data;
    using ext.util;
    using bririlin.unity.graph;
    using bririlin.unity.ui;
    using bririlin.unity.util;
    using main;
    using surface;
    using system.billing;
    using java.lang;
    using java.util;
    using bririlin.unity.surface;


    public partial class SubForm : MyFormBase, JRunnable
    {
        /// <summary>
        /// type selects the kind of object. Types 0 to 2 draw a fixed sprite anchored 35 pixels
        /// below y and ignore value. Types 3 to 5 use value as an index into carModels_,
        /// chipModels_ or itemData_. Any other type draws nothing.
        /// </summary>
        private void DrawGetObj(Graphics g, int type, int value, int x, int y)
        {
            if (type == 0)
            {
                this.apdat_.resCom_.DrawSebAnchor(g, (float)x, (float)(y + 35), 34, 34);
            }
            else if (type == 1)
            {
                this.apdat_.resCom_.DrawSebAnchor(g, (float)x, (float)(y + 35), 55, 34);
            }
            else if (type == 2)
            {
                this.apdat_.resCom_.DrawSebAnchor(g, (float)x, (float)(y + 35), 50, 34);
            }
            else if (type == 3)
            {
                CarModel carModel = this.apdat_.carModels_[value];
                this.apdat_.DrawCar(g, x + 15, y + 57, carModel.seb_, 2, carModel, 50);
            }
            else if (type == 4)
            {
                ChipModel chipModel = this.apdat_.chipModels_[value];
                this.DrawChipModel(g, x, y, chipModel);
            }
            else if (type == 5)
            {
                ItemData itemData = this.apdat_.itemData_[value];
                // The item icon is offset 16 pixels left and up from the (x, y + 35) point that
                // the sprite cases anchor on.
                this.DrawItemIcon(g, itemData, x - 16, y + 35 - 16, false, false, false, false);
            }
        }

        private void DrawChipModel(Graphics g, int x, int y, ChipModel model)
        {
            // Default preview is a 64×64 box whose clip starts 3 pixels below y.
            this.DrawChipModel(g, x, y, 64, 64, y + 3, model);
        }

        /// <summary>
        /// Clips to a w×h box centred horizontally on x and starting at clipY, then draws the
        /// model. Models wider or taller than one cell are drawn at scale 50, others at 100.
        /// Example with scale 50 and h 64: the offsets become 30*50/100 = 15 and 29*50/100 = 14, so
        /// the model is drawn at (x - 15, y + 3 + 64 - 14) = (x - 15, y + 53).
        /// </summary>
        private void DrawChipModel(
          Graphics g,
          int x,
          int y,
          int w,
          int h,
          int clipY,
          ChipModel model)
        {
            int scale = 100;
            if (model.sizeWidth_ > 1 || model.sizeHeight_ > 1)
                scale = 50;
            // This clip must stay paired with the PopClip below, or later drawing stays clipped.
            g.ClipRect(x - w / 2, clipY, w, h, true);
            this.DrawScaledChipModel(g, model, x - 30 * scale / 100, y + 3 + h - 29 * scale / 100, scale);
            g.PopClip();
        }

        private void InitEventRecruit()
        {
            // array1_[0] must already hold a valid index into characters_.
            this.chara_ = this.apdat_.characters_[this.array1_[0]];
        }

        private void DrawEventRecruit(Graphics g, int x, int y)
        {
            this.resEvent_.DrawSeb(g, (float)(x + 115), (float)(y + 9), 4);
            this.apdat_.DrawHuman(g, x + 115 + 25, y + 9 + 62, 2, this.loopCounter_, this.chara_, 200, -1);
            // loopCounter_ / 10 % 2 alternates between 0 and 1 every ten counts, so the speech
            // bubble bobs by one pixel.
            this.apdat_.DrawFukidashi(g, "雇ってね", AppData.ColorBlack, x + 115 - 42, y - 1 + this.loopCounter_ / 10 % 2, 88, 20, 47, 34, false, 0);
            this.apdat_.DrawChara(g, x + 45, y + 112, 43, this.loopCounter_, 28, 100);
            this.apdat_.DrawChara(g, x + 185, y + 112, 44, this.loopCounter_, 34, 100);
        }

        private void InitEventUseItem()
        {
            // array1_[1] picks the item. Sprite 123 is reset to frame 0 so its animation restarts
            // on every use.
            this.item_ = this.apdat_.itemData_[this.array1_[1]];
            this.apdat_.resCom_.seb[123].SetCurFrame(0);
        }

        /// <summary>
        /// Each step advances frame_ by one. After frame 45, sprite 123 also advances one frame per
        /// step until it reaches its last frame and holds there. At frame 75, frame_ is clamped and
        /// the method returns Pop's result; otherwise it returns true. Holding FIRE the whole time,
        /// the 75 steps take 19 calls: 18 × 4 = 72, plus 3 more.
        /// </summary>
        private bool UpdateEventUseItem()
        {
            int steps = 1;
            if (this.canvas_.CheckKeyState(MyKey.FIRE))
                steps = 4;
            Seb seb = this.apdat_.resCom_.seb[123];
            for (int index = 0; index < steps; ++index)
            {
                if (this.frame_ > 45 && seb.GetCurFrame() < seb.GetMaxFrame() - 1)
                    seb.Frame();
                ++this.frame_;
                if (this.frame_ >= 75)
                {
                    this.frame_ = 75;
                    return this.Pop();
                }
            }
            return true;
        }

        private void DrawEventUseItemText(Graphics g, int x, int y)
        {
            // The text panel sits 132 pixels below the scene area, under the 131-pixel scene drawn
            // by DrawEventUseItem.
            ++x;
            y += 132;
            Lib.FillBox(g, x, y, 228, 76, AppData.ColorWhite);
            TextLayout.Draw(g, this.eventText_, (float)x, (float)y, 228f, 76f, Lib.GetColorOfRGB(30, 30, 30), 6, 34);
            GameView.AddTouch(6);
        }

        private void DrawEventUseItem(Graphics g, int x, int y)
        {
            this.apdat_.DrawChara(g, x + 67, y + 112, 38, this.loopCounter_, 28, 100);
            this.apdat_.DrawChara(g, x + 85, y + 112, 38, this.loopCounter_, 34, 100);
            this.apdat_.DrawChara(g, x + 144, y + 112, 39, this.loopCounter_, 37, 100);
            this.apdat_.DrawChara(g, x + 163, y + 112, 39, this.loopCounter_, 38, 100);
            // y1 eases from 0 toward -24 over a 20-frame span counted from frame 15, lifting the
            // item icon.
            int y1 = Graph.Easing(0, -24, 20, this.frame_ - 15, 100);
            // The icon is fully shown before frame 30 and blinks on even frames from 30 to 44.
            // From 45, sprite 123 is drawn at the same lifted point instead.
            if (this.frame_ < 30 || this.frame_ < 45 && this.frame_ % 2 == 0)
                this.DrawItemIcon(g, this.item_, x + 100 + 1, y + 63 + y1, false, false, false, false);
            if (this.frame_ >= 45)
                this.apdat_.resCom_.DrawSeb(g, (float)(x + 115), (float)(y + 63 + y1), 123);
            // The white overlay eases from alpha 0 toward 255 over 20 frames starting at frame 55,
            // the span that ends at frame 75, where UpdateEventUseItem pops.
            int a = Graph.Easing(0, 255, 20, this.frame_ - 55, 100);
            Lib.FillAlpha(g, AppData.ColorWhite, x, y, 230, 131, a);
        }

        private void InitEventMove()
        {
            int index = this.array1_[0];
            this.chara_ = this.apdat_.characters_[index];
            // value2_ is the direction argument for DrawHuman, and value3_ is the sprite argument
            // that DrawEventMove passes to DrawChara. An empty text_ means no bubble is drawn.
            this.value2_ = 6;
            this.value3_ = 126;
            this.text_ = string.Empty;
        }

        /// <summary>
        /// Runs a fixed timeline on frame_. Over frames 0 to 19, value1_ eases the visitor's x from
        /// 220 to 147. At 20 the visitor turns. At 30 and 60 a bubble text is set. From 35 to 39,
        /// value4_ is held at 0. At 40, 45, 50 and 80 the sprite in value3_ changes. Unlike the
        /// use-item event, this scene never ends on its own; it ends only on a FIRE pulse.
        /// </summary>
        private bool UpdateEventMove()
        {
            int steps = 1;
            if (this.canvas_.CheckKeyState(MyKey.FIRE))
                steps = 4;
            for (int index = 0; index < steps; ++index)
            {
                ++this.frame_;
                // The modulo keeps value4_ between 0 and int.MaxValue - 1. It wraps to 0 instead
                // of overflowing into negative animation counters.
                this.value4_ = (this.value4_ + 1) % int.MaxValue;
                if (this.frame_ < 20)
                    this.value1_ = Graph.Easing(220, 147, 20, this.frame_, 80);
                else if (this.frame_ == 20)
                    this.value2_ = 2;
                else if (this.frame_ == 30)
                    this.text_ = "こんにちは";
                else if (this.frame_ >= 35 && this.frame_ < 40)
                    this.value4_ = 0;
                else if (this.frame_ == 40)
                {
                    this.text_ = string.Empty;
                    this.value3_ = 39;
                }
                else if (this.frame_ == 45)
                    this.value3_ = 127;
                else if (this.frame_ == 50)
                    this.value3_ = 38;
                else if (this.frame_ == 60)
                    this.text_ = "移住します!";
                else if (this.frame_ == 80)
                    this.value3_ = 43;
                // The pulse is checked inside the step loop, so the event can be dismissed at any
                // frame, even partway through a four-step batch.
                if (this.canvas_.CheckKeyPulse(MyKey.FIRE))
                    return this.Pop();
            }
            return true;
        }

        private void DrawEventMove(Graphics g, int x, int y)
        {
            // All three villagers share the sprite in value3_ and the counter in value4_, so the
            // timeline changes them together.
            this.apdat_.DrawChara(g, x + 52, y + 88, this.value3_, this.value4_, 28, 100);
            this.apdat_.DrawChara(g, x + 72, y + 88, this.value3_, this.value4_, 38, 100);
            this.apdat_.DrawChara(g, x + 93, y + 88, this.value3_, this.value4_, 37, 100);
            // Only the visitor uses the easing x in value1_; its speech bubble below follows the
            // same x.
            this.apdat_.DrawHuman(g, x + this.value1_, y + 88, this.value2_, this.loopCounter_, this.chara_, 100, -1);
            if (this.text_.Length <= 0)
                return;
            DrawFukidashi(g, this.text_, x + this.value1_, y + 61 + this.loopCounter_ / 10 % 2, AppData.ColorBlue);
        }

        private void DrawEventMoveText(Graphics g, int x, int y)
        {
            ++x;
            y += 132;
            g.SetColor(255, 255, 255);
            Lib.FillBox(g, x, y, 228, 76, -1);
            // The clip height eases from 0 to 76 over 40 frames, so the event text is revealed
            // top-down instead of appearing at once.
            int clipHeight = Graph.Easing(0, 76, 40, this.frame_, 0);
            g.PushClip(x, y, 228f, clipHeight);
            TextLayout.Draw(g, this.eventText_, (float)x, (float)y, 228f, 76f, Lib.GetColorOfRGB(30, 30, 30), 6, 34);
            g.PopClip();
            // Until frame 80, touch 6 is registered. Afterwards, sprite 47 appears in the panel
            // corner and touch 2 is registered instead.
            if (this.frame_ < 80)
            {
                GameView.AddTouch(6);
            }
            else
            {
                this.apdat_.resCom_.DrawSeb(g, (float)(x + 214), (float)(y + 68), 47);
                GameView.AddTouch(2);
            }
        }

        /// <summary>
        /// Draws configuration row i. Rows 11 and 12 show a number with step buttons and a drag
        /// slider. Every other row shows its choices from CONFIG_VALUE_NAMES spread evenly between
        /// valuesLeft and valuesRight. Row 1 is special: choice 0 means -1 and choice 1 means the
        /// app's current orientation.
        /// </summary>
        private void DrawConfigListRender(Graphics g, int i, int x, int y)
        {
            int[] numArray = new int[10]
            {
        0,
        0,
        0,
        0,
        0,
        0,
        24,
        212,
        104,
        10
            };
            int value;
            int valuesLeft = x + 65;
            // Only the numArray entry at WNDRET_BOX_RIGHT is read, and 15 is subtracted to get the
            // right edge of the values area.
            int valuesRight = numArray[WNDRET_BOX_RIGHT] - 15;
            int nameWidth = 36;
            // nameWidth sizes the highlight behind the row name when Jp() is true; otherwise a
            // fixed 56-pixel highlight is used.
            if (i == 11 || i == 12)
                nameWidth = 54;
            else if (i == 1)
                nameWidth = 48;
            if (this.select_ == i)
            {
                g.SetColor(159, 189, 255);
                if (Jp())
                    g.FillRect(x - 1, y - 1, nameWidth + 2, 14f);
                else
                    g.FillRect(x - 1, y - 1, 56f, 14f);
            }
            int touchLeft = x + 30;
            // This touch spans from 120 pixels left of the origin to touchLeft and carries the row
            // index OR'ed into a constant tag.
            GameView.AddTouch(g, 7, -120, y - 6, 120 + touchLeft, 22, 131072 | i);
            g.SetColor(30, 30, 30);
            g.DrawString(CONFIG_NAMES[i], x, y);
            int touchValue = this.GetTouchValue(CONFIG_VALUES[i], 0);
            // For reversed settings, (v + 1) % 2 swaps 0 and 1, so a stored 1 displays and
            // highlights as choice 0.
            if (CONFIG_VALUE_REVERSE[i])
                touchValue = (touchValue + 1) % 2;
            if (i == 11 || i == 12)
            {
                g.SetColor(AppData.ColorBlack);
                g.DrawString((long)touchValue, valuesLeft - 12, y, 4);
                // Two step touches sit on the left and right, each tagged with the row. The drag
                // touch between them is valuesRight - valuesLeft - 50 pixels wide and reports into
                // CONFIG_VALUES[i].
                GameView.AddTouch(g, 23, touchLeft, y - 6, valuesLeft + 20 - touchLeft, 22, 131072 | i, TouchOption.Create().ExtendValues(65552));
                GameView.AddTouch(g, 22, valuesRight - 20, y - 6, 240, 22, 131072 | i, TouchOption.Create().ExtendValues(65554));
                GameView.AddTouch(g, 21, valuesLeft + 25, y - 6, valuesRight - valuesLeft - 50, 22, CONFIG_VALUES[i], TouchOption.Drag(g.GetOriginX() + valuesLeft + 25, g.GetOriginY(), valuesRight - valuesLeft - 50, 0, 6, 0).Flag(4).ExtendValues(131072 | i));
            }
            else
            {
                for (int index = 0; index < CONFIG_VALUE_NAMES[i].Length; ++index)
                {
                    // area holds the left and right x of choice index, found by dividing the
                    // values range into a count derived through ClampMin from the number of
                    // choices and 2.
                    int[] area = this.apdat_.GetEvenlyDivisionArea(valuesLeft, valuesRight, 2, index, AppData.ClampMin(CONFIG_VALUE_NAMES[i].Length, 2));
                    bool selected = false;
                    if (i == 1)
                    {
                        // Row 1 stores -1 for its first choice, so any other value selects the
                        // second choice.
                        if (index == 0 && touchValue == -1)
                            selected = true;
                        if (index == 1 && touchValue != -1)
                            selected = true;
                    }
                    else if (touchValue == index)
                        selected = true;
                    if (selected)
                    {
                        // The highlight is centred on the middle of area. Its width is 48, or 24
                        // when a row has three choices, plus padding. Example with 48: the left
                        // edge is mid - 26 - 1 = mid - 27 and the width is 54.
                        int width = 48;
                        if (CONFIG_VALUE_NAMES[i].Length == 3)
                            width = 24;
                        g.SetColor(159, 189, 255);
                        g.FillRect(area[0] + (area[1] - area[0]) / 2 - (width + 4) / 2 - 1, y - 1, width + 4 + 2, 14f);
                    }
                    g.SetColor(30, 30, 30);
                    // With ADMOB_ENABLE set, row 1's first choice is drawn grey.
                    if (i == 1 && index == 0 && GameDefines.ADMOB_ENABLE)
                        g.SetColor(128, 128, 128);
                    g.DrawString(CONFIG_VALUE_NAMES[i][index], area[0] + (area[1] - area[0]) / 2, y, 2);
                    // The value stored when a choice is touched mirrors the decoding above: row 1
                    // maps to -1 or the orientation, and reversed rows flip 0 and 1 back.
                    if (i == 1)
                        value = index != 0 ? this.app_.GetOrientation() : -1;
                    else
                    {
                        value = index;
                        if (CONFIG_VALUE_REVERSE[i])
                            value = (value + 1) % 2;
                    }
                    // The first choice's touch extends left to touchLeft, and the last extends 240
                    // pixels right. Middle choices cover their own area plus 2 pixels on each
                    // side, so the row has no gaps.
                    if (index == 0)
                        GameView.AddTouch(g, 7, touchLeft, y - 6, area[1] + 2 - touchLeft, 22, this.Tv(CONFIG_VALUES[i], value), TouchOption.Create().ExtendValues(131072 | i));
                    else if (index == CONFIG_VALUE_NAMES[i].Length - 1)
                        GameView.AddTouch(g, 7, area[0] - 2, y - 6, 240, 22, this.Tv(CONFIG_VALUES[i], value), TouchOption.Create().ExtendValues(131072 | i));
                    else
                        GameView.AddTouch(g, 7, area[0] - 2, y - 6, area[1] - area[0] + 4, 22, this.Tv(CONFIG_VALUES[i], value), TouchOption.Create().ExtendValues(131072 | i));
                }
                // frame_ % 40 / 10 runs 0 to 3, pushing the left arrow left and the right arrow
                // right, so the arrows pulse outward every 40 frames.
                this.apdat_.resCom_.DrawSeb(g, valuesLeft - 6 - this.frame_ % 40 / 10 + 2, y + 4 + 2 - 6, 8, 0, 0);
                this.apdat_.resCom_.DrawSeb(g, valuesRight + this.frame_ % 40 / 10 + 2, y + 4 + 2 - 6, 8, 0, 1);
            }
        }

        private void DrawBuildTabs(Graphics g, int dx, int dy)
        {
            g.PushFont(Jp() ? 10 : 9);
            // Four category tabs, 45 pixels apart and 44 wide. The selected one uses sprite frame
            // 0 and black text. A set boolArray_ entry adds marker sprite 65 above its tab.
            for (int index = 0; index < 4; ++index)
            {
                int tabX = dx + index * 45;
                int tabY = dy;
                bool selected = index == this.select_;
                this.apdat_.resCom_.DrawSeb(g, tabX, tabY, 17, selected ? 0 : 1);
                g.SetColor(selected ? AppData.ColorBlack : AppData.ColorWhite);
                g.DrawString(ChipModel.CATEGORY_STR[index], tabX + 22, tabY + 9 + 1, 34);
                if (this.boolArray_[index])
                    this.DrawSeb(g, tabX, tabY - 5, 3, 65);
                GameView.AddTouch(g, 3, tabX, tabY, 44, 19, 131072 | index, TouchOption.Create().Margin(0, 0, 0, 0));
            }
            g.PopFont();
        }

        private void DrawBuildListBoxRender(Graphics g, int index, int x, int y)
        {
            this.DrawBuildBox(g, index, x, y);
        }

        private void DrawBuildBox(Graphics g, int index, int x, int y)
        {
            // aryList_[select_] holds the chip ids of the selected tab, so index is a position
            // within that tab, not a chipModels_ index.
            int chipModelId = (int)this.aryList_[this.select_].ElementAt(index);
            ChipModel chipModel = this.apdat_.chipModels_[chipModelId];
            this.apdat_.resCom_.DrawSeb(g, (float)x, (float)y, 18);
            g.ClipRect(x + 2, y + 2, 98f, 44f, true);
            int scale = 50;
            // A 1×1 chip draws at full scale. Larger chips draw at half scale to fit the 98×44
            // clip.
            if (chipModel.sizeWidth_ == 1 && chipModel.sizeHeight_ == 1)
                scale = 100;
            this.DrawScaledChipModel(g, chipModel, x + 51 - 30 * scale / 100, y + 57 - 29 * scale / 100 - 3, scale);
            g.PopClip();
            if (chipModel.new_)
                this.apdat_.resCom_.DrawSeb(g, (float)(x + 1), (float)(y + 2), 65);
            // A stock count is shown only for chips that are not infinite, with an extra sprite
            // when IsStockLimit is true.
            if (!chipModel.IsInfinity())
            {
                this.apdat_.DrawNumImage(g, "×" + chipModel.GetBuildStock(), 78, x + 100, y + 3, 4, false, 100);
                if (chipModel.IsStockLimit())
                    this.apdat_.resCom_.DrawSebAnchor(g, (float)(x + 101), (float)(y + 14), 146, 4);
            }
            // When bool1_ is set, an overlay shows the level interval at which another chip is
            // added, and the attribute icon and name if attribute_ is non-zero.
            if (this.bool1_)
            {
                g.PushFont(10);
                g.SetColor(AppData.ColorWhite);
                if (chipModel.addNumLevelInterval_ > 0)
                    g.DrawStringBold(LT("ﾀｳﾝLv<0>ずつで1個", chipModel.addNumLevelInterval_), x + 3, y + 4, Color(87, 87, 87, 255));
                if (chipModel.attribute_ != 0)
                {
                    this.DrawAttributeIcon(g, chipModel.attribute_, x + 1, y + 31);
                    string attributeStr = AppData.AttributeStrs[chipModel.attribute_];
                    g.DrawStringBold(LT("", attributeStr), x + 18, y + 34, Color(87, 87, 87, 255));
                }
                g.PopFont();
            }
            // The name appears only on the box at select2_, and only while marker 11 is set for
            // that box's tagged index.
            if (index == this.select2_ && GameView.CheckMarker(11, 786432 | index))
            {
                g.SetColor(AppData.ColorWhite);
                g.DrawStringBold(chipModel.name_, (float)(x + 51), (float)(y + 32), AppData.ColorBlack, 2);
            }
            int price = chipModel.GetPrice();
            string s = MyFormBase.YEN("万", (long)price);
            int priceSeb = this.GetPriceSeb(price, 1);
            // The price label is centred on x + 51: 19 pixels for the sprite 34 icon plus the
            // measured number width, half drawn on each side.
            int numImageWidth = 19 + this.apdat_.GetNumImageWidth(s, priceSeb, 100);
            this.apdat_.resCom_.DrawSeb(g, (float)(x + 51 - numImageWidth / 2), (float)(y + 45), 34);
            this.apdat_.DrawNumImage(g, s, priceSeb, x + 51 + numImageWidth / 2, y + 47, 4, false, 100);
            // The box is dimmed with 64-alpha black unless the money check passes and the chip is
            // infinite or still has stock.
            if (this.apdat_.CheckMoney(price) && (chipModel.IsInfinity() || chipModel.GetBuildStock() > 0))
                return;
            Lib.FillAlpha(g, Lib.BLACK, x, y, 102, 57, 64);
        }

        private void DrawItemShopBox(Graphics g, ItemData item, int x, int y)
        {
            // The box has a two-colour fill, then the icon, name, a day-of-week sprite frame and
            // the point price.
            Lib.FillBox(g, x, y, 106, 34, new int[2]
            {
        Lib.GetColorOfRGB(129, 191, 185),
        Lib.GetColorOfRGB(193, 245, 241)
            });
            this.DrawItemIcon(g, item, x + 1, y + 1, true, false, true, true);
            g.PushFont(MyFormBase.Jp() ? 10 : 9);
            g.SetColor(66, 66, 66);
            g.DrawString(item.name_, (float)(x + 35), (float)(y + 4));
            g.PopFont();
            this.apdat_.resCom2_.DrawSeb(g, (float)(x + 35), (float)(y + 18), 100, item.dayOfWeek_);
            // Sprite set 26 is used when CheckPoint passes for the price, and 112 when it does
            // not.
            int numSeb = this.apdat_.CheckPoint(item.GetPrice()) ? 26 : 112;
            // The price is right-aligned at x + 102. The returned width places the currency icon 3
            // pixels to its left.
            int numImageWidth = this.apdat_.DrawNumImage(g, Comma(item.GetPrice()), numSeb, x + 102, y + 21, 4, false, 100);
            this.apdat_.resCom_.DrawSebAnchor(g, (float)(x + 102 - numImageWidth - 3), (float)(y + 18), 50, 4);
        }

        private void DrawItemExpainBox(Graphics g, int x, int y, ItemData item)
        {
            Lib.FillBox(g, x, y, 217, 40, new int[2]
            {
        Color(157, 157, 157, 255),
        AppData.ColorWhite
            });
            g.PushFont(10);
            g.SetColor(90, 90, 90);
            // The explanation is drawn at the centre of the 217×40 box.
            g.DrawString(item.explain_, (float)(x + 108), (float)(y + 20), 34);
            g.PopFont();
        }

        private void DrawCoinShopBox(Graphics g, ItemData item, int x, int y)
        {
            Lib.FillBox(g, x, y, 110, 65, new int[2]
            {
        Lib.GetColorOfRGB(245, 245, 245),
        Lib.GetColorOfRGB(187, 187, 187)
            });
            // Category 1 shows a coin stand with its coin count. Category 2 shows the name as
            // text, split into lines at "<br>".
            if (item.category_ == 1)
            {
                this.DrawCoinOnStand(g, x + 55, y + 19);
                // In Jp() mode, 13 pixels are added to the width so the count and the unit sprite
                // after it are centred together.
                int numImageWidth = this.apdat_.GetNumImageWidth((long)item.num_, 52, 100) + (MyFormBase.Jp() ? 13 : 0);
                this.apdat_.DrawNumImage(g, (long)item.num_, 52, x + 55 - numImageWidth / 2 + 1, y + 14, 1, false, 100);
                if (MyFormBase.Jp())
                    this.apdat_.resCom_.DrawSebAnchor(g, (float)(x + 55 + numImageWidth / 2 + 1), (float)(y + 14), 53, 4);
                // loopCounter_ < 60 shows the badge only during that part of the loop, bobbing one
                // pixel every ten counts.
                if (this.loopCounter_ < 60)
                    this.apdat_.resCom_.DrawSebAnchor(g, (float)(x + 55), (float)(y + 30 + this.loopCounter_ / 10 % 2), 144, 0, 2);
            }
            else if (item.category_ == 2)
            {
                string str = item.name_;
                // While sysSave_.ints[31] or sysSave_.ints[38] is 0, item types 16 and 17 show a
                // prompt instead of their name.
                if (item.type_ == 16 && this.apdat_.sysSave_.ints[31] == 0)
                    str = MyFormBase.LT("自由にシェアしよう");
                else if (item.type_ == 17 && this.apdat_.sysSave_.ints[38] == 0)
                    str = MyFormBase.LT("ツイートもたまに見てね");
                string[] strArray = str.Replace("<br>", "\n").Split('\n');
                int height = g.GetFont(null).GetHeight();
                int lineHeight = height + 3;
                // The text block is vertically centred in the 65-pixel box. Example: two lines at
                // font height 10 give a lineHeight of 13 and a textHeight of 23, so the first line
                // starts at y + (65 - 23) / 2 - 2 = y + 19.
                int textHeight = strArray.Length * lineHeight - 3;
                g.PushFont(9);
                g.SetColor(255, 255, 255);
                for (int index = 0; index < strArray.Length; ++index)
                    g.DrawStringBold(strArray[index], x + 55, y + (65 - textHeight) / 2 + index * lineHeight - 2, Lib.GetColorOfRGB(45, 45, 45), 34);
                g.PopFont();
                if (item.currency_ == 2 && this.loopCounter_ < 60)
                    this.apdat_.resCom_.DrawSebAnchor(g, (float)(x + 55), (float)(y + 30 + this.loopCounter_ / 10 % 2), 144, 1, 2);
            }
            Lib.FillBox(g, x + 1, y + 44, 108, 20, Lib.GetColorOfRGB(143, 143, 143));
            // The price strip depends on currency_. Type 1 shows the in-game price from
            // GetCoinPrice. Type 2 shows the store price of the billing item whose id is built
            // from GetPrice, or a placeholder if that item is missing. Types 3 to 6 show a free
            // label only under their conditions.
            if (item.currency_ == 1)
            {
                int coinPrice = this.apdat_.GetCoinPrice(item.num_);
                string s = MyFormBase.YEN("万", (long)coinPrice);
                int priceSeb = this.GetPriceSeb(coinPrice, 1);
                int numImageWidth = 17 + this.apdat_.GetNumImageWidth(s, priceSeb, 100);
                this.apdat_.resCom_.DrawSeb(g, (float)(x + (110 - numImageWidth) / 2), (float)(y + 47), 34);
                this.apdat_.DrawNumImage(g, s, priceSeb, x + (110 + numImageWidth) / 2 + 1, y + 49, 4, false, 100);
            }
            else if (item.currency_ == 2)
            {
                BillingItem billingItem = MyBilling.GetInstance().GetBillingItem("item_" + (object)item.GetPrice() + "_case0");
                string str = billingItem == null ? "￥---" : billingItem.GetPrice();
                g.SetColor(AppData.ColorWhite);
                g.DrawString(str, (float)(x + 55), (float)(y + 53), 34);
            }
            else if (item.currency_ == 3)
            {
                if (!this.apdat_.IsAdEnabled())
                {
                    g.SetColor(255, 255, 255);
                    g.DrawString("無料", (float)(x + 55), (float)(y + 53), 34);
                }
            }
            else if (item.currency_ == 4)
            {
                if (!this.apdat_.HasReviewedCoinGotten())
                {
                    g.SetColor(255, 255, 255);
                    g.DrawString("無料", (float)(x + 55), (float)(y + 53), 34);
                }
            }
            else if (item.currency_ == 5)
            {
                g.SetColor(255, 255, 255);
                g.DrawString("無料", (float)(x + 55), (float)(y + 53), 34);
            }
            else if (item.currency_ == 6 && this.apdat_.sysSave_.ints[38] == 1)
            {
                g.SetColor(255, 255, 255);
                g.DrawString("無料", (float)(x + 55), (float)(y + 53), 34);
            }
            // The second pass adds overlays. For type 3 while ads are enabled, the box is darkened
            // and a countdown is drawn. For type 4 once reviewed, and type 6 while ints[38] is 0,
            // a thank-you line is drawn.
            if (item.currency_ == 3)
            {
                if (this.apdat_.IsAdEnabled())
                {
                    Lib.FillAlpha(g, Lib.BLACK, x + 1, y + 1, 108, 63);
                    // remaining is split into hours, minutes and seconds, each zero-padded to two
                    // digits. Example: 3,725,000 ms is 3725 s, giving 1 h, 62 % 60 = 2 min and
                    // 3725 % 60 = 5 s, so the text reads 01, 02, 05.
                    long remaining = AppData.AD_TIME_MILLIS - this.apdat_.GetAdElapsedTimeMillis();
                    int hours = (int)(remaining / 1000L / 60L / 60L);
                    int minutes = (int)(remaining / 1000L / 60L % 60L);
                    int seconds = (int)(remaining / 1000L % 60L);
                    string s1 = StringUtil.FormatString(string.Empty + hours, 2, '0');
                    string s2 = StringUtil.FormatString(string.Empty + minutes, 2, '0');
                    string s3 = StringUtil.FormatString(string.Empty + seconds, 2, '0');
                    g.PushFont(10);
                    g.SetColor(255, 255, 255);
                    // The three parts are joined with tabs to fill the <0>, <1> and <2> slots of
                    // the LT text.
                    g.DrawString(LT("残り <0>時間<1>分<2>秒", s1 + "\t" + s2 + "\t" + s3), x + 55, y + 54, 34);
                    g.PopFont();
                }
            }
            else if (item.currency_ == 4)
            {
                if (this.apdat_.IsReviewed())
                {
                    Lib.FillAlpha(g, Lib.BLACK, x + 1, y + 1, 108, 63);
                    g.PushFont(10);
                    g.SetColor(255, 255, 255);
                    g.DrawString("ありがとうございます", (float)(x + 55), (float)(y + 54), 34);
                    g.PopFont();
                }
            }
            else if (item.currency_ == 6 && this.apdat_.sysSave_.ints[38] == 0)
            {
                g.PushFont(10);
                g.SetColor(255, 255, 255);
                g.DrawString("ありがとうございます", (float)(x + 55), (float)(y + 54), 34);
                g.PopFont();
            }
            // The sale sprite is drawn only for category 1 boxes, and only while IsCostSale(3) is
            // true.
            if (item.category_ != 1 || !this.apdat_.IsCostSale(3))
                return;
            this.DrawSeb(g, x, y, 3, 107);
        }

        private void DrawCoinOnStand(Graphics g, int x, int y)
        {
            // The stand is drawn 25 pixels below the coin first, so the coin sprite is drawn over
            // it.
            this.apdat_.resCom_.DrawSebAnchor(g, (float)x, (float)(y + 25), 51, 66);
            this.apdat_.resCom_.DrawSeb(g, (float)x, (float)y, 46);
        }
    }
}
