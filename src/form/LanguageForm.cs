/*
 * Draws a small language button at the top right of the game area and passes its click to an
 * action supplied by the caller. DrawButton must run each frame before OnTouchEvent, because it
 * stores both the action and the touch component that events are matched against. The label comes
 * from matching the current language code against a fixed table of prefixes.
 */
using System;
using bririlin.unity.surface;
using bririlin.unity.ui;
using bririlin.unity.util;
using main;
using surface;
using Graphics = bririlin.unity.ui.Graphics;

namespace form
{
    /// <summary>
    /// タイトルの言語ボタン (日本語以外のとき)。今の言語を示し、押すと呼び出し元の処理 (再起動して読み直す) を行う。
    /// </summary>
    public class LanguageForm
    {
        /// <summary>
        /// CODES and NAMES are parallel arrays: index i of each refers to the same language.
        /// </summary>
        private static readonly string[] CODES = { "ja", "en", "zh" };
        private static readonly string[] NAMES = { "日本語", "English", "中文" };

        private static TouchComponent button_;
        private static Action onPress_;

        public static void DrawButton(Graphics g, Action onPress, int y)
        {
            int w = 64;
            int x = GameView.GetInstance().GetGameWidth() - w - 4;
            onPress_ = onPress;
            AppData.DrawShadedBox(g, x, y, w, 20, AppData.ColorGray, AppData.ColorWhite, AppData.ColorDarkGray);
            g.SetColor(AppData.ColorBlack);
            g.DrawString(NAMES[Current()], x + w / 2, y + 10, Graphics.HCENTER | Graphics.VCENTER);
            button_ = GameView.AddTouch(g, 5, x, y, w, 20, 0, null);
        }

        private static int Current()
        {
            string code = Language.GetLanguageCode();
            for (int i = 0; i < CODES.Length; i++) {
                // This is a prefix match, so a code such as "en-US" maps to English; a code that
                // matches nothing falls back to index 0.
                if (code.StartsWith(CODES[i])) {
                    return i;
                }
            }
            return 0;
        }

        // ボタンが押されたら呼び出し元の処理を行い false (処理済み) を返す
        public static bool OnTouchEvent(TouchEvent e)
        {
            if (button_ == null || e.component != button_ || e.type != TouchEvent.TOUCH_CLICK) {
                return true;
            }
            if (onPress_ != null) {
                onPress_();
            }
            return false;
        }
    }
}
