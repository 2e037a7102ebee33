/*
 * Defines a daily mission record whose target and reward come from a string table. The only value
 * it adds to the share stream is its clear count.
 */
using java.io;
using bririlin.unity.util;

namespace data
{
	/// <summary>A daily mission: reach target_ of type_ for reward_ of rewardType_ (index of REWARD_TEXTS). clearNum_ counts clears.</summary>
	public class MissionData : BaseData
	{
		/// <summary>
		/// Indexed by rewardType_; &lt;0&gt; is replaced by reward_.
		/// </summary>
		public static readonly string[] REWARD_TEXTS = { "<pic=money><0>万", "<pic=lamp><0>", "<pic=coin><0>枚" };

		public int type_;
		public int target_;
		public int rewardType_;
		public int reward_;
		public string text_ = string.Empty;
		public int clearNum_;

		public override void Load(StringArrayStream s)
		{
			id_ = s.ReadInt();
			name_ = s.ReadString();
			type_ = s.ReadInt();
			target_ = s.ReadInt();
			rewardType_ = s.ReadInt();
			reward_ = s.ReadInt();
			text_ = s.ReadString();
		}

		public override void SerializeShare(OutputStream os)
		{
			base.SerializeShare(os);
			// clearNum_ is the only mission field in the share stream; every other field is
			// reloaded from the table.
			StreamUtil.WriteInt(os, clearNum_);
		}

		public override void DeserializeShare(InputStream s)
		{
			base.DeserializeShare(s);
			clearNum_ = StreamUtil.ReadInt(s);
		}
	}
}
