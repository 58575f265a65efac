// Stand-in for the remote PDF service the app sends its files to (not reachable from here): the
// routes the app calls under /Micro/, doing the real work with PDFsharp, PdfPig and LibreOffice
// (headless). Files live in one folder of its own (--files, else a folder in the temp folder). A
// piece of work it cannot do, or an upload with no file, answers an empty body; DownloadFile of an
// unknown name answers 404, and an upload that fails answers 500.
using System.Diagnostics;
using System.IO.Compression;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;

var builder = WebApplication.CreateBuilder(args);
if (string.IsNullOrEmpty(builder.Configuration["urls"]))
    builder.WebHost.UseUrls("http://127.0.0.1:5080");
var app = builder.Build();
PdfSharp.Fonts.GlobalFontSettings.FontResolver = new DejaVuFonts();
var files = new FileStore(builder.Configuration["files"] ?? Path.Combine(Path.GetTempPath(), "PdfService"));

var micro = app.MapGroup("/Micro");

micro.MapPost("/UploadFile", async (HttpRequest request) =>
{
    var form = await request.ReadFormAsync();
    var file = form.Files.FirstOrDefault();
    if (file == null)
        return "";
    var name = files.NewName(Path.GetExtension(file.FileName));
    using (var stream = File.Create(files.PathOf(name)))
        await file.CopyToAsync(stream);
    return name;
}).DisableAntiforgery();

micro.MapGet("/DownloadFile", (string fileName) =>
    files.Exists(fileName) ? Results.File(files.PathOf(fileName), "application/octet-stream") : Results.NotFound());

micro.MapGet("/ConvertFile", (string fileName, string outputType) => files.Try(() => files.Convert(fileName, outputType)));

micro.MapGet("/CompressPdf", (string fileName) => files.Try(() =>
{
    using var document = files.Open(fileName, PdfDocumentOpenMode.Modify);
    document.Options.NoCompression = false;
    document.Options.CompressContentStreams = true;
    document.Options.FlateEncodeMode = PdfFlateEncodeMode.BestCompression;
    document.Options.EnableCcittCompressionForBilevelImages = true;
    document.Options.UseFlateDecoderForJpegImages = PdfUseFlateDecoderForJpegImages.Automatic;
    foreach (var stream in document.Internals.GetAllObjects().OfType<PdfDictionary>().Select(d => d.Stream))
        if (stream != null && !stream.IsFiltered())
            stream.Zip();
    return files.Save(document, ".pdf");
}));

micro.MapGet("/FlattenPdf", (string fileName) => files.Try(() =>
{
    using var document = files.Open(fileName, PdfDocumentOpenMode.Modify);
    if (document.Internals.Catalog.Elements.ContainsKey("/AcroForm"))
    {
        document.Flatten();
        FileStore.DrawFieldsIntoPages(document);
    }
    return files.Save(document, ".pdf");
}));

micro.MapGet("/MergePdf", (HttpRequest request) => files.Try(() =>
{
    using var merged = new PdfDocument();
    foreach (var name in Split(request.Query["files"]))
    {
        using var document = files.Open(name, PdfDocumentOpenMode.Import);
        foreach (var page in document.Pages)
            merged.AddPage(page);
    }
    return files.Save(merged, ".pdf");
}));

micro.MapGet("/FetchPages", (string fileName, string pages) => files.Try(() => files.Pick(fileName, Pages(pages))));

micro.MapGet("/ReorderPages", (string fileName, string pages) => files.Try(() => files.Pick(fileName, Pages(pages))));

micro.MapGet("/DeletePages", (string fileName, string pages) => files.Try(() =>
{
    using var document = files.Open(fileName, PdfDocumentOpenMode.Import);
    var deleted = Pages(pages).ToHashSet();
    return files.Pick(fileName, Enumerable.Range(1, document.PageCount).Where(p => !deleted.Contains(p)).ToList());
}));

micro.MapGet("/RotatePages", (string fileName, string pages, string degress) => files.Try(() =>
{
    var numbers = Pages(pages);
    var degrees = Split(degress).Select(d => (int)double.Parse(d, System.Globalization.CultureInfo.InvariantCulture)).ToList();
    if (numbers.Count != degrees.Count || degrees.Any(d => d % 90 != 0))
        return "";
    using var document = files.Open(fileName, PdfDocumentOpenMode.Modify);
    for (var i = 0; i < numbers.Count; i++)
    {
        var page = document.Pages[numbers[i] - 1];
        page.Rotate = ((page.Rotate + degrees[i]) % 360 + 360) % 360;
    }
    return files.Save(document, ".pdf");
}));

micro.MapGet("/ExtractText", (string fileName) => files.Try(() =>
{
    using var document = UglyToad.PdfPig.PdfDocument.Open(files.PathOf(fileName));
    var text = string.Join(Environment.NewLine, document.GetPages().Select(p =>
        UglyToad.PdfPig.DocumentLayoutAnalysis.TextExtractor.ContentOrderTextExtractor.GetText(p)));
    var name = files.NewName(".txt");
    File.WriteAllText(files.PathOf(name), text);
    return name;
}));

