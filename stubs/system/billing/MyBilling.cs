// Stand-in for the store's billing SDK: no store is reachable, so it knows no items and nothing is paid; only a test's own Purchase call adds a bought item.
using System.Collections.Generic;

namespace system.billing
{
    public class MyBilling
    {
        private static MyBilling instance_;

        private List<BillingItem> items_ = new List<BillingItem>();

        public static MyBilling GetInstance()
        {
            if (instance_ == null) {
                instance_ = new MyBilling();
            }
            return instance_;
        }

        // null when the store has not listed the item.
        public BillingItem GetItem(int id)
        {
            return items_.Find(item => item.id_ == id);
        }

        public BillingItem GetBillingItem(string name)
        {
            return items_.Find(item => item.name_ == name);
        }

        // For tests: records a purchase of the item, as a reachable store would after payment.
        public BillingItem Purchase(int id, string name, string price)
        {
            BillingItem item = new BillingItem(id, name, price, true);
            items_.Add(item);
            return item;
        }
    }
}
