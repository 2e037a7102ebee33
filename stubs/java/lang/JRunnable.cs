// Replacement for the maker's framework (java.lang): the task interface a JThread runs.
namespace java.lang {
    public interface JRunnable {
        void Run();
    }
}
