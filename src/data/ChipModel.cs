/*
 * Describes one kind of map chip, loaded from a string table, together with its per-save state:
 * level, uses left before the next level and build stock. Parameters come from a base array plus a
 * per-level increase; both arrays are forced to six entries, one for each PARAM_NAMES column.
 * Build stock is clamped to buildStockMax_, and a negative maximum means the stock is unlimited.
 * The full save keeps level, uses and stock, while the share stream keeps only the level, and
 * reading shared data can raise the level but never lower it.
 */
using java.io;
using bririlin.unity.util;

namespace data
{
	/// <summary>
	/// A kind of map chip (floor, platform, stairs, shop...). type_: 0 empty, 1 outside, 2 platform,
	/// 5 shop or facility, 6 stairs, 7 floor (passage), 8 elevator, 9 track, 10 wall, 11 unexplored,
	/// 14 ticket gate. params_ are indexed like PARAM_NAMES. buildWait_ is the construction time, capacity_ the visitors
	/// it holds at once (models flagged 16 and 0x20000).
	/// </summary>
	public class ChipModel : BaseData
	{
		public static readonly string[] CATEGORY_STR = { "通路", "設備", "店舗", "施設" };
		public static readonly string[] PARAM_NAMES = { "品質", "在庫", "料金", "集客", "満足度", "賃料" };
		public static readonly string[] PARAM_PREFIXES = { "", "", "", "", "", "<pic=money>" };
		public static readonly string[] PARAM_FORMATS = { "<0>", "<0>", "<0>円", "<0>人", "<0>", "<0>万" };
		public static readonly string[] PARAM_RATE_FORMATS = { "<0>%", "<0>", "<0>%", "<0>%", "<0>%", "<0>%" };
		public static readonly string[] PARAM_UNITS = { "", "個", "円", "人", "", "万" };

		public string explain_ = string.Empty;
		public int type_;
		public int category_;
		public int attribute_;
		public int seb_;
		public int sebLight_;
		public int sizeWidth_;
		public int sizeHeight_;
		public int height_;
		public int cost_;
		public int goodLocation_;
		public int traderType_;
		public int rewardType_;
		public int rewardMax_;
		public int price_;
		public int level_ = 1;
		public int levelMax_;
		public int levelTermChara_;
		public int levelUpUseCount_;
		public int remainingUseCountToLevelUp_;
		public int[] params_;
		public int[] paramUps_;
		public int[] aroundParams_;
		public int equipmentMax_;
		public int buildStockMax_;
		public int addNumLevelInterval_;
		public int buildStock_;
		public int buildWait_;
		public int capacity_;

		public override void Load(StringArrayStream s)
		{
			id_ = s.ReadInt();
			name_ = s.ReadString();
			type_ = s.ReadInt();
			category_ = s.ReadInt();
			attribute_ = s.ReadInt();
			flag_ = s.ReadInt();
			seb_ = s.ReadInt();
			sebLight_ = s.ReadInt();
			sizeWidth_ = s.ReadInt();
			sizeHeight_ = s.ReadInt();
			height_ = s.ReadInt();
			cost_ = s.ReadInt();
			goodLocation_ = s.ReadInt();
			traderType_ = s.ReadInt();
			rewardType_ = s.ReadInt();
			rewardMax_ = s.ReadInt();
			price_ = s.ReadInt();
			levelMax_ = s.ReadInt();
			levelTermChara_ = s.ReadInt();
			levelUpUseCount_ = s.ReadInt();
			// Fill makes sure indexing 0 to 5 in GetParam works even when the table row gives
			// fewer values.
			params_ = Fill(s.ReadInts());
			paramUps_ = Fill(s.ReadInts());
			aroundParams_ = Fill(s.ReadInts());
			equipmentMax_ = s.ReadInt();
			buildStockMax_ = s.ReadInt();
			addNumLevelInterval_ = s.ReadInt();
			state_ = s.ReadInt();
			buildStock_ = s.ReadInt();
			buildWait_ = s.ReadInt();
			capacity_ = s.ReadInt();
			explain_ = s.ReadString();
			// The countdown starts full on load; Deserialize then overwrites it with the saved
			// value.
			remainingUseCountToLevelUp_ = levelUpUseCount_;
		}

		private static int[] Fill(int[] a)
		{
			// Pads with zeros or cuts to six: a row {4, 2} becomes {4, 2, 0, 0, 0, 0}.
			int[] r = new int[6];
			System.Array.Copy(a, r, System.Math.Min(a.Length, 6));
			return r;
		}

		public int GetPrice()
		{
			// The list price goes through AppData's sale-price rule, so the result can differ from
			// price_.
			return main.AppData.GetInstance().GetSalePrice(price_, 0);
		}

		public int GetParam(int i)
		{
			return GetParam(i, level_);
		}

		public int GetParam(int i, int level)
		{
			// Levels below 1 count as level 1, so the value never falls under the base value.
			if (level < 1) {
				level = 1;
			}
			// Grows in a straight line per level: base 10 with an increase of 3 at level 4 gives
			// 10 + 3*3 = 19.
			return params_[i] + paramUps_[i] * (level - 1);
		}

		public int GetQuality()
		{
			return GetParam(0);
		}

		public int GetStockMax()
		{
			return GetParam(1);
		}

		public int GetRent()
		{
			return GetParam(5);
		}

		public int GetEquipmentMax()
		{
			return equipmentMax_;
		}

		public bool IsEmptyChip()
		{
			return type_ == 0;
		}

		/// <summary>Buildable without limit (no build stock is used).</summary>
		public bool IsInfinity()
		{
			return buildStockMax_ < 0;
		}

		public int GetBuildStock()
		{
			return buildStock_;
		}

		public void AddBuildStock(int num)
		{
			// With a limit, stock 3, max 5 and +4 gives 5; a negative change stops at 0 either
			// way.
			buildStock_ = System.Math.Max(0, IsInfinity() ? buildStock_ + num : System.Math.Min(buildStock_ + num, buildStockMax_));
		}

		public bool IsStockLimit()
		{
			// Full means the stock has reached the maximum; an unlimited model is never full.
			return !IsInfinity() && buildStock_ >= buildStockMax_;
		}

		public bool IsStockLimitIfAdd(int num)
		{
			// Uses > rather than >=, so an addition that lands exactly on the maximum is still
			// allowed.
			return !IsInfinity() && buildStock_ + num > buildStockMax_;
		}

		public override void Serialize(OutputStream os)
		{
			base.Serialize(os);
			StreamUtil.WriteInt(os, level_);
			// The order level, remaining uses, stock must match Deserialize.
			StreamUtil.WriteInt(os, remainingUseCountToLevelUp_);
			StreamUtil.WriteInt(os, buildStock_);
		}

		public override void Deserialize(InputStream s)
		{
			base.Deserialize(s);
			level_ = StreamUtil.ReadInt(s);
			remainingUseCountToLevelUp_ = StreamUtil.ReadInt(s);
			buildStock_ = StreamUtil.ReadInt(s);
		}

		public override void SerializeShare(OutputStream os)
		{
			base.SerializeShare(os);
			StreamUtil.WriteInt(os, level_);
		}

		public override void DeserializeShare(InputStream s)
		{
			base.DeserializeShare(s);
			// Takes the larger of the current and the stored level, so shared data can only raise
			// it.
			level_ = System.Math.Max(level_, StreamUtil.ReadInt(s));
		}
	}
}
