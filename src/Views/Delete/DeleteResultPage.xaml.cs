/*
 * Runs a page-deletion job on a chosen file. On its first appearance the page hands its layout
 * containers to the base page, loads items and options through the view model, and shows a banner.
 * Adding a file passes it to the base StartProcess with a callback that deletes the selected
 * pages, and a retry reruns that same path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Talnodex.Theta.Models;
using Talnodex.Theta.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Telerik.XamarinForms.Primitives;
using Plugin.FilePicker;

namespace Talnodex.Theta.Views.Delete
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DeleteResultPage : Base.BaseContentPage
    {
        /// <summary>
        /// This is null when BindingContext is not a DeleteViewModel, and OnAppearing dereferences
        /// it, so the context must be set before the page appears.
        /// </summary>
        protected DeleteViewModel ViewModel => BindingContext as DeleteViewModel;

        public DeleteResultPage()
        {
            InitializeComponent();
        }

        #region Implementation
        protected override void OnAppearing()
        {
            base.OnAppearing();

            // The flag lives on the view model, so the setup below runs once per view model even
            // when the page reappears.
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
            // Without this entry the list stays empty, so the joined page string passed below is
            // empty.
            if (item.AdditionalObjects.ContainsKey(Constants.ObjectKeys.Delete_SelectedPages))
            {
                lsSelectedPages = item.AdditionalObjects[Constants.ObjectKeys.Delete_SelectedPages] as List<int>;
            }

            await StartProcess(item, async (lsFiles) =>
            {
                // Only the first file is used, and its pages are joined with semicolons, so pages
                // 1, 3 and 5 become "1;3;5".
                return await ViewModel.DeletePages(lsFiles.First(), string.Join(";", lsSelectedPages));
            });
        }

        protected override async Task ExecuteRetryOption(FileItem fileItem)
        {
            await AddNewFile(fileItem);
        }
        #endregion
    }
}
