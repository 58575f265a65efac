/*
 * Abstracts a web client that uploads files, given as strings or FileInfo models, and downloads
 * from an address, reporting progress and completion through events rather than return values.
 */
using System.Threading.Tasks;
using Talnodex.Theta.Models;

/// <summary>
/// Global delegates for the events below, each carrying its own progress or completion event args
/// model.
/// </summary>
public delegate void UploadProgressChanged(object sender, ProgressChangedEventArgs e);
public delegate void UploadFileCompleted(object sender, ProgressCompletedEventArgs e);
public delegate void DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e);
public delegate void DownloadFileCompleted(object sender, DownloadProgressCompletedEventArgs e);

namespace Talnodex.Theta.Interfaces
{
	public interface IWebClientEx
	{
		event UploadProgressChanged UploadProgressChanged;
		event UploadFileCompleted UploadFileCompleted;
		event DownloadProgressChanged DownloadProgressChanged;
		event DownloadFileCompleted DownloadFileCompleted;

		Task UploadFile(string[] fileData, string address);
		Task UploadFile(Models.FileInfo[] lsFileInfo, string address);
		Task DownloadFile(string address);
	}

}
