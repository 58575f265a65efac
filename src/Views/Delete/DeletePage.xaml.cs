/*
 * Builds a two-tab page whose child pages share one DeleteViewModel created in the constructor.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Talnodex.Theta.ViewModels;

namespace Talnodex.Theta.Views.Delete
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DeletePage : TabbedPage
    {
        public DeletePage()
        {
            InitializeComponent();
            BindingContext = new DeleteViewModel();
            
            // Must follow the BindingContext assignment, so both tabs bind to the same object and
            // state changed through one tab shows in the other.
            Children.Add(new DeleteSelectPage
            {
                BindingContext = BindingContext
            });
            Children.Add(new DeleteResultPage
            {
                BindingContext = BindingContext
            });
        }
    }
}
