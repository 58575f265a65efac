/*
 * Declares a view model with no members beyond AlphaBaseViewModel's.
 */
namespace Talnodex.Theta.ViewModels
{
    public class ExtractImageViewModel : AlphaBaseViewModel
    {
        public ExtractImageViewModel()
        {
        }
    }
}
