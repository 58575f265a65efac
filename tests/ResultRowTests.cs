/*
 * Tests the options drawer on a tool's result list: Open, Share, Rename and Delete on a finished
 * row, Clear all on the toolbar, and Retry on a row whose upload failed. OpenOptions taps the
 * first row's info icon and returns the option titles the view model now exposes. Choose then taps
 * the matching entry in the drawer's own list, so every Choose needs an OpenOptions before it for
 * the current row. Row reads the view model's first item and is polled to wait for deletes,
 * renames and retries. RetryAfterTheServiceWasDown points the service URL at an unreachable
 * address for one run, restores it, and then retries the failed row.
 */
using Talnodex.Theta.Models;
using Talnodex.Theta.Renderers.ListView;
using Talnodex.Theta.Renderers.View;
using Talnodex.Theta.ViewModels;
using Talnodex.Theta.Views.Shared;
using Rg.Plugins.Popup.Services;
using Telerik.XamarinForms.Primitives;
using Xamarin.Forms;
using Xunit;

namespace Talnodex.Theta.Tests
{
    public class ResultRowTests
    {
        /// <summary>Taps the info icon of the list's first row and returns the drawer's option titles.</summary>
        static List<string> OpenOptions(Session session, Page page)
        {
            var list = page.FindByName<ListViewEx>("lvItems");
            // Cells exist only once the result row has been added, so the wait keeps the index
            // below in range.
            session.WaitUntil(() => ((ITemplatedItemsView<Cell>)list).TemplatedItems.Count > 0);
            session.OnMain(() =>
            {
                var cell = (ViewCell)((ITemplatedItemsView<Cell>)list).TemplatedItems[0];
                // Single picks the one icon with a gesture recognizer in the row, and throws if
                // there is none or more than one.
                var icon = Session.FindAll<IconView>(cell.View).Single(i => i.GestureRecognizers.Count > 0);
                ((TapGestureRecognizer)icon.GestureRecognizers[0]).SendTapped(icon);
            });
            // The drawer is checked straight after the tap, so opening it must complete on the
            // main thread without any wait.
            Assert.True(page.FindByName<RadSideDrawer>("radSideDrawer").IsOpen);
            return session.OnMain(() => ((AlphaBaseViewModel)page.BindingContext).ItemOptions.Select(o => o.Title).ToList());
        }

        static void Choose(Session session, Page page, string option) => session.OnMain(() =>
        {
            var list = Session.Find<ListViewEx>(page.FindByName<RadSideDrawer>("radSideDrawer").DrawerContent);
            // The index is looked up in ItemOptions, so it matches the drawer row only if the
            // drawer lists the options in that order; a missing title gives -1.
            list.NotifyRowTapped(((AlphaBaseViewModel)page.BindingContext).ItemOptions.Select(o => o.Title).ToList().IndexOf(option), null);
        });

        /// <summary>
        /// FirstOrDefault returns null once the list is empty, which the delete test waits for.
        /// </summary>
        static FileItem Row(Session session, Page page) => session.OnMain(() => ((AlphaBaseViewModel)page.BindingContext).Items.FirstOrDefault());

        [Fact]
        public void AFinishedRowOpensSharesAndIsRenamedUnlessTheNameIsTaken()
        {
            using var session = new Session();
            var page = session.OpenTool("COMPRESS");
            var item = session.RunTool(page, session.MakePdf("report.pdf", "text"));
            Assert.Equal(new[] { "Open", "Share", "Rename", "Delete" }, OpenOptions(session, page));
            Choose(session, page, "Open");
            Assert.Contains("Open file: " + item.Output.FilePath, session.Output);
            // The drawer is opened again before each choice so the options belong to the finished
            // row.
            OpenOptions(session, page);
            Choose(session, page, "Share");
            Assert.Contains("Share file: " + item.Output.FilePath, session.Output);

            var folder = Path.GetDirectoryName(item.Output.FilePath);
            // A file named taken.pdf in the output folder makes the first rename below collide.
            File.WriteAllText(Path.Combine(folder, "taken.pdf"), "another file");
            // The first round asks for "taken" and should be refused; the second asks for "final"
            // and should succeed. The entry still shows "report" both times, so the refused rename
            // left the name unchanged.
            foreach (var name in new[] { "taken", "final" })
            {
                OpenOptions(session, page);
                Choose(session, page, "Rename");
                session.WaitUntil(() => PopupNavigation.Instance.PopupStack.LastOrDefault() is RenamePage);
                var rename = PopupNavigation.Instance.PopupStack.Last();
                Assert.Equal("report", session.OnMain(() => rename.FindByName<Entry>("txtRename").Text));
                session.OnMain(() => rename.FindByName<Entry>("txtRename").Text = name);
                session.Tap(rename, "OK");
            }
            Assert.Contains("Filename already exists.", session.Output);
            // The existing taken.pdf keeps its content, so the refused rename did not overwrite
            // it.
            Assert.Equal("another file", File.ReadAllText(Path.Combine(folder, "taken.pdf")));
            session.WaitUntil(() => Row(session, page).Output.FileName == "final.pdf");
            Assert.True(File.Exists(Path.Combine(folder, "final.pdf")));
            // The old path is gone and final.pdf exists, so the rename moved the file.
            Assert.False(File.Exists(item.Output.FilePath));
        }

