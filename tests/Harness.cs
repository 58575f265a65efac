using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using Talnodex.Theta.Host;
using Xamarin.Forms;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Talnodex.Theta.Tests
{
    /// <summary>
    /// One test's run of the app: its own app folder, the console's input and output, and the PDF
    /// service stand-in on a free 127.0.0.1 port (one per test run).
    /// </summary>
    public sealed class Session : IDisposable
    {
        static readonly Lazy<string> Service = new Lazy<string>(StartService);
        static Process _service;

        public readonly string Folder = Directory.CreateTempSubdirectory("theta-test").FullName;
        public readonly Queue<string> Input = new Queue<string>();
        readonly StringWriter _output = new StringWriter();
        public Phone Phone { get; }

        static Session() => PdfSharp.Fonts.GlobalFontSettings.FontResolver = new DejaVuFonts();

        public Session()
        {
            Environment.SetEnvironmentVariable("THETA_SERVICE_URL", Service.Value);
            Console.SetIn(new QueueReader(Input));
            Console.SetOut(TextWriter.Synchronized(_output));
            Console.SetError(Console.Out);
            Phone = Phone.Start(Path.Combine(Folder, "app"));
            Phone.WaitForMenu();
        }

        public string Output => _output.ToString();

        public static string ServiceFolder => Path.Combine(Path.GetTempPath(), "theta-test-service");

        static string StartService()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var url = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var dll = Path.Combine(Root, "stubs", "PdfService", "bin", new DirectoryInfo(System.AppContext.BaseDirectory).Parent.Name, "net10.0", "PdfService.dll");
            var start = new ProcessStartInfo("dotnet") { ArgumentList = { dll, "--urls", url, "--files", ServiceFolder } };
            start.Environment["Logging__LogLevel__Default"] = "Warning";
            _service = Process.Start(start);
            AppDomain.CurrentDomain.ProcessExit += (s, e) => _service.Kill(true);
            using var client = new HttpClient();
            for (var i = 0; i < 200; i++)
            {
                try
                {
                    client.GetAsync(url + "/Micro/DownloadFile?fileName=none").Wait();
                    return url;
                }
                catch (AggregateException)
                {
                    Thread.Sleep(100);
                }
            }
            throw new TimeoutException("The PDF service did not start");
        }

        static string Root
        {
            get
            {
                var dir = new DirectoryInfo(System.AppContext.BaseDirectory);
                while (!File.Exists(Path.Combine(dir.FullName, "Talnodex.Theta.sln")))
                    dir = dir.Parent;
                return dir.FullName;
            }
        }

        /// <summary>Runs func on the main thread, as the app's code runs (at once when already there).</summary>
        public T OnMain<T>(Func<T> func) => Phone.MainLoop.IsCurrent ? func() : Phone.MainLoop.Invoke(func).Result;

        public void OnMain(Action action) => OnMain(() => { action(); return true; });

        public void WaitUntil(Func<bool> condition, double seconds = 120) => Phone.WaitUntil(condition, seconds);

        /// <summary>From now on, counts the list's changes raised off the main thread.</summary>
        public static Func<int> ChangesOffTheMainThread(System.Collections.Specialized.INotifyCollectionChanged list)
        {
            var count = 0;
            list.CollectionChanged += (s, e) =>
            {
                if (!Phone.MainLoop.IsCurrent)
                    Interlocked.Increment(ref count);
            };
            return () => count;
        }

        /// <summary>Taps the menu tile with this text and waits for its page.</summary>
        public Page OpenTool(string text)
        {
            var before = OnMain(() => Phone.Navigation.CurrentPage);
            OnMain(() =>
            {
                var list = Phone.Menu.FindByName<Syncfusion.ListView.XForms.SfListView>("lvMainItems");
                list.TapItem(Phone.Menu.ViewModel.MenuItems.First(m => m.Text == text));
            });
            WaitUntil(() => Phone.Navigation.CurrentPage != before);
            return OnMain(() => Phone.Navigation.CurrentPage);
        }

        /// <summary>A PDF written without compression, with one page per text, each page drawing its text.</summary>
        public string MakePdf(string name, params string[] pageTexts)
        {
            var path = Path.Combine(Folder, name);
            using var document = new PdfDocument();
            document.Options.NoCompression = true;
            document.Options.CompressContentStreams = false;
            foreach (var text in pageTexts)
            {
                var page = document.AddPage();
                using var graphics = XGraphics.FromPdfPage(page);
                graphics.DrawString(text, new XFont("DejaVu Sans", 20), XBrushes.Black, new XPoint(50, 100));
            }
            document.Save(path);
            return path;
        }

        /// <summary>A PNG of the given size, red with a blue square.</summary>
        public string MakePng(string name, int width, int height)
        {
            var path = Path.Combine(Folder, name);
            using var bitmap = new SkiaSharp.SKBitmap(width, height);
            using (var canvas = new SkiaSharp.SKCanvas(bitmap))
            {
                canvas.Clear(SkiaSharp.SKColors.Red);
                canvas.DrawRect(width / 4, height / 4, width / 2, height / 2, new SkiaSharp.SKPaint { Color = SkiaSharp.SKColors.Blue });
            }
            using var file = File.Create(path);
            bitmap.Encode(file, SkiaSharp.SKEncodedImageFormat.Png, 100);
            return path;
        }

        /// <summary>Converts a file of the test's folder with LibreOffice (for a .docx, or a PDF with a form).</summary>
        public string Convert(string path, string format)
        {
            var start = new ProcessStartInfo("soffice") { ArgumentList = { "-env:UserInstallation=file://" + Path.Combine(Folder, "profile"), "--headless", "--convert-to", format, "--outdir", Folder, path }, RedirectStandardOutput = true };
            Process.Start(start).WaitForExit();
            return Path.Combine(Folder, Path.GetFileNameWithoutExtension(path) + "." + format.Split(':')[0]);
        }

        /// <summary>The elements of type T in the page's tree, in order.</summary>
        public static IEnumerable<T> FindAll<T>(Element root) where T : Element =>
            (root is T found ? new[] { found } : new T[0]).Concat(((IElementController)root).LogicalChildren.SelectMany(FindAll<T>));

        public static T Find<T>(Element root) where T : Element => FindAll<T>(root).First();

        /// <summary>Taps the tool page's + with the picker answering path, and waits for the new row.</summary>
        public Talnodex.Theta.Models.FileItem RunTool(Page page, string path)
        {
            var viewModel = (Talnodex.Theta.ViewModels.AlphaBaseViewModel)page.BindingContext;
            var count = OnMain(() => viewModel.Items.Count);
            Input.Enqueue(path);
            OnMain(() => page.FindByName<Talnodex.Theta.Renderers.View.FloatingActionButtonView>("fab").SendClicked());
            WaitUntil(() => viewModel.Items.Count > count);
            return OnMain(() => viewModel.Items.First());
        }

        /// <summary>A user's tap on the button with this text.</summary>
        public void Tap(Element root, string text) => OnMain(() => ((IButtonController)FindAll<Button>(root).Single(b => b.Text == text)).SendClicked());

        /// <summary>A user's tap on the toolbar item with this text.</summary>
        public void Toolbar(Page page, string text) => OnMain(() => ((IMenuItemController)page.ToolbarItems.Single(t => t.Text == text)).Activate());

        public void Dispose()
        {
            Console.SetIn(TextReader.Null);
            Console.SetOut(new StreamWriter(Console.OpenStandardOutput()) { AutoFlush = true });
            Console.SetError(new StreamWriter(Console.OpenStandardError()) { AutoFlush = true });
        }

        class DejaVuFonts : PdfSharp.Fonts.IFontResolver
        {
            public PdfSharp.Fonts.FontResolverInfo ResolveTypeface(string familyName, bool bold, bool italic) => new PdfSharp.Fonts.FontResolverInfo("DejaVuSans");

            public byte[] GetFont(string faceName) => File.ReadAllBytes("/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf");
        }

        /// <summary>The console's input: the lines a test queued, then the end of input.</summary>
        class QueueReader : TextReader
        {
            readonly Queue<string> _lines;

            public QueueReader(Queue<string> lines) => _lines = lines;

            public override string ReadLine()
            {
                lock (_lines)
                    return _lines.Count > 0 ? _lines.Dequeue() : null;
            }
        }
    }
}
