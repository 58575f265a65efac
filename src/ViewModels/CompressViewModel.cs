/*
 * Declares a view model with no members of its own beyond AlphaBaseViewModel.
 */
namespace Talnodex.Theta.ViewModels
{
    public class CompressViewModel : AlphaBaseViewModel
    {
        public CompressViewModel()
        {
        }
    }
}
