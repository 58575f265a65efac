namespace Talnodex.Theta.ViewModels
{
    /// <summary>
    /// Declares a view model inheriting all its behavior from AlphaBaseViewModel.
    /// </summary>
    public class ToPdfViewModel : AlphaBaseViewModel
    {
        public ToPdfViewModel()
        {
        }
    }
}
