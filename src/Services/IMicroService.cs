/*
 * Abstracts a PDF processing service whose operations take file names plus options and complete
 * with a string; InsertPurchase records a purchase with device and app details.
 */
using System.Threading.Tasks;

namespace Talnodex.Theta.Services
{
	public interface IMicroService
	{
		Task<string> ConvertFile(string fileName, string outputType);
		Task<string> CompressFile(string fileName);
		Task<string> FlattenFile(string fileName);
		Task<string> MergeFile(System.Collections.Generic.List<string> lsFiles);
		Task<string> FetchPages(string fileName, string pages);
		Task<string> DeletePages(string fileName, string pages);
		/// <summary>
		/// Page selections and the rotation angle are passed as strings, not numbers.
		/// </summary>
		Task<string> RotatePages(string fileName, string pages, string degress);
		Task<string> ReorderPages(string fileName, string pages);
		Task<string> ExtractText(string fileName);
		Task<string> ExtractImage(string fileName);
		Task<string> EncryptPdf(string fileName, string userPassword, string ownerPassword);
		Task<string> DecryptPdf(string fileName, string userPassword, string ownerPassword);
		/// <summary>
		/// Every argument is optional, defaulting to an empty string or false.
		/// </summary>
		Task<string> InsertPurchase(string platform = "", string deviceId = "", string model = "", string version = "", string appName = "", string appVersion = "", string item = "", bool status = false);
	}
}
