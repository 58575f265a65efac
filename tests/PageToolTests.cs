/*
 * Exercises the page tools, which share a tabbed layout: LoadPages opens a tile, picks a PDF
 * through the select tab's Add and waits until every page's thumbnail exists. The tests then
 * select, rotate or drag thumbnails in the list and press fabProcess, and Send checks that one row
 * was added, that the second tab is shown and that the row is Done. Results are read back with
 * PdfPig for page texts or with PdfSharp for page rotation. The crop page is pushed directly and
 * edits one thumbnail through a modal preview.
 */
using PdfSharp.Pdf.IO;
using Syncfusion.ListView.XForms;
using Talnodex.Theta.Models;
using Talnodex.Theta.Renderers.View;
using Talnodex.Theta.ViewModels;
using Telerik.XamarinForms.DataControls;
using UglyToad.PdfPig;
using Xamarin.Forms;
using Xunit;

namespace Talnodex.Theta.Tests
{
    public class PageToolTests
    {
        /// <summary>Opens the tool, picks a PDF of the given pages through the select tab's Add, and waits for every thumbnail.</summary>
        static (TabbedPage Tool, Page Select, AlphaBaseViewModel ViewModel) LoadPages(Session session, string tile, params string[] pages)
        {
            var tool = (TabbedPage)session.OpenTool(tile);
            var select = tool.Children[0];
            // The view model is taken from the tabbed page, and both of its tabs are checked
            // against it, so Send can read the rows and the current tab from it.
            var viewModel = (AlphaBaseViewModel)tool.BindingContext;
            session.Input.Enqueue(session.MakePdf("pages.pdf", pages));
            session.Toolbar(select, "Add");
            // A page counts only once its thumbnail file exists, not merely once it appears in the
            // list.
            session.WaitUntil(() => viewModel.ThumbnailPages.Count == pages.Length && viewModel.ThumbnailPages.All(p => File.Exists(p.ThumbnailPath)));
            return (tool, select, viewModel);
        }

        static FileItem Send(Session session, (TabbedPage Tool, Page Select, AlphaBaseViewModel ViewModel) tool)
        {
            session.OnMain(() => tool.Select.FindByName<FloatingActionButtonView>("fabProcess").SendClicked());
            session.WaitUntil(() => tool.ViewModel.Items.Count == 1);
            // Processing switches to the second tab, the result tab, before the row is read.
            Assert.Equal(tool.Tool.Children[1], tool.Tool.CurrentPage);
            var item = session.OnMain(() => tool.ViewModel.Items[0]);
            Assert.Equal(FileStatus.Done, item.FileStatus);
            return item;
        }

        static string Texts(string pdf)
        {
            using var document = PdfDocument.Open(pdf);
            return string.Join("|", document.GetPages().Select(p => p.Text));
        }

        [Fact]
        public void PickingAPdfShowsItsPagesAndTheListSelectsThem()
        {
            using var session = new Session();
            var tool = LoadPages(session, "FETCH", "one", "two", "three");
            var list = tool.Select.FindByName<SfListView>("lvThumbnails");
            // Thumbnails are laid out in a grid of four columns, each item 115 in size.
            Assert.Equal(4, ((GridLayout)list.LayoutManager).SpanCount);
            Assert.Equal(115, list.ItemSize);
            Assert.Equal(new[] { 1, 2, 3 }, tool.ViewModel.ThumbnailPages.Select(p => p.PageNumber));

            session.OnMain(() => list.TapItem(tool.ViewModel.ThumbnailPages[1]));
            // The title shows the number selected after two spaces, as in "Select  [1]", and turns
            // back to plain "Select" when none is selected.
            Assert.Equal("Select  [1]", tool.ViewModel.Title);
            Assert.True(tool.ViewModel.ThumbnailPages[1].IsSelected);
            session.Toolbar(tool.Select, "Select All");
            Assert.Equal("Select  [3]", tool.ViewModel.Title);
            // A tap toggles selection: tapping page 1 after Select All deselects it, so the count
            // goes from 3 to 2.
            session.OnMain(() => list.TapItem(tool.ViewModel.ThumbnailPages[0]));
            Assert.Equal("Select  [2]", tool.ViewModel.Title);
            Assert.False(tool.ViewModel.ThumbnailPages[0].IsSelected);
            session.Toolbar(tool.Select, "Unselect All");
            Assert.Equal("Select", tool.ViewModel.Title);
            Assert.DoesNotContain(tool.ViewModel.ThumbnailPages, p => p.IsSelected);

            // A double tap opens the page's file, which is seen only through the "Open file: "
            // line in Output.
            session.OnMain(() => list.DoubleTapItem(tool.ViewModel.ThumbnailPages[2]));
            session.WaitUntil(() => session.Output.Contains("Open file: "));
        }

        [Fact]
        public void FetchMakesAPdfOfTheSelectedPagesInPageOrder()
        {
            using var session = new Session();
            var tool = LoadPages(session, "FETCH", "one", "two", "three");
            session.Toolbar(tool.Select, "Select All");
            // Select All and then a tap on page 2 leave pages 1 and 3, which are written in page
            // order.
            session.OnMain(() => tool.Select.FindByName<SfListView>("lvThumbnails").TapItem(tool.ViewModel.ThumbnailPages[1]));
            Assert.Equal("one|three", Texts(Send(session, tool).Output.FilePath));
        }

