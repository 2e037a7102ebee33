using java.io;
using bririlin.unity.util;

namespace data
{
	/// <summary>
	/// An event the game fires by number (AppData.ExecEvent(id_)): script_ are the commands it runs
	/// ({Script.Type, values...}; {0, EventMessage id} shows a message). execNum_ counts the times it ran.
	/// </summary>
	public class EventData : BaseData
	{
		/// <summary>EventMessage ids of the "got it" events by kind: 0 money, 1 coins, 2 lamps, 3 car, 4 chip, 5 item.</summary>
		public static readonly int[] GET_EVENT_MESSAGES = { 10, 12, 11, 13, 2, 22 };

		public int[][] script_;
		public int execNum_;

		public override void Load(StringArrayStream s)
		{
			id_ = s.ReadInt();
			name_ = s.ReadString();
			flag_ = s.ReadInt();
			script_ = s.ReadIntss();
		}

		public override void Serialize(OutputStream os)
		{
			base.Serialize(os);
			StreamUtil.WriteInt(os, execNum_);
		}

		public override void Deserialize(InputStream s)
		{
			base.Deserialize(s);
			execNum_ = StreamUtil.ReadInt(s);
		}

		public override void SerializeShare(OutputStream os)
		{
			Serialize(os);
		}

		public override void DeserializeShare(InputStream s)
		{
			Deserialize(s);
		}
	}
}
