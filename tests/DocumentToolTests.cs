/*
 * Exercises the document tools end to end: each test opens a tile through Session, queues the
 * paths the file pick will receive in Input, lets the tool run and checks the FileItem it leaves.
 * The output file is then read with PdfPig for its text and with PdfSharp for its structure.
 * Refusals come back only as text in session.Output, so those tests wait for the message and then
 * check that no item or tab change followed.
 */
using PdfSharp.Pdf.IO;
using Talnodex.Theta.Models;
using Talnodex.Theta.Renderers.View;
using Talnodex.Theta.ViewModels;
using Telerik.XamarinForms.DataControls;
using UglyToad.PdfPig;
using Xamarin.Forms;
using Xunit;

namespace Talnodex.Theta.Tests
{
    public class DocumentToolTests
    {
        /// <summary>
        /// Joins the pages' text with "|", so a two-page result reading "first page" and "third
        /// page" becomes exactly "first page|third page", which the merge test compares whole.
        /// </summary>
        static string Text(string pdf)
        {
            using var document = PdfDocument.Open(pdf);
            return string.Join("|", document.GetPages().Select(p => p.Text));
        }

        [Fact]
        public void ToPdfConvertsAWordDocumentATextFileAndAnImage()
        {
            // Each conversion in a session of its own: a second use within four hours asks for the purchase.
            string Convert(Func<Session, string> input)
            {
                using var session = new Session();
                // RunTool takes the page from OpenTool and one input path and returns the finished
                // row, whose Output names the written file.
                var item = session.RunTool(session.OpenTool("TO PDF"), input(session));
                Assert.Equal(FileStatus.Done, item.FileStatus);
                return item.Output.FilePath;
            }

            Assert.Contains("Plain words", Text(Convert(session =>
            {
                File.WriteAllText(Path.Combine(session.Folder, "note.txt"), "Plain words");
                return Path.Combine(session.Folder, "note.txt");
            })));
            Assert.Contains("Dear reader", Text(Convert(session =>
            {
                File.WriteAllText(Path.Combine(session.Folder, "letter.txt"), "Dear reader");
                // The text file is converted to "docx" first, so the tool receives a Word document
                // whose only text is still "Dear reader".
                return session.Convert(Path.Combine(session.Folder, "letter.txt"), "docx");
            })));
            using var imagePdf = PdfDocument.Open(Convert(session => session.MakePng("photo.png", 200, 100)));
            // Assert.Single fails on zero images and also on more than one, so the single PNG must
            // become exactly one image on page 1.
            Assert.Single(imagePdf.GetPage(1).GetImages());
        }

        [Fact]
        public void ToPdfRefusesAFileOfAnotherType()
        {
            using var session = new Session();
            var page = session.OpenTool("TO PDF");
            var archive = Path.Combine(session.Folder, "bundle.zip");
            File.WriteAllText(archive, "zip");
            // The queued path is what the pick started by the fab receives.
            session.Input.Enqueue(archive);
            session.OnMain(() => page.FindByName<FloatingActionButtonView>("fab").SendClicked());
            session.WaitUntil(() => session.Output.Contains("Input file format is not supported"));
            // Items is read on the main thread; it stays empty because a refused type never adds a
            // row.
            Assert.Empty(session.OnMain(() => ((AlphaBaseViewModel)page.BindingContext).Items));
        }

