using Talnodex.Theta.Views;
using Xamarin.Forms;

namespace Talnodex.Theta
{
    /// <summary>
    /// The app: the menu inside a NavigationPage, which every tool page is pushed onto.
    /// </summary>
    public class App : Application
    {
        public App()
        {
            MainPage = new NavigationPage(new MenuPage());
        }
    }
}
