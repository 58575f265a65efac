/*
 * Exercises Lock, Unlock and the password manager through the popups they open. A tool's pick
 * shows a PasswordSelectorPage popup, Create New and the manager's Add show a CreatePasswordPage,
 * and the helpers wait for each popup on the popup stack before touching it. Saved credentials are
 * read back from the JSON in Settings, and results are checked by opening the output with or
 * without a password. OpenTwice and RanOnce check that, after a tool page has been left and the
 * tile opened again, the job runs only for the page now open.
 */
using Newtonsoft.Json;
using PdfSharp.Pdf.IO;
using Rg.Plugins.Popup.Services;
using Talnodex.Theta.Models;
using Talnodex.Theta.Renderers.ListView;
using Talnodex.Theta.Renderers.View;
using Talnodex.Theta.ViewModels;
using Talnodex.Theta.Views.Lock;
using Xamarin.Forms;
using Xunit;
using Settings = Talnodex.Theta.Helpers.Settings;

namespace Talnodex.Theta.Tests
{
    public class LockTests
    {
        /// <summary>
        /// Settings is parsed again on each read, so the value shows what has been stored at that
        /// moment.
        /// </summary>
        static List<Credential> Saved => JsonConvert.DeserializeObject<List<Credential>>(Settings.Credentials);

        static T Popup<T>(Session session) where T : Page
        {
            session.WaitUntil(() => PopupNavigation.Instance.PopupStack.LastOrDefault() is T);
            // The cast goes through Page because C# allows an explicit cast to T only from T's
            // base class Page, not from PopupPage.
            return (T)(Page)PopupNavigation.Instance.PopupStack.Last();
        }

        /// <summary>Fills the create page's entries and taps OK.</summary>
        static void Create(Session session, CreatePasswordPage page, string name, string user, string owner)
        {
            // All three entries are set on the main thread before OK is tapped, so the page
            // validates the three values together.
            session.OnMain(() =>
            {
                page.FindByName<Entry>("txtName").Text = name;
                page.FindByName<Entry>("txtUserPassword").Text = user;
                page.FindByName<Entry>("txtOwnerPassword").Text = owner;
            });
            session.Tap(page, "OK");
        }

        /// <summary>Picks the PDF on the tool's + and waits for the password selector.</summary>
        static PasswordSelectorPage Pick(Session session, Page tool, string pdf)
        {
            session.Input.Enqueue(pdf);
            session.OnMain(() => tool.FindByName<FloatingActionButtonView>("fab").SendClicked());
            return Popup<PasswordSelectorPage>(session);
        }

        /// <summary>Opens the password manager from the tool's toolbar.</summary>
        static Page OpenManager(Session session, Page tool)
        {
            session.Toolbar(tool, "Password Manager");
            session.WaitUntil(() => session.Phone.Navigation.CurrentPage is PasswordManagerPage);
            return session.Phone.Navigation.CurrentPage;
        }

        /// <summary>Opens the tool, goes back to the menu and opens it again: the first page and the one now open.</summary>
        static (Page First, Page Tool) OpenTwice(Session session, string tile)
        {
            var first = session.OpenTool(tile);
            // Wait blocks until the back navigation has finished, before the menu is checked.
            session.Phone.Back().Wait();
            session.WaitUntil(() => session.Phone.Navigation.CurrentPage is Views.MenuPage);
            return (first, session.OpenTool(tile));
        }

        /// <summary>The job ran once, on the open page: neither page holds a row still in progress.</summary>
        static void RanOnce(Session session, (Page First, Page Tool) pages) => session.OnMain(() =>
        {
            // Both the first page, now closed, and the page now open must have no row still in
            // progress, so a job that also started on the first page would fail here.
            Assert.Empty(pages.First.FindByName<StackLayout>("containerNewItem").Children);
            Assert.Empty(pages.Tool.FindByName<StackLayout>("containerNewItem").Children);
        });

        static FileItem Result(Session session, Page tool)
        {
            var viewModel = (AlphaBaseViewModel)tool.BindingContext;
            // Exactly one row is awaited; it is then read on the main thread.
            session.WaitUntil(() => viewModel.Items.Count == 1);
            return session.OnMain(() => viewModel.Items[0]);
        }

        [Fact]
        public void LockWithACredentialMadeInTheSelectorNeedsItsUserPassword()
        {
            using var session = new Session();
            var pages = OpenTwice(session, "LOCK");
            var tool = pages.Tool;
            var selector = Pick(session, tool, session.MakePdf("open.pdf", "secret"));
            session.Tap(selector, "Create New");
            Create(session, Popup<CreatePasswordPage>(session), "Work", "reader", "editor");

            var item = Result(session, tool);
            Assert.Equal(FileStatus.Done, item.FileStatus);
            RanOnce(session, pages);
            // A credential made from the selector is also stored, under the name it was given.
            Assert.Equal("Work", Assert.Single(Saved).Name);
            // Without a password the output cannot be opened, while the user password "reader"
            // opens its single page.
            Assert.ThrowsAny<Exception>(() => PdfReader.Open(item.Output.FilePath, PdfDocumentOpenMode.Import));
            Assert.Equal(1, PdfReader.Open(item.Output.FilePath, "reader", PdfDocumentOpenMode.Import).PageCount);
        }

