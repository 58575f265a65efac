using Newtonsoft.Json;
using Talnodex.Theta.Models;
using Talnodex.Theta.Host;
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
            Assert.Equal(
                "PDF Tool Ultimate\nMANAGE DOCUMENTS\n  TO PDF\n  MERGE\n  COMPRESS\n  FLATTEN\nMANAGE PAGES\n  FETCH\n  DELETE\n  ROTATE\n  RE-ORDER\n" +
                "EXTRACTION\n  TO TEXT\n  TO IMAGES\nSECURITY\n  LOCK\n  UNLOCK\n", screen.Replace("\r", ""));
        }

        [Fact]
        public void SeedingKeepsAStoredMenuAndTheCountdownShowsTheTimeLeftOfFourHours()
        {
            using var session = new Session();
            var items = JsonConvert.DeserializeObject<List<MenuItem>>(Settings.MenuItems);
            Assert.Equal(12, items.Count);
            items.First(i => i.Name == MenuItemEnum.Merge).LastUsed = DateTime.UtcNow - new TimeSpan(1, 15, 30);
            items.First(i => i.Name == MenuItemEnum.Compress).LastUsed = DateTime.UtcNow - TimeSpan.FromMinutes(10);
            items.First(i => i.Name == MenuItemEnum.Compress).IsItemPurchased = true;
            items.First(i => i.Name == MenuItemEnum.Lock).LastUsed = DateTime.UtcNow - TimeSpan.FromHours(5);
            Settings.MenuItems = JsonConvert.SerializeObject(items);

            session.OnMain(() => session.Phone.Menu.ViewModel.InitMenuItemsCommand.Execute(null));
            Assert.Equal(items.Count, JsonConvert.DeserializeObject<List<MenuItem>>(Settings.MenuItems).Count);

            session.WaitUntil(() => session.Phone.Menu.ViewModel.MenuItems.First(i => i.Name == MenuItemEnum.Merge).IsTimerVisible);
            var screen = session.Phone.MenuScreen();
            Assert.Matches(@"  MERGE  02:44:(30|29|28)\n", screen);
            Assert.Contains("  COMPRESS  [purchased]\n", screen);
            Assert.Contains("  LOCK\n", screen);
        }
    }
}
