/*
 * Lets the user pick a PDF and starts image extraction from it into a .zip output. It can also
 * rerun an existing item. The page binds to its own view model. It wires the floating button in
 * the constructor, and does its layout setup and item loading only on the first appearance. Both
 * the add path and the retry path build a FileItem with a .zip output in Init status. Each passes
 * that item to the base StartProcess with a callback that extracts from the first input file.
 */
using System.Linq;
using System.Threading.Tasks;
using Talnodex.Theta.Helpers;
using Talnodex.Theta.Interfaces;
using Talnodex.Theta.Models;
using Talnodex.Theta.Renderers.ListView;
using Talnodex.Theta.Renderers.View;
using Talnodex.Theta.ViewModels;
using Talnodex.Theta.Views.Base;
using Talnodex.Theta.Views.Shared;
using Plugin.FilePicker;
using Plugin.Permissions.Abstractions;
using Rg.Plugins.Popup.Services;
using Telerik.XamarinForms.Primitives;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Talnodex.Theta.Views.ExtractImage
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExtractImagePage : BaseContentPage
    {
        public ExtractImageViewModel ViewModel { get; } = new ExtractImageViewModel();

        public ExtractImagePage()
        {
            InitializeComponent();

            BindingContext = ViewModel;

            fab.Clicked += AddButtonClicked;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // OnAppearing fires each time the page is shown, so this flag keeps setup and loading
            // to once per page instance.
            if(ViewModel.IsInitialized) return;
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
            // The retry builds a fresh item that reuses only the inputs, so the output and status
            // start over from Init.
            var fileExtract = new FileItem
            {
                Input = fileItem.Input,
                Output = new FileInfo {Extension = ".zip", Icon = FileExtensions.DefaultIcon(".zip")},
                FileStatus = FileStatus.Init
            };

            // The callback uses only the list's first entry, and FirstOrDefault gives null for an
            // empty list.
            await StartProcess(fileExtract,
                async lsFiles => await ViewModel.ExtractImage(lsFiles.FirstOrDefault()));
        }

        private async void AddButtonClicked(object sender, System.EventArgs e)
        {
            // The purchase check runs before the permission request, so a user who has not
            // purchased is never asked for storage access.
            if (!IsPurchased())
            {
                await PopupNavigation.Instance.PushAsync(new ConfirmPurchasePage());
                return;
            }

            if (!await RequestPermission(Permission.Storage))
            {
                await DisplayAlert("External Storage Denied",
                    "Can not continue, try again.",
                    "OK");
                return;
            }

            var data = await CrossFilePicker.Current.PickFile(new[] {"application/pdf"});
            // A null result here returns silently, with no message.
            if (data == null) return;

            // After the picker's MIME filter, the file name's extension is checked too; a non-PDF
            // name shows a 2.5-second toast and starts nothing.
            if(!FileExtensions.IsPdf(System.IO.Path.GetExtension(data.FileName)))
            {
                "You must select a PDF file".ToToast(ToastNotificationType.Info, null, 2.5f);
                return;
            }

            var extractImageFile = new FileItem
            {
                Input = new[]
                    {new FileInfo
                    {
                        FileName = data.FileName,
                        FilePath = data.FilePath,
                        FileSize = data.DataArray.Length,
                        Stream = data.GetStream(),
                        Extension = ".pdf",
                        Icon = FileExtensions.DefaultIcon(".pdf") 
                    }},
                Output = new FileInfo {Extension = ".zip", Icon = FileExtensions.DefaultIcon(".zip")},
                FileStatus = FileStatus.Init
            };

            await StartProcess(extractImageFile,
                async lsFiles => await ViewModel.ExtractImage(lsFiles.FirstOrDefault()));
        }
    }
}
