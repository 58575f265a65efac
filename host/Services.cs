// The platform services the Forms code asks DependencyService for, done on this machine.
// FileService, the toast and the interstitial ad are stand-ins: there is no other app to open or
// share a file with, no toast window and no ad network, so they print what they would show.
using System.Net.Http.Headers;
using System.Reflection;
using PCLStorage;
using PDFtoImage;
using Talnodex.Theta.Helpers;
using Talnodex.Theta.Interfaces;
using Talnodex.Theta.Renderers.AdMob;
using Talnodex.Theta.Services;
using Xamarin.Forms;

namespace Talnodex.Theta.Host
{
    class FileService : IFileService
    {
        /// <summary>
        /// The root folder is PCLStorage's local storage, which Phone.Start points at the files
        /// folder under the app folder.
        /// </summary>
        public IFolder RootFolder => FileSystem.Current.LocalStorage;

        /// <summary>
        /// Open and share only print the path to the console; no other program receives the file.
        /// </summary>
        public void OpenFile(string filePath, bool useDefaultApp = true) => Console.WriteLine("Open file: " + filePath);

        public void SendFile(string filePath, bool useDefaultApp = true) => Console.WriteLine("Share file: " + filePath);

        public DateTime GetLastModified(string filePath) => File.GetLastWriteTime(filePath);
    }

    /// <summary>Reads and renders the working PDF with PDFtoImage (PDFium and SkiaSharp).</summary>
    class PdfService : IPdfService
    {
        byte[] _pdf;

        /// <summary>
        /// Must be called before any other member, since they all read the bytes copied here. A
        /// seekable stream is rewound first so the whole file is read whatever its position.
        /// </summary>
        public void SetWorkingFile(Stream pdfStream)
        {
            if (pdfStream.CanSeek)
                pdfStream.Seek(0, SeekOrigin.Begin);
            _pdf = pdfStream.ToBytes();
        }

        public PdfInfo GetPdfInfo()
        {
            var count = Conversion.GetPageCount(_pdf);
            // A file with no pages gives the default size of zero by zero, and since zero is not
            // greater than zero the mode comes out Portrait.
            var size = count > 0 ? Conversion.GetPageSize(_pdf, 0) : default;
            return new PdfInfo { PageCount = count, PdfMode = size.Width > size.Height ? PdfMode.Landscape : PdfMode.Portrait };
        }

        /// <summary>Renders the zero-based page into a new temporary image of the current tool.</summary>
        public async Task<string> CreateThumbnail(int pageNumber, int viewWidth, int viewHeight)
        {
            var file = await AppContext.CurrentViewModel.CreateTempImage();
            // The bytes are captured before the render starts, so a SetWorkingFile during the
            // background render does not change the file being drawn.
            var pdf = _pdf;
            await Task.Run(() =>
            {
                using var stream = File.Create(file.Path);
                // Rendering runs on a pool thread, keeping the main thread free. A width or height
                // of zero or less is passed as null for that side.
                Conversion.SaveJpeg(stream, pdf, pageNumber, options: new RenderOptions(
                    Width: viewWidth > 0 ? viewWidth : null, Height: viewHeight > 0 ? viewHeight : null));
            });
            return file.Path;
        }

        public async Task<List<string>> CreateThumbnails(List<int> pageNumbers, int viewWidth, int viewHeight)
        {
            var paths = new List<string>();
            // Pages render one after another, and the returned paths keep the order of
            // pageNumbers.
            foreach (var pageNumber in pageNumbers)
                paths.Add(await CreateThumbnail(pageNumber, viewWidth, viewHeight));
            return paths;
        }
    }

    /// <summary>Uploads and downloads over HTTP, raising the progress and completion events.</summary>
    class WebClientEx : IWebClientEx
    {
        /// <summary>
        /// One client shared by every transfer, with a five-minute limit on each request.
        /// </summary>
        static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromMinutes(5) };

        public event UploadProgressChanged UploadProgressChanged;
        public event UploadFileCompleted UploadFileCompleted;
        public event DownloadProgressChanged DownloadProgressChanged;
        public event DownloadFileCompleted DownloadFileCompleted;

        public Task UploadFile(string[] fileData, string address) =>
            UploadFile(fileData.Select(p => new Models.FileInfo { FileName = Path.GetFileName(p), FilePath = p }).ToArray(), address);

        public async Task UploadFile(Models.FileInfo[] lsFileInfo, string address)
        {
            // Start with an empty state and result; the completed event fires once in every case,
            // carrying an error, the response body, or both.
            var completed = new ProgressCompletedEventArgs { UserState = string.Empty, Result = new byte[0] };
            try
            {
                var form = new MultipartFormDataContent();
                foreach (var file in lsFileInfo)
                    form.Add(new ByteArrayContent(Read(file)), "file", file.FileName);
                // Progress is raised through Device.BeginInvokeOnMainThread. The percentage uses
                // long division, so 65536 bytes of 200000 gives 6553600 / 200000 = 32, and a total
                // of zero divides by one.
                var content = new ProgressContent(form, (sent, total) => Device.BeginInvokeOnMainThread(() =>
                    UploadProgressChanged?.Invoke(this, new ProgressChangedEventArgs(0, sent, 0, total, (int)(sent * 100 / Math.Max(total, 1)), null))));
                // Redirect can send the request to the THETA_SERVICE_URL base instead of the given
                // host.
                using var response = await Client.PostAsync(MicroService.Redirect(address), content);
                completed.Result = await response.Content.ReadAsByteArrayAsync();
                // The body is kept whatever the status, but only a success status puts its trimmed
                // text into UserState, which otherwise stays empty.
                if (response.IsSuccessStatusCode)
                    completed.UserState = System.Text.Encoding.UTF8.GetString(completed.Result).Trim();
            }
            catch (Exception e)
            {
                completed.Error = e;
            }
            // Raised after any failure too, so a listener always learns that the upload ended.
            UploadFileCompleted?.Invoke(this, completed);
        }