        [Fact]
        public void MergeJoinsThePdfsInTheOrderAddedLessTheOneSwipedAway()
        {
            using var session = new Session();
            var merge = (TabbedPage)session.OpenTool("MERGE");
            var select = merge.Children[0];
            var viewModel = (MergeViewModel)merge.BindingContext;
            foreach (var name in new[] { "first", "second", "third" })
            {
                // Each Add takes the next queued path, so the list is filled in the order first,
                // second, third.
                session.Input.Enqueue(session.MakePdf(name + ".pdf", name + " page"));
                session.Toolbar(select, "Add");
            }
            session.WaitUntil(() => viewModel.MergeItems.Count == 3);
            var list = Session.Find<RadListView>(select);
            session.OnMain(() => list.SwipeItem(viewModel.MergeItems[1], 50));
            // The assertion after both swipes means the 50 swipe leaves the item and the -120
            // swipe removes it: had the first removed it, index 1 would have named third.pdf and
            // only first.pdf would remain.
            session.OnMain(() => list.SwipeItem(viewModel.MergeItems[1], -120));
            Assert.Equal(new[] { "first.pdf", "third.pdf" }, viewModel.MergeItems.Select(f => f.FileName));

            session.OnMain(() => select.FindByName<FloatingActionButtonView>("fabProcess").SendClicked());
            // Processing moves the tabbed page to its second tab and adds one result row; both
            // conditions are awaited together.
            session.WaitUntil(() => merge.CurrentPage == merge.Children[1] && viewModel.Items.Count == 1);
            var item = session.OnMain(() => viewModel.Items[0]);
            Assert.Equal(FileStatus.Done, item.FileStatus);
            // Page order in the output follows the list order, less the removed file.
            Assert.Equal("first page|third page", Text(item.Output.FilePath));
        }

        [Fact]
        public void MergeRefusesFewerThanTwoFiles()
        {
            using var session = new Session();
            var merge = (TabbedPage)session.OpenTool("MERGE");
            session.Input.Enqueue(session.MakePdf("only.pdf", "only"));
            session.Toolbar(merge.Children[0], "Add");
            session.OnMain(() => merge.Children[0].FindByName<FloatingActionButtonView>("fabProcess").SendClicked());
            session.WaitUntil(() => session.Output.Contains("You need select at least 2 files"));
            // The refusal leaves the tabbed page on its select tab.
            Assert.Equal(merge.Children[0], merge.CurrentPage);
        }

        [Fact]
        public void CompressReturnsASmallerPdf()
        {
            using var session = new Session();
            // Twenty lines, each 40 x's followed by its number from 1 to 20, make a twenty-page
            // input.
            var input = session.MakePdf("big.pdf", Enumerable.Range(1, 20).Select(i => new string('x', 40) + i).ToArray());
            var page = session.OpenTool("COMPRESS");
            var changesOffTheMainThread = Session.ChangesOffTheMainThread(((AlphaBaseViewModel)page.BindingContext).Items);
            var item = session.RunTool(page, input);
            Assert.Equal(FileStatus.Done, item.FileStatus);
            // The count must still be 0 after the whole run, so every change to Items during
            // compression counts against it.
            Assert.Equal(0, changesOffTheMainThread());
            Assert.True(new System.IO.FileInfo(item.Output.FilePath).Length < new System.IO.FileInfo(input).Length);
            // The smaller file must still open in Import mode and keep all twenty pages.
            Assert.Equal(20, PdfReader.Open(item.Output.FilePath, PdfDocumentOpenMode.Import).PageCount);
        }

