/*
 * Drives a page that merges files into PDFs, using the MergeViewModel found in its BindingContext.
 * On first appearance it hands its XAML containers to the base page, loads items and options
 * through view-model commands, and creates a banner. New files and retries both go through the
 * base StartProcess, with a callback that passes the file list to ViewModel.MergeFile.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Talnodex.Theta.Models;
using Talnodex.Theta.Views.Base;
using Telerik.XamarinForms.Primitives;
using Talnodex.Theta.Helpers;
using Xamarin.Forms.Xaml;
using Talnodex.Theta.ViewModels;

namespace Talnodex.Theta.Views.Merge
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MergeResultPage : BaseContentPage
    {
        /// <summary>
        /// Yields null when BindingContext is not a MergeViewModel.
        /// </summary>
        protected MergeViewModel ViewModel
        {
            get
            {
                return BindingContext as MergeViewModel;
            }
        }

        public MergeResultPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // The flag lives on the view model, so the page appearing again skips setup and
            // reloading.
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

        /// <summary>
        /// StartProcess supplies the file list that the callback merges.
        /// </summary>
        public async Task AddNewFile(FileItem item)
        {
            await StartProcess(item, async (List<string> lsFiles) =>
            {
                return await ViewModel.MergeFile(lsFiles);
            });
        }

        protected override async Task ExecuteRetryOption(FileItem fileItem)
        {
            // Only the input is reused; output resets to a fresh PDF entry and status to Init.
            FileItem item = new FileItem
            {
                Input = fileItem.Input,

                Output = new Models.FileInfo()
                {
                    Extension = ".pdf",
                    Icon = FileExtensions.DefaultIcon(".pdf")
                },

                FileStatus = FileStatus.Init
            };

            await StartProcess(item, async (List<string> lsFiles) =>
            {
                return await ViewModel.MergeFile(lsFiles);
            });
        }
    }
}