micro.MapGet("/ExtractImage", (string fileName) => files.Try(() =>
{
    using var document = UglyToad.PdfPig.PdfDocument.Open(files.PathOf(fileName));
    var name = files.NewName(".zip");
    using (var zip = ZipFile.Open(files.PathOf(name), ZipArchiveMode.Create))
    {
        foreach (var page in document.GetPages())
        {
            var index = 1;
            foreach (var image in page.GetImages())
            {
                var png = image.TryGetPng(out var bytes);
                var entry = zip.CreateEntry($"page{page.Number}_image{index++}{(png ? ".png" : ".jpg")}");
                using var stream = entry.Open();
                stream.Write(png ? bytes : image.RawBytes.ToArray());
            }
        }
    }
    return name;
}));

micro.MapGet("/EncryptPdf", (string fileName, string userPassword, string ownerPassword) => files.Try(() =>
{
    if (string.IsNullOrEmpty(userPassword) || string.IsNullOrEmpty(ownerPassword))
        return "";
    using var document = files.Open(fileName, PdfDocumentOpenMode.Modify);
    document.SecuritySettings.UserPassword = userPassword;
    document.SecuritySettings.OwnerPassword = ownerPassword;
    return files.Save(document, ".pdf");
}));

micro.MapGet("/DecryptPdf", (string fileName, string userPassword, string ownerPassword) => files.Try(() =>
{
    using var document = PdfReader.Open(files.PathOf(fileName), string.IsNullOrEmpty(ownerPassword) ? userPassword : ownerPassword, PdfDocumentOpenMode.Modify);
    document.SecurityHandler.SetEncryptionToNoneAndResetPasswords();
    return files.Save(document, ".pdf");
}));

micro.MapGet("/InsertPurchase", (HttpRequest request) => files.Try(() =>
{
    var id = Guid.NewGuid().ToString();
    var record = new Dictionary<string, string> { ["id"] = id, ["time"] = DateTime.UtcNow.ToString("o") };
    foreach (var key in new[] { "platform", "deviceId", "model", "version", "appName", "appVersion", "item", "status" })
        record[key] = request.Query[key];
    File.AppendAllText(files.PathOf("purchases.jsonl"), System.Text.Json.JsonSerializer.Serialize(record) + "\n");
    return id;
}));

app.Run();

static List<string> Split(string list) =>
    (list ?? "").Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).ToList();

static List<int> Pages(string pages) => Split(pages).Select(int.Parse).ToList();

/// <summary>The service's folder of files, and the document work on them.</summary>
class FileStore
{
    readonly string _folder;

    public FileStore(string folder)
    {
        _folder = Path.GetFullPath(folder);
        Directory.CreateDirectory(_folder);
    }

    public string NewName(string extension) => Guid.NewGuid().ToString("N") + extension;

    /// <summary>The path of a stored file; a name that leaves the folder is refused.</summary>
    public string PathOf(string name)
    {
        if (string.IsNullOrEmpty(name) || Path.GetFileName(name) != name)
            throw new ArgumentException("Not a stored file name: " + name);
        return Path.Combine(_folder, name);
    }

    public bool Exists(string name) => !string.IsNullOrEmpty(name) && Path.GetFileName(name) == name && File.Exists(PathOf(name));

    public PdfDocument Open(string name, PdfDocumentOpenMode mode) => PdfReader.Open(PathOf(name), mode);

    public string Save(PdfDocument document, string extension)
    {
        var name = NewName(extension);
        document.Save(PathOf(name));
        return name;
    }

