/*
 * Builds a two-tab page whose select and result tabs bind to one shared FetchViewModel.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Talnodex.Theta.ViewModels;

namespace Talnodex.Theta.Views.Fetch
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class FetchPage : TabbedPage
	{
		public FetchPage ()
		{
			InitializeComponent ();

			BindingContext = new FetchViewModel();

			// BindingContext must be set first, or both tabs would receive null.
			Children.Add(new FetchSelectPage { BindingContext = BindingContext });
			Children.Add(new FetchResultPage { BindingContext = BindingContext });
		}
	}
}
