/*
 * A popup that collects a name, user password and owner password, builds a Credential from the
 * trimmed values, and closes. If the save switch is on, the credential is appended to the JSON
 * list in Settings.Credentials and CredentialCreated is broadcast. If the page was opened with a
 * file, the credential is attached to that file and sent to the current lock or unlock view model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using FormsToolkit;
using Talnodex.Theta.Helpers;
using Talnodex.Theta.Interfaces;
using Talnodex.Theta.Models;
using Talnodex.Theta.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;

namespace Talnodex.Theta.Views.Lock
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CreatePasswordPage : PopupPage
    {
        /// <summary>
        /// File that receives the new credential; null means the credential is only created and
        /// possibly saved.
        /// </summary>
        private readonly FileItem _fileItem;

        public CreatePasswordPage(FileItem fileItem)
        {
            InitializeComponent();
            _fileItem = fileItem;
        }

        private async void Cancel_OnClicked(object sender, EventArgs e)
        {
            await PopupNavigation.PopAsync();
        }

        private async void OK_OnClicked(object sender, EventArgs e)
        {
            if (string.IsNullOrWhiteSpace(txtName.Text))
            {
                txtName.Focus();
                return;
            }
            // Compares the trimmed name case-insensitively with every saved credential, so "Work"
            // is rejected when "work" exists. This check runs even when saving is off.
            if (JsonConvert.DeserializeObject<List<Credential>>(Settings.Credentials).Any(p => string.Equals(txtName.Text.Trim(), p.Name, StringComparison.OrdinalIgnoreCase)))
            {
                "Name is already exist".ToToast(ToastNotificationType.Info, null, 2.5f);
                txtName.Focus();
                return;
            }
            if (string.IsNullOrWhiteSpace(txtUserPassword.Text))
            {
                txtUserPassword.Focus();
                return;
            }
            if (string.IsNullOrWhiteSpace(txtOwnerPassword.Text))
            {
                txtOwnerPassword.Focus();
                return;
            }

            var credential = new Credential
            {
                Name = txtName.Text.Trim(),
                UserPassword = txtUserPassword.Text.Trim(),
                OwnerPassword = txtOwnerPassword.Text.Trim()
            };

            if (switchSaved.IsToggled)
            {
                // Reads the stored list again, then writes the whole list back as JSON.
                var credentials = JsonConvert.DeserializeObject<List<Credential>>(Settings.Credentials);
                credentials.Add(credential);
                Settings.Credentials = JsonConvert.SerializeObject(credentials);
                MessagingService.Current.SendMessage(Constants.MessageKeys.CredentialCreated);

            }
            if (_fileItem != null)
            {
                _fileItem.Credential = credential;
                // If the current view model is neither type, the file still gets the credential
                // but no message is sent.
                if (AppContext.CurrentViewModel is LockViewModel)
                {
                    MessagingService.Current.SendMessage(Constants.MessageKeys.CredentialSelectedForLock, _fileItem);
                }
                else if (AppContext.CurrentViewModel is UnlockViewModel)
                {
                    MessagingService.Current.SendMessage(Constants.MessageKeys.CredentialSelectedForUnlock, _fileItem);
                }
            }

            // Reached only after every check passes. Each early return keeps the popup open with
            // focus on the first invalid field.
            await PopupNavigation.PopAsync();

        }
    }
}