    /// <summary>
    /// Makes each field page content after PDFsharp's Flatten: a field's text value is drawn where the
    /// field is, any other field's appearance (a checkbox's or radio button's, the one of its state) is
    /// drawn there; then the widgets and the form are dropped.
    /// </summary>
    public static void DrawFieldsIntoPages(PdfDocument document)
    {
        foreach (var page in document.Pages)
        {
            var annotations = page.Elements.GetArray("/Annots");
            if (annotations == null)
                continue;
            var kept = new PdfArray(document);
            var appearances = new System.Text.StringBuilder();
            var resources = page.Elements.GetDictionary("/Resources") ?? new PdfDictionary(document);
            var xObjects = resources.Elements.GetDictionary("/XObject") ?? new PdfDictionary(document);
            page.Elements["/Resources"] = resources;
            resources.Elements["/XObject"] = xObjects;
            var widgets = Enumerable.Range(0, annotations.Elements.Count).Select(i => (Item: annotations.Elements[i], Widget: annotations.Elements.GetDictionary(i))).ToList();
            using (var graphics = PdfSharp.Drawing.XGraphics.FromPdfPage(page, PdfSharp.Drawing.XGraphicsPdfPageOptions.Append))
            {
                foreach (var (item, widget) in widgets)
                {
                    if (widget?.Elements.GetName("/Subtype") != "/Widget")
                    {
                        kept.Elements.Add(item);
                        continue;
                    }
                    var rect = widget.Elements.GetRectangle("/Rect");
                    var area = new PdfSharp.Drawing.XRect(rect.X1, page.Height.Point - rect.Y2, rect.Width, rect.Height);
                    var value = (widget.Elements["/V"] ?? widget.Elements.GetDictionary("/Parent")?.Elements["/V"]) as PdfString;
                    var states = widget.Elements.GetDictionary("/AP")?.Elements.GetDictionary("/N");
                    var normal = states is { Stream: null } ? states.Elements[widget.Elements.GetName("/AS")] : widget.Elements.GetDictionary("/AP")?.Elements["/N"];
                    if (value != null)
                    {
                        var size = System.Text.RegularExpressions.Regex.Match(widget.Elements.GetString("/DA") ?? "", @"([\d.]+)\s+Tf");
                        var font = new PdfSharp.Drawing.XFont("DejaVu Sans", size.Success && double.Parse(size.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture) > 0
                            ? double.Parse(size.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture) : 10);
                        graphics.DrawString(value.Value, font, PdfSharp.Drawing.XBrushes.Black, area, PdfSharp.Drawing.XStringFormats.CenterLeft);
                    }
                    else if (normal is PdfSharp.Pdf.Advanced.PdfReference { Value: PdfDictionary { Stream: not null } form } appearance)
                    {
                        var box = form.Elements.GetRectangle("/BBox");
                        var name = "/Field" + appearances.Length;
                        xObjects.Elements[name] = appearance;
                        appearances.Append(System.FormattableString.Invariant($"q 1 0 0 1 {rect.X1 - box.X1} {rect.Y1 - box.Y1} cm {name} Do Q\n"));
                    }
                }
            }
            page.Contents.AppendContent().CreateStream(System.Text.Encoding.ASCII.GetBytes(appearances.ToString()));
            page.Elements["/Annots"] = kept;
        }
        document.Internals.Catalog.Elements.Remove("/AcroForm");
    }

    /// <summary>A new PDF of the given pages (1-based) of the stored one, in the order given.</summary>
    public string Pick(string name, List<int> pages)
    {
        using var document = Open(name, PdfDocumentOpenMode.Import);
        if (pages.Count == 0 || pages.Any(p => p < 1 || p > document.PageCount))
            return "";
        using var result = new PdfDocument();
        foreach (var page in pages)
            result.AddPage(document.Pages[page - 1]);
        return Save(result, ".pdf");
    }

    /// <summary>Converts a stored document to outputType (.pdf) with LibreOffice, headless.</summary>
    public string Convert(string name, string outputType)
    {
        var format = outputType.TrimStart('.');
        var work = Directory.CreateTempSubdirectory("convert");
        try
        {
            var start = new ProcessStartInfo("soffice")
            {
                ArgumentList = { "-env:UserInstallation=file://" + Path.Combine(work.FullName, "profile"), "--headless", "--convert-to", format, "--outdir", work.FullName, PathOf(name) },
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            using (var process = Process.Start(start))
            {
                process.StandardOutput.ReadToEndAsync();
                process.StandardError.ReadToEndAsync();
                if (!process.WaitForExit(180_000))
                {
                    process.Kill(true);
                    return "";
                }
            }
            var converted = Path.Combine(work.FullName, Path.GetFileNameWithoutExtension(name) + "." + format);
            if (!File.Exists(converted))
                return "";
            var result = NewName("." + format);
            File.Move(converted, PathOf(result));
            return result;
        }
        finally
        {
            work.Delete(true);
        }
    }

    /// <summary>The work's answer, or an empty body when it cannot be done.</summary>
    public string Try(Func<string> work)
    {
        try
        {
            return work();
        }
        catch (Exception e)
        {
            Console.Error.WriteLine("Cannot do it: " + e.Message);
            return "";
        }
    }
}

/// <summary>Gives PDFsharp the machine's DejaVu fonts (fonts-dejavu-core) for any family asked for.</summary>
class DejaVuFonts : PdfSharp.Fonts.IFontResolver
{
    public PdfSharp.Fonts.FontResolverInfo ResolveTypeface(string familyName, bool bold, bool italic)
    {
        var family = familyName.Contains("Courier", StringComparison.OrdinalIgnoreCase) || familyName.Contains("Mono", StringComparison.OrdinalIgnoreCase) ? "DejaVuSansMono"
            : familyName.Contains("Times", StringComparison.OrdinalIgnoreCase) || familyName.Contains("Serif", StringComparison.OrdinalIgnoreCase) ? "DejaVuSerif"
            : "DejaVuSans";
        return new PdfSharp.Fonts.FontResolverInfo(family + (bold ? "-Bold" : ""), false, italic);
    }

    public byte[] GetFont(string faceName) => File.ReadAllBytes($"/usr/share/fonts/truetype/dejavu/{faceName}.ttf");
}
