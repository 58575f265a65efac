namespace Talnodex.Theta.ViewModels
{
    /// <summary>
    /// Declares a view model with no members beyond AlphaBaseViewModel's.
    /// </summary>
    public class RotateViewModel : AlphaBaseViewModel
    {
        public RotateViewModel()
        {
        }
    }
}
