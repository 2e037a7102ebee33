/*
 * Declares the callback delegate types that SubForm's events use: camera moved, dialog and event
 * rendering, event init and update, scroll-list element rendering, and the paid-cost result. It
 * also maps a main-menu number to the ordered list of event numbers that the menu offers.
 */
using System.Collections.Generic;
using ext.util;
using java.lang;
using java.util;
using bririlin.unity.form;
using bririlin.unity.m3d4.util3d;
using bririlin.unity.ui;
using bririlin.unity.util;
using surface;
using game;

namespace form {
    /// <summary>
    /// フォームを出す系のイベント
    /// </summary>
    public partial class SubForm : MyFormBase, JRunnable {

        /// <summary>
        /// カメラを動かしたときのハンドル
        /// </summary>
        public delegate void CameraMovedMethod();

        /// <summary>
        /// ダイアログ描画ハンドル
        /// </summary>
        /// <param name="g">グラフィック</param>
        /// <param name="x">X座標</param>
        /// <param name="y">Y座標</param>
        private delegate void DialogRenderMethod(bririlin.unity.ui.Graphics g, int x, int y);

        /** 課金コスト時の結果 */
        public delegate void PaidCostMethod(bool paid);

        /// <summary>
        /// イベント初期化ハンドル
        /// </summary>
        private delegate void EventInitMethod();

        /// <summary>
        /// イベント描画ハンドル
        /// </summary>
        /// <param name="g">グラフィック</param>
        /// <param name="x">X座標</param>
        /// <param name="y">Y座標</param>
        private delegate void EventRenderMethod(bririlin.unity.ui.Graphics g, int x, int y);
        /// <summary>
        /// イベント更新ハンドル
        /// </summary>
        /// <returns>終了ならtrue</returns>
        private delegate bool EventUpdateMethod();

        /// <summary>
        /// スクロールリスト描画ハンドラ
        /// </summary>
        /// <param name="g">グラフィック</param>
        /// <param name="index">項目番号</param>
        /// <param name="x">X座標</param>
        /// <param name="y">Y座標</param>
        private delegate void ScrollListElementRenderMethod(bririlin.unity.ui.Graphics g, int index, int x, int y);

        /// <summary>
        /// メインメニュー
        /// </summary>
        /// <param name="mainMenu">メインメニュー番号</param>
        /// <returns>メインメニューイベントの番号</returns>
        private System.Collections.Generic.IEnumerable<int> MainMenu(int mainMenu) {
            // MainMenu is an iterator, so this switch runs only when the result is enumerated, and
            // it runs again on every new enumeration. For example, MainMenu(2) yields 11, 12 and
            // 21 in that order. Any menu number outside 0 to 3, including a negative one, falls to
            // default and yields an empty sequence.
            switch (mainMenu) {
                case 0:
                    yield return 4;
                    yield return 5;
                    yield return 6;
                    break;
                case 1:
                    yield return 7;
                    yield return 8;
                    yield return 9;
                    yield return 10;
                    break;
                case 2:
                    yield return 11;
                    yield return 12;
                    yield return 21;
                    break;
                // Menu 3 yields seven ids, and they are not in ascending order (25 comes before
                // 18). Callers get the ids in exactly this listed order.
                case 3:
                    yield return 15;
                    yield return 16;
                    yield return 25;
                    yield return 18;
                    yield return 19;
                    yield return 20;
                    yield return 23;
                    break;
                default:
                    break;
            }
        }
    }
}
