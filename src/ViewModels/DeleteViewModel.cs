/*
 * Declares a view model whose behavior comes entirely from AlphaBaseViewModel.
 */
namespace Talnodex.Theta.ViewModels
{
    public class DeleteViewModel : AlphaBaseViewModel
    {
        public DeleteViewModel()
        {
        }
    }
}
