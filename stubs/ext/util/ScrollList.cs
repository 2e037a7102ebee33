// Replacement for the maker's framework (ext.util): a scrolling grid of list elements (layout, scroll state, clip, scroll bar and touch areas).
using bririlin.unity.surface;
using bririlin.unity.ui;

namespace ext.util {
    public class ScrollList {
        const int KEY_LEFT = 1 << 16;
        const int KEY_UP = 1 << 17;
        const int KEY_RIGHT = 1 << 18;
        const int KEY_DOWN = 1 << 19;
        const int SCROLL_BAR_WIDTH = 4;

        int width_;
        int height_;
        int pitch_;
        int space_;
        int touchFlag_;
        int[] margin_;
        bool keyEnable_;
        int scroll_;
        int elementsMaxNum_;
        int touchOptionFlag_;
        int listAreaWidthMax_;
        int listAreaHeightMax_;
        int listAreaOffsetX_;
        int listAreaOffsetY_;
        bool drawsScrollBar_ = true;
        int lastSelect_ = -1;

        public int elementWidth;
        public int elementHeight;
        public int elementsNum;
        public int scrollBarOffset;

        /// 0 = 縦に並べて縦にスクロール、1 = 横にスクロール
        public int Orientation { get; private set; }

        /// <summary>
        /// width 列 x height 行を表示する。pitch は行の間隔、space は列の間、touchFlag は要素のタッチ値 (touchFlag | 番号)、margin は右の余白。
        /// </summary>
        public ScrollList(int width, int height, int elementsNum, int elementsMaxNum, int pitch, int space, int touchFlag, int margin, bool keyEnable) {
            width_ = width;
            height_ = height;
            this.elementsNum = elementsNum;
            elementsMaxNum_ = elementsMaxNum;
            pitch_ = pitch;
            space_ = space;
            touchFlag_ = touchFlag;
            margin_ = new int[] { 0, margin, 0, 0 };
            keyEnable_ = keyEnable;
            elementHeight = pitch;
        }

        public ScrollList SetElementSize(int w, int h) {
            elementWidth = w;
            elementHeight = h;
            return this;
        }

        public ScrollList SetOrientation(int orientation) {
            Orientation = orientation;
            return this;
        }

        public ScrollList SetScrollBarOffset(int offset) {
            scrollBarOffset = offset;
            return this;
        }

        public ScrollList SetListAreaWidthMax(int w) {
            listAreaWidthMax_ = w;
            return this;
        }

        public ScrollList SetListAreaHeightMax(int h) {
            listAreaHeightMax_ = h;
            return this;
        }

        public ScrollList SetListAreaOffsetX(int x) {
            listAreaOffsetX_ = x;
            return this;
        }

        public ScrollList SetListAreaOffsetY(int y) {
            listAreaOffsetY_ = y;
            return this;
        }

        public ScrollList SetTouchOptionFlag(int flag) {
            touchOptionFlag_ = flag;
            return this;
        }

        public void SetDrawsScrollBar(bool draws) {
            drawsScrollBar_ = draws;
        }

        public void SetHeight(int height) {
            height_ = height;
            ClampScroll();
        }

        public void SetElementsNum(int n) {
            elementsNum = n;
            ClampScroll();
        }

        public void SetElementsMaxNum(int n) {
            elementsMaxNum_ = n;
            ClampScroll();
        }

        public void ResetScroll() {
            scroll_ = 0;
        }

        public int GetScroll() {
            return scroll_;
        }

        /// 先頭に見えている並び (スクロールのタッチ値)
        public int GetScrollLine() {
            return -scroll_ / GetLinePitch();
        }

        public void SetScrollLine(int line) {
            scroll_ = -line * GetLinePitch();
            ClampScroll();
        }

        public int GetTouchFlag() {
            return touchFlag_;
        }

        public int GetWidth() {
            return width_;
        }

        public int GetHeight() {
            return height_;
        }

        public int GetElementWidth() {
            return elementWidth;
        }

        /// 行の間隔
        public int GetElementHeight() {
            return pitch_;
        }

        public int GetColumnSpace() {
            return space_;
        }

        public int[] GetMargin() {
            return margin_;
        }

        public int GetTouchOptionFlag() {
            return touchOptionFlag_;
        }

        public int GetAreaHeight() {
            if (listAreaHeightMax_ > 0) {
                return listAreaHeightMax_;
            }
            return Orientation == 0 ? height_ * pitch_ : elementHeight;
        }

        int GetAreaWidth() {
            if (listAreaWidthMax_ > 0) {
                return listAreaWidthMax_;
            }
            return (elementWidth + space_) * width_ - space_ + margin_[1];
        }

        /// スクロール方向の並びの数 (行数か列数)
        int GetLines() {
            int across = Orientation == 0 ? width_ : height_;
            return (System.Math.Max(elementsNum, 0) + across - 1) / System.Math.Max(1, across);
        }

        int GetLinePitch() {
            return Orientation == 0 ? pitch_ : elementWidth + space_;
        }

        int GetMaxScroll() {
            int view = Orientation == 0 ? GetAreaHeight() : GetAreaWidth();
            return System.Math.Max(0, GetLines() * GetLinePitch() - view);
        }

