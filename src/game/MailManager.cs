/*
 * Keeps one static mailbox, newest first and capped at MAX entries, and adds, counts, runs and
 * removes its mails. Saving splits the box by IsShared: SerializeShare and DeserializeShare handle
 * the shared mails and Serialize and Deserialize the rest. Each Read drops only its own kind
 * before appending, so the two halves can be loaded in either order.
 */
using java.io;
using java.util;
using bririlin.unity.util;
using data;
using form;
using main;

namespace game {
	/// <summary>
	/// メール箱. 新しいメールが先頭. プレゼント (category 3) は全マップ共通の箱 (SerializeShare)、他はマップごと (Serialize).
	/// </summary>
	public class MailManager {

		public const int MAX = 100;

		static Vector<Mail> mails_ = new Vector<Mail>();

		public static Mail AddMail(int mailId, int charaId, int researchId, string args) {
			Mail mail = new Mail(mailId, charaId, researchId, args);
			mails_.Insert(0, mail);
			// Oldest mails fall off the end; adding a 101st mail drops the last one.
			while (mails_.Size() > MAX) {
				mails_.RemoveElementAt(mails_.Size() - 1);
			}
			// The label index is type_ modulo the number of MailStrs, so any type picks a string;
			// with 4 strings, type 6 uses index 2.
			PopupSystem.GetInstance().CreatePopup(Popup.Type.Mail, charaId, MyFormBase.LT("<0>が届きました", MailData.MailStrs[mail.mailData_.type_ % MailData.MailStrs.Length]), false, string.Empty, mail);
			return mail;
		}

		/// <summary>新しいゲーム: 箱を空にする.</summary>
		public static void Clear() {
			mails_.RemoveAllElements();
		}

		public static int GetAllMailsNum() {
			return mails_.Size();
		}

		public static Mail GetMail(int index) {
			return index >= 0 && index < mails_.Size() ? mails_.ElementAt(index) : null;
		}

		public static int GetMailsNumTypeOf(int type) {
			int n = 0;
			foreach (Mail m in mails_) {
				if (m.mailData_.type_ == type) {
					n++;
				}
			}
			return n;
		}

		public static void RemoveMail(Mail mail) {
			mails_.Remove(mail);
		}

		public static void RemoveMailCategoryOf(int category) {
			// Walks backward so that removing an element does not shift an unvisited one past the
			// index.
			for (int i = mails_.Size() - 1; i >= 0; i--) {
				if (mails_.ElementAt(i).mailData_.category_ == category) {
					mails_.RemoveElementAt(i);
				}
			}
		}

		/// <summary>
		/// メールのスクリプトを実行する. openNews のときニュースはこのメールを持ったニュース画面で開く;
		/// そうでなければ (ニュース画面から) ニュース以外を実行する.
		/// </summary>
		public static void ExecScript(Mail mail, bool openNews) {
			if (mail == null || mail.mailData_.script_ == null) {
				return;
			}
			AppData apdat = AppData.GetInstance();
			mail.read_ = true;
			foreach (int[] cmd in mail.mailData_.script_) {
				// A News command needs its news id in cmd[1]; it never reaches ExecuteScript and
				// is only opened when openNews is set.
				if (cmd.Length > 1 && cmd[0] == (int)Script.Type.News) {
					if (openNews) {
						apdat.Push(SubForm.MakeNews(cmd[1], mail.args_, mail));
					}
					continue;
				}
				apdat.ExecuteScript(cmd, mail.args_, mail.charaDataId_);
			}
		}

		static void Write(OutputStream os, bool shared) {
			// Counts first because Read takes the count before the records.
			int n = 0;
			foreach (Mail m in mails_) {
				if (m.IsShared() == shared) {
					n++;
				}
			}
			StreamUtil.WriteInt(os, n);
			foreach (Mail m in mails_) {
				if (m.IsShared() == shared) {
					m.Serialize(os);
				}
			}
		}

		static void Read(InputStream s, bool shared) {
			for (int i = mails_.Size() - 1; i >= 0; i--) {
				if (mails_.ElementAt(i).IsShared() == shared) {
					mails_.RemoveElementAt(i);
				}
			}
			// An empty stream leaves this kind of mail cleared.
			if (s.Available() <= 0) {
				return;
			}
			int n = StreamUtil.ReadInt(s);
			for (int i = 0; i < n; i++) {
				Mail m = new Mail();
				m.Deserialize(s);
				mails_.Add(m);
			}
		}

		public static void Serialize(OutputStream os) {
			Write(os, false);
		}

		public static void Deserialize(InputStream s) {
			Read(s, false);
		}

		public static void SerializeShare(OutputStream os) {
			Write(os, true);
		}

		public static void DeserializeShare(InputStream s) {
			Read(s, true);
		}
	}
}
