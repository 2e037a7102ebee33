/*
 * Holds a debug flag for the game screen and the site-lookup address.
 */
namespace cfg
{
    public class MyConfig
    {
        // ゲーム画面のデバッグ表示
        public static bool DEBUG_GAME_FORM = false;
        // サイトURLの取得先 (この端末。外部サーバーはない)
        public const string URL_GETSELFSITE = "http://127.0.0.1:8080/getselfsite?";
    }
}
