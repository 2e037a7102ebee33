// Replacement for the maker's framework (bririlin.unity.form): a screen on the form stack: lifecycle hooks, soft labels and touch values.
using System.Collections.Generic;
using bririlin.unity.surface;
using bririlin.unity.ui;

namespace bririlin.unity.form
{
	public abstract class FormBase
	{
		private readonly int id_;
		private readonly string[] labels_ = new string[4];
		private readonly Dictionary<int, int> touchValues_ = new Dictionary<int, int>();
		// A main window covers the forms below it, so they are not drawn.
		internal bool mainWindow_;

		protected FormBase(int id)
		{
			id_ = id;
		}

		public int GetId()
		{
			return id_;
		}

		public virtual bool Init()
		{
			return true;
		}

		public virtual bool Update()
		{
			return true;
		}

		public virtual void Draw(Graphics g)
		{
		}

		// false keeps the form on the stack.
		public virtual bool Finish()
		{
			return true;
		}

		// Called when the form is on top again.
		public virtual bool Resume()
		{
			return true;
		}

		public bool Active()
		{
			return FormManagerBase.instance_ != null && FormManagerBase.instance_.GetTopForm() == this;
		}

		public bool CheckMainWindow()
		{
			return mainWindow_;
		}

		// The form's soft labels; they show while it is the top form.
		public virtual void SetSoftLabel(string left, string right, string third, string fourth)
		{
			labels_[0] = left;
			labels_[1] = right;
			labels_[2] = third;
			labels_[3] = fourth;
			if (Active()) {
				ShowSoftLabel();
			}
		}

		internal void ShowSoftLabel()
		{
			Canvas cv = Canvas.GetInstance();
			cv.SetSoftLabel(labels_[0], labels_[1], labels_[2], labels_[3]);
			cv.UpdateSoftLabel();
		}

		// false keeps the event from setting touch values.
		public virtual bool OnTouchEvent(TouchEvent e)
		{
			return true;
		}

		public virtual int GetTouchValue(int type, int index)
		{
			int v;
			return touchValues_.TryGetValue(type, out v) ? v : 0;
		}

		public virtual void SetTouchValue(int type, int value)
		{
			touchValues_[type] = value;
		}
	}
}
