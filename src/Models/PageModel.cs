using System.IO;
using MvvmHelpers;
using Newtonsoft.Json;

namespace Talnodex.Theta.Models
{
    /// <summary>
    /// One page of the picked PDF on a page tool's select tab; the thumbnail, the selection and the
    /// turn notify the views.
    /// </summary>
    public class PageModel : ObservableObject
    {
        string _thumbnailPath;
        bool _isSelected;
        double _degree;

        public string Id { get; set; }
        public int PageNumber { get; set; }

        [JsonIgnore]
        public Stream FileStream { get; set; }

        public string ThumbnailPath
        {
            get => _thumbnailPath;
            set => SetProperty(ref _thumbnailPath, value);
        }

        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }

        public double Degree
        {
            get => _degree;
            set => SetProperty(ref _degree, value);
        }
    }
}
