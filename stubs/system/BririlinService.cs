// Stand-in for the maker's online service (BririlinService): keeps the system and game state it is given; no server is reachable.
namespace system
{
    public class BririlinService
    {
        private static BririlinService instance_;

        private bool init_;
        private byte[] state_ = new byte[0];
        private byte[] game_ = new byte[0];

        public static BririlinService GetInstance()
        {
            if (instance_ == null) {
                instance_ = new BririlinService();
            }
            return instance_;
        }

        // state: what Write() gave at the last system save (null the first time).
        public void Init(int version, string testHost, string mainHost, byte[] state, int mode, bool production)
        {
            state_ = state ?? new byte[0];
            init_ = true;
        }

        public bool IsInit()
        {
            return init_;
        }

        public byte[] Write()
        {
            return state_;
        }

        public void NewGame(bool share)
        {
            game_ = new byte[0];
        }

        public void LoadGame(byte[] data)
        {
            game_ = data ?? new byte[0];
        }

        public byte[] WriteGame()
        {
            return game_;
        }

        // Saves the game and system data after gifts were applied.
        public void SaveAll()
        {
            main.AppData.GetInstance().SaveGame();
        }
    }
}
