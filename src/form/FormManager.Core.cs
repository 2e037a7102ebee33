/*
 * Lists the form ids and keeps a one-second capture window. Capture only stamps the time, logs the
 * request and calls done. IsCapturing lets other drawing code tell whether that window is still
 * open.
 */
using System;
using java.lang;
using bririlin.unity.surface;

namespace form
{
    public partial class FormManager
    {
        // フォームID (FormBase.GetId)
        public enum Form
        {
            BOOT = 0,
            TITLE = 1,
            GAME = 2,
            SUB = 4,
            SE_LEVELUP = 5,
            SP = 6,
            DUMMY = 9,
            DEBUG = 10,
        }

        // 撮影中とみなす時間
        private const long CAPTURE_MILLIS = 1000L;
        /// <summary>
        /// Starting one window in the past makes IsCapturing false from the first frame: at clock 0
        /// the difference is exactly 1000, which is not below 1000.
        /// </summary>
        private long captureTime_ = -CAPTURE_MILLIS;

        // 画面撮影。撮影の間はデバッグ用のボタンを隠す (描画の代役は画素を持たないので画像は残らず、撮影したことを出力に記す)
        public void Capture(SurfaceBase surface, Action done, Action failed, bool withPad, bool share)
        {
            captureTime_ = JSystem.CurrentTimeMillis();
            // The output says "capture" or "capture share".
            Console.WriteLine("capture" + (share ? " share" : string.Empty));
            if (done != null) {
                done();
            }
        }

        public bool IsCapturing()
        {
            // True for 1000 ms after the last Capture call.
            return JSystem.CurrentTimeMillis() - captureTime_ < CAPTURE_MILLIS;
        }
    }
}
