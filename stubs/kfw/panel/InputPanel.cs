// Stand-in for the native text-input panel: the host has no keyboard, so the panel answers at once with its initial text as entered.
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
            done(text_.Length > maxLength_ ? text_.Substring(0, maxLength_) : text_);
        }
    }
}
