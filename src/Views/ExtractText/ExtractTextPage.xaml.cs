/*
 * Lets the user pick a PDF and queue it for text extraction into a .txt output, with a view model
 * set as the page's binding context. On first appearance it hands layout pieces to the base page,
 * loads items and options, and shows an ad banner. Both the add button and retry build a FileItem
 * in Init status with a .txt output. Each then passes it to the base StartProcess, along with a
 * callback that extracts text from the first path it receives.
 */
using System;
using System.Threading.Tasks;
using Talnodex.Theta.Helpers;
using Talnodex.Theta.Models;
using Talnodex.Theta.Views.Base;
using Plugin.Permissions.Abstractions;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.IO;
using System.Linq;
using Talnodex.Theta.ViewModels;
using Talnodex.Theta.Interfaces;
using Plugin.FilePicker;
using System.Collections.Generic;
using FileInfo = Talnodex.Theta.Models.FileInfo;

namespace Talnodex.Theta.Views.ExtractText
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ExtractTextPage : BaseContentPage
    {
		public ExtractTextViewModel ViewModel { get; } = new ExtractTextViewModel();

		public ExtractTextPage()
		{
			InitializeComponent();

			BindingContext = ViewModel;
			fab.Clicked += AddButtonClicked;
		}

		protected override void OnAppearing()
	    {
			base.OnAppearing();

            // This guard makes the setup below run once per view model, so returning to the page
            // does not reload items or create another banner.
            if (ViewModel.IsInitialized)
			{
				return;
			}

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
			// Retry reuses the original input files but builds a fresh output and resets the
			// status to Init, instead of resubmitting the old item.
			FileItem file = new FileItem
			{
				Input = fileItem.Input,

				Output = new FileInfo
				{
					Extension = ".txt",
					Icon = FileExtensions.DefaultIcon(".txt")
                },

				FileStatus = FileStatus.Init
			};

			await StartProcess(file, async (List<string> lsFiles) =>
			{
				// Only the first path is used; FirstOrDefault yields null when the list is empty.
				return await ViewModel.ExtractText(lsFiles.FirstOrDefault());
			});
		}

        private async void AddButtonClicked(object sender, EventArgs e)
        {
			// Users who have not purchased get a purchase prompt popup, and no file picking
			// happens.
			if (!IsPurchased())
			{
				await PopupNavigation.Instance.PushAsync(new Views.Shared.ConfirmPurchasePage());
				return;
			}

            var permissionAccepted = await RequestPermission(Permission.Storage);

            if (!permissionAccepted)
            {
                await DisplayAlert("External Storage Denied", "Can not continue, try again.", "OK");
                return;
            }

			var fileData = await CrossFilePicker.Current.PickFile(new[] { "application/pdf" });

            if (fileData == null)
                return; // user canceled file picking

            // The picker already filters by the PDF MIME type, yet any file whose extension fails
            // IsPdf is still rejected here with a toast.
            if (!Path.GetExtension(fileData.FileName).IsPdf())
            {
				"You must select a PDF file".ToToast();
				return;
			}

			FileItem file = new FileItem()
			{
				Input = new FileInfo[]
				{
					new FileInfo()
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
					Extension = ".txt",
					Icon = FileExtensions.DefaultIcon(".txt")
				},

				FileStatus = FileStatus.Init
			};

			await StartProcess(file, async (List<string> lsFiles) =>
			{
				return await ViewModel.ExtractText(lsFiles.FirstOrDefault());
			});
		}
    }
}
