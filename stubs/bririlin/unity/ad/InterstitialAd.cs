// Stand-in for the ad SDK's interstitial ad: no ads are shown.
namespace bririlin.unity.ad
{
    public class InterstitialAd
    {
    }
}
