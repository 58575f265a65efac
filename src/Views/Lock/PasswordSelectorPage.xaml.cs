/*
 * Shows a popup listing saved credentials so the user can attach one to a file item. Credentials
 * load once, on first appearance. A tap stores the chosen credential on the file item, messages
 * the lock or unlock flow (whichever view model is current), and closes the popup. The create
 * button swaps this popup for one that makes a new password for the same file.
 */
using System;
using Talnodex.Theta.Models;
using Talnodex.Theta.ViewModels;
using FormsToolkit;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Talnodex.Theta.Views.Lock
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PasswordSelectorPage : PopupPage
    {
        private readonly ContentPage _parent;
        private readonly FileItem _fileItem;
        protected CredentialViewModel ViewModel { get; } = new CredentialViewModel();

        public PasswordSelectorPage(ContentPage parent, FileItem fileItem)
        {
            InitializeComponent();
            BindingContext = ViewModel;

            _parent = parent;
            _fileItem = fileItem;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            if (ViewModel.IsInitialized)
            {
                return;
            }

            // Set before the await, so an appearance during loading also returns early.
            ViewModel.IsInitialized = true;

            if (ViewModel.CanExecuteLoadCredentialsCommand())
            {
                await ViewModel.ExecuteLoadCredentialsCommand();
            }

            // Shows at most four rows of 61 units: 2 credentials give 122, 7 give 244.
            lvCredentials.HeightRequest = Math.Min(4, ViewModel.Credentials.Count) * 61;

            lblEmpty.IsVisible = ViewModel.Credentials.Count <= 0;
            lvCredentials.IsVisible = ViewModel.Credentials.Count > 0;
        }

        private async void LvCredentials_OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            var view = (ListView)sender;
            // Clearing the selection lets the same row be tapped again.
            view.SelectedItem = null;

            _fileItem.Credential = e.Item as Credential;

            // With any other current view model no message is sent, but the popup still closes.
            if (AppContext.CurrentViewModel is LockViewModel)
            {
                MessagingService.Current.SendMessage(Constants.MessageKeys.CredentialSelectedForLock, _fileItem);
            }
            else if (AppContext.CurrentViewModel is UnlockViewModel)
            {
                MessagingService.Current.SendMessage(Constants.MessageKeys.CredentialSelectedForUnlock, _fileItem);
            }

            await PopupNavigation.Instance.PopAsync();
        }

        private async void CreateNewPassword(object sender, EventArgs e)
        {
            // Popping first makes the new popup replace this one.
            await PopupNavigation.Instance.PopAsync();
            await PopupNavigation.Instance.PushAsync(new CreatePasswordPage(_fileItem));
        }
    }
}
