using java.io;
using bririlin.unity.util;

namespace data
{
	/// <summary>
	/// A map (town) the player can build a station on. Floor numbers: 0 is the ground floor (1F),
	/// -1 is B1; floor index f (as in a Map) is number bottomFloor_ + f, floors initBottomFloor_ to
	/// initTopFloor_ are open at a new game. chips_[f] holds widthNum_ x heightNum_ chip model ids of
	/// floor index f, row by row (yi * widthNum_ + xi); a model larger than 1x1 fills its whole
	/// footprint, tiled from the top-left of the rectangle it was placed with. platforms_ are
	/// {floor index, xi, yi, w, h, dir}, expandAreas_ {floor index, xi, yi, w, h}.
	/// In the table, the chips are rectangles {floor number, xi, yi, w, h, model id} painted in order,
	/// and platforms and areas name floor numbers; Load turns them into the arrays above.
	/// </summary>
	public class MapData : BaseData
	{
		public string stationName_ = string.Empty;
		public int imgId_;
		public int group_;
		public int population_;
		public int rankingDifficulty_;
		public int rankingBonusCar_;
		public bool rankingBonusGotten_;
		public int restartCostBilling_;
		public int restartCostCoin_;
		public int[] mapTexts_;
		public int widthNum_;
		public int heightNum_;
		public int bottomFloor_;
		public int topFloor_;
		public int initBottomFloor_;
		public int initTopFloor_;
		public int[][] chips_;
		public int[][] platforms_;
		public int[][] expandAreas_;
		public int carNumMax_;
		public int addAreaCostSkipCoinCost_;
		public int expandCostSkipCoinCost_;

		public override void Load(StringArrayStream s)
		{
			id_ = s.ReadInt();
			name_ = s.ReadString();
			stationName_ = s.ReadString();
			imgId_ = s.ReadInt();
			group_ = s.ReadInt();
			flag_ = s.ReadInt();
			state_ = s.ReadInt();
			population_ = s.ReadInt();
			rankingDifficulty_ = s.ReadInt();
			rankingBonusCar_ = s.ReadInt();
			restartCostBilling_ = s.ReadInt();
			restartCostCoin_ = s.ReadInt();
			mapTexts_ = s.ReadInts();
			widthNum_ = s.ReadInt();
			heightNum_ = s.ReadInt();
			bottomFloor_ = s.ReadInt();
			topFloor_ = s.ReadInt();
			initBottomFloor_ = s.ReadInt();
			initTopFloor_ = s.ReadInt();
			int n = topFloor_ - bottomFloor_ + 1;
			chips_ = new int[n][];
			for (int f = 0; f < n; f++) {
				chips_[f] = new int[widthNum_ * heightNum_];
			}
			foreach (int[] r in s.ReadIntss()) {
				for (int yi = r[2]; yi < r[2] + r[4]; yi++) {
					for (int xi = r[1]; xi < r[1] + r[3]; xi++) {
						chips_[r[0] - bottomFloor_][yi * widthNum_ + xi] = r[5];
					}
				}
			}
			platforms_ = ToFloorIndex(s.ReadIntss());
			expandAreas_ = ToFloorIndex(s.ReadIntss());
			carNumMax_ = s.ReadInt();
			addAreaCostSkipCoinCost_ = s.ReadInt();
			expandCostSkipCoinCost_ = s.ReadInt();
		}

		private int[][] ToFloorIndex(int[][] a)
		{
			foreach (int[] r in a) {
				r[0] -= bottomFloor_;
			}
			return a;
		}

		public bool IsOpen()
		{
			return state_ != 0;
		}

		public override void Serialize(OutputStream os)
		{
			base.Serialize(os);
			StreamUtil.WriteByte(os, rankingBonusGotten_ ? 1 : 0);
		}

		public override void Deserialize(InputStream s)
		{
			base.Deserialize(s);
			rankingBonusGotten_ = StreamUtil.ReadByte(s) != 0;
		}
	}
}