        [Fact]
        public void FlattenLeavesNoFormFieldAndKeepsItsValueOnThePage()
        {
            using var session = new Session();
            var html = Path.Combine(session.Folder, "form.html");
            File.WriteAllText(html, "<html><body><form><input type=\"checkbox\" name=\"agree\" checked><input type=\"text\" name=\"name\" value=\"Alice Smith\"></form></body></html>");
            // The checked box and the filled text field become the two AcroForm fields counted
            // below.
            var form = session.Convert(html, "pdf:writer_pdf_Export");
            byte[] tick;
            using (var document = PdfReader.Open(form, PdfDocumentOpenMode.Modify))
            {
                // LibreOffice marks the box /Yes but names its ticked appearance /on: made consistent, as a form editor writes it.
                var box = (PdfSharp.Pdf.PdfDictionary)document.AcroForm.Fields["agree"];
                box.Elements["/AS"] = box.Elements["/V"] = new PdfSharp.Pdf.PdfName("/on");
                // The unfiltered bytes of the box's "on" appearance are kept, so the check below
                // can find that same drawing among the flattened page's XObjects.
                tick = box.Elements.GetDictionary("/AP").Elements.GetDictionary("/N").Elements.GetDictionary("/on").Stream.UnfilteredValue;
                Assert.Equal(2, document.AcroForm.Fields.Names.Length);
                document.Save(form);
            }

            var item = session.RunTool(session.OpenTool("FLATTEN"), form);
            Assert.Equal(FileStatus.Done, item.FileStatus);
            var flat = PdfReader.Open(item.Output.FilePath, PdfDocumentOpenMode.Import);
            // No form dictionary may remain in the catalog, and the page keeps no annotations, so
            // the field widgets are gone as well.
            Assert.False(flat.Internals.Catalog.Elements.ContainsKey("/AcroForm"));
            Assert.Empty(flat.Pages[0].Annotations);
            Assert.Contains("Alice Smith", Text(item.Output.FilePath));
            var drawn = flat.Pages[0].Resources.Elements.GetDictionary("/XObject").Elements.Values;
            // At least one XObject on the page must have bytes equal to the ticked appearance,
            // which shows the checked box was drawn into the page content.
            Assert.Contains(drawn, x => ((PdfSharp.Pdf.Advanced.PdfReference)x).Value is PdfSharp.Pdf.PdfDictionary { Stream: not null } d && d.Stream.UnfilteredValue.SequenceEqual(tick));
        }

        [Fact]
        public void ToTextWritesEachPagesText()
        {
            using var session = new Session();
            var item = session.RunTool(session.OpenTool("TO TEXT"), session.MakePdf("words.pdf", "Alpha words", "Beta words"));
            Assert.Equal(FileStatus.Done, item.FileStatus);
            Assert.Equal(".txt", item.Output.Extension);
            // \s+ accepts any run of whitespace between the two pages' texts.
            Assert.Matches("Alpha words\\s+Beta words", File.ReadAllText(item.Output.FilePath));
        }

        [Fact]
        public void ToImagesZipsTheDocumentsImages()
        {
            using var session = new Session();
            var pdf = Path.Combine(session.Folder, "pictures.pdf");
            using (var document = new PdfSharp.Pdf.PdfDocument())
            {
                // Each pass adds a page holding one square PNG, 40 and then 60 pixels wide, so the
                // document has two images on two pages.
                foreach (var size in new[] { 40, 60 })
                {
                    using var graphics = PdfSharp.Drawing.XGraphics.FromPdfPage(document.AddPage());
                    graphics.DrawImage(PdfSharp.Drawing.XImage.FromFile(session.MakePng($"p{size}.png", size, size)), 50, 50);
                }
                document.Save(pdf);
            }
            var item = session.RunTool(session.OpenTool("TO IMAGES"), pdf);
            Assert.Equal(FileStatus.Done, item.FileStatus);
            using var zip = System.IO.Compression.ZipFile.OpenRead(item.Output.FilePath);
            // One zip entry is expected for each of the two images.
            Assert.Equal(2, zip.Entries.Count);
        }

        [Fact]
        public void ACorruptPdfEndsAsAFailedConversion()
        {
            using var session = new Session();
            var input = Path.Combine(session.Folder, "broken.pdf");
            // The file starts with a PDF header but holds no valid body, which a reader fails to
            // parse.
            File.WriteAllText(input, "%PDF-1.4 this is not a PDF");
            var item = session.RunTool(session.OpenTool("FLATTEN"), input);
            Assert.Equal(FileStatus.ConvertFailed, item.FileStatus);
            // A failed row shows "Conversion failed" as its detail.
            Assert.Equal("Conversion failed", item.DisplayDetail);
        }
    }
}
