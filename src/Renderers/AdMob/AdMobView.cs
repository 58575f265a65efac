using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace Talnodex.Theta.Renderers.AdMob
{
    /// <summary>
    /// Raised when an ad view finishes loading.
    /// </summary>
    public delegate void AdMobViewLoaded(object sender, AdMobViewLoadedEventArgs args);

    /// <summary>
    /// Banner is the default value.
    /// </summary>
    public enum AdSizeEx
    {
        Banner,
        Fluid,
        FullBanner,
        LargeBanner,
        Leaderboard,
        MediumRectangle,
        SmartBanner,
        WideSkyscraper
    }

    public class AdMobViewLoadedEventArgs : System.EventArgs
    {
    }

    /// <summary>
    /// The banner ad; the platform's renderer loads the ad of AdUnitId into it.
    /// </summary>
    public class AdMobView : Xamarin.Forms.View
    {
        public AdSizeEx AdSize { get; set; }
        public string AdUnitId { get; set; }
    }
}
