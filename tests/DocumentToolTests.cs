using PdfSharp.Pdf.IO;
using Talnodex.Theta.Models;
using Talnodex.Theta.Renderers.View;
using Talnodex.Theta.ViewModels;
using Xamarin.Forms;
using Xunit;

namespace Talnodex.Theta.Tests
{
    public class DocumentToolTests
    {
        /// <summary>Taps the page's + with the picker answering path, and waits for the row to end.</summary>
        static FileItem RunTool(Session session, Page page, string path)
        {
            var viewModel = (AlphaBaseViewModel)page.BindingContext;
            session.Input.Enqueue(path);
            session.OnMain(() => page.FindByName<FloatingActionButtonView>("fab").SendClicked());
            session.WaitUntil(() => viewModel.Items.Count > 0);
            return session.OnMain(() => viewModel.Items.First());
        }

        [Fact]
        public void CompressReturnsASmallerPdf()
        {
            using var session = new Session();
            var input = session.MakePdf("big.pdf", Enumerable.Range(1, 20).Select(i => new string('x', 40) + i).ToArray());
            var page = session.OpenTool("COMPRESS");
            var item = RunTool(session, page, input);
            Assert.Equal(FileStatus.Done, item.FileStatus);
            Assert.True(new System.IO.FileInfo(item.Output.FilePath).Length < new System.IO.FileInfo(input).Length);
            Assert.Equal(20, PdfReader.Open(item.Output.FilePath, PdfDocumentOpenMode.Import).PageCount);
        }

        [Fact]
        public void ACorruptPdfEndsAsAFailedConversion()
        {
            using var session = new Session();
            var input = Path.Combine(session.Folder, "broken.pdf");
            File.WriteAllText(input, "%PDF-1.4 this is not a PDF");
            var item = RunTool(session, session.OpenTool("FLATTEN"), input);
            Assert.Equal(FileStatus.ConvertFailed, item.FileStatus);
            Assert.Equal("Conversion failed", item.DisplayDetail);
        }
    }
}
