using java.io;
using bririlin.unity.util;

namespace data
{
	/// <summary>
	/// A kind of train car. type_ 0 commuter, 1 express, 2 metro, up to 7 (the catalogue's 8 pages). FLAG_DUMMY (Check(1)): the
	/// placeholder entry IdDummy that lists no real car; Check(4): a lead car that carries no passengers.
	/// customerAffinity_[generation][gender] are the customers it draws.
	/// </summary>
	public class CarModel : BaseData
	{
		public static readonly string[] TYPE_NAMES = { "通勤型", "特急型", "地下鉄型", "新幹線型", "路面電車型", "寝台型", "観光型", "リニア型" };
		public const int FLAG_DUMMY = 1;
		public static int IdDummy = -1;

		public int type_;
		public int level_;
		public int seb_;
		public int iconU_;
		public int iconV_;
		public int speed_;
		public int capacity_;
		public int price_;
		public int[][] customerAffinity_;
		public int stock_;

		public override void Load(StringArrayStream s)
		{
			id_ = s.ReadInt();
			name_ = s.ReadString();
			type_ = s.ReadInt();
			flag_ = s.ReadInt();
			state_ = s.ReadInt();
			level_ = s.ReadInt();
			seb_ = s.ReadInt();
			iconU_ = s.ReadInt();
			iconV_ = s.ReadInt();
			speed_ = s.ReadInt();
			capacity_ = s.ReadInt();
			price_ = s.ReadInt();
			customerAffinity_ = s.ReadIntss();
			stock_ = s.ReadInt();
			if (Check(FLAG_DUMMY)) {
				IdDummy = id_;
			}
		}

		/// <summary>groundUnderAffinity != 0 (car unsuited to the platform's floor) costs a fifth of the speed.</summary>
		public int GetSpeed(int groundUnderAffinity)
		{
			return groundUnderAffinity == 0 ? speed_ : speed_ * 4 / 5;
		}

		public int GetCapacity(bool full, int groundUnderAffinity)
		{
			int c = full ? capacity_ : capacity_ / 2;
			return groundUnderAffinity == 0 ? c : c * 4 / 5;
		}

		public int[][] GetCustomerAffinity(int groundUnderAffinity)
		{
			int[][] r = new int[customerAffinity_.Length][];
			for (int i = 0; i < r.Length; i++) {
				r[i] = (int[])customerAffinity_[i].Clone();
				if (groundUnderAffinity != 0) {
					for (int j = 0; j < r[i].Length; j++) {
						r[i][j] /= 2;
					}
				}
			}
			return r;
		}

		public int GetPrice()
		{
			return main.AppData.GetInstance().GetSalePrice(price_, 2);
		}

		public int GetStock()
		{
			return stock_;
		}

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
	}
}
