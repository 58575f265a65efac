// Stand-in for Syncfusion's SfImageEditor (not served): a Forms view over an image file. The crop
// rectangle that a user's drag would set is given through SetCropRectangle; Crop cuts the image to
// it with SkiaSharp, and Save writes the result to a file and raises ImageSaved with its location.
using System;
using System.IO;
using SkiaSharp;
using Xamarin.Forms;

namespace Syncfusion.SfImageEditor.XForms
{
    public class ImageSavedEventArgs : EventArgs
    {
        public string Location { get; set; }
    }

    public class SfImageEditor : View
    {
        SKBitmap _bitmap;

        public ImageSource Source { get; set; }
        public bool IsToolbarVisible { get; set; }
        public bool IsCropping { get; private set; }

        /// <summary>The crop rectangle in image pixels; the whole image until a drag sets it.</summary>
        public Rectangle CropRectangle { get; private set; }

        public event EventHandler<ImageSavedEventArgs> ImageSaved;

        SKBitmap Bitmap
        {
            get
            {
                if (_bitmap == null)
                {
                    _bitmap = SKBitmap.Decode(((FileImageSource)Source).File);
                    CropRectangle = new Rectangle(0, 0, _bitmap.Width, _bitmap.Height);
                }
                return _bitmap;
            }
        }

        public void ToggleCropping()
        {
            IsCropping = !IsCropping;
            if (Bitmap != null)
                CropRectangle = new Rectangle(0, 0, Bitmap.Width, Bitmap.Height);
        }

        /// <summary>A user's drag of the crop handles while cropping.</summary>
        public void SetCropRectangle(Rectangle rectangle)
        {
            if (IsCropping)
                CropRectangle = rectangle.Intersect(new Rectangle(0, 0, Bitmap.Width, Bitmap.Height));
        }

        public void Crop()
        {
            if (!IsCropping)
                return;
            var r = CropRectangle;
            var cropped = new SKBitmap((int)r.Width, (int)r.Height);
            if (!Bitmap.ExtractSubset(cropped, SKRectI.Create((int)r.X, (int)r.Y, (int)r.Width, (int)r.Height)))
                return;
            _bitmap = cropped.Copy();
            IsCropping = false;
            CropRectangle = new Rectangle(0, 0, _bitmap.Width, _bitmap.Height);
        }

        public void Save()
        {
            var location = Path.Combine(Path.GetTempPath(), "ImageEditor_" + Guid.NewGuid() + ".jpeg");
            using (var image = SKImage.FromBitmap(Bitmap))
            using (var data = image.Encode(SKEncodedImageFormat.Jpeg, 90))
            using (var file = File.Create(location))
                data.SaveTo(file);
            ImageSaved?.Invoke(this, new ImageSavedEventArgs { Location = location });
        }
    }
}
