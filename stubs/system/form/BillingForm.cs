// Stand-in for the store's purchase screen: no store is reachable, so it closes at once, purchased only when a test bought its item (MyBilling.Purchase).
using form;
using system.billing;

namespace system.form
{
    public class BillingForm : MyFormBase
    {
        private const int FORM_ID = 7;

        public int type_;
        public BillingItem item_;
        public bool purchased_;

        public BillingForm(int type) : base(FORM_ID)
        {
            type_ = type;
        }

        public override bool Update()
        {
            base.Update();
            purchased_ = item_ != null && item_.CheckProvision();
            return Pop(purchased_ ? 1 : 0);
        }
    }
}