        [Fact]
        public void DeleteRemovesTheSelectedPagesAndRefusesNoneOrAll()
        {
            using var session = new Session();
            var tool = LoadPages(session, "DELETE", "one", "two", "three");
            var fab = tool.Select.FindByName<FloatingActionButtonView>("fabProcess");
            session.OnMain(() => fab.SendClicked());
            // No selection is refused, and so is a selection of every page; after both refusals
            // the tool stays on the select tab.
            session.WaitUntil(() => session.Output.Contains("You need select at least 1 page"));
            session.Toolbar(tool.Select, "Select All");
            session.OnMain(() => fab.SendClicked());
            session.WaitUntil(() => session.Output.Contains("You can't delete all pages"));
            Assert.Equal(tool.Select, tool.Tool.CurrentPage);

            session.Toolbar(tool.Select, "Unselect All");
            session.OnMain(() => tool.Select.FindByName<SfListView>("lvThumbnails").TapItem(tool.ViewModel.ThumbnailPages[1]));
            // With only page 2 selected, Delete gives the same "one|three" that Fetch gave for the
            // opposite selection.
            Assert.Equal("one|three", Texts(Send(session, tool).Output.FilePath));
        }

        [Fact]
        public void RotateTurnsEachSelectedPageByItsDegree()
        {
            using var session = new Session();
            var tool = LoadPages(session, "ROTATE", "one", "two", "three");
            var list = tool.Select.FindByName<SfListView>("lvThumbnails");
            session.OnMain(() => list.TapItem(tool.ViewModel.ThumbnailPages[0]));
            session.Toolbar(tool.Select, "Rotate Right");
            session.OnMain(() => list.TapItem(tool.ViewModel.ThumbnailPages[2]));
            session.Toolbar(tool.Select, "Rotate Left");
            session.Toolbar(tool.Select, "Rotate Left");
            // Page 1 keeps its 90, so the two left turns reach only page 3 and give it -180, while
            // the untouched page 2 stays at 0.
            Assert.Equal(new double[] { 90, 0, -180 }, tool.ViewModel.ThumbnailPages.Select(p => p.Degree));

            var result = PdfReader.Open(Send(session, tool).Output.FilePath, PdfDocumentOpenMode.Import);
            // In the file -180 comes out as a Rotate of 180, the same half turn.
            Assert.Equal(new[] { 90, 0, 180 }, result.Pages.Cast<PdfSharp.Pdf.PdfPage>().Select(p => p.Rotate));
        }

        [Fact]
        public void ReorderWritesThePagesInTheDraggedOrder()
        {
            using var session = new Session();
            var tool = LoadPages(session, "RE-ORDER", "one", "two", "three");
            var list = tool.Select.FindByName<RadListView>("radThumbnails");
            // Dragging the third page to index 0 gives the order three, one, two.
            session.OnMain(() => list.DragItem(tool.ViewModel.ThumbnailPages[2], 0));
            Assert.Equal("three|one|two", Texts(Send(session, tool).Output.FilePath));
        }

        [Fact]
        public void CropCutsATappedPagesImageAndTheThumbnailShowsIt()
        {
            using var session = new Session();
            // The crop page has no tile in this test and is pushed straight onto the phone's
            // navigation.
            var crop = new Views.Crop.CropPage();
            session.OnMain(() => session.Phone.Navigation.PushAsync(crop));
            var viewModel = (AlphaBaseViewModel)crop.BindingContext;
            session.Input.Enqueue(session.MakePdf("pages.pdf", "one", "two"));
            session.Toolbar(crop, "Add");
            session.WaitUntil(() => viewModel.ThumbnailPages.Count == 2 && viewModel.ThumbnailPages.All(p => File.Exists(p.ThumbnailPath)));
            var page = viewModel.ThumbnailPages[0];
            var before = page.ThumbnailPath;

            session.OnMain(() => crop.FindByName<RadListView>("radThumbnails").TapItem(page));
            // Tapping a thumbnail opens one modal preview page.
            session.WaitUntil(() => crop.Navigation.ModalStack.Count == 1);
            var preview = (Views.Crop.CropPreviewPage)crop.Navigation.ModalStack[0];
            var buttons = session.OnMain(() => preview.FindByName<StackLayout>("StackLayoutMain").Children.OfType<Button>().ToList());
            session.OnMain(() => ((IButtonController)buttons[0]).SendClicked());
            session.OnMain(() => preview.FindByName<StackLayout>("StackImage").Children.OfType<Renderers.Syncfusion.SfImageEditorEx>().Single()
                .SetCropRectangle(new Rectangle(10, 10, 40, 50)));
            session.OnMain(() => ((IButtonController)buttons[1]).SendClicked());

            // Closing the preview replaces the page's thumbnail with a new file, so the wait
            // checks for a changed path that exists on disk.
            session.WaitUntil(() => crop.Navigation.ModalStack.Count == 0 && page.ThumbnailPath != before && File.Exists(page.ThumbnailPath));
            using var image = SkiaSharp.SKBitmap.Decode(page.ThumbnailPath);
            // The new image is 40 by 50, the size of the crop rectangle.
            Assert.Equal((40, 50), (image.Width, image.Height));
            Assert.Equal(page.ThumbnailPath, viewModel.ThumbnailPages[0].ThumbnailPath);
        }
    }
}
