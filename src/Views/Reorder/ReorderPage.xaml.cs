/*
 * Builds a two-tab page whose select and result tabs share the page's single ReorderViewModel, so
 * both tabs bind to one state.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Talnodex.Theta.ViewModels;

namespace Talnodex.Theta.Views.Reorder
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ReorderPage : TabbedPage
	{
		public ReorderViewModel ViewModel { get; } = new ReorderViewModel();

		public ReorderPage()
		{
			InitializeComponent();
			BindingContext = ViewModel;		

			// Tabs appear in insertion order, so the select tab comes first.
			Children.Add(new ReorderSelectPage() { BindingContext = ViewModel });
			Children.Add(new ReorderResultPage() { BindingContext = ViewModel });

		}
	}
}
