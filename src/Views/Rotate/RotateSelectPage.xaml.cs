using System;
using System.Linq;
using System.Threading.Tasks;
using Talnodex.Theta.Helpers;
using Talnodex.Theta.Interfaces;
using Talnodex.Theta.ViewModels;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Talnodex.Theta.Views.Rotate
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RotateSelectPage
    {
        /// <summary>
        /// Resolves to null when the BindingContext is not a RotateViewModel, and the members below
        /// use it without a null check.
        /// </summary>
        protected RotateViewModel ViewModel => BindingContext as RotateViewModel;

        public RotateSelectPage()
        {
            InitializeComponent();
            fabProcess.Clicked += RotateProcessClicked;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            ViewModel.Title = "Select";
            // The flag lives on the view model, so the thumbnail list, main layout and banner are
            // set up only on the first appearance, while the title is reset every time.
            if (ViewModel.IsThumbnailPageInitialized)
            {
                return;
            }
            ViewModel.IsThumbnailPageInitialized = true;
            SetThumbnailListView(lvThumbnails, null);
            SetMainStack(stackMainLayout);
            CreateAdMobBanner();
        }

        void RotateLeftClicked(object sender, EventArgs e)
        {
            // Degrees accumulate without wrapping: three right clicks give 270, and a fourth gives
            // 360 rather than 0.
            Rotate(-90);
        }

        void RotateRightClicked(object sender, EventArgs e)
        {
            Rotate(90);
        }

        void Rotate(int deltaDegree)
        {
            // Only selected pages are rotated; unselected pages keep their current degree.
            foreach (var page in ViewModel.ThumbnailPages)
            {
                if (!page.IsSelected)
                {
                    continue;
                }
                page.Degree += deltaDegree;
            }
        }

        private async void RotateProcessClicked(object o, EventArgs eventArgs)
        {
            // The handler does nothing unless this page sits inside a RotatePage.
            if (!(Parent is RotatePage tabbedPage))
            {
                return;
            }

            if (ViewModel.ThumbnailPages.Count <= 0)
            {
                "You need select a PDF file first".ToToast(ToastNotificationType.Info, null, 2.5f);
                return;
            }

            tabbedPage.CurrentPage = tabbedPage.Children[1];
            await Task.Delay(500);

            // Both lists cover every thumbnail, not just the selected ones, and line up by index.
            // They are copied with ToList before ClearThumbnails runs.
            var lsSelectedPages = ViewModel.ThumbnailPages.Select(p => p.PageNumber).ToList();
            var lsDegrees = ViewModel.ThumbnailPages.Select(p => p.Degree).ToList();

            ViewModel.Title = "Select";
            await ViewModel.ClearThumbnails();

            if (tabbedPage.Children[1] is RotateResultPage resultPage)
            {
                // The result page reads the pages and angles from the file's AdditionalObjects
                // under these keys.
                SelectedFile.AdditionalObjects[Constants.ObjectKeys.Rotate_SelectedPages] = lsSelectedPages;
                SelectedFile.AdditionalObjects[Constants.ObjectKeys.Rotate_SelectedDegrees] = lsDegrees;

                await resultPage.AddNewFile(SelectedFile);
            }
        }
    }
}
