/*
 * Maps file extensions to kinds of document. The constants hold lowercase extensions with their
 * leading dot. Each Is* predicate lowercases its input and compares it with a fixed set of those
 * constants. DefaultIcon chains the predicates to pick an icon name. Input must include the dot:
 * ".PNG" matches IsPng, but "png" matches nothing. A null string throws in ToLower.
 */
namespace Talnodex.Theta.Helpers
{
    public static class FileExtensions
    {
        public const string Bmp = ".bmp";

        public const string Gif = ".gif";
        public const string Giff = ".giff";
        public const string Jpeg = ".jpeg";
        public const string Jpg = ".jpg";
        public const string Png = ".png";
        public const string Tif = ".tif";
        public const string Tiff = ".tiff";
        public const string Doc = ".doc";

        public const string Docm = ".docm";

        public const string Docx = ".docx";

        public const string Ppt = ".ppt";

        public const string Pptx = ".pptx";

        public const string Rtf = ".rtf";
        public const string Txt = ".txt";

        public const string Xls = ".xls";

        public const string Xlsm = ".xlsm";

        public const string Xlsx = ".xlsx";

        public const string Htm = ".htm";

        public const string Html = ".html";

        public const string Mht = ".mht";

        public const string Mhtml = ".mhtml";

        public const string Rar = ".rar";

        public const string Zip = ".zip";

        public const string Sevenzip = ".7zip";

        public const string Msg = ".msg";

        public const string Eml = ".eml";

        public const string PDF = ".pdf";

        public const string Xps = ".xps";

        public const string Svg = ".svg";

        public const string Vsdx = ".vsdx";

        public const string Vsd = ".vsd";

        public const string Vsdm = ".vsdm";

        public const string Vss = ".vss";

        public const string Vssx = ".vssx";

        public const string Vssm = ".vssm";

        public const string Vtx = ".vtx";

        public const string Vstm = ".vstm";

        public const string Vdx = ".vdx";

        public const string Vdw = ".vdw";

        public const string Vst = ".vst";

        public const string Vstx = ".vstx";

        public const string Vsx = ".vsx";

        /// <summary>
        /// Only raster formats count as images here. ".svg" has its own IsSvg and is not matched.
        /// </summary>
        public static bool IsImage(this string extension)
        {
            // ToLower uses the current culture, so the comparison follows that culture's casing
            // rules.
            extension = extension.ToLower();
            return extension == Gif
                   || extension == Giff
                   || extension == Jpg
                   || extension == Jpeg
                   || extension == Tif
                   || extension == Tiff
                   || extension == Png
                   || extension == Bmp;
        }

        public static bool IsPng(this string extension)
        {
            extension = extension.ToLower();
            return extension == Png;
        }

        public static bool IsJpg(this string extension)
        {
            extension = extension.ToLower();
            return extension == Jpg || extension == Jpeg;
        }

        public static bool IsTiff(this string extension)
        {
            extension = extension.ToLower();
            return extension == Tif || extension == Tiff;
        }

        public static bool IsBmp(this string extension)
        {
            extension = extension.ToLower();
            return extension == Bmp;
        }

        public static bool IsGif(this string extension)
        {
            extension = extension.ToLower();
            return extension == Gif || extension == Giff;
        }

        /// <summary>
        /// The macro-enabled ".docm" counts as Word, and ".xlsm" counts as Excel below.
        /// </summary>
        public static bool IsWord(this string extension)
        {
            extension = extension.ToLower();
            return extension == Doc || extension == Docx || extension == Docm;
        }

        public static bool IsExcel(this string extension)
        {
            extension = extension.ToLower();
            return extension == Xls || extension == Xlsx || extension == Xlsm;
        }

        public static bool IsPowerPoint(this string extension)
        {
            extension = extension.ToLower();
            return extension == Ppt || extension == Pptx;
        }

        /// <summary>
        /// RTF is treated as plain text, so ".rtf" gets the "txt" icon.
        /// </summary>
        public static bool IsText(this string extension)
        {
            extension = extension.ToLower();
            return extension == Txt || extension == Rtf;
        }

        /// <summary>
        /// Saved web archives (".mht" and ".mhtml") are grouped with HTML pages.
        /// </summary>
        public static bool IsHtml(this string extension)
        {
            extension = extension.ToLower();
            return extension == Htm || extension == Html || extension == Mht || extension == Mhtml;
        }

        /// <summary>
        /// RAR and the Sevenzip constant count as zip archives, so all three share the "zip" icon.
        /// </summary>
        public static bool IsZip(this string extension)
        {
            extension = extension.ToLower();
            return extension == Zip || extension == Rar || extension == Sevenzip;
        }

        /// <summary>
        /// Both ".eml" and ".msg" are treated as email.
        /// </summary>
        public static bool IsEmail(this string extension)
        {
            extension = extension.ToLower();
            return extension == Eml || extension == Msg;
        }

        public static bool IsPdf(this string extension)
        {
            extension = extension.ToLower();
            return extension == PDF;
        }

        public static bool IsXps(this string extension)
        {
            extension = extension.ToLower();
            return extension == Xps;
        }

        public static bool IsSvg(this string extension)
        {
            extension = extension.ToLower();
            return extension == Svg;
        }

        /// <summary>
        /// All thirteen Visio drawing, stencil and template extensions map to a single check, so
        /// every one of them gets the "vsd" icon.
        /// </summary>
        public static bool IsVisio(this string extension)
        {
            extension = extension.ToLower();
            return extension == Vsdx || extension == Vsd || extension == Vsdm || extension == Vss
                   || extension == Vssx || extension == Vssm || extension == Vtx || extension == Vstm
                   || extension == Vdx || extension == Vdw || extension == Vst || extension == Vstx
                   || extension == Vsx;
        }

        /// <summary>
        /// Unlike the predicates, this is a plain static method and is called as
        /// FileExtensions.DefaultIcon(ext). It returns the name of the first group that matches.
        /// The groups share no extension, so the order of the checks does not change the result.
        /// Each predicate lowercases the input again. For example, ".XLSX" gives "xls", ".vdx"
        /// gives "vsd", and ".svg" and ".mp3" match nothing.
        /// </summary>
        public static string DefaultIcon(string extension)
        {
            if (IsPdf(extension))
                return "pdf";
            if (IsImage(extension))
                return "image";
            if (IsWord(extension))
                return "doc";
            if (IsExcel(extension))
                return "xls";
            if (IsPowerPoint(extension))
                return "ppt";
            if (IsHtml(extension))
                return "html";
            if (IsText(extension))
                return "txt";
            if (IsZip(extension))
                return "zip";
            if (IsEmail(extension))
                return "email";
            if (IsXps(extension))
                return "xps";
            if (IsVisio(extension))
                return "vsd";

            // An empty string means no icon matched, so callers must handle "" rather than null.
            return string.Empty;
        }
    }
}
