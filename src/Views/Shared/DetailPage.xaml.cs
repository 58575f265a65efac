/*
 * Code-behind for a popup page that shows a file item; the parameterless constructor loads the
 * XAML layout, and a second overload accepts a FileItem.
 */
using Talnodex.Theta.Models;
using FormsToolkit;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Talnodex.Theta.Views.Shared
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DetailPage : PopupPage
    {
        public DetailPage()
        {
            InitializeComponent();
        }

        public DetailPage(FileItem fileItem)
        {

        }
    }
}