        void ClampScroll() {
            scroll_ = System.Math.Min(0, System.Math.Max(scroll_, -GetMaxScroll()));
        }

        /// 要素 index が見えるようにスクロールする
        void ShowElement(int index) {
            int across = Orientation == 0 ? width_ : height_;
            int top = index / System.Math.Max(1, across) * GetLinePitch();
            int view = Orientation == 0 ? GetAreaHeight() : GetAreaWidth();
            if (top + scroll_ < 0) {
                scroll_ = -top;
            } else if (top + GetLinePitch() + scroll_ > view) {
                scroll_ = view - top - GetLinePitch();
            }
        }

        /// <summary>
        /// キーで1行 (横向きは1列) ずつスクロールし、フォームの選択 (タッチ値 touchFlag) が変わればそれが見えるようにする。押された方向キーのビットを返す。
        /// </summary>
        public int Update(bool keyEnable) {
            Canvas canvas = Canvas.GetInstance();
            int locus = 0;
            foreach (int key in new int[] { KEY_LEFT, KEY_UP, KEY_RIGHT, KEY_DOWN }) {
                if (canvas.CheckKeyRepeat(key)) {
                    locus |= key;
                }
            }
            if (keyEnable && keyEnable_) {
                int back = Orientation == 0 ? KEY_UP : KEY_LEFT;
                int forward = Orientation == 0 ? KEY_DOWN : KEY_RIGHT;
                if ((locus & back) != 0) {
                    scroll_ += GetLinePitch();
                } else if ((locus & forward) != 0) {
                    scroll_ -= GetLinePitch();
                }
            }
            bririlin.unity.form.FormBase form = bririlin.unity.form.FormManagerBase.instance_ != null ? bririlin.unity.form.FormManagerBase.instance_.GetTopForm() : null;
            int select = form != null ? form.GetTouchValue(touchFlag_, 0) : -1;
            if (select != lastSelect_ && select >= 0 && select < elementsNum) {
                ShowElement(select);
            }
            lastSelect_ = select;
            ClampScroll();
            return locus;
        }

        /// 縦向きは (x, y) から下へ、横向きは右へ、スクロールバーを描く
        public void DrawScrollBar(Graphics g, int x, int y) {
            int max = GetMaxScroll();
            if (!drawsScrollBar_ || max <= 0) {
                return;
            }
            int len = Orientation == 0 ? GetAreaHeight() : GetAreaWidth();
            int knob = System.Math.Max(8, len * len / (len + max));
            int pos = (len - knob) * -scroll_ / max;
            g.SetColor(Graphics.GetColorOfRGB(200, 200, 200));
            if (Orientation == 0) {
                g.FillRect(x, y, SCROLL_BAR_WIDTH, len);
                g.SetColor(Graphics.GetColorOfRGB(90, 90, 90));
                g.FillRect(x, y + pos, SCROLL_BAR_WIDTH, knob);
            } else {
                g.FillRect(x, y, len, SCROLL_BAR_WIDTH);
                g.SetColor(Graphics.GetColorOfRGB(90, 90, 90));
                g.FillRect(x + pos, y, knob, SCROLL_BAR_WIDTH);
            }
        }

        /// <summary>
        /// 一覧の領域をスクロールバーのタッチ (値 touchFlag &lt;&lt; 1、並びの数・表示数・連動する touchFlag) として登録する。
        /// </summary>
        public void AddAreaTouch(Graphics g, int x, int y, int w) {
            int visible = Orientation == 0 ? height_ : width_;
            surface.GameView.AddTouch(g, 13, x + listAreaOffsetX_, y + listAreaOffsetY_,
                    listAreaWidthMax_ > 0 ? listAreaWidthMax_ : w, GetAreaHeight(), touchFlag_ << 1,
                    TouchOption.Create(GetLines(), visible, touchFlag_).Flag(512));
        }

        public void ClipRect(Graphics g, int x, int y, int w) {
            g.PushClip(x + listAreaOffsetX_, y + listAreaOffsetY_, listAreaWidthMax_ > 0 ? listAreaWidthMax_ : w, GetAreaHeight());
        }

        public void PopClip(Graphics g) {
            g.PopClip();
        }

        /// 要素 index のタッチを、縦の表示領域 (areaY, areaH) に切り詰めて登録する
        public void AddElementTouch(Graphics g, int x, int y, int w, int h, int areaY, int areaH, int index, int flag) {
            int top = System.Math.Max(y, areaY);
            int bottom = System.Math.Min(y + h, areaY + areaH);
            if (bottom > top) {
                surface.GameView.AddTouch(g, 3, x, top, w, bottom - top, touchFlag_ | index, TouchOption.Create(flag));
            }
        }

        /// 要素 index のタッチを、横の表示領域 (areaX, areaW) に切り詰めて登録する
        public void AddElementTouchHorizontal(Graphics g, int x, int y, int w, int h, int areaX, int areaW, int index, int flag) {
            int left = System.Math.Max(x, areaX);
            int right = System.Math.Min(x + w, areaX + areaW);
            if (right > left) {
                surface.GameView.AddTouch(g, 3, left, y, right - left, h, touchFlag_ | index, TouchOption.Create(flag));
            }
        }
    }
}
