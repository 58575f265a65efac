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
}
