/*
 * Base view model for screens that list saved file items, pick one, show thumbnail pages and run
 * PDF operations. Each derived screen gets its own folder under the file service's root folder,
 * named from its class name and cached after first use. Items are loaded from JSON kept in
 * Settings, and choosing an item through SetCurrentItem rebuilds the option list that fits its
 * status. The PDF methods pass their arguments to _microService and return its string result.
 */
using Talnodex.Theta.Helpers;
using Talnodex.Theta.Interfaces;
using Talnodex.Theta.Models;
using Newtonsoft.Json;
using PCLStorage;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using MvvmHelpers;
using System.Diagnostics;

namespace Talnodex.Theta.ViewModels
{
    public abstract class AlphaBaseViewModel : BaseNavigationViewModel
    {
        #region Fields
        /// <summary>
        /// Holds the folders that have already been opened, keyed by the derived type's name with
        /// "ViewModel" removed, so each folder is created or looked up only once per instance.
        /// </summary>
        readonly Dictionary<string, IFolder> _workingFolders = new Dictionary<string, IFolder>();
        #endregion
        #region Properties

        public IFolder WorkingFolder
        {
            get
            {
                // For a class named MergeViewModel the key and folder name become "Merge".
                var key = this.GetType().Name.Replace("ViewModel", "");
                if (!_workingFolders.ContainsKey(key))
                {
                    var rootFolder = DependencyService.Get<IFileService>().RootFolder;
                    // OpenIfExists reuses a folder left from an earlier run, and the call is
                    // waited on here because a property getter cannot await.
                    _workingFolders[key] = rootFolder.CreateFolderAsync(key, CreationCollisionOption.OpenIfExists).Result;
                }

                return _workingFolders[key];
            }
        }


        public MvvmHelpers.ObservableRangeCollection<FileItem> Items { get; } = new MvvmHelpers.ObservableRangeCollection<FileItem>();

        /// <summary>
        /// This is computed rather than stored, so code that changes Items must raise its change
        /// notice by hand, as ExecuteLoadItemsCommand does.
        /// </summary>
        public bool IsItemsEmpty => Items.Count <= 0;

        public MvvmHelpers.ObservableRangeCollection<OptionItem> ItemOptions { get; } = new MvvmHelpers.ObservableRangeCollection<OptionItem>();

        public Command LoadItemsCommand { get; set; }
        public FileItem CurrentItem { get; set; }
        public Command LoadItemOptionsCommand { get; set; }
        public bool IsThumbnailPageInitialized { get; set; } = false;

        public MvvmHelpers.ObservableRangeCollection<PageModel> ThumbnailPages { get; } = new MvvmHelpers.ObservableRangeCollection<PageModel>();

        public bool IsThumbnailEmpty => ThumbnailPages.Count <= 0;
        #endregion

        #region Constructor
        protected AlphaBaseViewModel()
        {
            // The can-execute check reports false while IsBusy is set.
            LoadItemsCommand = new Command(async () => await ExecuteLoadItemsCommand(), () => !IsBusy);
            LoadItemOptionsCommand = new Command(ExecuteLoadItemOptionsCommand);

        }

        #endregion


        /// <summary>
        /// CurrentItem is a plain auto-property, so its change is raised here, and the option list
        /// is rebuilt at once to match the new item's status.
        /// </summary>
        public void SetCurrentItem(FileItem fileItem)
        {
            CurrentItem = fileItem;
            OnPropertyChanged("CurrentItem");
            ExecuteLoadItemOptionsCommand();
        }
        public async Task ClearThumbnails()
        {
            var sw = Stopwatch.StartNew();

            // The bound list is emptied and its empty flag raised before any files are touched.
            ThumbnailPages.Clear();
            OnPropertyChanged("IsThumbnailEmpty");

            // Only files whose names start with "__Page__" are deleted; other files in the folder
            // are kept.
            var files = await AppContext.CurrentViewModel.WorkingFolder.GetFilesAsync();

            foreach (var item in files)
            {
                if (item.Name.StartsWith("__Page__"))
                {
                    await item.DeleteAsync();
                }
            }
        }
        public void ReplaceThumbRange(List<PageModel> lsPages)
        {
            // ReplaceRange swaps the whole list in one step, and IsThumbnailEmpty is raised
            // afterwards because it is derived from the count.
            ThumbnailPages.ReplaceRange(lsPages);
            OnPropertyChanged("IsThumbnailEmpty");
        }


