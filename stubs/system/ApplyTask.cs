// Stand-in for the maker's online service: applies a gift the service handed over (none arrive, as no server is reachable).
namespace system
{
    public class ApplyTask
    {
        private object gift_;

        public ApplyTask(object gift)
        {
            gift_ = gift;
        }

        // true when there is a gift to apply.
        public bool Enable()
        {
            return gift_ != null;
        }
    }
}
