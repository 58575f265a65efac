// Stand-in for the PCLStorage library (not served): the members the app calls, working on the real
// file system. LocalStorage is the app's folder, set by the head that starts the app.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace PCLStorage
{
    public enum CreationCollisionOption { GenerateUniqueName, OpenIfExists }

    public enum NameCollisionOption { ReplaceExisting }

    public enum FileAccess { ReadAndWrite }

    public enum ExistenceCheckResult { NotFound, FileExists }

    public interface IFile
    {
        string Name { get; }
        string Path { get; }
        Task<Stream> OpenAsync(FileAccess fileAccess, CancellationToken cancellationToken = default);
        Task DeleteAsync(CancellationToken cancellationToken = default);
        Task MoveAsync(string newPath, NameCollisionOption collisionOption = NameCollisionOption.ReplaceExisting, CancellationToken cancellationToken = default);
    }

    public interface IFolder
    {
        Task<IFile> CreateFileAsync(string desiredName, CreationCollisionOption option, CancellationToken cancellationToken = default);
        Task<IFile> GetFileAsync(string name, CancellationToken cancellationToken = default);
        Task<IList<IFile>> GetFilesAsync(CancellationToken cancellationToken = default);
        Task<IFolder> CreateFolderAsync(string desiredName, CreationCollisionOption option, CancellationToken cancellationToken = default);
        Task<IList<IFolder>> GetFoldersAsync(CancellationToken cancellationToken = default);
        Task<ExistenceCheckResult> CheckExistsAsync(string name, CancellationToken cancellationToken = default);
    }

    public interface IFileSystem
    {
        IFolder LocalStorage { get; }
        Task<IFile> GetFileFromPathAsync(string path, CancellationToken cancellationToken = default);
    }

    public static class FileSystem
    {
        /// <summary>The folder LocalStorage stands for; the head sets it to the app's folder.</summary>
        public static string LocalStoragePath { get; set; } =
            System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "PCLStorage");

        public static IFileSystem Current { get; } = new DiskFileSystem();
    }

    class DiskFileSystem : IFileSystem
    {
        public IFolder LocalStorage
        {
            get
            {
                Directory.CreateDirectory(FileSystem.LocalStoragePath);
                return new DiskFolder(FileSystem.LocalStoragePath);
            }
        }

        public Task<IFile> GetFileFromPathAsync(string path, CancellationToken cancellationToken = default)
        {
            return Task.FromResult<IFile>(File.Exists(path) ? new DiskFile(path) : null);
        }
    }

    class DiskFile : IFile
    {
        public DiskFile(string path) { Path = path; }

        public string Name => System.IO.Path.GetFileName(Path);
        public string Path { get; private set; }

        public Task<Stream> OpenAsync(FileAccess fileAccess, CancellationToken cancellationToken = default)
        {
            return Task.FromResult<Stream>(new FileStream(Path, FileMode.OpenOrCreate, System.IO.FileAccess.ReadWrite));
        }

        public Task DeleteAsync(CancellationToken cancellationToken = default)
        {
            if (!File.Exists(Path))
                throw new FileNotFoundException(Path);
            File.Delete(Path);
            return Task.CompletedTask;
        }

        public Task MoveAsync(string newPath, NameCollisionOption collisionOption = NameCollisionOption.ReplaceExisting, CancellationToken cancellationToken = default)
        {
            if (File.Exists(newPath))
                File.Delete(newPath);
            File.Move(Path, newPath);
            Path = newPath;
            return Task.CompletedTask;
        }
    }

    /// <summary>
    /// Each method here does its disk work on the calling thread, returns an already finished task
    /// and never checks its cancellationToken, whereas PCLStorage moves the work off the main
    /// thread and honours cancellation.
    /// </summary>
    class DiskFolder : IFolder
    {
        public DiskFolder(string path) { Path = path; }

        public string Path { get; }

        internal static string UniquePath(string folder, string name)
        {
            var path = System.IO.Path.Combine(folder, name);
            for (var i = 2; File.Exists(path) || Directory.Exists(path); i++)
                path = System.IO.Path.Combine(folder, $"{System.IO.Path.GetFileNameWithoutExtension(name)} ({i}){System.IO.Path.GetExtension(name)}");
            return path;
        }

        string Target(string name, CreationCollisionOption option, bool exists)
        {
            return exists && option == CreationCollisionOption.GenerateUniqueName ? UniquePath(Path, name) : System.IO.Path.Combine(Path, name);
        }

        public Task<IFile> CreateFileAsync(string desiredName, CreationCollisionOption option, CancellationToken cancellationToken = default)
        {
            var path = Target(desiredName, option, File.Exists(System.IO.Path.Combine(Path, desiredName)));
            if (option != CreationCollisionOption.OpenIfExists || !File.Exists(path))
                File.WriteAllBytes(path, new byte[0]);
            return Task.FromResult<IFile>(new DiskFile(path));
        }

        public Task<IFile> GetFileAsync(string name, CancellationToken cancellationToken = default)
        {
            var path = System.IO.Path.Combine(Path, name);
            if (!File.Exists(path))
                throw new FileNotFoundException(path);
            return Task.FromResult<IFile>(new DiskFile(path));
        }

        public Task<IList<IFile>> GetFilesAsync(CancellationToken cancellationToken = default)
        {
            return Task.FromResult<IList<IFile>>(Directory.GetFiles(Path).Select(p => (IFile)new DiskFile(p)).ToList());
        }

        public Task<IFolder> CreateFolderAsync(string desiredName, CreationCollisionOption option, CancellationToken cancellationToken = default)
        {
            var path = Target(desiredName, option, Directory.Exists(System.IO.Path.Combine(Path, desiredName)));
            Directory.CreateDirectory(path);
            return Task.FromResult<IFolder>(new DiskFolder(path));
        }

        public Task<IList<IFolder>> GetFoldersAsync(CancellationToken cancellationToken = default)
        {
            return Task.FromResult<IList<IFolder>>(Directory.GetDirectories(Path).Select(p => (IFolder)new DiskFolder(p)).ToList());
        }

        /// <summary>
        /// Only files are checked in this stub, so a folder of that name answers NotFound, unlike
        /// PCLStorage, whose CheckExistsAsync answers FolderExists for one.
        /// </summary>
        public Task<ExistenceCheckResult> CheckExistsAsync(string name, CancellationToken cancellationToken = default)
        {
            return Task.FromResult(File.Exists(System.IO.Path.Combine(Path, name)) ? ExistenceCheckResult.FileExists : ExistenceCheckResult.NotFound);
        }
    }
}
