/*
 * Abstracts platform file access: a root folder, opening or sending a file by path, and its
 * modified time.
 */
using System;
using PCLStorage;

namespace Talnodex.Theta.Interfaces
{
	public interface IFileService
	{
		IFolder RootFolder { get; }
		void OpenFile(string filePath, bool useDefaultApp = true);
		void SendFile(string filePath, bool useDefaultApp = true);
		DateTime GetLastModified(string filePath);
	}
}
