/*
 * Lets the user pick a PDF and encrypt it with passwords from a chosen credential. Tapping the add
 * button checks for a purchase and storage permission, opens a file picker, wraps the chosen PDF
 * in a FileItem and shows a password selection popup. A FileItem published under the
 * CredentialSelectedForLock key starts encryption through StartProcess and the view model's
 * EncryptPdf. A retry builds a fresh item from a failed one and runs the same encryption.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Talnodex.Theta.Helpers;
using Talnodex.Theta.Interfaces;
using Talnodex.Theta.Models;
using Talnodex.Theta.ViewModels;
using Talnodex.Theta.Views.Base;
using Talnodex.Theta.Views.Shared;
using FormsToolkit;
using Plugin.FilePicker;
using Plugin.FilePicker.Abstractions;
using Plugin.Permissions.Abstractions;
using Rg.Plugins.Popup.Services;
using Telerik.XamarinForms.Primitives;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Talnodex.Theta.Views.Lock
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LockPage : BaseContentPage
    {
        /// <summary>
        /// A single view model per page serves as the binding context, and its IsInitialized flag
        /// limits the setup in OnAppearing to one run.
        /// </summary>
        protected LockViewModel ViewModel { get; } = new LockViewModel();

        public LockPage()
        {
            InitializeComponent();
            BindingContext = ViewModel;

            fab.Clicked += AddButtonClicked;
            // Clearing any earlier handler for this key first leaves one subscription, so a
            // selected credential does not start encryption twice when a new LockPage is created.
            MessagingService.Current.Unsubscribe<FileItem>(Constants.MessageKeys.CredentialSelectedForLock);
            MessagingService.Current.Subscribe<FileItem>(Constants.MessageKeys.CredentialSelectedForLock,
                async (service, item) =>
                {
                    await StartProcess(item,
                        async lsFiles =>
                        {
                            // Only the first input file is encrypted, using the item's user and
                            // owner passwords; an empty list passes null.
                            return await ViewModel.EncryptPdf(lsFiles.FirstOrDefault(), item.Credential.UserPassword,
                                item.Credential.OwnerPassword);
                        });
                });
        }
      

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // OnAppearing runs every time the page comes back into view, so this guard stops the
            // items from reloading and the layouts from being registered again.
            if (ViewModel.IsInitialized)
                return;

            ViewModel.IsInitialized = true;

            SetNewItemContainer(containerNewItem);
            SetSideDrawer(radSideDrawer);
            SetMainStack(stackMainLayout);
            SetEmptyStack(stackEmpty);

            ViewModel.LoadItemsCommand.Execute(null);
            ViewModel.LoadItemOptionsCommand.Execute(null);
         
            CreateAdMobBanner();
        }


        protected override async Task ExecuteRetryOption(FileItem fileItem)
        {
            // The retry reuses the input and credential but gets a new output in Init status, so
            // nothing from the failed attempt's output carries over.
            var newItem = new FileItem
            {
                Input = fileItem.Input,
                Output = new FileInfo()
                {
                    Extension = ".pdf",
                    Icon = FileExtensions.DefaultIcon(".pdf")
                },
                Credential = fileItem.Credential,
                FileStatus = FileStatus.Init
            };

            await StartProcess(newItem,
                async lsFiles =>
                {
                    return await ViewModel.EncryptPdf(lsFiles.FirstOrDefault(), newItem.Credential.UserPassword,
                        newItem.Credential.OwnerPassword);
                });
        }

        private async void AddButtonClicked(object sender, EventArgs e)
        {
            // Without a purchase, only the purchase popup is shown and no file is picked.
            if (!IsPurchased())
            {
                await PopupNavigation.Instance.PushAsync(new ConfirmPurchasePage(),
                    true);
                return;
            }

            if (!await RequestPermission(Permission.Storage)) //External storage
            {
                await DisplayAlert("External Storage Denied", "Can not continue, try again.", "OK");
                return;
            }


            var fileData = await CrossFilePicker.Current.PickFile(new string[]
            {
                "application/pdf"
            });
            if (fileData == null)
                return; //user canceled file picking

            // The picker is filtered by MIME type, but names without a PDF extension are still
            // rejected here.
            if (!System.IO.Path.GetExtension(fileData.FileName).IsPdf())
            {
                "You must select a PDF file".ToToast(ToastNotificationType.Info);
                return;
            }

            // The item has no credential yet; it is chosen in the popup pushed below.
            var fileItem = new FileItem()
            {
                Input = new[]
                {
                    new FileInfo
                    {
                        // The file size is the length of the picked file's byte array.
                        FileName = fileData.FileName,
                        FilePath = fileData.FilePath,
                        FileSize = fileData.DataArray.Length,
                        Stream = fileData.GetStream(),
                        Extension = ".pdf",
                        Icon = FileExtensions.DefaultIcon(".pdf"),
                    }
                },
                Output = new FileInfo()
                {
                    Extension = ".pdf",
                    Icon = FileExtensions.DefaultIcon(".pdf")
                },
                FileStatus = FileStatus.Init
            };

            //navigate to next screen
            await PopupNavigation.Instance.PushAsync(new PasswordSelectorPage(this, fileItem),
                true);
        }

        private async void PasswordManager_OnClicked(object sender, EventArgs e)
        {
            // Unlike the popups above, this pushes a full page onto the navigation stack.
            await Navigation.PushAsync(new PasswordManagerPage());
        }
    }
}
