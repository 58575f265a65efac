/*
 * Hosts the Forms app on this machine in place of a device platform. Start registers the services
 * once per process, points file storage and settings at the given folder, then builds App on
 * MainLoop and blocks until the first page has appeared. Appearing and Disappearing come from
 * event handlers on the navigation page, the app's modal events, popups and tab changes, and each
 * page is enabled and laid out to the screen size first. Alerts arrive through MessagingCenter and
 * are answered on the console, and WaitUntil lets a caller off the main thread poll app state.
 */
using System.Reflection;
using PCLStorage;
using Plugin.Settings;
using Rg.Plugins.Popup.Services;
using Talnodex.Theta.Interfaces;
using Talnodex.Theta.Renderers.AdMob;
using Talnodex.Theta.Views;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Talnodex.Theta.Host
{
    /// <summary>
    /// The head for this machine: it plays the Android platform under the Forms app. It starts App on
    /// the main thread, sends pages their Appearing and Disappearing as navigation, tabs, modal pages
    /// and popups change, and answers alerts from the console.
    /// </summary>
    public class Phone
    {
        /// <summary>
        /// Looked up with non-public binding flags and set by reflection in Enable.
        /// </summary>
        static readonly PropertyInfo IsPlatformEnabled = typeof(VisualElement).GetProperty("IsPlatformEnabled", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        static readonly object AlertSubscriber = new object();
        /// <summary>
        /// Records the tabbed pages that already have a tab-change handler; Enable runs on every
        /// Appear, so without this a handler would be added each time. Keys are weak, so a recorded
        /// page can still be collected.
        /// </summary>
        static readonly System.Runtime.CompilerServices.ConditionalWeakTable<TabbedPage, object> HookedTabs = new System.Runtime.CompilerServices.ConditionalWeakTable<TabbedPage, object>();

        public static MainLoop MainLoop { get; } = new MainLoop();
        public static Phone Current { get; private set; }

        public App App { get; private set; }
        public bool IsClosed { get; internal set; }
        public NavigationPage Navigation => (NavigationPage)App.MainPage;
        public MenuPage Menu => (MenuPage)Navigation.RootPage;

        /// <summary>Starts the app with its files and settings in appFolder, as the phone opens it.</summary>
        public static Phone Start(string appFolder)
        {
            InitForms();
            Directory.CreateDirectory(appFolder);
            FileSystem.LocalStoragePath = Path.Combine(appFolder, "files");
            CrossSettings.FilePath = Path.Combine(appFolder, "settings.json");

            // Current is set before App is built, so code running during construction already sees
            // this Phone.
            var phone = Current = new Phone();
            // Everything touching Forms runs on the main loop; the Wait at the end blocks the
            // caller until App exists and its first page has appeared.
            MainLoop.Invoke(async () =>
            {
                // A new start has no popup open.
                while (PopupNavigation.Instance.PopupStack.Count > 0)
                    await PopupNavigation.Instance.PopAsync();
                phone.App = new App();
                phone.Navigation.Pushed += (sender, e) => phone.OnPushed(e.Page);
                phone.Navigation.Popped += (sender, e) => phone.OnPopped(e.Page);
                phone.App.ModalPushed += (sender, e) => Appear(e.Modal);
                phone.App.ModalPopped += (sender, e) => Disappear(e.Modal);
                Appear(phone.App.MainPage);
            }).Wait();
            return phone;
        }

        static bool _formsReady;

        static void InitForms()
        {
            // Registrations, the alert subscription and the popup handlers are process-wide, so a
            // second Start skips them rather than doubling them.
            if (_formsReady)
                return;
            _formsReady = true;
            Device.PlatformServices = new PlatformServices(MainLoop);
            Device.Info = new PhoneScreen();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, SystemResources>();
            DependencyService.Register<IFileService, FileService>();
            DependencyService.Register<IPdfService, PdfService>();
            DependencyService.Register<IWebClientEx, WebClientEx>();
            DependencyService.Register<IDevice, PhoneDevice>();
            DependencyService.Register<IToastNotifier, ToastNotifier>();
            DependencyService.Register<IAdMobInterstitial, AdMobInterstitial>();
            // A fixed object stands as the subscriber identity for the alert signal.
            MessagingCenter.Subscribe<Page, AlertArguments>(AlertSubscriber, Page.AlertSignalName, (page, args) => Answer(args));
            PopupNavigation.Instance.Pushed += (sender, page) => Appear(page);
            PopupNavigation.Instance.Popped += (sender, page) => Disappear(page);
        }

        /// <summary>Prints the alert; a question is answered by a console line starting with y.</summary>
        static void Answer(AlertArguments args)
        {
            Console.WriteLine($"[{args.Title}] {args.Message}");
            // With no accept button the alert is only informational: the cancel text is printed
            // and the result is false without reading input.
            if (args.Accept == null)
            {
                Console.WriteLine($"({args.Cancel})");
                args.SetResult(false);
                return;
            }
            Console.WriteLine($"({args.Accept}/{args.Cancel})? ");
            var answer = Console.In.ReadLine();
            // End of input gives false; otherwise leading spaces are trimmed and any case of y
            // counts, so " Yes" becomes true and "no" false.
            args.SetResult(answer != null && answer.Trim().StartsWith("y", StringComparison.OrdinalIgnoreCase));
        }

        static void Enable(Page page)
        {
            IsPlatformEnabled.SetValue(page, true);
            // Every page is laid out to the full phone screen, starting at the origin.
            page.Layout(new Rectangle(Point.Zero, PhoneScreen.Size));
            // Child pages of a multi-page are enabled too, so each is ready when its tab appears.
            if (page is IPageContainer<Page> container && page is MultiPage<Page> multiPage)
            {
                foreach (var child in multiPage.Children)
                    Enable(child);
                if (page is TabbedPage tabbedPage && !HookedTabs.TryGetValue(tabbedPage, out _))
                {
                    // The closure keeps the tab last shown, so a switch sends Disappearing to that
                    // tab and then Appearing to the new one.
                    var shown = container.CurrentPage;
                    tabbedPage.CurrentPageChanged += (sender, e) =>
                    {
                        if (shown != null)
                            Disappear(shown);
                        shown = tabbedPage.CurrentPage;
                        Appear(shown);
                    };
                    HookedTabs.Add(tabbedPage, null);
                }
            }
        }

        public static void Appear(Page page)
        {
            // Enabling comes before SendAppearing, so the page is laid out when its Appearing
            // handlers run.
            Enable(page);
            ((IPageController)page).SendAppearing();
        }

        public static void Disappear(Page page) => ((IPageController)page).SendDisappearing();

        void OnPushed(Page page)
        {
            // The stack already holds the pushed page, so the entry second from the top is the one
            // it covers; a stack of one has nothing covered.
            var stack = Navigation.Navigation.NavigationStack;
            if (stack.Count > 1)
                Disappear(stack[stack.Count - 2]);
            Appear(page);
        }

        void OnPopped(Page page)
        {
            // The popped page goes first, then the page now on top of the navigation stack appears
            // again.
            Disappear(page);
            Appear(Navigation.CurrentPage);
        }

        /// <summary>The phone's back button: the top popup closes, else the pages handle it.</summary>
        public Task Back() => MainLoop.Invoke(async () =>
        {
            // A popup takes the back press before the pages do; only with no popup open does the
            // main page get it.
            if (PopupNavigation.Instance.PopupStack.Count > 0)
                await PopupNavigation.Instance.PopAsync();
            else
                App.MainPage.SendBackButtonPressed();
        });

        /// <summary>Waits, checking on the main thread, until condition holds.</summary>
        public static void WaitUntil(Func<bool> condition, double seconds = 60)
        {
            var end = DateTime.UtcNow.AddSeconds(seconds);
            // The condition is evaluated on the main loop and this thread blocks on the result, so
            // calling from the main thread would wait on itself forever. Checks repeat every 50 ms
            // until the UTC deadline passes.
            while (!MainLoop.Invoke(condition).Result)
            {
                if (DateTime.UtcNow > end)
                    throw new TimeoutException("The app did not get there in time");
                Thread.Sleep(50);
            }
        }
    }
}
