/*
 * Declares a view model whose behavior all comes from AlphaBaseViewModel.
 */
namespace Talnodex.Theta.ViewModels
{
    public class LockViewModel : AlphaBaseViewModel
    {
        public LockViewModel()
        {
        }
    }
}
