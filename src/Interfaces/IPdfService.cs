/*
 * Abstracts a PDF reader over a working document stream, giving its details and page thumbnails
 * sized to a view, each returned as a string.
 */
using System.Threading.Tasks;
using PCLStorage;
using System.Collections.Generic;
using System.IO;
namespace Talnodex.Theta.Interfaces
{
	public interface IPdfService
	{
		void SetWorkingFile(Stream pdfStream);
		PdfInfo GetPdfInfo();
		Task<string> CreateThumbnail(int pageNumber, int viewWidth, int viewHeight);
		Task<List<string>> CreateThumbnails(List<int> pageNumbers, int viewWidth, int viewHeight);
	}

	public enum PdfMode
	{
		Portrait,
		Landscape
	}
}
