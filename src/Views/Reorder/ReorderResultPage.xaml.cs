using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Rg.Plugins.Popup.Extensions;

using Talnodex.Theta.Renderers.View;
using Talnodex.Theta.ViewModels;
using Talnodex.Theta.Models;

namespace Talnodex.Theta.Views.Reorder
{
	/// <summary>
	/// ReorderResultPage
	/// 
	/// Page use for reorder PDF pages
	/// 
	/// </summary>
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ReorderResultPage : Views.Base.BaseContentPage
	{
		/// <summary>
		/// BindingContext must be a ReorderViewModel before the page appears, or OnAppearing
		/// throws.
		/// </summary>
		protected ReorderViewModel ViewModel => BindingContext as ReorderViewModel;

		//
		// Constructor
		//
		public ReorderResultPage() : base()
		{
			InitializeComponent();

		}

		//
		// Execute when the page is appearing.
		//
		protected override void OnAppearing()
		{
			//
			// Call the base
			//
			base.OnAppearing();

			//
			// Check to see if we have already initialized
			//
			if (ViewModel.IsInitialized)
			{
				// OnAppearing runs each time the page is shown. This flag keeps loading and ad
				// creation to the first time.
				return;
			}

			//
			// We need to mark that we are initialized
			//
			ViewModel.IsInitialized = true;

			//
			// Set elements
			//
			SetNewItemContainer(containerNewItem);
			SetSideDrawer(radSideDrawer);
			SetMainStack(stackMainLayout);

			//
			// Load Items
			//
			ViewModel.LoadItemsCommand.Execute(null);


			//
			// Load items option command
			//
			ViewModel.LoadItemOptionsCommand.Execute(null);

			//
			// Display the ads
			//
			CreateAdMobBanner();
		}

		//
		// Async add new file
		//
		public async Task AddNewFile(FileItem item)
		{

			List<int> lsOrderedPages = new List<int>();

			//
			// Check for the reorder pages
			//
			if (item.AdditionalObjects.ContainsKey(Constants.ObjectKeys.Reorder_SelectedPages))
			{
				lsOrderedPages = item.AdditionalObjects[Constants.ObjectKeys.Reorder_SelectedPages] as List<int>;
			}


			await StartProcess(item, async (lsFiles) =>
			{
				// Only the first file is reordered. The page order goes as one ";"-separated
				// string, so [3, 1, 2] becomes "3;1;2", and an item with no selected pages gets an
				// empty string.
				return await ViewModel.ReorderPages(lsFiles.FirstOrDefault(), string.Join(";", lsOrderedPages));
			});

		}

		//
		// Retry the process
		//
		protected async override Task ExecuteRetryOption(FileItem fileItem)
		{

			// Only failed items are restarted; any other status is left as it is.
			switch (fileItem.FileStatus)
			{
				case FileStatus.UploadFailed:
				case FileStatus.ConvertFailed:
				case FileStatus.DownloadFailed:
					await StartProcess(fileItem, async (lsFiles) =>
					{
						return await ViewModel.ReorderPages(lsFiles.FirstOrDefault(), string.Join(";", fileItem.AdditionalObjects[Constants.ObjectKeys.Reorder_SelectedPages] as List<int>));
					});
					break;
			}
		}
	}
}
