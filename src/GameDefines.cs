// ゲーム全体の設定値 (どのファイルからも using なしで使う)
public static class GameDefines
{
    /// <summary>
    /// Numbered lines in this file: 5: Unlike the numbered lines below, these are constants, so
    /// their values are fixed into every place that uses them.
    /// </summary>
    public const int GAME_ID = 1;
    public const string URL_SITE = "http://localhost/";
    public static bool ADMOB_ENABLE = true;
    public static bool ISSaveOut = false;
    public static bool B_NeedCallSDKQuit = false;
    public static int IsForeign = 0;
    public static bool NoLanguageFrom = false;
    // サイト情報 pid~flag~url
    public static string[] siteArr;
    /// <summary>
    /// Starts equal to URL_SITE, but unlike URL_SITE it can be reassigned at run time.
    /// </summary>
    public static string ButtonsURL_SeltSite = URL_SITE;

    // 広告バナーの高さ (バナーは出さない)
    public static int GetAdHeight()
    {
        // Always 0, so any layout that subtracts this height keeps the full screen.
        return 0;
    }
}
