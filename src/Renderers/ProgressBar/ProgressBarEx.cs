using Xamarin.Forms;

namespace Talnodex.Theta.Renderers.ProgressBar
{
    /// <summary>
    /// A progress bar with a bar colour that can also run without a known end (Indeterminate).
    /// </summary>
    public class ProgressBarEx : Xamarin.Forms.ProgressBar
    {
        public Color BarColor
        {
            get => ProgressColor;
            set => ProgressColor = value;
        }

        public bool Indeterminate { get; set; }
    }
}
