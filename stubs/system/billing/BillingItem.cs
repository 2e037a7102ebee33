// Stand-in for the store's billing SDK: an item the store listed, with its price and whether it is bought.
namespace system.billing
{
    public class BillingItem
    {
        public int id_;
        public string name_;
        private string price_;
        private bool provision_;

        public BillingItem(int id, string name, string price, bool provision)
        {
            id_ = id;
            name_ = name;
            price_ = price;
            provision_ = provision;
        }

        public string GetPrice()
        {
            return price_;
        }

        // true when the item is bought.
        public bool CheckProvision()
        {
            return provision_;
        }
    }
}
