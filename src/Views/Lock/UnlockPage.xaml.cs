/*
 * Lets the user remove passwords from PDF files. The floating button checks the purchase state and
 * storage permission, lets the user pick a PDF, and hands a new item to a password selector popup.
 * Decryption runs through StartProcess with a delegate that calls the view model's DecryptPdf
 * using the first input file and the item's credential passwords. This happens either when a
 * credential-selected message arrives or when a retry is requested. Layout wiring, item loading
 * and the banner run only on the page's first appearance.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Talnodex.Theta.Helpers;
using Talnodex.Theta.Models;
using Talnodex.Theta.Renderers.View;
using Talnodex.Theta.ViewModels;
using FormsToolkit;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using Telerik.XamarinForms.Primitives;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Talnodex.Theta.Interfaces;
using Plugin.FilePicker;
using System.IO;
using Talnodex.Theta.Views.Shared;

namespace Talnodex.Theta.Views.Lock
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UnlockPage
    {
        protected UnlockViewModel ViewModel { get; } = new UnlockViewModel();

        public UnlockPage()
        {
            InitializeComponent();
            BindingContext = ViewModel;
            fab.Clicked += AddButtonClicked;

            // Removing any earlier subscription for this key before subscribing stops an older
            // handler from also running when the message is sent.
            MessagingService.Current.Unsubscribe<FileItem>(Constants.MessageKeys.CredentialSelectedForUnlock);
            MessagingService.Current.Subscribe<FileItem>(Constants.MessageKeys.CredentialSelectedForUnlock, async (service, item) =>
            {
                await StartProcess(item, async lsFiles =>
                {
                    // If the list is empty, FirstOrDefault passes null to DecryptPdf.
                    return await ViewModel.DecryptPdf(lsFiles.FirstOrDefault(), item.Credential.UserPassword, item.Credential.OwnerPassword);
                });
            });
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // The flag lives on the view model the page owns, so returning to the page neither
            // reloads items nor creates another banner.
            if (ViewModel.IsInitialized) return;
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
            // The new item reuses the old input and credential but gets a fresh output descriptor
            // and Init status, so the retry does not carry over the earlier output.
            FileItem newItem = new FileItem()
            {
                Input = fileItem.Input,
                Output = new Models.FileInfo
                {
                    Extension = ".pdf",
                    Icon = FileExtensions.DefaultIcon(".pdf")
                },
                Credential = fileItem.Credential,
                FileStatus = FileStatus.Init
            };
            await StartProcess(newItem, async lsFiles =>
            {
                return await ViewModel.DecryptPdf(lsFiles.FirstOrDefault(), newItem.Credential.UserPassword, newItem.Credential.OwnerPassword);
            });
        }

        async void AddButtonClicked(object sender, EventArgs e)
        {
            // Unpurchased users see the purchase popup instead of the picker.
            if (!IsPurchased())
            {
                await PopupNavigation.Instance.PushAsync(new ConfirmPurchasePage(), true);
                return;
            }

            if (!await RequestPermission(Plugin.Permissions.Abstractions.Permission.Storage))
            {
                await DisplayAlert("External Storage Denied", "Can not continue, try again.", "OK");
                return;
            }

            // A null result ends the handler with no message.
            var pickedFile = await CrossFilePicker.Current.PickFile( new string[] {  "application/pdf"  });
            if (pickedFile == null) return;

            // The file must also have a PDF extension.
            if (!FileExtensions.IsPdf(Path.GetExtension(pickedFile.FileName)))
            {
                "You must select a PDF file".ToToast(ToastNotificationType.Info, null);
                return;
            }

            FileItem fileItem = new FileItem
            {
                Input = new Models.FileInfo[] {
                    new Models.FileInfo
                    {
                        // FileSize comes from the length of the loaded byte array, not from the
                        // file system.
                        FileName= pickedFile.FileName,
                        FilePath= pickedFile.FilePath,
                        FileSize= pickedFile.DataArray.Length,
                        Stream=pickedFile.GetStream(),
                        Extension = ".pdf",
                        Icon = FileExtensions.DefaultIcon(".pdf")
                    }
                },
                Output = new Models.FileInfo()
                {
                    Extension = ".pdf",
                    Icon = FileExtensions.DefaultIcon(".pdf")
                },
                FileStatus = FileStatus.Init
            };

            // No decryption starts here; the popup receives this page together with the item.
            await PopupNavigation.Instance.PushAsync(new PasswordSelectorPage(this,fileItem), true);
        }

        async void PasswordManager_OnClicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new PasswordManagerPage());
        }
    }
}
