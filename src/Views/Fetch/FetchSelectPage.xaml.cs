/*
 * Runs the "Select" tab of a tabbed FetchPage and passes the chosen pages on to the results tab.
 * On appearing it titles the view model and, once per view model, sets up the thumbnail list,
 * layout and banner. The button checks the selection, switches tabs, collects the selected page
 * numbers, clears the thumbnails and hands the file to the results page.
 */
using Talnodex.Theta.Helpers;
using Talnodex.Theta.Interfaces;
using Talnodex.Theta.ViewModels;
using Talnodex.Theta.Views.Base;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Talnodex.Theta.Views.Fetch
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FetchSelectPage : BaseContentPage
    {
        protected FetchViewModel ViewModel => BindingContext as FetchViewModel;

        public FetchSelectPage()
        {
            InitializeComponent();

            fabProcess.Clicked += (FetchProcessClicked);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            ViewModel.Title = "Select";

            // The flag is stored on the view model, so later appearances skip the setup already
            // done.
            if (ViewModel.IsThumbnailPageInitialized)
                return;

            ViewModel.IsThumbnailPageInitialized = true;
     
            SetThumbnailListView(lvThumbnails);

            SetMainStack(stackMainLayout);
            
            CreateAdMobBanner();
        }

        private async void FetchProcessClicked(object o, EventArgs eventArgs)
        {
            // If the page is not hosted in a FetchPage, the click does nothing.
            var tabbedPage = Parent as FetchPage;

            if (tabbedPage == null)
                return;
            
            if (ViewModel.ThumbnailPages.Count <= 0)
            {
                "You need select a PDF file first".ToToast(ToastNotificationType.Info);

                return;
            }
            
            // Thumbnails can exist with none ticked, so both checks are needed.
            if (!ViewModel.ThumbnailPages.Any(p => p.IsSelected))
            {
                "You need select at least 1 page".ToToast(ToastNotificationType.Info);

                return;
            }

            tabbedPage.CurrentPage = tabbedPage.Children[1];

            await Task.Delay(500);

            // ToList fixes the page numbers now, before ClearThumbnails runs below.
            var lsSelectedPages =
                ViewModel.ThumbnailPages.Where(p => p.IsSelected)
                         .Select(p => p.PageNumber)
                         .ToList();

            ViewModel.Title = "Select";

            await ViewModel.ClearThumbnails();

            // Index 1 is the tab switched to above; if it is not a FetchResultPage, nothing is
            // passed on.
            var resultsPage = tabbedPage.Children[1] as FetchResultPage;

            if (resultsPage != null)
            {
                SelectedFile.AdditionalObjects[Constants.ObjectKeys.Fetch_SelectedPages] = lsSelectedPages;

                await resultsPage.AddNewFile(SelectedFile);
            }
        }
    }
}
