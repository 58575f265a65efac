/*
 * Lets the user pick thumbnail pages of a chosen PDF and starts deleting them. On first appearance
 * per view model it wires up the thumbnail list, the main layout and an ad banner. On the process
 * button it checks that some, but not all, pages are selected. It then switches to the second tab,
 * clears the thumbnails and hands the file with the selected page numbers to the result page.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Talnodex.Theta.Helpers;
using Xamarin.Forms.Xaml;
using Talnodex.Theta.Models;
using Talnodex.Theta.Interfaces;
using Talnodex.Theta.ViewModels;
using Talnodex.Theta.Renderers.View;
using Talnodex.Theta.Views.Base;

namespace Talnodex.Theta.Views.Delete
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DeleteSelectPage : BaseContentPage
	{
        protected DeleteViewModel ViewModel => BindingContext as DeleteViewModel;

        public DeleteSelectPage()
		{
            InitializeComponent();

            fabProcess.Clicked += DeleteProcessClicked;
		}

        protected override void OnAppearing()
        {
            base.OnAppearing();

            ViewModel.Title = "Select";

            // The flag lives on the view model, so later appearances skip the one-time setup
            // below.
            if (ViewModel.IsThumbnailPageInitialized)
                return;

            ViewModel.IsThumbnailPageInitialized = true;

            SetThumbnailListView(lvThumbnails);

            SetMainStack(stackMainLayout);

            CreateAdMobBanner();
        }

        async void DeleteProcessClicked(object o, EventArgs eventArgs) {

            // The click does nothing unless this page is hosted directly in a DeletePage.
            var tabbedPage = Parent as DeletePage;

            if (tabbedPage == null)
                return;

            if (ViewModel.ThumbnailPages.Count <= 0) {
                "You need select a PDF file first".ToToast(ToastNotificationType.Info);
                return;
            }

            if (!ViewModel.ThumbnailPages.Any(p => p.IsSelected)) {
                "You need select at least 1 page".ToToast(ToastNotificationType.Info);
                return;
            }

            // With 5 pages, selecting 0 or all 5 is rejected; selecting 1 to 4 continues.
            if (ViewModel.ThumbnailPages.All(p => p.IsSelected)) {
                "You can't delete all pages".ToToast(ToastNotificationType.Info);
                return;
            }

            tabbedPage.CurrentPage = tabbedPage.Children[1];
            await Task.Delay(500);

            // Page numbers are read before ClearThumbnails is awaited, so they match the selection
            // checked above.
            var lsSelectedPages = ViewModel.ThumbnailPages.Where(p => p.IsSelected).Select(p => p.PageNumber).ToList();

            ViewModel.Title = "Select";
            await ViewModel.ClearThumbnails();

            var deleteResultPage = tabbedPage.Children[1] as DeleteResultPage;
            if (deleteResultPage != null) {
                // The page list reaches the result page through the file's AdditionalObjects and
                // replaces any list stored under this key before.
                SelectedFile.AdditionalObjects[Constants.ObjectKeys.Delete_SelectedPages] = lsSelectedPages;
                await deleteResultPage.AddNewFile(SelectedFile);
            }
        }
	}
}
