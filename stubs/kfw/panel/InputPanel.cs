// Stand-in for the native text-input panel: the host has no keyboard, so the next line of standard input is the text typed (its initial text when that line is empty; end of input cancels).
using System;
using bririlin.unity.ui;

namespace kfw.panel
{
    public class InputPanel
    {
        private string text_;
        private int maxLength_;

        public InputPanel(string title, string text, int maxLength, int mode, string label)
        {
            text_ = text ?? string.Empty;
            maxLength_ = maxLength;
        }

        // The answer goes to done; null would mean cancelled.
        public void Show(Canvas canvas, Action<string> done)
        {
            string text = Console.In.ReadLine();
            if (text == null) {
                done(null);
                return;
            }
            text = text.Length > 0 ? text : text_;
            done(text.Length > maxLength_ ? text.Substring(0, maxLength_) : text);
        }
    }
}
