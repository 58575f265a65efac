/*
 * A popup that renames a file item's file on disk and then its saved record. When it appears, the
 * text box holds the current name without its extension. OK builds a new path in the same folder
 * with the old extension, stops with a toast if that path is taken or the source is gone, moves
 * the file, updates the matching entry in the JSON list kept in Settings.CurrentItems, and reloads
 * the current view model's items.
 */
using System;
using System.IO;
using System.Linq;
using Talnodex.Theta.Helpers;
using Talnodex.Theta.Interfaces;
using Newtonsoft.Json;
using PCLStorage;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Talnodex.Theta.Views.Shared
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RenamePage : PopupPage
    {
        private readonly Models.FileItem _fileItem;

        public RenamePage(Models.FileItem fileItem)
        {
            InitializeComponent();

            _fileItem = fileItem;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            txtRename.Text = System.IO.Path.GetFileNameWithoutExtension(_fileItem.Output.FileName);
            txtRename.Focus();
        }

        private async void Cancel_OnClicked(object sender, EventArgs e)
        {
            await PopupNavigation.PopAsync(true);
        }

        private async void OK_OnClicked(object sender, EventArgs e)
        {
            // An empty name leaves the popup open with nothing changed.
            if (txtRename.Text.Length == 0)
                return;

            var extension = System.IO.Path.GetExtension(_fileItem.Output.FilePath);
            var oldFolder = System.IO.Path.GetDirectoryName(_fileItem.Output.FilePath);
            // For example, FilePath "/docs/a.pdf" and text "b" give "/docs/b.pdf".
            var newFilePath = System.IO.Path.Combine(oldFolder, $"{txtRename.Text}{extension}");
            var check = await FileSystem.Current.GetFileFromPathAsync(newFilePath);
            if (check != null)
            {
                $"Filename already exists.".ToToast(ToastNotificationType.Info);
                return;
            }

            var file = await FileSystem.Current.GetFileFromPathAsync(_fileItem.Output.FilePath);
            if (file == null)
            {
                "File not found".ToToast(ToastNotificationType.Info);
                return;
            }

            // ReplaceExisting is reached only after the check above found no file at the new path.
            await file.MoveAsync(newFilePath, NameCollisionOption.ReplaceExisting);

            var items = JsonConvert.DeserializeObject<System.Collections.Generic.List<Models.FileItem>>(Settings.CurrentItems);

            // The entry is matched by Id; if none matches, the file is still moved but the stored
            // list and view stay unchanged.
            var rename = items.FirstOrDefault(p => p.Id == _fileItem.Id);
            if (rename != null)
            {
                rename.Output.FilePath = newFilePath;
                rename.Output.FileName = System.IO.Path.GetFileName(newFilePath);
                Settings.CurrentItems = JsonConvert.SerializeObject(items);

                AppContext.CurrentViewModel.LoadItemsCommand.Execute(null);
            }

            await PopupNavigation.PopAsync(true);
        }
    }
}
