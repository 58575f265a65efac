// Stand-in for FFImageLoading (Forms and Transformations, not served): CachedImage is a Forms Image
// that holds its transformations; nothing is drawn on this machine, so a transformation only keeps
// its settings.
using System.Collections.Generic;
using FFImageLoading.Work;
using Xamarin.Forms;

namespace FFImageLoading.Work
{
    /// <summary>
    /// Declares no members in this stub, whereas FFImageLoading's ITransformation has a Key and a
    /// Transform method, so nothing here can apply a transformation to an image.
    /// </summary>
    public interface ITransformation
    {
    }
}

namespace FFImageLoading.Transformations
{
    public class RotateTransformation : ITransformation
    {
        public RotateTransformation(double degrees, bool ccw, bool resize)
        {
            Degrees = degrees;
            CCW = ccw;
            Resize = resize;
        }

        public double Degrees { get; set; }
        public bool CCW { get; set; }
        public bool Resize { get; set; }
    }

    public class TintTransformation : ITransformation
    {
        public TintTransformation(int r, int g, int b, int a)
        {
            R = r;
            G = g;
            B = b;
            A = a;
        }

        public int R { get; set; }
        public int G { get; set; }
        public int B { get; set; }
        public int A { get; set; }
        public bool EnableSolidColor { get; set; }
    }
}

namespace FFImageLoading.Forms
{
    public class CachedImage : Image
    {
        public static readonly BindableProperty TransformationsProperty =
            BindableProperty.Create(nameof(Transformations), typeof(List<ITransformation>), typeof(CachedImage), null);

        public List<ITransformation> Transformations
        {
            get => (List<ITransformation>)GetValue(TransformationsProperty);
            set => SetValue(TransformationsProperty, value);
        }

        public bool DownsampleToViewSize { get; set; }
    }
}
