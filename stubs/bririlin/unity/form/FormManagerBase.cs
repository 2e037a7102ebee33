// Replacement for the maker's framework (bririlin.unity.form): the form stack all navigation rests on, and the frame: update the top form, draw the forms the stack shows.
using java.util;
using bririlin.unity.graphics;
using bririlin.unity.surface;
using bririlin.unity.ui;

namespace bririlin.unity.form
{
	public abstract class FormManagerBase
	{
		internal static FormManagerBase instance_;

		protected Vector<FormBase> formStack_ = new Vector<FormBase>();
		// The form last seen on top; null makes the next frame treat the top as new.
		protected FormBase currentForm_;
		protected bool drawall_;
		private bool pause_;
		// Pushes wait for the next frame, in order: a form starts (Init) when it goes on the stack.
		private Vector<System.Action> pending_ = new Vector<System.Action>();

		protected FormManagerBase()
		{
			instance_ = this;
		}

		public FormBase GetTopForm()
		{
			int n = formStack_.Size();
			return n == 0 ? null : formStack_.ElementAt(n - 1);
		}

		public int GetFormsNum()
		{
			return formStack_.Size();
		}

		public bool IsPause()
		{
			return pause_;
		}

		public void SetPause(bool pause)
		{
			pause_ = pause;
		}

		// A form is on the stack once; pushing it again moves it.
		private void Detach(FormBase form)
		{
			for (int i = formStack_.Size() - 1; i >= 0; i--) {
				if (formStack_.ElementAt(i) == form) {
					formStack_.RemoveElementAt(i);
				}
			}
		}

		private void Start(FormBase form, bool main)
		{
			form.mainWindow_ = main || formStack_.Size() == 1;
			if (GetTopForm() == form) {
				currentForm_ = form;
				form.ShowSoftLabel();
			}
			form.Init();
		}

		public bool Push(FormBase form)
		{
			pending_.Add(delegate {
				Detach(form);
				formStack_.Add(form);
				Start(form, false);
			});
			return true;
		}

		// Puts form just under (or over) cur; a form put under becomes a main window.
		public bool Push(FormBase cur, FormBase form, bool under)
		{
			pending_.Add(delegate { PushAt(cur, form, under); });
			return true;
		}

		private void PushAt(FormBase cur, FormBase form, bool under)
		{
			Detach(form);
			Vector<FormBase> above = new Vector<FormBase>();
			while (formStack_.Size() > 0 && GetTopForm() != cur) {
				above.Add(GetTopForm());
				formStack_.RemoveElementAt(formStack_.Size() - 1);
			}
			if (formStack_.Size() > 0 && under) {
				formStack_.RemoveElementAt(formStack_.Size() - 1);
				formStack_.Add(form);
				formStack_.Add(cur);
			} else {
				formStack_.Add(form);
			}
			for (int i = above.Size() - 1; i >= 0; i--) {
				formStack_.Add(above.ElementAt(i));
			}
			Start(form, under);
		}

		public bool Pop()
		{
			FormBase top = GetTopForm();
			if (top == null || !top.Finish()) {
				return false;
			}
			formStack_.RemoveElementAt(formStack_.Size() - 1);
			Resumed();
			return true;
		}

		// Replaces every form of the stack (finishing them when finish) with form, a main window.
		public bool ChangeCurrentForm(FormBase form, bool finish = true)
		{
			pending_.Add(delegate { ChangeTo(form, finish); });
			return true;
		}

		private void ChangeTo(FormBase form, bool finish)
		{
			while (formStack_.Size() > 0) {
				FormBase top = GetTopForm();
				formStack_.RemoveElementAt(formStack_.Size() - 1);
				if (finish && top != form) {
					top.Finish();
				}
			}
			formStack_.Add(form);
			Start(form, true);
		}

		// Finishes every form; with none left the program ends.
		public bool RemoveAllForms()
		{
			pending_.RemoveAllElements();
			while (formStack_.Size() > 0) {
				FormBase f = GetTopForm();
				formStack_.RemoveElementAt(formStack_.Size() - 1);
				f.Finish();
			}
			currentForm_ = null;
			return true;
		}

		private void Resumed()
		{
			FormBase top = GetTopForm();
			currentForm_ = top;
			if (top != null) {
				top.ShowSoftLabel();
				top.Resume();
			}
		}

		// The application came back: the top form resumes.
		public virtual void Resume()
		{
			Resumed();
		}

		protected virtual void PreUpdate()
		{
		}

		protected virtual void Updated()
		{
		}

		protected virtual void PreDraw()
		{
		}

		protected virtual void Drawn()
		{
		}

		// Asks whether to quit; yes removes every form.
		protected virtual bool DoTerminationDialog()
		{
			Dialog d = new Dialog(Dialog.DIALOG_YESNO, "終了");
			d.SetText("ゲームを終了しますか？");
			if (d.Show() == Dialog.BUTTON_YES) {
				RemoveAllForms();
				return true;
			}
			return false;
		}

		// One frame's logic: the top form updates unless paused.
		public void Update()
		{
			while (pending_.Size() > 0) {
				System.Action push = pending_.ElementAt(0);
				pending_.RemoveElementAt(0);
				push();
			}
			if (GetFormsNum() == 0) {
				return;
			}
			PreUpdate();
			FormBase top = GetTopForm();
			if (top != currentForm_) {
				currentForm_ = top;
				top.ShowSoftLabel();
			}
			if (!pause_) {
				top.Update();
			}
			Updated();
		}

		// One frame's drawing on the canvas: offscreens, then the surfaces (the game surface
		// shows the forms), or the forms alone while there is no surface manager.
		public void Draw()
		{
			Graphics g = Canvas.GetInstance().GetGraphics();
			g.Reset();
			PreDraw();
			Offscreen.RenderAll();
			SurfaceManagerBase sm = Canvas.GetInstance().GetSurfaceManager();
			if (sm != null) {
				sm.Draw(g, this);
			} else {
				DrawForms(g);
			}
			Drawn();
		}

		// From the highest main window (or the bottom with drawall_) up to the top; of the areas
		// they register on surface, only the top form's take touches.
		internal void DrawForms(Graphics g, SurfaceBase surface = null)
		{
			int from = 0;
			if (!drawall_) {
				for (int i = formStack_.Size() - 1; i >= 0; i--) {
					if (formStack_.ElementAt(i).CheckMainWindow()) {
						from = i;
						break;
					}
				}
			}
			FormBase[] shown = new FormBase[formStack_.Size() - from];
			for (int i = 0; i < shown.Length; i++) {
				shown[i] = formStack_.ElementAt(from + i);
			}
			foreach (FormBase f in shown) {
				if (surface != null && f == shown[shown.Length - 1]) {
					surface.BeginTouchFrame();
				}
				f.Draw(g);
			}
		}
	}
}
