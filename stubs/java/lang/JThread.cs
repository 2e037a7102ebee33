// Replacement for the maker's framework (java.lang): a thread over System.Threading.Thread, built from a JRunnable or a delegate.
namespace java.lang {
    public class JThread {
        System.Threading.Thread thread_;

        public JThread(JRunnable runnable) : this(runnable.Run) {
        }

        public JThread(System.Action run) {
            thread_ = new System.Threading.Thread(() => run());
            thread_.IsBackground = true;
        }

        public void Start() {
            thread_.Start();
        }

        public static void Sleep(long millis) {
            System.Threading.Thread.Sleep((int)millis);
        }

        public static void Yield() {
            System.Threading.Thread.Yield();
        }
    }
}
