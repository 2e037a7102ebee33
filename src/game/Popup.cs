/*
 * Describes a single notification entry; PopupSystem advances frame_ on every update and removes
 * the entry once IsEnd reports that LIFE frames have passed, which never happens for infinity_
 * entries.
 */
namespace game {
	/// <summary>ゲーム画面に積まれる通知. infinity_ のものは消されるまで残る.</summary>
	public class Popup {
		public enum Type {
			Assist,
			Mail,
			NewFindResearch,
			Info,
		}

		public const int LIFE = 180;

		public Type type_;
		public int icon_;
		public string text_;
		public bool infinity_;
		public string arg_;
		public object[] args_;
		public int frame_;

		public Popup(Type type, int icon, string text, bool infinity, string arg, object[] args) {
			type_ = type;
			icon_ = icon;
			text_ = text;
			infinity_ = infinity;
			arg_ = arg;
			args_ = args;
		}

		public bool IsEnd() {
			return !infinity_ && frame_ >= LIFE;
		}
	}
}
