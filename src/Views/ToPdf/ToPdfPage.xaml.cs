/*
 * Lets the user pick one Word, Excel, PowerPoint, image or text file and convert it to PDF through
 * ToPdfViewModel. The first time the page appears, it registers its layout parts with the base
 * page, loads the items and options, and shows a banner ad. Both picking a file, which needs a
 * purchase, and retrying an item build a FileItem with a .pdf output. That item goes to
 * StartProcess with a callback that converts the first input file.
 */
using Talnodex.Theta.Helpers;
using Talnodex.Theta.Interfaces;
using Talnodex.Theta.Models;
using Talnodex.Theta.ViewModels;
using Talnodex.Theta.Views.Base;
using Plugin.FilePicker;
using Rg.Plugins.Popup.Services;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FileInfo = Talnodex.Theta.Models.FileInfo;
 
namespace Talnodex.Theta.Views.ToPdf
{
    [XamlCompilation(XamlCompilationOptions.Compile)]    
    public partial class ToPdfPage : BaseContentPage
    {                 
        /// <summary>
        /// Created once per page and used as the binding context, so its IsInitialized flag stays
        /// set when the page appears again.
        /// </summary>
        public ToPdfViewModel ViewModel { get; } = new ToPdfViewModel();

        public ToPdfPage()
        {            
            InitializeComponent();
            BindingContext = ViewModel;            
            fab.Clicked += AddButtonClicked;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // OnAppearing runs every time the page becomes visible, and this flag limits the setup
            // and loading below to the first time.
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
      
        /// <summary>
        /// Retry builds a new item with Init status from the given item's inputs instead of
        /// changing the given item.
        /// </summary>
        protected async override Task ExecuteRetryOption(FileItem fileItem) 
        {
            //// Create new PDF item
            FileItem newItem = new FileItem
            {
                Input = fileItem.Input,
                Output = new FileInfo
                {
                    Extension = ".pdf",
                    Icon = FileExtensions.DefaultIcon(".pdf")
                },
                FileStatus = FileStatus.Init
            };            

            //// Reprocess the PDF conversion
            await StartProcess(newItem, async (lsFiles) => {
                // Only the first input file is converted, and FirstOrDefault passes null if the
                // list is empty.
                return await ViewModel.ConvertFile(lsFiles.FirstOrDefault(), ".pdf");
            });
        }

        private async void AddButtonClicked(object sender, EventArgs e)
        {
            //// Check if we have access to paid options
            if (!IsPurchased())
            {
                await PopupNavigation.Instance.PushAsync(new Shared.ConfirmPurchasePage(), true);
                return;
            }

            //// Get only one file for the moment
            var file = await CrossFilePicker.Current.PickFile(new string[] { "*/*" });
            // A null result means no file was picked, so nothing is added.
            if (file == null) return;

            //// Verify that it is a supported file type.
            string fileExtension = Path.GetExtension(file.FilePath);
            // Any extension outside these five groups shows an info toast and stops before an item
            // is created.
            if (!fileExtension.IsWord() && !fileExtension.IsExcel() && !fileExtension.IsPowerPoint() 
                && !fileExtension.IsImage() && !fileExtension.IsText())
            {
                "Input file format is not supported".ToToast(ToastNotificationType.Info);
                return;                
            }
            
            //// Create new item
            FileItem newItem = new FileItem
            {
                Input = new FileInfo[] {
                    new FileInfo
                    {
                        FileName = file.FileName,
                        FilePath = file.FilePath,
                        FileSize = file.DataArray.Length,
                        Extension = Path.GetExtension(file.FilePath).ToLower(),
                        Icon = FileExtensions.DefaultIcon(Path.GetExtension(file.FilePath))
                    }
                },
                Output = new FileInfo
                {
                    Extension = ".pdf",
                    Icon = FileExtensions.DefaultIcon(".pdf")
                },
                FileStatus = FileStatus.Init
            };

            //// Add and process new file as an item being processed
            await StartProcess(newItem, async (lsFiles) => {
                return await ViewModel.ConvertFile(lsFiles.FirstOrDefault(), ".pdf");
            });
        }
    }
}
