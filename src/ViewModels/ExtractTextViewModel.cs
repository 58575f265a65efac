/*
 * Declares a view model that inherits everything from AlphaBaseViewModel.
 */
namespace Talnodex.Theta.ViewModels
{
    public class ExtractTextViewModel : AlphaBaseViewModel
    {
        public ExtractTextViewModel()
        {
        }
    }
}
