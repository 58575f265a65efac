/*
 * Builds a two-tab page, select then result, where the page and both tabs bind to one
 * MergeViewModel instance, so state set on one tab is what the other shows.
 */
using Talnodex.Theta.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Talnodex.Theta.Views.Merge
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MergePage : TabbedPage
    {
        public MergeViewModel ViewModel { get; } = new MergeViewModel();

        public MergePage()
        {
            InitializeComponent();

            BindingContext = ViewModel;

            // Tabs appear in the order they are added: selection first, result second.
            Children.Add(new MergeSelectPage
            {
                BindingContext = ViewModel,
            });

            Children.Add(new MergeResultPage
            {
                BindingContext = ViewModel,
            });
        }
    }
}
