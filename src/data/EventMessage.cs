namespace data
{
	/// <summary>
	/// The text of an event window: type_ is the event screen kind (SubForm's event kinds: 0 normal,
	/// 2 new customer, 3 present, 4 removal request, 6 opening, 7 building level up, 14 item used...;
	/// kinds 2, 3, 7, 9, 10, 13, 14 read their ids from the event's args), name_ its title, text_ its
	/// message with &lt;0&gt; for the argument, chara_ the face shown (-1 none).
	/// </summary>
	public class EventMessage : BaseData
	{
		public int type_;
		public int chara_;
		public string text_ = string.Empty;

		public override void Load(StringArrayStream s)
		{
			id_ = s.ReadInt();
			type_ = s.ReadInt();
			name_ = s.ReadString();
			chara_ = s.ReadInt();
			text_ = s.ReadString();
		}
	}
}
