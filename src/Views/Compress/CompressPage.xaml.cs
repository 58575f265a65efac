/*
 * Lets the user pick one PDF and hands it to the view model for compression. On first appearance
 * it passes its layout elements to the base page, loads the item list and options, and creates a
 * banner, and later appearances skip this. The add button checks purchase status, storage
 * permission and file type before building a FileItem with the picked file as its only input and
 * an empty PDF output, then passes it to StartProcess. Retry builds a fresh FileItem that reuses
 * the old input.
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
using Plugin.FilePicker;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Talnodex.Theta.Views.Compress
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CompressPage : BaseContentPage
    {
        public CompressViewModel ViewModel { get; } = new CompressViewModel();

        public CompressPage()
        {
            InitializeComponent();

            // Bindings in the XAML resolve against the same view model instance that the ViewModel
            // property exposes.
            BindingContext = ViewModel;

            fab.Clicked += AddButtonClicked;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // The flag lives on the view model, so setup runs once per page instance even though
            // OnAppearing fires each time the page is shown again.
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
            // Only the input is reused, and the output and status are reset to Init so the retry
            // starts like a new item.
            var newFile = new FileItem
            {
                Input = fileItem.Input,
                Output = new FileInfo
                {
                    Extension = ".pdf",
                    Icon = FileExtensions.DefaultIcon(".pdf")
                },
                FileStatus = FileStatus.Init
            };

            // StartProcess supplies a list of files, and compression uses only its first entry.
            await StartProcess(newFile, async lsFiles => await ViewModel.CompressFile(lsFiles.FirstOrDefault()));
        }

        private async void AddButtonClicked(object sender, EventArgs e)
        {
            // Without a purchase, a confirmation popup is shown and no file is picked.
            if (!IsPurchased())
            {
                await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new ConfirmPurchasePage());
                return;
            }

            if (!await RequestPermission(Plugin.Permissions.Abstractions.Permission.Storage))
            {
                await DisplayAlert("External Storage Denied", "Can not continue, try again.", "OK");
                return;
            }

            var fileData = await CrossFilePicker.Current.PickFile(new[] { "application/pdf" });
            if (fileData == null)
                return;

            // The picker already filters by the PDF MIME type, but the extension is checked again
            // here.
            if (!FileExtensions.IsPdf(System.IO.Path.GetExtension(fileData.FileName)))
            {
                "You must select a PDF (.pdf) file".ToToast(ToastNotificationType.Info);
                return;
            }

            var newFile = new FileItem
            {
                Input = new[]
                {
                    new FileInfo
                    {
                        FileName = fileData.FileName,
                        FilePath = fileData.FilePath,
                        FileSize = fileData.DataArray.Length,
                        Stream = fileData.GetStream(),
                        Extension = ".pdf",
                        Icon = FileExtensions.DefaultIcon(".pdf")
                    }
                },
                Output = new FileInfo
                {
                    Extension = ".pdf",
                    Icon = FileExtensions.DefaultIcon(".pdf")
                },
                FileStatus = FileStatus.Init
            };

            await StartProcess(newFile, async lsFiles => await ViewModel.CompressFile(lsFiles.FirstOrDefault()));
        }
    }
}
