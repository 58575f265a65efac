/*
 * Lets the user arrange PDF page thumbnails held by a ReorderViewModel, then hands that page order
 * to the result tab. Thumbnail and layout setup runs on the first appearance only, tracked by a
 * flag on the view model. The button reads the current thumbnail order and switches the parent
 * tabbed page to its second tab. It then clears the thumbnails and passes the selected file,
 * carrying that order, to the result page.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Talnodex.Theta.Renderers.View;
using Telerik.XamarinForms.DataControls;
using Talnodex.Theta.ViewModels;
using System.Threading.Tasks;
using Talnodex.Theta.Helpers;
using Talnodex.Theta.Interfaces;

namespace Talnodex.Theta.Views.Reorder
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ReorderSelectPage : Talnodex.Theta.Views.Base.BaseContentPage
	{
		protected ReorderViewModel ViewModel
		{
			// Null when the binding context is not a ReorderViewModel, and both handlers below
			// would then throw.
			get { return BindingContext as ReorderViewModel; }
		}

		public ReorderSelectPage()
		{
			InitializeComponent();
			fabProcess.Clicked += ReorderProcessClicked;
		}
			
		protected override void OnAppearing()
		{
			base.OnAppearing();

			// The flag sits on the view model, so a page that appears again skips setup.
			if (ViewModel.IsThumbnailPageInitialized)
				return;

			ViewModel.IsThumbnailPageInitialized = true;
		   
            SetThumbnailListView(null, radThumbnails);
            SetMainStack(stackMainLayout);
			
            CreateAdMobBanner();
		}

		async void ReorderProcessClicked(object o, EventArgs eventArgs)
		{
			var tabbedPage = Parent as ReorderPage;
			if (tabbedPage == null)
				return;

			if (ViewModel.ThumbnailPages.Count<=0)
			{
                "You need select a PDF file first".ToToast(ToastNotificationType.Info, duration: 2.5f);
				return;
			}

			tabbedPage.CurrentPage = tabbedPage.Children[1];
			await Task.Delay(500);

            // Read before ClearThumbnails, which would leave nothing to read. For example,
            // thumbnails ordered as pages 3, 1, 2 give [3, 1, 2].
            List<int> lsOrderedPages = ViewModel.ThumbnailPages.Select(p => p.PageNumber).ToList();
            ViewModel.Title = "Select";
            await ViewModel.ClearThumbnails();


            ReorderResultPage resultsPage = tabbedPage.Children[1] as ReorderResultPage;
			if (resultsPage != null)
			{
                // The order travels in the file's AdditionalObjects under the reorder key. If the
                // second tab is not a ReorderResultPage, nothing is passed on.
                SelectedFile.AdditionalObjects[Constants.ObjectKeys.Reorder_SelectedPages] = lsOrderedPages;
				await resultsPage.AddNewFile(SelectedFile);
			}
		}
	}
}
