namespace Talnodex.Theta.Renderers.AdMob
{
    /// <summary>
    /// A provider interface to specify native platforms for the InterstitialAd class.
    /// </summary>
    /// <remarks>
    /// AdUnitId: Valid AdMob ad unit id
    /// </remarks>
    public interface IAdMobInterstitial
    {
        /// <summary>
        /// Must be set before Load.
        /// </summary>
        string AdUnitId { get; set; }

        void Load();

        /// <summary>
        /// Show is meant to follow a completed Load.
        /// </summary>
        void Show();
    }
}