        static byte[] Read(Models.FileInfo file)
        {
            // An item with no stream is read from its path; a seekable stream is rewound so it is
            // sent from its start.
            if (file.Stream == null)
                return File.ReadAllBytes(file.FilePath);
            if (file.Stream.CanSeek)
                file.Stream.Seek(0, SeekOrigin.Begin);
            return file.Stream.ToBytes();
        }

        public async Task DownloadFile(string address)
        {
            var data = new MemoryStream();
            try
            {
                using var response = await Client.GetAsync(MicroService.Redirect(address), HttpCompletionOption.ResponseHeadersRead);
                if (response.IsSuccessStatusCode)
                {
                    // With no Content-Length header the total is zero, and the progress below then
                    // uses the bytes received so far as the total.
                    var total = response.Content.Headers.ContentLength ?? 0;
                    using var stream = await response.Content.ReadAsStreamAsync();
                    var buffer = new byte[64 * 1024];
                    int read;
                    while ((read = await stream.ReadAsync(buffer)) > 0)
                    {
                        data.Write(buffer, 0, read);
                        // Each report carries all the bytes received so far. With 200000 expected,
                        // the first 65536-byte read reports 32.768 percent; with no known total
                        // every report shows 100.
                        DownloadProgressChanged?.Invoke(this, new DownloadProgressChangedEventArgs
                        {
                            DataArray = data.ToArray(),
                            TotalLength = Math.Max(total, data.Length),
                            Percentage = data.Length * 100.0 / Math.Max(total, data.Length)
                        });
                    }
                }
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("Download failed: " + e.Message);
                // A failure empties what has arrived, so the completed event delivers an empty
                // array; a non-success status also delivers an empty array, since nothing was
                // read.
                data.SetLength(0);
            }
            DownloadFileCompleted?.Invoke(this, new DownloadProgressCompletedEventArgs { DataArray = data.ToArray() });
        }

        /// <summary>Sends the inner content in pieces, reporting the bytes sent.</summary>
        class ProgressContent : HttpContent
        {
            readonly HttpContent _inner;
            readonly Action<long, long> _progress;

            public ProgressContent(HttpContent inner, Action<long, long> progress)
            {
                _inner = inner;
                _progress = progress;
                // The inner headers are copied, so the request keeps the multipart content type
                // and its boundary.
                foreach (var header in inner.Headers)
                    Headers.TryAddWithoutValidation(header.Key, header.Value);
            }

            protected override async Task SerializeToStreamAsync(Stream stream, System.Net.TransportContext context)
            {
                // The whole inner body is buffered, then written in 64 KiB pieces: 150000 bytes
                // are reported at 65536, 131072 and 150000. An empty body writes nothing and
                // reports no progress.
                var bytes = await _inner.ReadAsByteArrayAsync();
                for (var sent = 0; sent < bytes.Length;)
                {
                    var count = Math.Min(64 * 1024, bytes.Length - sent);
                    await stream.WriteAsync(bytes.AsMemory(sent, count));
                    sent += count;
                    _progress(sent, bytes.Length);
                }
            }

            protected override bool TryComputeLength(out long length)
            {
                // The length comes from the inner content's header; when it has none, false is
                // returned and no length is given for the request.
                length = _inner.Headers.ContentLength ?? -1;
                return length >= 0;
            }
        }
    }

    /// <summary>The device facts of the app as a phone would give them; Close ends the app.</summary>
    class PhoneDevice : IDevice
    {
        static readonly AssemblyName App = typeof(App).Assembly.GetName();

        public int Brightness { get; set; } = 100;
        public int BrightnessMode { get; set; }
        public int VersionCode => App.Version.Major;
        public string VersionName => App.Version.ToString();
        public string PackageName => App.Name.ToLowerInvariant();
        public DeviceOrientations Orientation => DeviceOrientations.Portrait;

        public void SetStatusBarColor(Color color)
        {
        }

        public void Close()
        {
            Console.WriteLine("The app closed");
            // Closing only prints a line and marks the current Phone closed; the process keeps
            // running.
            Phone.Current.IsClosed = true;
        }
    }

    class ToastNotifier : IToastNotifier
    {
        public Task<bool> Notify(ToastNotificationType type, string title, string description, TimeSpan duration, object context = null)
        {
            Console.WriteLine($"Toast [{title}] {description}");
            return Task.FromResult(true);
        }
    }

    /// <summary>No ad network here: the interstitial loads and shows nothing.</summary>
    class AdMobInterstitial : IAdMobInterstitial
    {
        public string AdUnitId { get; set; } = AdmobId.AdsInterstitial;

        public void Load()
        {
        }

        public void Show()
        {
        }
    }
}
