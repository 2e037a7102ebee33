/*
 * Base class for the game's screens. The constructor caches the shared singletons that every
 * subclass uses. The helpers wrap soft-key labels, pushing and popping forms on the FormManager
 * stack, building dialogs, and formatting text and money. A result travels back through Push(form,
 * onPop) and Pop: the pushed form stores the callback, and Pop hands it result_ once the form
 * leaves the stack. Most string helpers simply forward to AppData.
 */
using System;
using bririlin.unity.form;
using bririlin.unity.ui;
using bririlin.unity.util;
using main;
using surface;
using Graphics = bririlin.unity.ui.Graphics;

namespace form
{
    /// <summary>
    /// 全画面の基底。共通の参照、ソフトラベル、ダイアログと文字列の補助を持つ。
    /// </summary>
    public class MyFormBase : FormBase
    {
        // ウィンドウ枠情報の添字
        public const int WNDRET_BOX_LEFT = 6;
        public const int WNDRET_BOX_RIGHT = 7;
        public const int WNDRET_BOX_TOP = 9;

        // 描画位置の基準
        public enum Anchor
        {
            BOTTOM_LEFT_2 = 64 | 1,
        }

        public AppData apdat_;
        public IApplication app_;
        public Canvas canvas_;
        public GameView view_;
        public FormManager formMan_;
        public SubForm dialog_;
        public int result_;
        // Pop 時に result_ を渡す
        public Action<int> onPop_;
        /// <summary>
        /// GetLeftSoftLabel returns this value; every overload goes through the four-argument
        /// override, which keeps it current.
        /// </summary>
        private string leftLabel_;

        public MyFormBase(int id) : base(id)
        {
            apdat_ = AppData.GetInstance();
            app_ = IApplication.GetCurrentApp();
            canvas_ = Canvas.GetInstance();
            view_ = GameView.GetInstance();
            formMan_ = FormManager.GetInstance();
        }

        //----------------------------------
        // ソフトラベル
        //----------------------------------
        public override void SetSoftLabel(string left, string right, string third, string fourth)
        {
            leftLabel_ = left;
            base.SetSoftLabel(left, right, third, fourth);
        }

        public void SetSoftLabel(string left, string right)
        {
            SetSoftLabel(left, right, null, null);
        }

        // AppData.softLabels_ の番号で指定する (-1 はなし)
        public void SetSoftLabel(int left, int right, int middle, int option)
        {
            // Any negative id, not only -1, yields null through Label, and non-negative ids index
            // AppData.softLabels_ directly.
            SetSoftLabel(Label(left), Label(right), Label(middle), Label(option));
        }

        private static string Label(int id)
        {
            return id < 0 ? null : AppData.softLabels_[id];
        }

        public string GetLeftSoftLabel()
        {
            return leftLabel_;
        }

        //----------------------------------
        // フォーム操作
        //----------------------------------
        public bool Push(FormBase form)
        {
            return formMan_.Push(form);
        }

        // 了解ボタンだけのメッセージを出す
        public bool Push(string text)
        {
            return Push(MakeDialog(text, "了解", 0, "メッセージ"));
        }

        // form が閉じたとき、その result_ で onPop を呼ぶ
        public bool Push(MyFormBase form, Action<int> onPop)
        {
            // The callback is stored on the child form, so it is the child's Pop that fires it.
            form.onPop_ = onPop;
            return formMan_.Push(form);
        }

        public bool Pop()
        {
            // When Active() is true, the manager's Pop is used; otherwise the form is removed by
            // reference through RemoveForm.
            if (Active()) {
                formMan_.Pop();
            } else {
                formMan_.RemoveForm(this);
            }
            // The callback is cleared before it runs, so it fires at most once, and a second Pop
            // finds nothing to call even if the callback pushes or pops forms itself.
            Action<int> cb = onPop_;
            onPop_ = null;
            if (cb != null) {
                cb(result_);
            }
            // Always returns true, which lets Update methods end with "return Pop(...)".
            return true;
        }

        public bool Pop(int result)
        {
            // result_ is stored first so that the onPop callback inside Pop receives it.
            result_ = result;
            return Pop();
        }

        // 確認ダイアログ (SubForm 種類 0)。buttons はタブ区切り、sel は最初に選ぶボタン
        public static SubForm MakeDialog(int dialogType, string text, string buttons, int sel, string title, object arg = null)
        {
            SubForm f = new SubForm(0);
            f.dialogType_ = dialogType;
            f.text_ = text;
            // The button list is split on tabs: "A\tB" gives two buttons, and a single label such
            // as "了解" gives one.
            f.selectButtons_ = buttons.Split('\t');
            f.select_ = sel;
            f.eventTitle_ = title;
            f.arg_ = arg;
            return f;
        }

        public static SubForm MakeDialog(string text, string buttons, int sel, string title)
        {
            return MakeDialog(0, text, buttons, sel, title, null);
        }

        public SubForm CreateMessageBox(string text)
        {
            return SubForm.CreateMessageBox(text);
        }

        public void DrawWindow(Graphics g, string title, int flag = 0)
        {
            apdat_.DrawWindow(g, 0, title, 0, 255, flag);
        }

        //----------------------------------
        // 文字列
        //----------------------------------
        public static bool Jp()
        {
            return Language.Japanese();
        }

        public static bool En()
        {
            return Language.GetLanguageCode().StartsWith("en");
        }

        public static string LT(string text)
        {
            return AppData.LT(text);
        }

        public static string LT(string text, long arg)
        {
            return AppData.LT(text, arg);
        }

        public static string LT(string text, string arg)
        {
            return AppData.LT(text, arg);
        }

        // 日本語以外で使う文字の配置指定 (日本語ではなし)
        public static string LF(string format)
        {
            // Returns null in Japanese and the given layout otherwise, so one call site covers
            // both cases.
            return Jp() ? null : format;
        }

        public static string Comma(long value)
        {
            return AppData.Unit(value, true);
        }

        public static string YEN(long value)
        {
            return AppData.YEN(value);
        }

        public static string YEN(long value, bool comma)
        {
            return AppData.YEN(value, comma);
        }

        public static string YEN(string text, long value)
        {
            return AppData.YEN(text, value);
        }

        public static string YEN(string text, long value, bool comma)
        {
            return AppData.YEN(text, value, comma);
        }

        public static int Color(int r, int g, int b, int a = 255)
        {
            // Packs ARGB into one int, with alpha in bits 24-31 followed by red, green and blue.
            // For example, Color(255, 0, 0) is 0xFFFF0000, which is negative as an int because
            // alpha 255 sets the sign bit. Nothing masks the arguments, so a value above 255
            // spills into the next channel.
            return (int)(((uint)a << 24) | ((uint)r << 16) | ((uint)g << 8) | (uint)b);
        }

        // 右寄せで width 桁にする
        public static string Format(long value, int width)
        {
            // For example, Format(42, 5) gives "   42"; a number longer than width comes back
            // unpadded and untruncated.
            return value.ToString().PadLeft(width);
        }
    }
}
