// Stand-in for the native text-input panel of the main screen: answers like InputPanel.
namespace kfw.panel
{
    public class MainPanel : InputPanel
    {
        public MainPanel(string title, string text, int maxLength, int mode, string label)
            : base(title, text, maxLength, mode, label)
        {
        }
    }
}
