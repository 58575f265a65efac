/*
 * Rotates pages of files on a page whose first appearance hands its layout pieces to inherited
 * setup helpers, then loads items, item options and an ad banner. Each file goes through
 * StartProcess with a callback that calls the view model's RotatePages, using page numbers and
 * angles read from the item's extra data. A retry reruns the same path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Talnodex.Theta.Models;

namespace Talnodex.Theta.Views.Rotate
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RotateResultPage
    {
        protected ViewModels.RotateViewModel ViewModel => BindingContext as ViewModels.RotateViewModel;

        public RotateResultPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The flag lives on the view model, so later appearances skip this setup.
            if (ViewModel.IsInitialized)
            {
                return;
            }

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
            // process single item
            List<int> lsSelectedPages = new List<int>();
            // A missing key leaves its list empty.
            List<double> lsSelectedDegrees = new List<double>();
            if (item.AdditionalObjects.ContainsKey(Constants.ObjectKeys.Rotate_SelectedPages))
            {
                lsSelectedPages = item.AdditionalObjects[Constants.ObjectKeys.Rotate_SelectedPages] as List<int>;
            }
            if (item.AdditionalObjects.ContainsKey(Constants.ObjectKeys.Rotate_SelectedDegrees))
            {
                lsSelectedDegrees = item.AdditionalObjects[Constants.ObjectKeys.Rotate_SelectedDegrees] as List<double>;
            }

            // Only the callback's first file is rotated; pages 1 and 3 with angles 90 and 180
            // become "1;3" and "90;180".
            await StartProcess(item, async (lsFiles) =>
            {
                return await ViewModel.RotatePages(
                    lsFiles.FirstOrDefault(),
                    string.Join(";", lsSelectedPages),
                    string.Join(";", lsSelectedDegrees));
            });

        }

        protected override async Task ExecuteRetryOption(FileItem fileItem)
        {
            await AddNewFile(fileItem);
        }
    }
}
