namespace data
{
	/// <summary>
	/// A mail. type_ 0 from a character (chara_, -1 none), 1 research report, 2 news (script_[0] = {15, news id}).
	/// category_ 0 plain, 1 reward, 2 research result, 3 present. script_ run when it is opened. Check(1): removed once read.
	/// popup_ is the line shown when it arrives.
	/// </summary>
	public class MailData : BaseData
	{
		public static readonly string[] MailStrs = { "お便り", "報告", "ニュース" };

		public int type_;
		public int category_;
		public int chara_;
		public int[][] script_;
		public string popup_ = string.Empty;
		public string text_ = string.Empty;

		public override void Load(StringArrayStream s)
		{
			id_ = s.ReadInt();
			name_ = s.ReadString();
			type_ = s.ReadInt();
			category_ = s.ReadInt();
			flag_ = s.ReadInt();
			chara_ = s.ReadInt();
			script_ = s.ReadIntss();
			popup_ = s.ReadString();
			text_ = s.ReadString();
		}
	}
}
