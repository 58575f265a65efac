namespace Talnodex.Theta.ViewModels
{
    /// <summary>
    /// Declares a view model with only an empty constructor of its own.
    /// </summary>
    public class UnlockViewModel : AlphaBaseViewModel
    {
        public UnlockViewModel()
        {
        }
    }
}
