// Replacement for the maker's framework (system.panel): the text helper the panels use; LT translates like AppData.LT.
namespace system.panel
{
    public class BririlinText
    {
        public static string LT(string text)
        {
            return main.AppData.LT(text);
        }
    }
}
