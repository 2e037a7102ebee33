/*
 * Holds one event id, which is saved and restored as a single int.
 */
using java.io;
using bririlin.unity.util;

namespace game {
	/// <summary>次の ExecEvent() で実行するイベント.</summary>
	public class DelayEvent {
		public int id_;

		public void Serialize(OutputStream os) {
			StreamUtil.WriteInt(os, id_);
		}

		public void Deserialize(InputStream s) {
			id_ = StreamUtil.ReadInt(s);
		}
	}
}
