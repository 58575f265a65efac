/*
 * Stages of a file's upload, conversion and download, each with failure.
 */
namespace Talnodex.Theta.Models
{
	public enum FileStatus
	{
		Init,
		Done,
		Uploading,
		UploadFailed,
		Converting,
		ConvertFailed,
		Downloading,
		DownloadFailed
	}
}
