// Stand-in for the Lobi social SDK (chat and rankings): the player is never signed in, so its screen only says so and closes.
using bririlin.unity.ui;

namespace lobi
{
    public class MyLobi
    {
        public const int CHAT_NUMBER_GENERAL = 0;
        public const int RANKING_NUMBER_PLAY_POINT = 0;

        private static MyLobi instance_;

        public static MyLobi GetInstance()
        {
            if (instance_ == null) {
                instance_ = new MyLobi();
            }
            return instance_;
        }

        // type 0 chat, 1 ranking: the SDK shows them only to a signed-in player.
        public void Open(int type, int number)
        {
            Dialog d = new Dialog(Dialog.DIALOG_INFO, "Lobi");
            d.SetText((type == 0 ? "チャット" : "ランキング") + ": ログインしていません");
            d.Show();
        }
    }
}
