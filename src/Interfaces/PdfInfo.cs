namespace Talnodex.Theta.Interfaces
{
    /// <summary>
    /// What IPdfService reads of the working file: its page count and whether its first page is
    /// wider than tall.
    /// </summary>
    public class PdfInfo
    {
        public int PageCount { get; set; }
        public PdfMode PdfMode { get; set; }
    }
}
