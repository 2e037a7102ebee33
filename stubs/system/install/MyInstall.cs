// Stand-in for the maker's app-install promotion service: keeps when an install reward was last received (0 = never; none arrive here).
namespace system.install
{
    public class MyInstall
    {
        private static MyInstall instance_;

        public long lastReceivedTimeMillis_;

        public static MyInstall GetInstance()
        {
            if (instance_ == null) {
                instance_ = new MyInstall();
            }
            return instance_;
        }
    }
}
