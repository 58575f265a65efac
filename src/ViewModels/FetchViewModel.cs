/*
 * Declares a view model with only an empty constructor of its own.
 */
namespace Talnodex.Theta.ViewModels
{
    public class FetchViewModel : AlphaBaseViewModel
    {
        public FetchViewModel()
        {
        }
    }
}
