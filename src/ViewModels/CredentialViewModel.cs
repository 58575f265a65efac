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

        readonly ICommand _loadCredentialsCommand;
        /// <summary>
        /// Each read builds a fresh command, so the CanExecute state is not shared between readers.
        /// </summary>
        public ICommand LoadCredentialsCommand => _loadCredentialsCommand ??
                  new Command(async () => await ExecuteLoadCredentialsCommand(), CanExcecuteLoadCredentailsCommand);

        public bool CanExcecuteLoadCredentailsCommand()
        {
            return IsNotBusy;
        }

        /// <summary>
        /// Deserializing and replacing run off the UI thread; IsBusy stays true until both finish.
        /// </summary>
        public async Task ExecuteLoadCredentialsCommand()
        {
            IsBusy = true;
            await Task.Run(() =>
            {
                // A null result here passes straight into ReplaceRange.
                var credentialList = JsonConvert.DeserializeObject<List<Credential>>(Settings.Credentials);
                Credentials.ReplaceRange(credentialList);
            });
            IsBusy = false;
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
