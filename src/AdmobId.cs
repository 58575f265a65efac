/*
 * Holds the ad unit identifiers for interstitial and small banner ads as static strings.
 */
namespace Talnodex.Theta
{
    public class AdmobId
    {
        public AdmobId()
        {
        }

        public static string AdsInterstitial = "ca-app-pub-XXXXXXXXXXXXXXXX/XXXXXXXXXX";
        public static string AdsSmallBanner = "ca-app-pub-XXXXXXXXXXXXXXXX/YYYYYYYYYY";
    }
}
