using java.io;
using bririlin.unity.util;

namespace data
{
	/// <summary>
	/// A row of a data table. state_ 0 is not yet found, 1 found (or unlocked); new_ marks a
	/// found entry the player has not looked at, deleteNew_ asks to clear that mark.
	/// Serialize keeps the row's changing state in the slot save, SerializeShare the part
	/// carried to the other maps.
	/// </summary>
	public abstract class BaseData
	{
		public int id_;
		public string name_ = string.Empty;
		public int state_;
		public int flag_;
		public bool new_;
		public bool deleteNew_;

		public abstract void Load(StringArrayStream s);

		public bool Check(int bit)
		{
			return (flag_ & bit) != 0;
		}

		public virtual void ChangeState(int state)
		{
			if (state_ == 0 && state != 0) {
				new_ = true;
			}
			state_ = state;
		}

		public virtual void Serialize(OutputStream os)
		{
			StreamUtil.WriteInt(os, state_);
			StreamUtil.WriteByte(os, new_ ? 1 : 0);
		}

		public virtual void Deserialize(InputStream s)
		{
			state_ = StreamUtil.ReadInt(s);
			new_ = StreamUtil.ReadByte(s) != 0;
			deleteNew_ = false;
		}

		public virtual void SerializeShare(OutputStream os)
		{
			StreamUtil.WriteInt(os, state_);
		}

		public virtual void DeserializeShare(InputStream s)
		{
			int state = StreamUtil.ReadInt(s);
			if (state > state_) {
				state_ = state;
			}
		}

		/// <summary>Called after Deserialize of the slot save, to fix values that depend on others.</summary>
		public virtual void Deserialized()
		{
			deleteNew_ = false;
		}
	}
}
