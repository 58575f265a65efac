/*
 * Declares a view model adding nothing beyond AlphaBaseViewModel.
 */
namespace Talnodex.Theta.ViewModels
{
    public class FlattenViewModel : AlphaBaseViewModel
    {
        public FlattenViewModel()
        {
        }
    }
}