        #region Pdf Services
        /// <summary>
        /// Each method in this region passes its arguments to _microService unchanged and returns
        /// its string result with no further handling.
        /// </summary>
        public async Task<string> ConvertFile(string fileName, string outputType)
        {
            return await _microService.ConvertFile(fileName, outputType);
        }

        public async Task<string> CompressFile(string fileName)
        {
            return await _microService.CompressFile(fileName);
        }

        public async Task<string> FlattenFile(string fileName)
        {
            return await _microService.FlattenFile(fileName);
        }

        public async Task<string> MergeFile(List<string> lsFiles)
        {
            return await _microService.MergeFile(lsFiles);
        }

        public async Task<string> FetchPages(string fileName, string pages)
        {
            return await _microService.FetchPages(fileName, pages);
        }

        public async Task<string> DeletePages(string fileName, string pages)
        {
            return await _microService.DeletePages(fileName, pages);
        }

        public async Task<string> RotatePages(string fileName, string pages, string degress)
        {
            return await _microService.RotatePages(fileName, pages, degress);
        }

        public async Task<string> ReorderPages(string fileName, string pages)
        {
            return await _microService.ReorderPages(fileName, pages);
        }

        public async Task<string> ExtractText(string fileName)
        {
            return await _microService.ExtractText(fileName);
        }
        public async Task<string> ExtractImage(string fileName)
        {
            return await _microService.ExtractImage(fileName);
        }

        public async Task<string> EncryptPdf(string fileName, string userPassword, string ownerPassword)
        {
            return await _microService.EncryptPdf(fileName, userPassword, ownerPassword);
        }

        public async Task<string> DecryptPdf(string fileName, string userPassword, string ownerPassword)
        {
            return await _microService.DecryptPdf(fileName, userPassword, ownerPassword);
        }

        /// <summary>
        /// Every argument has a default, so callers may pass only the fields they know; strings
        /// default to empty and status to false.
        /// </summary>
        public async Task<string> InsertPurchase(string platform = "", string deviceId = "", string model = "", string version = "", string appName = "", string appVersion = "", string item = "", bool status = false)
        {
            return await _microService.InsertPurchase(platform, deviceId, model, version, appName, appVersion, item, status);
        }

        #endregion

        #region Json Loaders

        private async Task ExecuteLoadItemsCommand()
        {
            // IsBusy is set before the load starts and cleared only after Items and IsItemsEmpty
            // have been updated.
            IsBusy = true;

            // The saved item list is deserialized off the calling thread, and the bound list is
            // replaced back on it.
            var items = await Task.Run(() => JsonConvert.DeserializeObject<List<FileItem>>(Settings.CurrentItems));

            Items.ReplaceRange(items);

            OnPropertyChanged("IsItemsEmpty");
            IsBusy = false;
        }

        private void ExecuteLoadItemOptionsCommand()
        {
            // With no item selected the method returns early and ItemOptions keeps whatever it
            // held before.
            if (CurrentItem == null)
                return;

            // Only items whose FileStatus is Done get Open, Share, Rename and Delete; every other
            // status gets just Retry and Delete.
            if (CurrentItem.FileStatus == FileStatus.Done)
            {
                ItemOptions.ReplaceRange(new List<OptionItem>
                {
                    new OptionItem{Command = OptionCommand.Open, Title="Open", Icon = "ic_folder_open_black_24dp"},
                    new OptionItem{Command = OptionCommand.Share, Title="Share", Icon = "ic_share_black_24dp"},
                    new OptionItem{Command = OptionCommand.Rename, Title="Rename", Icon = "ic_edit_black_24dp"},
                    new OptionItem{Command = OptionCommand.Delete, Title="Delete", Icon = "ic_delete_black_24dp"}
                });
            }
            else
            {
                ItemOptions.ReplaceRange(new List<OptionItem>
                {
                    new OptionItem{Command = OptionCommand.Retry, Title="Retry", Icon = "ic_refresh_black_24dp"},
                    new OptionItem{Command = OptionCommand.Delete, Title="Delete", Icon = "ic_delete_black_24dp"}
                });
            }
        }
        #endregion
    }
}
