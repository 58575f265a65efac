/*
 * Gathers fixed strings the rest of the app depends on. These include the display title and
 * author, query-string templates for the remote PDF service, store page addresses, and keys that
 * tie together values and messages passed between screens. The templates are filled with
 * string.Format. AppInfo asks DependencyService for the platform package name each time it is
 * read.
 */
using Talnodex.Theta.Interfaces;
using Xamarin.Forms;

namespace Talnodex.Theta
{
    public class Constants
    {
        public const string AppTitle = "PDF Tool Ultimate";

        public const string Author = "Talnodex";

        public const int DelayTime = 4;

        #region Service Urls
        /// <summary>
        /// Each template uses positional placeholders, so arguments to string.Format must follow
        /// the order {0}, {1} and so on. Passing fewer arguments than the highest index needs
        /// throws FormatException. string.Format does no URL encoding, so any escaping of file
        /// names, page lists or passwords has to happen before the call.
        /// </summary>
        public class ServiceUrl
        {
            public const string UploadFileUrl = "http://www.pdfservice.example/Micro/UploadFile?platform={0}&deviceId={1}&model={2}&version={3}&appName={4}&appVersion={5}&isPurchased={6}";
            public const string ConvertFileUrl = "http://www.pdfservice.example/Micro/ConvertFile?fileName={0}&outputType={1}";
            public const string DownloadFileUrl = "http://www.pdfservice.example/Micro/DownloadFile?fileName={0}";
            public const string CompressFileUrl = "http://www.pdfservice.example/Micro/CompressPdf?fileName={0}";
            public const string FlattenFileUrl = "http://www.pdfservice.example/Micro/FlattenPdf?fileName={0}";
            public const string MergeFileUrl = "http://www.pdfservice.example/Micro/MergePdf?files={0}";
            public const string FetchPageUrl = "http://www.pdfservice.example/Micro/FetchPages?fileName={0}&pages={1}";
            public const string DeletePageUrl = "http://www.pdfservice.example/Micro/DeletePages?fileName={0}&pages={1}";
            public const string RotatePageUrl = "http://www.pdfservice.example/Micro/RotatePages?fileName={0}&pages={1}&degress={2}";
            public const string ReorderPageUrl = "http://www.pdfservice.example/Micro/ReorderPages?fileName={0}&pages={1}";
            public const string ExtractTextUrl = "http://www.pdfservice.example/Micro/ExtractText?fileName={0}";
            public const string ExtractImageUrl = "http://www.pdfservice.example/Micro/ExtractImage?fileName={0}";
            public const string EncryptPdfUrl = "https://www.pdfservice.example/Micro/EncryptPdf?fileName={0}&userPassword={1}&ownerPassword={2}";
            public const string DecryptPdfUrl = "https://www.pdfservice.example/Micro/DecryptPdf?fileName={0}&userPassword={1}&ownerPassword={2}";
            public const string InsertPurchaseUrl = "http://www.pdfservice.example/Micro/InsertPurchase?platform={0}&deviceId={1}&model={2}&version={3}&appName={4}&appVersion={5}&item={6}&status={7}";
        }
        #endregion

        #region App Info
        /// <summary>
        /// AndroidUrl needs an IDevice implementation registered with DependencyService. Without
        /// one, Get returns null and reading PackageName throws. Both iOS entries return empty
        /// strings.
        /// </summary>
        public class AppInfo
        {
            public static string AndroidUrl
            {
                get
                {
                    return string.Format("https://play.google.com/store/apps/details?id={0}", DependencyService.Get<IDevice>().PackageName);
                }
            }

            public static string iOSUrl
            {
                get
                {
                    return string.Empty;
                }
            }

            public static string AndroidPublisherUrl
            {
                get
                {
                    return "https://play.google.com/store/apps/developer?id=Talnodex";
                }
            }

            public static string iOSPublisherUrl
            {
                get
                {
                    return "";
                }
            }
        }
        #endregion

        #region Object Keys
        /// <summary>
        /// Each key's value equals its name, so the stored selected pages and degrees are found
        /// under the same string wherever the constant is used.
        /// </summary>
        public class ObjectKeys
        {
            public const string Fetch_SelectedPages = "Fetch_SelectedPages";
            public const string Delete_SelectedPages = "Delete_SelectedPages";
            public const string Rotate_SelectedPages = "Rotate_SelectedPages";
            public const string Rotate_SelectedDegrees = "Rotate_SelectedDegrees";
            public const string Reorder_SelectedPages = "Reorder_SelectedPages";
        }
        #endregion

        #region Message Keys
        /// <summary>
        /// Shared names keep both ends of each message in step. Changing a value here changes it
        /// for every user of the constant at once.
        /// </summary>
        public class MessageKeys
        {
            public const string CropSelected = "CropSelected";
            public const string CredentialSelectedForLock = "CredentialSelectedForLock";
            public const string CredentialSelectedForUnlock = "CredentialSelectedForUnlock";
            public const string CredentialCreated = "CredentialCreated";
            public const string Purchased = "Purchased";
        }
        #endregion
    }
}