        static string LockedPdf(Session session)
        {
            var path = session.MakePdf("locked.pdf", "secret");
            // PdfSharp writes the file encrypted with user password "reader" and owner password
            // "editor", over the same path.
            var document = PdfReader.Open(path, PdfDocumentOpenMode.Modify);
            document.SecuritySettings.UserPassword = "reader";
            document.SecuritySettings.OwnerPassword = "editor";
            document.Save(path);
            return path;
        }

        [Fact]
        public void UnlockWithTheRightPasswordOpensWithoutOne()
        {
            using var session = new Session();
            var pages = OpenTwice(session, "UNLOCK");
            var tool = pages.Tool;
            var selector = Pick(session, tool, LockedPdf(session));
            session.Tap(selector, "Create New");
            Create(session, Popup<CreatePasswordPage>(session), "Work", "reader", "editor");

            var item = Result(session, tool);
            Assert.Equal(FileStatus.Done, item.FileStatus);
            RanOnce(session, pages);
            // PdfPig opens the output with no password and finds the original text.
            using var result = UglyToad.PdfPig.PdfDocument.Open(item.Output.FilePath);
            Assert.Equal("secret", result.GetPage(1).Text);
        }

        [Fact]
        public void UnlockWithASavedWrongPasswordLeavesAFailedRow()
        {
            using var session = new Session();
            var tool = session.OpenTool("UNLOCK");
            session.Toolbar(OpenManager(session, tool), "Add");
            // The saved credential "Old" has "guess" for both passwords, neither of which opens
            // LockedPdf.
            Create(session, Popup<CreatePasswordPage>(session), "Old", "guess", "guess");
            session.Phone.Back().Wait();
            session.WaitUntil(() => session.Phone.Navigation.CurrentPage == tool);

            var selector = Pick(session, tool, LockedPdf(session));
            var list = selector.FindByName<ListViewEx>("lvCredentials");
            // The tap waits until the list is visible and has built its single row, since row 0
            // must be the saved "Old".
            session.WaitUntil(() => list.IsVisible && ((ITemplatedItemsView<Cell>)list).TemplatedItems.Count == 1);
            session.OnMain(() => list.NotifyRowTapped(0, null));

            var item = Result(session, tool);
            Assert.Equal(FileStatus.ConvertFailed, item.FileStatus);
            // The failed row still names the credential that was tried.
            Assert.Equal("Old", item.Credential.Name);
        }

        [Fact]
        public void CreatingACredentialNeedsAFreeNameAndBothPasswords()
        {
            using var session = new Session();
            var tool = session.OpenTool("LOCK");
            var manager = OpenManager(session, tool);
            session.Toolbar(manager, "Add");
            Create(session, Popup<CreatePasswordPage>(session), "Home", "a", "b");
            session.WaitUntil(() => Saved.Count == 1);

            session.Toolbar(manager, "Add");
            var page = Popup<CreatePasswordPage>(session);
            // Each tuple is refused: an empty name, "HOME" colliding with the saved "Home"
            // although the case differs, an empty user password, and an owner password that is a
            // single space.
            foreach (var (name, user, owner) in new[] { ("", "a", "b"), ("HOME", "a", "b"), ("Work", "", "b"), ("Work", "a", " ") })
            {
                Create(session, page, name, user, owner);
                // After a refusal the same create popup stays on top of the popup stack.
                Assert.Same(page, PopupNavigation.Instance.PopupStack.Last());
            }
            session.WaitUntil(() => session.Output.Contains("Name is already exist"));
            // Only the first credential is stored after all four attempts.
            Assert.Single(Saved);
        }

        [Fact]
        public void TheManagerListsTheCredentialsAndALongPressDeletesOne()
        {
            using var session = new Session();
            var tool = session.OpenTool("LOCK");
            var manager = OpenManager(session, tool);
            var viewModel = (CredentialViewModel)manager.BindingContext;
            var changesOffTheMainThread = Session.ChangesOffTheMainThread(viewModel.Credentials);
            var shown = 0;
            foreach (var name in new[] { "Home", "Work" })
            {
                // As a user, the next is added once the list shows the last: a refresh asked for while one runs is skipped.
                session.WaitUntil(() => viewModel.IsNotBusy && viewModel.Credentials.Count == shown);
                session.Toolbar(manager, "Add");
                Create(session, Popup<CreatePasswordPage>(session), name, "a", "b");
                shown++;
            }
            session.WaitUntil(() => viewModel.Credentials.Count == 2);

            // "yes" is the answer to the delete confirmation that the long press shows.
            session.Input.Enqueue("yes");
            // The long press is on the first credential, "Home", so "Work" is the one left.
            session.OnMain(() => Session.Find<ListViewEx>(manager).SendItemLongClicked(viewModel.Credentials[0]));
            session.WaitUntil(() => viewModel.Credentials.Count == 1);
            Assert.Equal("Work", Assert.Single(Saved).Name);
            // The confirmation is written to Output as "[title] message".
            Assert.Contains("[Delete Password] Are you sure you want to delete this password?", session.Output);
            Assert.Equal(0, changesOffTheMainThread());
        }
    }
}
