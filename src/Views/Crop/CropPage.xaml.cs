/*
 * Shows a crop screen whose page thumbnails live in the view model. A crop-selected message swaps
 * one page's thumbnail path, handled on the main thread. The thumbnail list is filled once, on
 * first appearance. Tapping a thumbnail opens a modal preview of that page.
 */
namespace Talnodex.Theta.Views.Crop {
    using System;
    using Xamarin.Forms;
    using Xamarin.Forms.Internals;
    using Xamarin.Forms.Xaml;
    using Plugin.FilePicker;
    using Telerik.XamarinForms.DataControls.ListView;
    using Telerik.XamarinForms.DataControls;
    using Plugin.FilePicker.Abstractions;
    using Talnodex.Theta.ViewModels;
    using Talnodex.Theta.Models;
    using Talnodex.Theta.Services;
    using FFImageLoading.Forms;
    using FFImageLoading.Transformations;
    using FormsToolkit;
    using Talnodex.Theta.Views.Base;
    using Plugin.Connectivity;
    using Rg.Plugins.Popup.Extensions;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "<Pending>")]
    public partial class CropPage : BaseContentPage {
        /// <summary>
        /// Created once per page and used as the binding context, so bindings and the handlers
        /// below work on the same ThumbnailPages collection.
        /// </summary>
        public CropViewModel ViewModel { get; } = new CropViewModel();

        public CropPage() {
            InitializeComponent();
            BindingContext = ViewModel;
            // Clearing any earlier subscription for this key first avoids stacking a second
            // handler when the page is built again.
            MessagingService.Current.Unsubscribe<PageModel>(Constants.MessageKeys.CropSelected);
            MessagingService.Current.Subscribe<PageModel>(Constants.MessageKeys.CropSelected, (service, item) => {
                Device.BeginInvokeOnMainThread(() => {
                    // in case the Page number is greater than the count of displayed ones, then we do nothing, this is a safety precaution
                    if (item == null)
                        return;
                    // PageNumber is 1-based: page 3 writes index 2 and needs at least 3
                    // thumbnails, while zero, negative or too-large numbers change nothing.
                    if (item.PageNumber > 0 && ViewModel.ThumbnailPages.Count >= item.PageNumber)
                        ViewModel.ThumbnailPages[item.PageNumber - 1].ThumbnailPath = item.ThumbnailPath;
                });
            });
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // this has to be done only once. This method is triggered when the user navigates back to the screen
            if (ViewModel.IsThumbnailPageInitialized)
                return;

            // The flag lives on the view model and is set before filling, so navigating back to
            // this page skips the refill.
            ViewModel.IsThumbnailPageInitialized = true;
            SetThumbnailListView(null, radThumbnails);
        }

        async void RadListView_OnItemTapped (System.Object sender, Telerik.XamarinForms.DataControls.ListView.ItemTapEventArgs e)
        {
            var item = e.Item as PageModel;
            // Tapped items that are not a PageModel open no preview.
            if (item == null)
                return;

            await Navigation.PushModalAsync(new CropPreviewPage(item));
        }
    }
}
