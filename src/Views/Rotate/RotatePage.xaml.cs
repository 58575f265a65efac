using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Talnodex.Theta.ViewModels;

namespace Talnodex.Theta.Views.Rotate
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RotatePage : TabbedPage
    {
        public RotatePage()
        {
            InitializeComponent();

            // Both tabs share this page's view model, so the turned pages carry over to results.
            BindingContext = new RotateViewModel();
            Children.Add(new RotateSelectPage { BindingContext = BindingContext });
            Children.Add(new RotateResultPage { BindingContext = BindingContext });
        }
    }
}
