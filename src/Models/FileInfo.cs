using System;
using System.IO;
using Newtonsoft.Json;
using Talnodex.Theta.Helpers;

namespace Talnodex.Theta.Models
{
    /// <summary>
    /// A file sent to or received from the PDF service. Stream holds the picked data while the app
    /// runs and is not kept; without it the file is read from FilePath.
    /// </summary>
    public class FileInfo
    {
        public string Id { get; set; } = Guid.NewGuid().ToString();
        public string FileName { get; set; }
        public string FilePath { get; set; }
        public long FileSize { get; set; }
        public string Extension { get; set; }
        public string Icon { get; set; }

        [JsonIgnore]
        public Stream Stream { get; set; }

        [JsonIgnore]
        public string DisplayFileSize => FileSize.ToDisplaySize();
    }
}
