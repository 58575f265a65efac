using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Talnodex.Theta.Helpers;
using Talnodex.Theta.Models;
using MvvmHelpers;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace Talnodex.Theta.ViewModels
{
    /// <summary>
    /// Holds the credential list kept as JSON in Settings.Credentials.
    /// </summary>
    public class CredentialViewModel : BaseNavigationViewModel
    {
        public ObservableRangeCollection<Credential> Credentials { get; } = new ObservableRangeCollection<Credential>();

        ICommand _loadCredentialsCommand;
        /// <summary>
        /// Built on the first read and kept, so every reader shares one command and its CanExecute state.
        /// </summary>
        public ICommand LoadCredentialsCommand => _loadCredentialsCommand ??
                  (_loadCredentialsCommand = new Command(async () => await ExecuteLoadCredentialsCommand(), CanExecuteLoadCredentialsCommand));

        public bool CanExecuteLoadCredentialsCommand()
        {
            return IsNotBusy;
        }

        /// <summary>
        /// Deserializing runs off the UI thread and replacing on the caller's; IsBusy stays true until
        /// both finish, or one fails.
        /// </summary>
        public async Task ExecuteLoadCredentialsCommand()
        {
            IsBusy = true;
            try
            {
                var credentialList = await Task.Run(() => JsonConvert.DeserializeObject<List<Credential>>(Settings.Credentials));
                // A null result here passes straight into ReplaceRange.
                Credentials.ReplaceRange(credentialList);
            }
            finally
            {
                IsBusy = false;
            }
        }

        public CredentialViewModel()
        {
        }

        async void LoadCredentials()
        {
            await ExecuteLoadCredentialsCommand();
        }
    }
}
