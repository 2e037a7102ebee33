using java.io;
using bririlin.unity.util;

namespace data
{
	/// <summary>
	/// A train route a platform can serve. Flag 1: found by route points (foundRoutePoints_[mapId]
	/// &gt; 0 is the points needed on that map, 0 not found there), flag 2: metro route.
	/// customerRates_[generation][gender] are the rates of customers it brings.
	/// </summary>
	public class RouteData : BaseData
	{
		public int rank_;
		public int fareMin_;
		public int fareMax_;
		public int[] foundRoutePoints_;
		public int[][] customerRates_;
		public int periodMonth_;

		public override void Load(StringArrayStream s)
		{
			id_ = s.ReadInt();
			name_ = s.ReadString();
			rank_ = s.ReadInt();
			flag_ = s.ReadInt();
			state_ = s.ReadInt();
			fareMin_ = s.ReadInt();
			fareMax_ = s.ReadInt();
			foundRoutePoints_ = s.ReadInts();
			customerRates_ = s.ReadIntss();
		}

		public int GetFareMin()
		{
			return fareMin_;
		}

		public int GetFareMax()
		{
			return fareMax_;
		}

		/// <summary>Rates halved when the route does not suit the platform's floor (groundUnderAffinity != 0).</summary>
		public int[][] GetCustomerRates(int groundUnderAffinity)
		{
			int[][] r = new int[customerRates_.Length][];
			for (int i = 0; i < r.Length; i++) {
				r[i] = (int[])customerRates_[i].Clone();
				if (groundUnderAffinity != 0) {
					for (int j = 0; j < r[i].Length; j++) {
						r[i][j] /= 2;
					}
				}
			}
			return r;
		}

		public int GetPeriodMonth()
		{
			return periodMonth_;
		}

		public void ResetPeriodMonth()
		{
			periodMonth_ = 0;
		}

		public override void Serialize(OutputStream os)
		{
			base.Serialize(os);
			StreamUtil.WriteInt(os, periodMonth_);
		}

		public override void Deserialize(InputStream s)
		{
			base.Deserialize(s);
			periodMonth_ = StreamUtil.ReadInt(s);
		}
	}
}
