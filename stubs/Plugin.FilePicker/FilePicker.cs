// Stand-in for Plugin.FilePicker (not served): there is no picker window on this machine, so it asks
// on the console for the path of the file to pick; an empty line, a missing file or the end of
// input cancels.
using System;
using System.IO;
using System.Threading.Tasks;
using Plugin.FilePicker.Abstractions;

namespace Plugin.FilePicker.Abstractions
{
    public class FileData
    {
        public FileData(string filePath)
        {
            FilePath = filePath;
            FileName = Path.GetFileName(filePath);
            DataArray = File.ReadAllBytes(filePath);
        }

        public string FileName { get; set; }
        public string FilePath { get; set; }
        public byte[] DataArray { get; set; }

        public Stream GetStream() => new MemoryStream(DataArray, false);
    }

    public interface IFilePicker
    {
        Task<FileData> PickFile(string[] allowedTypes = null);
    }
}

namespace Plugin.FilePicker
{
    public static class CrossFilePicker
    {
        public static IFilePicker Current { get; } = new ConsoleFilePicker();
    }

    class ConsoleFilePicker : IFilePicker
    {
        public Task<FileData> PickFile(string[] allowedTypes = null)
        {
            Console.WriteLine($"Pick a file ({string.Join(", ", allowedTypes ?? new[] { "*/*" })}): path, or an empty line to cancel");
            var path = Console.In.ReadLine()?.Trim();
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
                return Task.FromResult<FileData>(null);
            return Task.FromResult(new FileData(Path.GetFullPath(path)));
        }
    }
}
