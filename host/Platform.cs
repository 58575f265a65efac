// Stand-in for the Android platform that the Forms code was written for: main-thread calls, timers,
// named sizes, screen facts and opening an address (printed), with no renderer behind the pages.
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Talnodex.Theta.Host
{
    class PlatformServices : IPlatformServices
    {
        readonly MainLoop _mainLoop;

        public PlatformServices(MainLoop mainLoop) => _mainLoop = mainLoop;

        public bool IsInvokeRequired => !_mainLoop.IsCurrent;
        public string RuntimePlatform => Device.Android;
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => _mainLoop.Post(_ => action(), null);

        public Ticker CreateTicker() => new PhoneTicker();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();

        // Android's text sizes, in dp.
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
        {
            NamedSize.Micro => 10,
            NamedSize.Small => 14,
            NamedSize.Medium => 17,
            NamedSize.Large => 22,
            NamedSize.Body => 16,
            NamedSize.Caption => 12,
            NamedSize.Header => 96,
            NamedSize.Title => 24,
            NamedSize.Subtitle => 16,
            _ => 14,
        };

        public Color GetNamedColor(string name) => Color.Default;

        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => new HttpClient().GetStreamAsync(uri, cancellationToken);

        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException("No isolated storage on this head");

        public void OpenUriAction(Uri uri) => Console.WriteLine("Open address: " + uri);

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => _mainLoop.Post(__ =>
            {
                if (!callback())
                    timer.Dispose();
            }, null), null, interval, interval);
        }

        public void QuitApplication() => DependencyService.Get<Interfaces.IDevice>().Close();

        // Nothing is drawn, so a view asks for no room of its own.
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(0, 0));
    }

    /// <summary>A phone's screen: 360 by 640 dp at 3 pixels a dp, held upright.</summary>
    class PhoneScreen : DeviceInfo
    {
        public static readonly Size Size = new Size(360, 640);

        public PhoneScreen() => CurrentOrientation = DeviceOrientation.Portrait;

        public override Size PixelScreenSize => new Size(Size.Width * ScalingFactor, Size.Height * ScalingFactor);
        public override Size ScaledScreenSize => Size;
        public override double ScalingFactor => 3;
    }

    /// <summary>Animations have nothing to draw on, so their ticks never run.</summary>
    class PhoneTicker : Ticker
    {
        protected override void EnableTimer()
        {
        }

        protected override void DisableTimer()
        {
        }
    }

    class SystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }
}
