/*
 * Lets the user pick PDF files to merge and hands them to the result tab. The add button checks
 * purchase and storage permission, opens the picker and wraps the chosen file in a FileInfo for
 * the view model. The swipe handlers stop tab paging while a row is being swiped and remove the
 * row if it was swiped far enough. The process button needs at least two files, switches the
 * parent to its second tab, creates the output file and passes a FileItem to that tab.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Talnodex.Theta.Helpers;
using Talnodex.Theta.Interfaces;
using Talnodex.Theta.Renderers.View;
using Talnodex.Theta.ViewModels;
using Talnodex.Theta.Views.Base;
using Talnodex.Theta.Views.Shared;
using Plugin.FilePicker;
using Plugin.FilePicker.Abstractions;
using Plugin.Permissions.Abstractions;
using Rg.Plugins.Popup.Services;
using Telerik.XamarinForms.DataControls.ListView;
using FileInfo = Talnodex.Theta.Models.FileInfo;
using PCLStorage;
using Talnodex.Theta.Models;
using System.Linq;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.Xaml;

namespace Talnodex.Theta.Views.Merge
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MergeSelectPage : BaseContentPage
	{
		protected MergeViewModel ViewModel => BindingContext as MergeViewModel;

		public MergeSelectPage()
		{
			InitializeComponent();
			fabProcess.Clicked += async (o, e) => await MergeProcessClicked(o,e);
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();

			// The flag is kept on the view model rather than the page, so setup and clearing the
			// file list happen only on the first appearance, not on later tab switches.
			if (ViewModel.IsMergePageInitialized)
				return;

			ViewModel.IsMergePageInitialized = true;

			SetMainStack(stackMainLayout);
			ViewModel.ClearMergeFiles();

            CreateAdMobBanner();
		}

		private async Task MergeProcessClicked(object o, EventArgs e) {
			var tabbedPage = Parent as MergePage;
			if (tabbedPage == null)
				return;

			if (ViewModel.MergeItems.Count < 2) {
				"You need select at least 2 files".ToToast(
					ToastNotificationType.Info, null);
				return;
			}

			// The second child is assumed to be the result page, but its type is checked only at
			// the end, before AddNewFile.
			tabbedPage.CurrentPage = tabbedPage.Children[1];

			await Task.Delay(500);

			// GenerateUniqueName stops an earlier "Merged File.pdf" from being overwritten.
			var file = await AppContext.CurrentViewModel.WorkingFolder.CreateFileAsync("Merged File.pdf", CreationCollisionOption.GenerateUniqueName);

			// The output FileSize is the sum of the inputs, for example 100 + 250 bytes gives 350.
			var mergeFileItem = new FileItem {
				Input = ViewModel.MergeItems.ToArray(),
				Output = new FileInfo {
					FileName = file.Name,
					FilePath = file.Path,
					FileSize = ViewModel.MergeItems.Sum(p => p.FileSize),
					Extension = ".pdf",
					Icon = FileExtensions.DefaultIcon(".pdf")
				},
				FileStatus = FileStatus.Init
			};

			// Clearing is safe here because ToArray already copied the inputs into the FileItem.
			ViewModel.ClearMergeFiles();

			if (tabbedPage.Children[1] is MergeResultPage page)
				await page.AddNewFile(mergeFileItem);
		}

		void RadListView_OnItemSwipeStarting(object sender, ItemSwipeStartingEventArgs e)
		{
			var parent = Parent as MergePage;

			// Paging is turned off so a horizontal row swipe does not change the tab, and the
			// completed handler turns it back on.
			parent?.On<Xamarin.Forms.PlatformConfiguration.Android>()
				.DisableSwipePaging();
		}

		void RadListView_OnItemSwipeCompleted(object sender, ItemSwipeCompletedEventArgs e)
		{
			var parent = Parent as MergePage;

			parent?.On<Xamarin.Forms.PlatformConfiguration.Android>()
				.EnableSwipePaging();

			(sender as Telerik.XamarinForms.DataControls.RadListView)?.EndItemSwipe(true);

			// A swipe offset of 100 or -100 removes the file, while 99 only resets the row.
			if (e.Offset >= 100 || e.Offset <= -100) {
				ViewModel.RemoveMergeFile(e.Item as FileInfo);
			}

		}

		async void AddButtonClicked(object sender, EventArgs e)
		{
			if (!IsPurchased())
			{
				await PopupNavigation.Instance.PushAsync(new ConfirmPurchasePage());
				return;
			}

            var permission = await RequestPermission(Permission.Storage);
            if (!permission)
            {
                await DisplayAlert("External Storage Denied", "Can not continue, try again.", "OK");
                return;
            }

            FileData file = await CrossFilePicker.Current.PickFile(new string[] { "application/pdf" });

			if (file == null)
				return;

			// The picker filters by MIME type, so the file name's extension is checked as well.
			if (!FileExtensions.IsPdf(Path.GetExtension(file.FileName))) {
				"You must select a PDF (.pdf) file".ToToast(
					ToastNotificationType.Info, null);
				return;
			}

			// FileSize is the length of the file's loaded bytes, and the stream is kept for the
			// merge.
			var fileInfo = new FileInfo
			{
				FileName = file.FileName,
				FilePath = file.FilePath,
				FileSize = file.DataArray.Length,
				Stream = file.GetStream(),
				Extension = ".pdf",
				Icon = FileExtensions.DefaultIcon(".pdf")
			};

			ViewModel.AddMergeFile(fileInfo);
		}
	}
}
