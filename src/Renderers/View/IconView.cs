using Xamarin.Forms;

namespace Talnodex.Theta.Renderers.View
{
    /// <summary>
    /// An icon drawn in one colour (Foreground); Tag carries the id of the row it belongs to.
    /// </summary>
    public class IconView : Image
    {
        public static readonly BindableProperty ForegroundProperty =
            BindableProperty.Create(nameof(Foreground), typeof(Color), typeof(IconView), Color.Default);

        public static readonly BindableProperty TagProperty =
            BindableProperty.Create(nameof(Tag), typeof(string), typeof(IconView), null);

        public Color Foreground
        {
            get => (Color)GetValue(ForegroundProperty);
            set => SetValue(ForegroundProperty, value);
        }

        public string Tag
        {
            get => (string)GetValue(TagProperty);
            set => SetValue(TagProperty, value);
        }
    }
}
