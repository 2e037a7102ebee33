/*
 * Shows a magenta full-screen placeholder with a centered black message while active, and after a
 * fixed number of update calls asks the form manager to switch to the boot form held by the app
 * data.
 */
namespace form
{
    using java;
    using bririlin.unity.ui;

    public class DummyForm : MyFormBase
    {
        private int frame_;

        public DummyForm()
            : base((int)FormManager.Form.DUMMY)
        {
        }

        public override bool Init()
        {
            base.Init();
            return true;
        }

        public override bool Update()
        {
            base.Update();
            // frame_ is post-incremented, so the comparison sees 0, 1, … and first exceeds 60 on
            // the 62nd update; the switch is then requested again on every later update while this
            // form keeps updating.
            if(frame_++ > 60) {
                formMan_.ChangeCurrentForm(main.AppData.GetInstance().frmBoot_, false);
            }
            return true;
        }

        public override void Draw(Graphics g)
        {
            base.Draw(g);
            if(!Active())
                return;
            g.SetColor(255, 0, 255);
            g.FillRect(0.0F, 0.0F, view_.GetGameWidth(), view_.GetGameHeight());
            g.SetColor(0, 0, 0);
            g.DrawString("テスト中です", view_.GetGameWidth() / 2, view_.GetGameHeight() / 2, 0x22);
        }

        public override bool Resume()
        {
            base.Resume();
            return true;
        }

        public override bool Finish()
        {
            base.Finish();
            return true;
        }
    }
}