        [Fact]
        public void DeleteRemovesTheRowAndClearAllRemovesTheFilesAndRows()
        {
            using var session = new Session();
            var page = session.OpenTool("FLATTEN");
            var item = session.RunTool(page, session.MakePdf("a.pdf", "text"));
            OpenOptions(session, page);
            Choose(session, page, "Delete");
            session.WaitUntil(() => Row(session, page) == null);

            // The queued "yes" answers the Clear all confirmation prompt.
            session.Input.Enqueue("yes");
            session.Toolbar(page, "Clear all");
            session.WaitUntil(() => !File.Exists(item.Output.FilePath));
            // Clear all empties the whole output folder, not only the listed file.
            Assert.Empty(Directory.GetFiles(Path.GetDirectoryName(item.Output.FilePath)));
            Assert.Contains("[Clear all] Are you sure you want to delete all converted files?", session.Output);
        }

        /// <summary>Runs the tool while the service is down, then retries the failed row with it up.</summary>
        static FileItem RetryAfterTheServiceWasDown(Session session, Page page, Action run)
        {
            var url = Environment.GetEnvironmentVariable("THETA_SERVICE_URL");
            // The loopback port is expected to refuse the upload, so the run yields a row in the
            // UploadFailed state.
            Environment.SetEnvironmentVariable("THETA_SERVICE_URL", "http://127.0.0.1:9");
            try
            {
                run();
                // The run can return before the failed row is added, so the wait covers that gap.
                session.WaitUntil(() => Row(session, page) != null);
            }
            finally
            {
                // Restoring in finally lets the retry and later tests reach the real service; a
                // variable that was unset is removed again by the null value.
                Environment.SetEnvironmentVariable("THETA_SERVICE_URL", url);
            }
            Assert.Equal(FileStatus.UploadFailed, Row(session, page).FileStatus);
            // A failed row offers only Retry and Delete, not the finished-row options.
            Assert.Equal(new[] { "Retry", "Delete" }, OpenOptions(session, page));
            Choose(session, page, "Retry");
            // The null check allows the row to be briefly absent while the retry is running.
            session.WaitUntil(() => Row(session, page)?.FileStatus == FileStatus.Done);
            return Row(session, page);
        }

        [Fact]
        public void RetryRunsAFailedDocumentRowAgain()
        {
            using var session = new Session();
            var page = session.OpenTool("TO TEXT");
            var pdf = session.MakePdf("words.pdf", "Retried words");
            var item = RetryAfterTheServiceWasDown(session, page, () => session.RunTool(page, pdf));
            Assert.Contains("Retried words", File.ReadAllText(item.Output.FilePath));
        }

        [Fact]
        public void RetryRunsAFailedPageRowAgainWithItsPagesAndDegrees()
        {
            using var session = new Session();
            // ROTATE opens a TabbedPage whose first child selects and rotates pages and whose
            // second child holds the result list.
            var rotate = (TabbedPage)session.OpenTool("ROTATE");
            var select = rotate.Children[0];
            var viewModel = (AlphaBaseViewModel)rotate.BindingContext;
            // The queued PDF path answers the file pick started by Add; the wait confirms both
            // pages became thumbnails.
            session.Input.Enqueue(session.MakePdf("pages.pdf", "one", "two"));
            session.Toolbar(select, "Add");
            session.WaitUntil(() => viewModel.ThumbnailPages.Count == 2);
            // Only the second thumbnail is tapped before Rotate Right, so only page two should
            // turn.
            session.OnMain(() => select.FindByName<Syncfusion.ListView.XForms.SfListView>("lvThumbnails").TapItem(viewModel.ThumbnailPages[1]));
            session.Toolbar(select, "Rotate Right");

            var item = RetryAfterTheServiceWasDown(session, rotate.Children[1],
                () => session.OnMain(() => select.FindByName<FloatingActionButtonView>("fabProcess").SendClicked()));
            var result = PdfSharp.Pdf.IO.PdfReader.Open(item.Output.FilePath, PdfSharp.Pdf.IO.PdfDocumentOpenMode.Import);
            // Page one at 0 and page two at 90 degrees show the retry reused the saved page
            // selection and rotation.
            Assert.Equal(new[] { 0, 90 }, result.Pages.Cast<PdfSharp.Pdf.PdfPage>().Select(p => p.Rotate));
        }
    }
}
