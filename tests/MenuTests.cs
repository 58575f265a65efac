/*
 * Checks the start menu and its tiles through the Phone that Session provides. MenuScreen renders
 * the menu as text, with a title line, group headings and tiles indented by two spaces, and
 * countdowns or a purchased tag after a tile's name. One test edits the menu stored in Settings
 * before the menu is initialised again, to see which tiles show a four-hour countdown; others open
 * each tile, use Rate Us, and quit through Back with the confirmation answered from Input.
 */
using Newtonsoft.Json;
using Talnodex.Theta.Models;
using Talnodex.Theta.Host;
using Xamarin.Forms;
using Xunit;
using MenuItem = Talnodex.Theta.Models.MenuItem;
using Settings = Talnodex.Theta.Helpers.Settings;

namespace Talnodex.Theta.Tests
{
    public class MenuTests
    {
        [Fact]
        public void AppStartsToTheMenuWithEveryToolInItsGroup()
        {
            using var session = new Session();
            var screen = session.Phone.MenuScreen();
            // "\r" is removed so the comparison holds whatever line ending MenuScreen uses.
            Assert.Equal(
                "PDF Tool Ultimate\nMANAGE DOCUMENTS\n  TO PDF\n  MERGE\n  COMPRESS\n  FLATTEN\nMANAGE PAGES\n  FETCH\n  DELETE\n  ROTATE\n  RE-ORDER\n" +
                "EXTRACTION\n  TO TEXT\n  TO IMAGES\nSECURITY\n  LOCK\n  UNLOCK\n", screen.Replace("\r", ""));

            // A tile's icon is tinted with its colour; a colour that is not set leaves the icon untinted.
            var tint = (IValueConverter)session.Phone.Menu.Resources["TintColorToTransformation"];
            var red = (FFImageLoading.Transformations.TintTransformation)Assert.Single((IEnumerable<object>)tint.Convert("#FF0000", null, null, null));
            // "#FF0000" has no alpha digits and comes out fully opaque, with alpha 255.
            Assert.Equal((255, 0, 0, 255), (red.R, red.G, red.B, red.A));
            Assert.Empty((IEnumerable<object>)tint.Convert(null, null, null, null));
        }

        [Fact]
        public void SeedingKeepsAStoredMenuAndTheCountdownShowsTheTimeLeftOfFourHours()
        {
            using var session = new Session();
            var items = JsonConvert.DeserializeObject<List<MenuItem>>(Settings.MenuItems);
            // Twelve stored items, one for each tile on the menu.
            Assert.Equal(12, items.Count);
            // Merge was used 1h15m30s ago, which leaves 2h44m30s of the four hours.
            items.First(i => i.Name == MenuItemEnum.Merge).LastUsed = DateTime.UtcNow - new TimeSpan(1, 15, 30);
            items.First(i => i.Name == MenuItemEnum.Compress).LastUsed = DateTime.UtcNow - TimeSpan.FromMinutes(10);
            // Compress, used ten minutes ago but purchased, shows "[purchased]" rather than a
            // countdown.
            items.First(i => i.Name == MenuItemEnum.Compress).IsItemPurchased = true;
            // Lock was used five hours ago, beyond four, so its line shows no timer.
            items.First(i => i.Name == MenuItemEnum.Lock).LastUsed = DateTime.UtcNow - TimeSpan.FromHours(5);
            Settings.MenuItems = JsonConvert.SerializeObject(items);

            session.OnMain(() => session.Phone.Menu.ViewModel.InitMenuItemsCommand.Execute(null));
            // The stored menu keeps its twelve items after initialising again.
            Assert.Equal(items.Count, JsonConvert.DeserializeObject<List<MenuItem>>(Settings.MenuItems).Count);

            session.WaitUntil(() => session.Phone.Menu.ViewModel.MenuItems.First(i => i.Name == MenuItemEnum.Merge).IsTimerVisible);
            var screen = session.Phone.MenuScreen();
            // The seconds may read 30 or 20 to 29, because the countdown runs on between the edit
            // and the rendering.
            Assert.Matches(@"  MERGE  02:44:(30|2\d)\n", screen);
            Assert.Contains("  COMPRESS  [purchased]\n", screen);
            Assert.Contains("  LOCK\n", screen);
        }

        [Fact]
        public void EachTileOpensItsToolPageAndBackReturnsToTheMenu()
        {
            using var session = new Session();
            var pages = new Dictionary<string, Type>
            {
                ["TO PDF"] = typeof(Views.ToPdf.ToPdfPage), ["MERGE"] = typeof(Views.Merge.MergePage),
                ["COMPRESS"] = typeof(Views.Compress.CompressPage), ["FLATTEN"] = typeof(Views.Flatten.FlattenPage),
                ["FETCH"] = typeof(Views.Fetch.FetchPage), ["DELETE"] = typeof(Views.Delete.DeletePage),
                ["ROTATE"] = typeof(Views.Rotate.RotatePage), ["RE-ORDER"] = typeof(Views.Reorder.ReorderPage),
                ["TO TEXT"] = typeof(Views.ExtractText.ExtractTextPage), ["TO IMAGES"] = typeof(Views.ExtractImage.ExtractImagePage),
                ["LOCK"] = typeof(Views.Lock.LockPage), ["UNLOCK"] = typeof(Views.Lock.UnlockPage),
            };
            foreach (var (tile, type) in pages)
            {
                // Each tile must open exactly the page type listed, and Back must bring the menu
                // back before the next tile is opened.
                Assert.IsType(type, session.OpenTool(tile));
                session.Phone.Back().Wait();
                session.WaitUntil(() => session.Phone.Navigation.CurrentPage is Views.MenuPage);
            }
        }

        [Fact]
        public void RateUsOpensTheStoreAddress()
        {
            using var session = new Session();
            session.Toolbar(session.Phone.Menu, "Rate Us");
            // Rate Us writes the store address it opens to Output.
            Assert.Contains("Open address: https://play.google.com/store/apps/details?id=talnodex.theta", session.Output);
        }

        [Fact]
        public void QuitDeletesThePageImagesAndCloses()
        {
            using var session = new Session();
            var pdf = session.MakePdf("pages.pdf", "one", "two", "three");
            var select = ((TabbedPage)session.OpenTool("FETCH")).Children[0];
            var viewModel = (ViewModels.AlphaBaseViewModel)select.BindingContext;
            session.Input.Enqueue(pdf);
            session.Toolbar(select, "Add");
            // The thumbnail images must exist on disk before the quit, so the test can check that
            // they are deleted.
            session.WaitUntil(() => viewModel.ThumbnailPages.Count == 3 && viewModel.ThumbnailPages.All(p => File.Exists(p.ThumbnailPath)));
            var images = session.OnMain(() => viewModel.ThumbnailPages.Select(p => p.ThumbnailPath).ToList());

            session.Phone.Back().Wait();
            session.WaitUntil(() => session.Phone.Navigation.CurrentPage is Views.MenuPage);
            // Back on the menu asks to quit; "no" keeps the app open and leaves the images in
            // place.
            session.Input.Enqueue("no");
            session.Phone.Back().Wait();
            Assert.Contains("[Quit] Are you sure you want to quit the app?", session.Output);
            Assert.All(images, path => Assert.True(File.Exists(path)));

            session.Input.Enqueue("yes");
            session.Phone.Back().Wait();
            // "yes" closes the phone, and the page images are deleted by then.
            session.WaitUntil(() => session.Phone.IsClosed);
            Assert.All(images, path => Assert.False(File.Exists(path)));
        }
    }
}
