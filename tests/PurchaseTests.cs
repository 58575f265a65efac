/*
 * Tests the paid-use flow of the Compress tool by driving a Session through it. After one finished
 * run, a second tap of the + button opens a purchase popup instead of a file pick. A declined
 * purchase appends a failed record to purchases.jsonl and leaves the popup open. An approved
 * purchase unlocks the tool, sends a "Purchased" message, closes the popup and, with remove_ads
 * also bought, turns ads off. The CrossInAppBilling flags, its Purchases list and the message
 * subscription are static state shared across tests, so each test resets them in a finally block.
 */
using Newtonsoft.Json;
using Plugin.InAppBilling;
using Plugin.InAppBilling.Abstractions;
using Rg.Plugins.Popup.Services;
using Talnodex.Theta.Models;
using Talnodex.Theta.Views.Shared;
using Xamarin.Forms;
using Xunit;
using MenuItem = Talnodex.Theta.Models.MenuItem;
using Settings = Talnodex.Theta.Helpers.Settings;

namespace Talnodex.Theta.Tests
{
    public class PurchaseTests
    {
        /// <summary>Uses Compress once, then taps its + again and returns the purchase popup that opens.</summary>
        static (Page Tool, ConfirmPurchasePage Popup) SecondUse(Session session)
        {
            var tool = session.OpenTool("COMPRESS");
            Assert.Equal(FileStatus.Done, session.RunTool(tool, session.MakePdf("a.pdf", "text")).FileStatus);
            // The first run must have reached Done, because the + button pressed again is what
            // opens the purchase popup rather than another file pick.
            session.OnMain(() => tool.FindByName<Renderers.View.FloatingActionButtonView>("fab").SendClicked());
            session.WaitUntil(() => PopupNavigation.Instance.PopupStack.LastOrDefault() is ConfirmPurchasePage);
            // PopupStack holds popup pages, so the popup is cast through Page to reach
            // ConfirmPurchasePage.
            return (tool, (ConfirmPurchasePage)(Page)PopupNavigation.Instance.PopupStack.Last());
        }

        /// <summary>
        /// Reads the persisted menu items back from JSON; Single throws unless exactly one entry
        /// carries this tool's name.
        /// </summary>
        static bool Purchased(MenuItemEnum tool) =>
            JsonConvert.DeserializeObject<List<MenuItem>>(Settings.MenuItems).Single(i => i.Name == tool).IsItemPurchased;

        [Fact]
        public void ASecondUseWithinFourHoursOpensThePurchasePopup()
        {
            using var session = new Session();
            var (_, popup) = SecondUse(session);
            var text = session.OnMain(() => popup.FindByName<Label>("lblText").FormattedText.ToString());
            Assert.Matches("^Purchase compress once and have your conversion within seconds\\s+or\\s+Wait for: 3 hours, 59 minutes$", text);
            Assert.Equal("Purchase (unpaid)", popup.FindByName<Button>("btnPurchase").Text);
            // Splitting on "Pick a file" and skipping the first piece leaves one piece per
            // occurrence, so this asserts that only the first use asked for a file.
            Assert.Single(session.Output.Split("Pick a file").Skip(1));
        }

        [Fact]
        public void TheBillingStandInDeclinesAndTheAttemptIsRecordedAsFailed()
        {
            using var session = new Session();
            var (_, popup) = SecondUse(session);
            var records = Path.Combine(Session.ServiceFolder, "purchases.jsonl");
            // The existing line count is taken first so the wait below detects a newly appended
            // record and not an older one; a missing file counts as zero.
            var before = File.Exists(records) ? File.ReadAllLines(records).Length : 0;
            session.Tap(popup, "Purchase (unpaid)");
            session.WaitUntil(() => File.Exists(records) && File.ReadAllLines(records).Length > before);

            Assert.Contains("[Error] Failed to make the purchase", session.Output);
            var record = JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllLines(records).Last());
            Assert.Equal(("compress", "False"), (record["item"], record["status"]));
            Assert.False(Purchased(MenuItemEnum.Compress));
            // Assert.Same shows the declined attempt left the same popup on top of the stack.
            Assert.Same(popup, PopupNavigation.Instance.PopupStack.Last());
        }

        [Fact]
        public void AnApprovedPurchaseUnlocksTheToolAndARemoveAdsPurchaseTurnsTheAdsOff()
        {
            using var session = new Session();
            var (tool, popup) = SecondUse(session);
            var records = Path.Combine(Session.ServiceFolder, "purchases.jsonl");
            var before = File.Exists(records) ? File.ReadAllLines(records).Length : 0;
            string purchased = null;
            // The handler stores the id sent with the "Purchased" message, which is checked after
            // the purchase completes.
            MessagingCenter.Subscribe<FormsToolkit.IMessagingService, string>(this, "Purchased", (s, id) => purchased = id);
            CrossInAppBilling.ApprovePurchases = true;
            try
            {
                // remove_ads is bought directly through the billing plugin before the tap, and the
                // HasAds assertion below depends on that purchase.
                Assert.NotNull(CrossInAppBilling.Current.PurchaseAsync("remove_ads", ItemType.InAppPurchase, "payload").Result);
                session.Tap(popup, "Purchase (unpaid)");
                session.WaitUntil(() => File.Exists(records) && File.ReadAllLines(records).Length > before);
            }
            finally
            {
                CrossInAppBilling.ApprovePurchases = false;
                CrossInAppBilling.Purchases.Clear();
                MessagingCenter.Unsubscribe<FormsToolkit.IMessagingService, string>(this, "Purchased");
            }

            Assert.Equal("compress", purchased);
            Assert.Empty(PopupNavigation.Instance.PopupStack);
            Assert.True(Purchased(MenuItemEnum.Compress));
            Assert.False(Settings.HasAds);
            var record = JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllLines(records).Last());
            Assert.Equal(("compress", "True"), (record["item"], record["status"]));

            // A third run finishing as Done shows the tool is unlocked and no longer opens the
            // purchase popup.
            Assert.Equal(FileStatus.Done, session.RunTool(tool, session.MakePdf("b.pdf", "more")).FileStatus);
        }
    }
}
