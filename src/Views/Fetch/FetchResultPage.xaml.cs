/*
 * Handles the page that shows fetch results. On its first appearance it hands its layout elements
 * to the base page, loads items and item options through the view model, and adds a banner ad. New
 * files and retries both go through StartProcess, which calls FetchPages with the selected page
 * numbers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Talnodex.Theta.Models;
using Talnodex.Theta.ViewModels;
using Talnodex.Theta.Views.Base;
using FFImageLoading.Forms;
using Telerik.XamarinForms.Primitives;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Talnodex.Theta.Views.Fetch
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FetchResultPage : BaseContentPage
    {
        protected FetchViewModel ViewModel => BindingContext as FetchViewModel;

        public FetchResultPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // OnAppearing runs each time the page shows, so this flag keeps the setup and loading
            // to one run per view model.
            if (ViewModel.IsInitialized) return;

            ViewModel.IsInitialized = true;

            SetNewItemContainer(containerNewItem);
            SetSideDrawer(radSideDrawer);
            SetMainStack(stackMainLayout);

            ViewModel.LoadItemsCommand.Execute(null);
            ViewModel.LoadItemOptionsCommand.Execute(null);
            CreateAdMobBanner();
        }

        public async Task AddNewFile(FileItem item)
        {
            var lsSelectedPages = new List<int>();
            // When no pages were chosen, the list stays empty and the joined string is empty.
            if (item.AdditionalObjects.ContainsKey(Constants.ObjectKeys.Fetch_SelectedPages))
                lsSelectedPages = item.AdditionalObjects[Constants.ObjectKeys.Fetch_SelectedPages] as List<int>;
            // Only the first file StartProcess supplies is fetched; pages 1 and 3 are sent as
            // "1;3".
            await StartProcess(item, async lsFiles => await ViewModel.FetchPages(lsFiles.First(), string.Join(";", lsSelectedPages)));
        }

        protected override async Task ExecuteRetryOption(FileItem fileItem)
        {
            // A retry repeats the same path as a new file.
            await AddNewFile(fileItem);
        }
    }
}
