/*
 * Sends GET requests to the remote PDF service and returns the response body as text. Each
 * operation fills a format string from Constants.ServiceUrl with its arguments, each turned into a
 * string and escaped. Redirect can move any address onto another base, and WebClientEx uses it for
 * its uploads and downloads too.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Url = Talnodex.Theta.Constants.ServiceUrl;

namespace Talnodex.Theta.Services
{
    /// <summary>
    /// Calls the remote PDF service with the addresses of Constants.ServiceUrl, each argument escaped,
    /// and returns the service's text answer as it is. When THETA_SERVICE_URL is set, each request
    /// goes to that base with the path and query of the address built.
    /// </summary>
    public class MicroService : IMicroService
    {
        static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromMinutes(5) };

        /// <summary>
        /// With THETA_SERVICE_URL set, the base loses its trailing slashes and gets the address's
        /// path and query, so a base ending in "/" and a path "/api/x?f=1" join with one slash. The
        /// address must be absolute, or new Uri throws.
        /// </summary>
        public static string Redirect(string address)
        {
            var serviceUrl = Environment.GetEnvironmentVariable("THETA_SERVICE_URL");
            if (string.IsNullOrEmpty(serviceUrl))
                return address;
            return serviceUrl.TrimEnd('/') + new Uri(address).PathAndQuery;
        }

        static async Task<string> Get(string format, params object[] args)
        {
            // Each argument becomes a string, null as empty, and is escaped before going into its
            // placeholder; GetStringAsync throws on a non-success status.
            var address = string.Format(format, Array.ConvertAll(args, a => (object)Uri.EscapeDataString(Convert.ToString(a) ?? "")));
            return await Client.GetStringAsync(Redirect(address));
        }

        public Task<string> ConvertFile(string fileName, string outputType) => Get(Url.ConvertFileUrl, fileName, outputType);

        public Task<string> CompressFile(string fileName) => Get(Url.CompressFileUrl, fileName);

        public Task<string> FlattenFile(string fileName) => Get(Url.FlattenFileUrl, fileName);

        /// <summary>
        /// The names are joined with semicolons, which escaping turns into %3B, so a.pdf and b.pdf
        /// go as "a.pdf%3Bb.pdf".
        /// </summary>
        public Task<string> MergeFile(List<string> lsFiles) => Get(Url.MergeFileUrl, string.Join(";", lsFiles));

        public Task<string> FetchPages(string fileName, string pages) => Get(Url.FetchPageUrl, fileName, pages);

        public Task<string> DeletePages(string fileName, string pages) => Get(Url.DeletePageUrl, fileName, pages);

        public Task<string> RotatePages(string fileName, string pages, string degress) => Get(Url.RotatePageUrl, fileName, pages, degress);

        public Task<string> ReorderPages(string fileName, string pages) => Get(Url.ReorderPageUrl, fileName, pages);

        public Task<string> ExtractText(string fileName) => Get(Url.ExtractTextUrl, fileName);

        public Task<string> ExtractImage(string fileName) => Get(Url.ExtractImageUrl, fileName);

        public Task<string> EncryptPdf(string fileName, string userPassword, string ownerPassword) => Get(Url.EncryptPdfUrl, fileName, userPassword, ownerPassword);

        public Task<string> DecryptPdf(string fileName, string userPassword, string ownerPassword) => Get(Url.DecryptPdfUrl, fileName, userPassword, ownerPassword);

        /// <summary>
        /// Every argument fills a placeholder, so the bool is sent as its string form, "True" or
        /// "False".
        /// </summary>
        public Task<string> InsertPurchase(string platform = "", string deviceId = "", string model = "", string version = "", string appName = "", string appVersion = "", string item = "", bool status = false) =>
            Get(Url.InsertPurchaseUrl, platform, deviceId, model, version, appName, appVersion, item, status);
    }
}
