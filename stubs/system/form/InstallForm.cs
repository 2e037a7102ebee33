// Stand-in for the maker's app-install promotion screen: no other apps can be installed here, so it closes at once.
using form;

namespace system.form
{
    public class InstallForm : MyFormBase
    {
        private const int FORM_ID = 8;

        public int type_;

        public InstallForm(int type) : base(FORM_ID)
        {
            type_ = type;
        }

        public override bool Update()
        {
            base.Update();
            return Pop();
        }
    }
}
