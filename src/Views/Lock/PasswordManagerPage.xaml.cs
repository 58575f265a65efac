/*
 * Lists the saved credentials and lets the user add or delete them. The page binds to a
 * CredentialViewModel, and the list reloads in three cases: on first appearance, whenever a
 * CredentialCreated message arrives, and after a delete. Deletion edits the JSON list held in
 * Settings.Credentials directly and then reloads through the view model.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;
using Talnodex.Theta.Models;
using System.Collections.Generic;
using Talnodex.Theta.ViewModels;
using Talnodex.Theta.Helpers;
using System.Threading.Tasks;
using FormsToolkit;
using Rg.Plugins.Popup.Services;
using System.Linq;

namespace Talnodex.Theta.Views.Lock
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PasswordManagerPage : ContentPage
    {
        protected CredentialViewModel ViewModel { get; } = new CredentialViewModel();

        public PasswordManagerPage()
        {
            InitializeComponent();
            BindingContext = ViewModel;

            // Drops any earlier handler for this key first, so that building the page again leaves
            // one handler and each message triggers only one refresh.
            MessagingService.Current.Unsubscribe(Constants.MessageKeys.CredentialCreated);

            MessagingService.Current.Subscribe(Constants.MessageKeys.CredentialCreated, async (IMessagingService service) => 
            {
                await RefreshCredentials();
            }
            );
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();

            // Loads only on the first appearance; later reloads come from messages or deletes.
            if (ViewModel.IsInitialized)
                return;

            ViewModel.IsInitialized = true;

            await RefreshCredentials();
        }

        async Task RefreshCredentials()
        {
            // Does nothing when the view model reports that the load command cannot run.
            if (ViewModel.CanExecuteLoadCredentialsCommand()) {
                await ViewModel.ExecuteLoadCredentialsCommand();
            }
        }

        async void AddItem_Clicked(object sender, System.EventArgs e)
        {
            // Opens the creation popup; the list is not refreshed here but only once a
            // CredentialCreated message arrives.
            await PopupNavigation.Instance.PushAsync(new CreatePasswordPage(null));
        }

        void ListView_OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            ((Renderers.ListView.ListViewEx)sender).SelectedItem = null;
        }

        async void ListViewEx_OnItemLongClicked(object sender, object item)
        {
            if (await DisplayAlert("Delete Password", "Are you sure you want to delete this password?", "Yes", "No"))
            {
                var credential = item as Credential;

                if (credential == null)
                    return;
                
                var credentials = JsonConvert.DeserializeObject<List<Credential>>(Settings.Credentials);
                // Matches by name, ignoring case, so "Bank" removes "bank"; only the first match
                // is removed, and with no match Remove(null) leaves the list unchanged before it
                // is saved back.
                var itemToRemove = credentials.FirstOrDefault(p => string.Equals(credential.Name, p.Name, System.StringComparison.OrdinalIgnoreCase));
                credentials.Remove(itemToRemove);

                Settings.Credentials = JsonConvert.SerializeObject(credentials);
                await RefreshCredentials();
            }
        }
    }
}
