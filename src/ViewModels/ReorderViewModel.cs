/*
 * Declares a view model that adds nothing to AlphaBaseViewModel.
 */
namespace Talnodex.Theta.ViewModels
{
    public class ReorderViewModel : AlphaBaseViewModel
    {
        public ReorderViewModel()
        {
        }
    }
}
