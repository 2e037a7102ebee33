/*
 * Holds one mailbox entry: the mail data found by id, the sender and research looked up by index,
 * an argument string, two flags and the 0-based year and month it arrived. The constructor and
 * Deserialize both fill the lookups through Set, so a saved entry refers to data only by id or
 * index.
 */
using java.io;
using bririlin.unity.util;
using data;
using main;

namespace game {
	/// <summary>メール箱の一通. year_, month_ は届いた年 (0 始まり) と月 (0 始まり).</summary>
	public class Mail {
		public MailData mailData_;
		public Character charaData_;
		/// <summary>
		/// Kept apart from charaData_ so that an unknown sender id, which Set swaps for character
		/// 0, is still written back unchanged by Serialize.
		/// </summary>
		public int charaDataId_ = -1;
		public ResearchData researchData_;
		public string args_ = string.Empty;
		public bool read_;
		public bool itemReceived_;
		public int year_;
		public int month_;

		public Mail() {
		}

		public Mail(int mailId, int charaId, int researchId, string args) {
			Set(mailId, charaId, researchId);
			args_ = args ?? string.Empty;
			AppData apdat = AppData.GetInstance();
			// Subtracts one to give the 0-based year_; GetYear 1 gives 0, and anything below 1 is
			// clamped to 0.
			year_ = System.Math.Max(apdat.GetYear() - 1, 0);
			month_ = apdat.save_ != null ? apdat.save_.ints[10] : 0;
		}

		void Set(int mailId, int charaId, int researchId) {
			AppData apdat = AppData.GetInstance();
			mailData_ = System.Array.Find(apdat.mailData_, m => m.id_ == mailId);
			charaDataId_ = charaId;
			// 表にない送り主 (デバッグの 117 など) はシステムの送り主 0
			charaData_ = apdat.characters_[charaId >= 0 && charaId < apdat.characters_.Length ? charaId : 0];
			researchData_ = researchId >= 0 && researchId < apdat.researchData_.Length ? apdat.researchData_[researchId] : null;
		}

		/// <summary>全マップ共通の箱に入るメール (プレゼント).</summary>
		public bool IsShared() {
			return mailData_.category_ == 3;
		}

		public void Serialize(OutputStream os) {
			StreamUtil.WriteInt(os, mailData_.id_);
			StreamUtil.WriteInt(os, charaDataId_);
			StreamUtil.WriteInt(os, researchData_ == null ? -1 : researchData_.id_);
			StreamUtil.WriteString(os, args_);
			// read_ is bit 1 and itemReceived_ bit 2 of one int; both set gives 3, which
			// Deserialize splits again.
			StreamUtil.WriteInt(os, (read_ ? 1 : 0) | (itemReceived_ ? 2 : 0));
			StreamUtil.WriteInt(os, year_);
			StreamUtil.WriteInt(os, month_);
		}

		public void Deserialize(InputStream s) {
			int mailId = StreamUtil.ReadInt(s);
			int charaId = StreamUtil.ReadInt(s);
			Set(mailId, charaId, StreamUtil.ReadInt(s));
			args_ = StreamUtil.ReadString(s);
			int flag = StreamUtil.ReadInt(s);
			read_ = (flag & 1) != 0;
			itemReceived_ = (flag & 2) != 0;
			year_ = StreamUtil.ReadInt(s);
			month_ = StreamUtil.ReadInt(s);
		}
	}
}
