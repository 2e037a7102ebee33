// Replacement for the maker's framework (bririlin.unity.ui): a native dialog; the host prints its text and answers with its first button.
using System;

namespace bririlin.unity.ui
{
	public class Dialog
	{
		public const int DIALOG_INFO = 0;
		public const int DIALOG_WARNING = 1;
		public const int DIALOG_ERROR = 2;
		public const int DIALOG_YESNO = 3;
		public const int DIALOG_YESNOCANCEL = 4;
		public const int BUTTON_OK = 1;
		public const int BUTTON_YES = 4;

		private readonly int type_;
		private readonly string title_;
		private string text_ = "";

		public Dialog(int type, string title)
		{
			type_ = type;
			title_ = title;
		}

		public void SetText(string text)
		{
			text_ = text ?? "";
		}

		public int Show()
		{
			Console.WriteLine("dialog " + title_ + ": " + text_.Replace("\n", "\\n"));
			return type_ >= DIALOG_YESNO ? BUTTON_YES : BUTTON_OK;
		}
	}
}
