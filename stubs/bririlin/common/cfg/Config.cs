// Replacement for the maker's framework (bririlin.common.cfg): build settings; debug switches only with GAME_DEBUG=1, servers on this machine.
namespace bririlin.common.cfg {
    public class Config {
        static readonly bool GAME_DEBUG = System.Environment.GetEnvironmentVariable("GAME_DEBUG") == "1";

        public static readonly bool DEBUG = GAME_DEBUG;
        public static readonly bool DEBUG_CMD = GAME_DEBUG;
        public static readonly bool DEBUG_SLOW = GAME_DEBUG;
        public static readonly bool SHOW_DEBUG = GAME_DEBUG;
        public static readonly bool PRINT = GAME_DEBUG;

        public const bool PTW = false;
        public const bool TRIAL_VERSION = false;
        public const bool REGIST_ENABLE = false;
        public const bool MUTE_SE = false;

        /// 0 = 汎用, 2 = Android, 3 = iOS
        public static int APPLI_TYPE = 2;

        public const string URL_DATA = "http://127.0.0.1:8080/data/";
        public const string URL_REGIST = "http://127.0.0.1:8080/regist?app=station";
        public const string URL_REGIST_SCORE = "http://127.0.0.1:8080/score?app=station";
        public const string URL_RANKING = "http://127.0.0.1:8080/ranking?app=station";
    }
}
