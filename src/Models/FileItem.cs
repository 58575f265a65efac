/*
 * Holds one entry of a tool's result list: the input files, the output file, its status, when it
 * was made and an optional credential. Json.NET writes and reads it, and the display properties
 * are left out of the JSON and computed from the status each time. While the status is Done they
 * show the output; otherwise they show the inputs, a failure text and red.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Talnodex.Theta.Helpers;
using Xamarin.Forms;

namespace Talnodex.Theta.Models
{
    /// <summary>
    /// One row of a tool's result list: the files sent, the file received and how far it got. It is
    /// kept as JSON in Settings.CurrentItems; the page choices in AdditionalObjects keep their types.
    /// </summary>
    public class FileItem
    {
        /// <summary>
        /// A new item gets a fresh GUID; when read from JSON the stored Id replaces it, and JSON
        /// without an Id keeps the fresh one.
        /// </summary>
        public string Id { get; set; } = Guid.NewGuid().ToString();
        public FileInfo[] Input { get; set; } = new FileInfo[0];
        public FileInfo Output { get; set; } = new FileInfo();
        public FileStatus FileStatus { get; set; }
        public DateTime CreatedAt { get; set; } = DateTime.Now;
        public Credential Credential { get; set; }

        /// <summary>
        /// Type names are written for values whose runtime type differs from object, so they come
        /// back as their own types and not as plain JSON objects.
        /// </summary>
        [JsonProperty(ItemTypeNameHandling = TypeNameHandling.Auto)]
        public Dictionary<string, object> AdditionalObjects { get; set; } = new Dictionary<string, object>();

        [JsonIgnore]
        public string DisplayIcon => FileStatus == FileStatus.Done ? Output.Icon : Input.FirstOrDefault()?.Icon;

        [JsonIgnore]
        public string DisplayText => FileStatus == FileStatus.Done ? Output.FileName : string.Join(", ", Input.Select(p => p.FileName));

        [JsonIgnore]
        public string DisplayDetail
        {
            get
            {
                switch (FileStatus)
                {
                    case FileStatus.Done:
                        // Year, full month name and two-digit day, two spaces, a bullet, then the
                        // output size through ToDisplaySize; statuses with no case fall through to
                        // the enum name.
                        return $"{CreatedAt:yyyy MMMM dd}  •  {Output.FileSize.ToDisplaySize()}";
                    case FileStatus.UploadFailed:
                        return "Upload failed";
                    case FileStatus.ConvertFailed:
                        return "Conversion failed";
                    case FileStatus.DownloadFailed:
                        return "Download failed";
                    default:
                        return FileStatus.ToString();
                }
            }
        }

        [JsonIgnore]
        public Color DisplayDetailColor => FileStatus == FileStatus.Done ? Color.Gray : Color.Red;

        [JsonIgnore]
        public Color DisplayOptionIconColor => FileStatus == FileStatus.Done ? Color.Gray : Color.Red;
    }
}
