/*
 * Diagnostic screen that builds its text once in Init from the version, platform, save-data state
 * and timing values, plus either an exception or the saved error string. It draws that text white
 * on black. It closes on a key, on soft label 0, or on a full-screen touch. Show pushes it
 * directly onto the FormManager stack.
 */
using System;
using bririlin.common.cfg;
using bririlin.unity.ui;
using bririlin.unity.util;
using main;
using surface;
using Graphics = bririlin.unity.ui.Graphics;

namespace form
{
    /// <summary>
    /// 隠し診断画面。版、データの状態、最後のエラーを表示し、決定キーかタップで閉じる。
    /// </summary>
    public class SpForm : MyFormBase
    {
        private Exception error_;
        private string[] lines_;

        public SpForm() : base((int)FormManager.Form.SP)
        {
        }

        // エラー内容を表示する
        public static bool Show(Exception e)
        {
            SpForm f = new SpForm();
            f.error_ = e;
            return FormManager.GetInstance().Push(f);
        }

        public override bool Init()
        {
            base.Init();
            AppData ad = apdat_;
            // A passed exception takes priority; otherwise the stored string at sysSave_.strs[4]
            // is shown, or nothing when no system data exists.
            string err = error_ != null ? error_.ToString() : (ad.sysSave_ != null ? ad.sysSave_.strs[4] : string.Empty);
            lines_ = (
                    "ver " + AppData.APPLI_VERSION / 100 + "." + (AppData.APPLI_VERSION % 100).ToString("00")
                    + "\nplatform " + ad.platform_ + " type " + Config.APPLI_TYPE
                    + "\nsystem data " + (ad.sysSave_ != null ? "ok" : "none")
                    + "\nslot " + AppData.currentSaveSlot_ + " last " + (ad.sysSave_ != null ? ad.sysSave_.ints[AppData.SYSSAVEI_LAST_SAVE_SLOT] : -1)
                    + "\ncoins " + (ad.sysSave_ != null ? ad.sysSave_.ints[16] : 0)
                    + "\nupdate " + AppData.updateTime_ + "ms draw " + AppData.drawTime_ + "ms"
                    + "\n" + (err ?? string.Empty)).Split('\n');
            SetSoftLabel(AppData.softLabels_[0], null, null, null);
            return true;
        }

        public override bool Update()
        {
            base.Update();
            if (canvas_.CheckKeyPulse(1 << 20) || apdat_.IsPushSoftLabel(0)) {
                return Pop();
            }
            return true;
        }

        public override void Draw(Graphics g)
        {
            base.Draw(g);
            g.SetColor(AppData.ColorBlack);
            g.FillRect(0, 0, view_.GetGameWidth(), view_.GetGameHeight());
            g.SetColor(AppData.ColorWhite);
            for (int i = 0; i < lines_.Length; i++) {
                // Rows are placed 14 pixels apart, starting 4 pixels from the top-left corner.
                g.DrawString(lines_[i], 4, 4 + i * 14, Graphics.LEFT | Graphics.TOP);
            }
            GameView.AddTouch(g, 5, 0, 0, view_.GetGameWidth(), view_.GetGameHeight(), 65536 | 20);
        }
    }
}
