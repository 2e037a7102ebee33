using java.io;
using bririlin.unity.util;

namespace data
{
	/// <summary>
	/// An item. type_ is its effect (0 money, 1 stock recovery, 2 ... 7 customer event, 12, 16 ...),
	/// category_ 0 shop item, 1 coin pack (num_ coins), 2 equipment (param*_ raise a building);
	/// shopType_ 0 sold in the item shop, 1 in the coin shop; dayOfWeek_ 0 every day, else that day only.
	/// currency_ is the cost type of the price (0 money, 1 lamp points, 2 coins). Check(4): usable several at once.
	/// </summary>
	public class ItemData : BaseData
	{
		public string explain_ = string.Empty;
		public int type_;
		public int category_;
		public int shopType_;
		public int currency_;
		public int price_;
		public int num_;
		public int value_;
		public int icon_;
		public int dayOfWeek_;
		public int exp_;
		public int attribute_;
		public int paramQualityRate_;
		public int paramStock_;
		public int paramChargeRate_;
		public int paramRentRate_;
		public int stock_;

		public override void Load(StringArrayStream s)
		{
			id_ = s.ReadInt();
			name_ = s.ReadString();
			type_ = s.ReadInt();
			category_ = s.ReadInt();
			shopType_ = s.ReadInt();
			flag_ = s.ReadInt();
			state_ = s.ReadInt();
			currency_ = s.ReadInt();
			price_ = s.ReadInt();
			num_ = s.ReadInt();
			value_ = s.ReadInt();
			icon_ = s.ReadInt();
			dayOfWeek_ = s.ReadInt();
			exp_ = s.ReadInt();
			attribute_ = s.ReadInt();
			paramQualityRate_ = s.ReadInt();
			paramStock_ = s.ReadInt();
			paramChargeRate_ = s.ReadInt();
			paramRentRate_ = s.ReadInt();
			stock_ = s.ReadInt();
			explain_ = s.ReadString();
		}

		public int GetPrice()
		{
			return shopType_ == 0 ? main.AppData.GetInstance().GetSalePrice(price_, 1) : price_;
		}

		public int GetStock()
		{
			return stock_;
		}

		/// <summary>Adds to the stock; an item got for the first time becomes found.</summary>
		public void AddStock(int num)
		{
			stock_ += num;
			if (state_ == 0) {
				ChangeState(1);
			}
		}

		public void SubStock(int num)
		{
			stock_ = System.Math.Max(0, stock_ - num);
		}

		public override void Serialize(OutputStream os)
		{
			base.Serialize(os);
			StreamUtil.WriteInt(os, stock_);
		}

		public override void Deserialize(InputStream s)
		{
			base.Deserialize(s);
			stock_ = StreamUtil.ReadInt(s);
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
