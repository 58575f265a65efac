/*
 * Base page for screens that pick a PDF, show its pages as selectable thumbnails, and run a PDF
 * through a remote upload, convert and download cycle, showing each job as a row with a progress
 * bar. AddFileSelected loads the chosen file into the PDF service and calls RenderThumbnail, which
 * sizes the grid and fills thumbnails in batches. StartProcess builds a row with CreateNewItem and
 * chains UploadFile, ProcessFile and DownloadFile, each handing the same row element and FileItem
 * to the next. Every path ends in RefreshListView, which writes the item into the JSON list kept
 * in Settings.CurrentItems and reloads the view model. Derived pages must call the Set* methods
 * first so the containers, drawer and list views are known.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using FormsToolkit;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Services;
using Syncfusion.ListView.XForms;
using Talnodex.Theta.Helpers;
using Talnodex.Theta.Interfaces;
using Talnodex.Theta.Models;
using Talnodex.Theta.Renderers.AdMob;
using Talnodex.Theta.ViewModels;
using Talnodex.Theta.Views.Shared;
using Xamarin.Forms;
using Plugin.Connectivity;
using Plugin.DeviceInfo;
using Plugin.FilePicker;
using Plugin.InAppBilling;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using PCLStorage;
using Telerik.XamarinForms.DataControls;
using Telerik.XamarinForms.DataControls.ListView;
using Telerik.XamarinForms.Primitives;
using StackLayout = Xamarin.Forms.StackLayout;
using ListView = Xamarin.Forms.ListView;
using ItemTappedEventArgs = Xamarin.Forms.ItemTappedEventArgs;

namespace Talnodex.Theta.Views.Base
{
    /// <summary>
    /// Derived pages register their layouts and list views through the Set* methods; any that are
    /// left unset stay null, and the null checks below turn the related UI updates into no-ops.
    /// </summary>
    public abstract class BaseContentPage : ContentPage
    {
        #region Fields
        private bool _canGeneratingThumbnail;
        /// <summary>
        /// Resolved again each time the page appears; the thumbnail and double-tap code use it
        /// without a null check, so it must be set before a file is picked.
        /// </summary>
        private IPdfService _pdfService;
        #endregion

        #region Properties
        /// <summary>
        /// Compares the page's current size, so a square or not yet laid out page (both zero)
        /// counts as portrait; AdjustLayout uses this to choose the grid span.
        /// </summary>
        public PageOrientation PageOrientation => Width > Height ? PageOrientation.Landscape : PageOrientation.Portrait;
        public StackLayout NewItemContainer { get; set; }
        public RadSideDrawer RadSideDrawer { get; set; }
        public RadListView RadThumbnail { get; set; }
        public SfListView SfThumbnail { get; set; }
        public StackLayout MainStack { get; set; }
        public StackLayout EmptyStack { get; set; }
        /// <summary>
        /// Set by AddFileSelected; RenderThumbnail gives every PageModel the stream of its first
        /// input.
        /// </summary>
        public FileItem SelectedFile { get; set; }
        #endregion

        #region Events
        /// <summary>
        /// Runs before any user action on the page, so _pdfService is always resolved before the
        /// file picker or a double-tap can use it.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Init data
            _canGeneratingThumbnail = false;
            _pdfService = DependencyService.Get<IPdfService>();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // Init data
            _canGeneratingThumbnail = false;
        }

        /// <summary>
        /// While the side drawer is open, the back button only closes it and reports the press as
        /// handled, so the page stays on screen.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            if (RadSideDrawer != null && RadSideDrawer.IsOpen)
            {
                RadSideDrawer.IsOpen = false;
                return true;
            }

            return base.OnBackButtonPressed();
        }
        #endregion

        #region Methods
        /// <summary>
        /// Adds a smart banner at the bottom of MainStack only when ads are enabled; with no
        /// MainStack set, the banner is built but never shown.
        /// </summary>
        protected void CreateAdMobBanner()
        {
            if (!Settings.HasAds) return;

            // Configure AdMod view
            var adMobView = new AdMobView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.End,
                AdSize = AdSizeEx.SmartBanner,
                AdUnitId = AdmobId.AdsSmallBanner
            };

            // Add to main view
            MainStack?.Children.Add(adMobView);
        }

        protected void SetNewItemContainer(StackLayout container)
        {
            NewItemContainer = container;
        }

        /// <summary>
        /// DrawerLength 1 is used as a marker for "no item chosen". Only PopupInfo_OnTapped sets a
        /// real length before opening, so any other attempt to open the drawer, such as a swipe, is
        /// cancelled.
        /// </summary>
        protected void SetSideDrawer(RadSideDrawer sideDrawer)
        {
            if (sideDrawer == null) return;

            RadSideDrawer = sideDrawer;
            // Zero fade means no dimming overlay while the drawer sits in its marker state.
            RadSideDrawer.DrawerTransitionFadeOpacity = 0;
            RadSideDrawer.DrawerLength = 1;

            RadSideDrawer.DrawerOpening += (sender, args) =>
            {
                // The length is a double, so it is compared within 0.1 of the marker rather than
                // with ==.
                if (Math.Abs(RadSideDrawer.DrawerLength - 1) < 0.1)
                {
                    RadSideDrawer.DrawerTransitionFadeOpacity = 0;
                    // IsOpen is reset on a short timer instead of inside the Opening handler,
                    // letting the opening transition start before it is reversed; returning false
                    // runs the timer once.
                    Device.StartTimer(TimeSpan.FromMilliseconds(10), () =>
                    {
                        RadSideDrawer.IsOpen = false;
                        return false;
                    });
                    return;
                }

                // A real open, such as the 291 length set for four options, dims the page behind
                // the drawer at half opacity.
                RadSideDrawer.DrawerTransitionFadeOpacity = 0.5;
            };

            // After any close, the drawer goes back to the marker state, so the next open that is
            // not started from an item's info icon is cancelled again.
            RadSideDrawer.DrawerClosed += (sender, args) =>
            {
                RadSideDrawer.DrawerTransitionFadeOpacity = 0;
                RadSideDrawer.DrawerLength = 1;
            };
        }

        protected void SetMainStack(StackLayout mainStack)
        {
            MainStack = mainStack;
        }

        protected void SetEmptyStack(StackLayout emptyStack)
        {
            EmptyStack = emptyStack;
        }

        /// <summary>
        /// Either list view may be null; each setter ignores null, so a page can use one control,
        /// the other, or both.
        /// </summary>
        protected void SetThumbnailListView(SfListView sfThumbnail, RadListView radThumbnail = null)
        {
            SetSyncListView(sfThumbnail);
            SetRadListView(radThumbnail);
        }

        private void SetSyncListView(SfListView sfThumbnail)
        {
            if (sfThumbnail == null) return;

            SfThumbnail = sfThumbnail;
            // Copies the control's selection changes onto the IsSelected flags of the matching
            // view-model pages, found by Id. The title then shows the count, for example "Select
            // [3]" with three selected, or plain "Select" with none.
            SfThumbnail.SelectionChanged += (sender, args) =>
            {
                foreach (var item in args.RemovedItems)
                {
                    var page = (PageModel)item;
                    // FirstOrDefault is dereferenced directly, so every selected item must still
                    // exist in ThumbnailPages with the same Id.
                    AppContext.CurrentViewModel.ThumbnailPages.FirstOrDefault(p => p.Id == page.Id).IsSelected = false;
                }

                foreach (var item in args.AddedItems)
                {
                    var page = (PageModel)item;
                    AppContext.CurrentViewModel.ThumbnailPages.FirstOrDefault(p => p.Id == page.Id).IsSelected = true;
                }

                var numberPage = AppContext.CurrentViewModel.ThumbnailPages.Count(p => p.IsSelected);
                AppContext.CurrentViewModel.Title = numberPage > 0 ? $"Select  [{numberPage}]" : "Select";
            };

            // Double-tapping a page thumbnail renders that page at the page's full width and
            // height and opens the image.
            SfThumbnail.ItemDoubleTapped += async (sender, args) =>
            {
                // Group headers and other non-record rows are ignored; only page records are
                // rendered.
                if (args.ItemType != ItemType.Record) return;

                var page = args.ItemData as PageModel;
                if (page == null) return;

                // PageNumber is one-based while the PDF service uses zero-based indexes, so page 1
                // is requested as 0.
                var result = await _pdfService.CreateThumbnail(page.PageNumber - 1, Convert.ToInt32(Width), Convert.ToInt32(Height));
                DependencyService.Get<IFileService>().OpenFile(result, true);
            };
        }

        private void SetRadListView(RadListView radThumbnail)
        {
            if (radThumbnail == null) return;

            RadThumbnail = radThumbnail;
            // All three item states use Color.Default, so the control draws no selection highlight
            // of its own; the selected state is shown through PageModel.IsSelected instead.
            RadThumbnail.ItemStyle = new ListViewItemStyle { BackgroundColor = Color.Default };
            RadThumbnail.SelectedItemStyle = new ListViewItemStyle { BackgroundColor = Color.Default };
            RadThumbnail.PressedItemStyle = new ListViewItemStyle { BackgroundColor = Color.Default };

            // Does the same IsSelected and title sync as the other list view, but this control's
            // OldItems and NewItems can be null, so both are checked before looping.
            RadThumbnail.SelectionChanged += (sender, args) =>
            {
                if (args.OldItems != null)
                {
                    foreach (var item in args.OldItems)
                    {
                        var page = (PageModel)item;
                        AppContext.CurrentViewModel.ThumbnailPages.FirstOrDefault(p => p.Id == page.Id).IsSelected = false;
                    }
                }

                if (args.NewItems != null)
                {
                    foreach (var item in args.NewItems)
                    {
                        var page = (PageModel)item;
                        AppContext.CurrentViewModel.ThumbnailPages.FirstOrDefault(p => p.Id == page.Id).IsSelected = true;
                    }
                }

                var numberPage = AppContext.CurrentViewModel.ThumbnailPages.Count(p => p.IsSelected);
                AppContext.CurrentViewModel.Title = numberPage > 0 ? $"Select  [{numberPage}]" : "Select";
            };
        }

        /// <summary>
        /// Returns true when the product is marked purchased. Otherwise it returns true only when
        /// more than four hours have passed since CurrentProductLastUsed, which StartProcess sets
        /// to now. Example: a job started at 10:00 makes this return false until just after 14:00,
        /// unless the product is purchased.
        /// </summary>
        protected bool IsPurchased()
        {
            // Is current product purchased
            if (AppContext.IsCurrentProductPurchased) return true;

            // Is current product still usable time
            if (DateTime.UtcNow - AppContext.CurrentProductLastUsed > TimeSpan.FromHours(4)) return true;

            return false;
        }

        /// <summary>
        /// fnFileProcess is given the server-side names of all uploaded inputs, in order. It must
        /// return the converted file's name, or null or empty to mark the conversion as failed.
        /// </summary>
        protected async Task StartProcess(FileItem fileItem, Func<List<string>, Task<string>> fnFileProcess)
        {
            // Update last used date
            AppContext.CurrentProductLastUsed = DateTime.UtcNow;

            // Create new item
            var element = CreateNewItem(fileItem);

            // Send file to server
            const int index = 0;
            // Collects one server file name per input. It is shared by every step of the upload
            // chain and finally passed to fnFileProcess.
            var lsUploadedFiles = new List<string>();
            // Upload starts at the first input; UploadFile moves on to the next input itself when
            // each upload completes.
            await UploadFile(element, fileItem, index, lsUploadedFiles, fnFileProcess);
        }

        /// <summary>
        /// Checks the current status and asks for the permission only when it is not granted. If
        /// the request result has no entry for the permission, the earlier status is kept, so the
        /// method returns false.
        /// </summary>
        protected async Task<bool> RequestPermission(Permission permission)
        {
            var status = await CrossPermissions.Current.CheckPermissionStatusAsync(permission);
            if (status != PermissionStatus.Granted)
            {
                // The explanation alert is shown before the system prompt; the prompt is raised
                // whether or not the alert appears.
                if (await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Permission.Storage))
                {
                    await DisplayAlert($"Need {permission} Permission",
                        $"PDF Tool Ultimate needs {permission} permission to continue", "OK");
                }

                var result = await CrossPermissions.Current.RequestPermissionsAsync(permission);
                if (result.ContainsKey(permission))
                {
                    status = result[permission];
                }
            }

            return status == PermissionStatus.Granted;
        }

        /// <summary>
        /// Gate order: purchase check, storage permission, file picker, PDF extension check. Any
        /// failure shows a message or popup and stops before SelectedFile or the thumbnails change.
        /// </summary>
        protected async void AddFileSelected(object sender, EventArgs e)
        {
            if (!IsPurchased())
            {
                await PopupNavigation.Instance.PushAsync(new ConfirmPurchasePage());
                return;
            }

            // Check external storage permission
            if (!await RequestPermission(Permission.Storage))
            {
                await DisplayAlert("External Storage Denied", "Can not continue, try again.", "OK");
                return;
            }

            // Select files
            var result = await CrossFilePicker.Current.PickFile(new[] { "application/pdf" });
            // A null result means the user closed the picker without choosing a file.
            if (result == null) return;

            // Check selected file
            if (!Path.GetExtension(result.FileName).IsPdf())
            {
                "You must select a PDF (.pdf) file".ToToast(ToastNotificationType.Info, null, 2.5f);
                return;
            }

            // Assign selected file
            SelectedFile = new FileItem
            {
                Input = new[]
                {
                    new Models.FileInfo
                    {
                        // FileSize comes from the picked data's byte length. That value later sets
                        // the progress bar range and is shown as the row's size text.
                        FileName = result.FileName,
                        FilePath = result.FilePath,
                        FileSize = result.DataArray.Length,
                        Stream = result.GetStream(),
                        Extension = ".pdf",
                        Icon = FileExtensions.DefaultIcon(".pdf")
                    }
                },
                Output = new Models.FileInfo
                {
                    Extension = ".pdf",
                    Icon = FileExtensions.DefaultIcon(".pdf")
                },
                FileStatus = FileStatus.Init
            };

            // Clear Toogle title
            AppContext.CurrentViewModel.Title = "Select";

            // Clear thumbnails
            await AppContext.CurrentViewModel.ClearThumbnails();

            // Init PdfService
            _pdfService.SetWorkingFile(SelectedFile.Input.First().Stream);

            // Render thumbnails
            await RenderThumbnail();
        }

        /// <summary>
        /// Adds every page to each list view's selection and sets its flag directly. The loop is
        /// what sets the count, so the title counts all pages whether or not the controls'
        /// selection events fire.
        /// </summary>
        protected void SelectAllClicked(object sender, EventArgs e)
        {
            foreach (var page in AppContext.CurrentViewModel.ThumbnailPages)
            {
                SfThumbnail?.SelectedItems?.Add(page);
                RadThumbnail?.SelectedItems?.Add(page);
                page.IsSelected = true;
            }

            AppContext.CurrentViewModel.Title = AppContext.CurrentViewModel.ThumbnailPages.Count > 0 ?
                $"Select  [{AppContext.CurrentViewModel.ThumbnailPages.Count}]" : "Select";
        }

        protected void UnselectAllClicked(object sender, EventArgs e)
        {
            // Both controls' selections and the model flags are cleared, so all three stay in
            // step.
            SfThumbnail?.SelectedItems?.Clear();
            RadThumbnail?.SelectedItems?.Clear();
            foreach (var page in AppContext.CurrentViewModel.ThumbnailPages)
            {
                page.IsSelected = false;
            }

            AppContext.CurrentViewModel.Title = "Select";
        }

        /// <summary>
        /// After the user confirms, deletes every file in the working folder, stores an empty JSON
        /// list and reloads. Any exception, including one raised partway through the deletes, is
        /// swallowed with no message.
        /// </summary>
        protected async void ClearItems(object sender, EventArgs args)
        {
            try
            {
                if (await DisplayAlert("Clear all", "Are you sure you want to delete all converted files?", "Yes", "No"))
                {
                    var files = await AppContext.CurrentViewModel.WorkingFolder.GetFilesAsync();
                    foreach (var file in files)
                    {
                        await file.DeleteAsync();
                    }

                    Settings.CurrentItems = JsonConvert.SerializeObject(new List<FileItem>());
                    (BindingContext as AlphaBaseViewModel)?.LoadItemsCommand.Execute(null);
                }
            }
            catch (Exception)
            {
                // Ignored
            }
        }

        /// <summary>
        /// Clearing SelectedItem keeps the row from staying highlighted and lets the same row be
        /// tapped again; the tap opens the item's converted output.
        /// </summary>
        protected void FileItems_OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            ((ListView)sender).SelectedItem = null;

            var item = e.Item as FileItem;
            // If the item is not a FileItem, a null path is passed to the file service.
            DependencyService.Get<IFileService>().OpenFile(item?.Output.FilePath, true);
        }

        /// <summary>
        /// The icon's Tag holds the Id of the FileItem it belongs to; that item becomes the view
        /// model's current item before the drawer opens.
        /// </summary>
        protected void PopupInfo_OnTapped(object sender, EventArgs e)
        {
            var id = ((Renderers.View.IconView)sender).Tag;
            var fileItem = AppContext.CurrentViewModel.Items.FirstOrDefault(p => p.Id == id);
            AppContext.CurrentViewModel.SetCurrentItem(fileItem);

            if (RadSideDrawer != null)
            {
                // Sizes the drawer to its option list, 50 per option plus 91. Four options give 4
                // * 50 + 91 = 291, which is far from the marker value 1, so the Opening handler
                // lets the drawer open.
                RadSideDrawer.DrawerLength = AppContext.CurrentViewModel.ItemOptions.Count * 50 + 91;
                RadSideDrawer.IsOpen = true;
            }
        }

        /// <summary>
        /// Runs the chosen drawer option on the item chosen earlier in PopupInfo_OnTapped; the
        /// drawer is closed first so popups and other apps appear over the page.
        /// </summary>
        protected async void ItemOptions_OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            ((ListView)sender).SelectedItem = null;

            if (RadSideDrawer != null)
            {
                RadSideDrawer.IsOpen = false;
            }

            var fileItem = AppContext.CurrentViewModel.CurrentItem;
            var option = (OptionItem)e.Item;
            switch (option.Command)
            {
                case OptionCommand.Open:
                    DependencyService.Get<IFileService>().OpenFile(fileItem?.Output.FilePath, false);
                    break;
                case OptionCommand.Share:
                    DependencyService.Get<IFileService>().SendFile(fileItem?.Output.FilePath, false);
                    break;
                case OptionCommand.Detail:
                    var detailPage = new DetailPage(fileItem)
                    {
                        BindingContext = AppContext.CurrentViewModel
                    };
                    await PopupNavigation.Instance.PushAsync(detailPage);
                    break;
                case OptionCommand.Rename:
                    var renamePage = new RenamePage(fileItem)
                    {
                        BindingContext = AppContext.CurrentViewModel
                    };
                    await PopupNavigation.Instance.PushAsync(renamePage);
                    break;
                case OptionCommand.Delete:
                    // Removes the stored entry with the same Id, searching from the end and
                    // stopping at the first match, then saves the list and reloads the items
                    // shown.
                    var localFiles = JsonConvert.DeserializeObject<List<FileItem>>(Settings.CurrentItems);
                    for (var i = localFiles.Count - 1; i >= 0; i--)
                    {
                        if (localFiles[i].Id == fileItem.Id)
                        {
                            localFiles.RemoveAt(i);
                            break;
                        }
                    }

                    Settings.CurrentItems = JsonConvert.SerializeObject(localFiles);
                    AppContext.CurrentViewModel.LoadItemsCommand.Execute(null);
                    break;
                case OptionCommand.Retry:
                    // The stored entry is removed and the list reloaded before the retry runs, so
                    // a retried job appears as a new row instead of a copy of its old state.
                    var localFileItems = JsonConvert.DeserializeObject<List<FileItem>>(Settings.CurrentItems);
                    var storedItem = localFileItems.FirstOrDefault(p => p.Id == fileItem.Id);
                    localFileItems.Remove(storedItem);
                    Settings.CurrentItems = JsonConvert.SerializeObject(localFileItems);
                    AppContext.CurrentViewModel.LoadItemsCommand.Execute(null);
                    await ExecuteRetryOption(fileItem);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Does nothing in the base page; derived pages override it to restart their own process
        /// for the item.
        /// </summary>
        protected virtual async Task ExecuteRetryOption(FileItem fileItem)
        {
            await Task.FromResult(false);
        }

        /// <summary>
        /// Builds the in-progress row and puts it at the top of NewItemContainer, hiding the empty
        /// placeholder. The nesting order matters: UploadFile, ProcessFile and DownloadFile find
        /// the progress bar as element.Children[0] (a Frame), then its Content, then Children[1].
        /// </summary>
        private StackLayout CreateNewItem(FileItem fileItem)
        {
            if (EmptyStack != null) EmptyStack.IsVisible = false;

            // Create a element
            var element = new StackLayout
            {
                Padding = new Thickness(0, 0, 0, 5),
                Spacing = 0
            };

            // Add item to root
            var rootItem = new Frame { Padding = 0 };
            element.Children.Add(rootItem);

            // Init root stack
            var rootStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Padding = 0,
                Spacing = 0
            };

            // Add image icon container to root
            var iconContainer = new StackLayout
            {
                Spacing = 0,
                WidthRequest = 40,
                HeightRequest = 60,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            var image = new Image
            {
                Source = fileItem.DisplayIcon,
                HeightRequest = 30,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            iconContainer.Children.Add(image);

            // Add text content container to root
            var contentContainer = new StackLayout
            {
                Spacing = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            var label = new Label
            {
                Text = fileItem.DisplayText,
                HeightRequest = 32,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                VerticalTextAlignment = TextAlignment.End,
                TextColor = Color.Black,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.EndAndExpand,
                LineBreakMode = LineBreakMode.TailTruncation
            };
            var detailStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 0,
                Padding = 0,
                HeightRequest = 28
            };
            // Shows the year, full month name and day of the creation date, then the summed size
            // of all inputs as formatted by ToDisplaySize.
            var detailLabel = new Label
            {
                Text = $"{fileItem.CreatedAt:yyyy MMMM dd}  •  {fileItem.Input.Sum(p => p.FileSize).ToDisplaySize()}",
                FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                VerticalTextAlignment = TextAlignment.Start,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                LineBreakMode = LineBreakMode.TailTruncation
            };
            detailStack.Children.Add(detailLabel);
            contentContainer.Children.Add(label);
            contentContainer.Children.Add(detailStack);

            // The range is the total bytes of all inputs, so the upload progress of several files
            // adds up to one bar.
            var progressBar = new ExtendedProgressBar
            {
                Title = "Uploading ...",
                Indeterminate = false,
                MaxValue = fileItem.Input.Sum(p => p.FileSize),
                CurrentValue = 0,
                ThemeColor = AppContext.CurrentPrimary,
                Margin = new Thickness(5, 0)
            };

            rootStack.Children.Add(iconContainer);
            rootStack.Children.Add(contentContainer);

            var contentStack = new StackLayout
            {
                Spacing = 0,
                Padding = 0,
                Margin = 0
            };
            contentStack.Children.Add(rootStack);
            // Must stay the second child of contentStack; the upload, process and download steps
            // read the bar by that index.
            contentStack.Children.Add(progressBar);

            rootItem.Content = contentStack;
            // Index 0 puts the newest job first; with no container set, the row is built but never
            // shown.
            NewItemContainer?.Children.Insert(0, element);

            // Return element for next land work :)
            return element;
        }

        /// <summary>
        /// Uploads the input at position index with a new web client. When it completes, the next
        /// input is uploaded by a recursive call, and after the last one ProcessFile runs. Any
        /// failure marks the item UploadFailed and stores it through RefreshListView.
        /// </summary>
        private async Task UploadFile(StackLayout element, FileItem fileItem, int index, List<string> lsUploadedFiles, Func<List<string>, Task<string>> fnFileProcess)
        {
            try
            {
                fileItem.FileStatus = FileStatus.Uploading;
                // Finds the progress bar through the layout built by CreateNewItem; the casts fail
                // if that structure changes, and the catch below then marks the upload as failed.
                var progressBar = (ExtendedProgressBar)((StackLayout)((Frame)element.Children[0]).Content).Children[1];
                progressBar.Title = "Uploading ...";
                progressBar.Indeterminate = false;
                progressBar.CurrentValue = 0;

                var webClient = DependencyService.Get<IWebClientEx>(DependencyFetchTarget.NewInstance);
                webClient.UploadProgressChanged += (sender, args) =>
                {
                    // Shows the progress of every earlier input plus the current one. With inputs
                    // of 1000 and 2000 bytes and index 1 at 50%, the bar shows 2000 * 50 / 100 +
                    // 1000 = 2000 of 3000.
                    var bytes = Math.Min(args.ProgressPercentage, 100);
                    var totalBytes = fileItem.Input[index].FileSize * bytes / 100;
                    for (var i = 0; i < index; i++)
                    {
                        totalBytes += fileItem.Input[i].FileSize;
                    }

                    progressBar.CurrentValue = totalBytes;
                };

                // UserState carries the file name returned by the server; an empty name marks the
                // upload as failed and ends the chain.
                webClient.UploadFileCompleted += async (sender, args) =>
                {
                    // Only the last input sets the bar to full and starts processing; earlier
                    // inputs add their name and upload the next index.
                    if (index == fileItem.Input.Length - 1)
                    {
                        progressBar.Title = "Upload completed";
                        progressBar.CurrentValue = progressBar.MaxValue;

                        // Check return file id
                        var fileName = args.UserState.ToString();
                        if (string.IsNullOrEmpty(fileName))
                        {
                            fileItem.FileStatus = FileStatus.UploadFailed;
                            RefreshListView(element, fileItem);
                            return;
                        }

                        // Add 
                        lsUploadedFiles.Add(fileName);
                        await ProcessFile(element, fileItem, lsUploadedFiles, fnFileProcess);
                    }
                    else
                    {
                        // Check return file id
                        var fileName = args.UserState.ToString();
                        if (string.IsNullOrEmpty(fileName))
                        {
                            fileItem.FileStatus = FileStatus.UploadFailed;
                            RefreshListView(element, fileItem);
                            return;
                        }

                        // Add 
                        lsUploadedFiles.Add(args.UserState.ToString());
                        await UploadFile(element, fileItem, index + 1, lsUploadedFiles, fnFileProcess);
                    }
                };

                var device = DependencyService.Get<IDevice>();
                var url = $"https://www.convertservice.example/Micro/UploadFile" +
                    $"?platform={CrossDeviceInfo.Current.Platform}" +
                    $"&deviceId={CrossDeviceInfo.Current.Id}" +
                    $"&model={CrossDeviceInfo.Current.Model}" +
                    $"&version={CrossDeviceInfo.Current.Version}" +
                    $"&appName={device.PackageName}" +
                    $"&appVersion={device.VersionCode}" +
                    $"&isPurchased={false}";

                // Only the one input at this index is sent per call; the upload-completed handler
                // moves to the next.
                await webClient.UploadFile(new[] { fileItem.Input[index] }, url);
            }
            catch (Exception)
            {
                fileItem.FileStatus = FileStatus.UploadFailed;
                RefreshListView(element, fileItem);
            }
        }

        /// <summary>
        /// Shows an indeterminate bar while fnFileProcess works, then passes its result to
        /// DownloadFile. An empty result or an exception marks the item ConvertFailed and stores
        /// it.
        /// </summary>
        private async Task ProcessFile(StackLayout element, FileItem fileItem, List<string> lsUploadedFiles, Func<List<string>, Task<string>> fnFileProcess)
        {
            try
            {
                fileItem.FileStatus = FileStatus.Converting;
                var progressBar = (ExtendedProgressBar)((StackLayout)((Frame)element.Children[0]).Content).Children[1];
                progressBar.Title = "Processing ...";
                progressBar.Indeterminate = true;

                // Call service
                var output = await fnFileProcess.Invoke(lsUploadedFiles);
                if (string.IsNullOrEmpty(output))
                {
                    fileItem.FileStatus = FileStatus.ConvertFailed;
                    RefreshListView(element, fileItem);
                    return;
                }

                await DownloadFile(element, fileItem, output);
            }
            catch (Exception)
            {
                fileItem.FileStatus = FileStatus.ConvertFailed;
                RefreshListView(element, fileItem);
            }
        }

        /// <summary>
        /// Downloads the converted file by the name the service returned and writes it to the
        /// working folder. An empty download or any exception marks the item DownloadFailed.
        /// </summary>
        private async Task DownloadFile(StackLayout element, FileItem fileItem, string convertedFileName)
        {
            try
            {
                fileItem.FileStatus = FileStatus.Downloading;
                var progressBar = (ExtendedProgressBar)((StackLayout)((Frame)element.Children[0]).Content).Children[1];
                progressBar.Title = "Downloading ...";
                progressBar.Indeterminate = false;
                // MaxValue starts at 0 because the total size is unknown until the first progress
                // event gives TotalLength.
                progressBar.MaxValue = 0;
                progressBar.CurrentValue = 0;

                var webClient = DependencyService.Get<IWebClientEx>(DependencyFetchTarget.NewInstance);
                webClient.DownloadProgressChanged += (sender, args) =>
                {
                    progressBar.MaxValue = args.TotalLength;
                    progressBar.CurrentValue = args.DataArray.Length;
                };

                webClient.DownloadFileCompleted += async (sender, args) =>
                {
                    progressBar.Title = "Download completed";
                    progressBar.CurrentValue = progressBar.MaxValue;

                    if (args.DataArray.Length > 0)
                    {
                        var folder = AppContext.CurrentViewModel.WorkingFolder;
                        // An item that already has an output name and path, with the file still
                        // present in the folder, has that file overwritten in place.
                        var existContent = !string.IsNullOrEmpty(fileItem.Output.FileName) &&
                                           !string.IsNullOrEmpty(fileItem.Output.FilePath) &&
                                           await folder.CheckExistsAsync(fileItem.Output.FileName) ==
                                           ExistenceCheckResult.FileExists;
                        if (existContent)
                        {
                            var file = await folder.GetFileAsync(fileItem.Output.FileName);
                            using (var writeStream = await file.OpenAsync(PCLStorage.FileAccess.ReadAndWrite))
                            {
                                // Truncating first ensures a shorter download leaves no bytes from
                                // the old content at the end.
                                writeStream.SetLength(0);
                                writeStream.Write(args.DataArray, 0, args.DataArray.Length);
                            }

                            fileItem.FileStatus = FileStatus.Done;
                            fileItem.Output.FileSize = args.DataArray.Length;
                        }
                        else
                        {
                            // Otherwise the name is the first input's base name plus the output
                            // extension. For example, "report.pdf" with ".pdf" gives "report.pdf",
                            // and on a name clash the storage library picks a unique name, which
                            // is then read back from file.Name.
                            var newFileName = Path.GetFileNameWithoutExtension(fileItem.Input.First().FileName) + fileItem.Output.Extension;
                            var file = await folder.CreateFileAsync(newFileName, CreationCollisionOption.GenerateUniqueName);
                            using (var writeStream = await file.OpenAsync(PCLStorage.FileAccess.ReadAndWrite))
                            {
                                writeStream.Write(args.DataArray, 0, args.DataArray.Length);
                            }

                            fileItem.FileStatus = FileStatus.Done;
                            fileItem.Output.FileName = file.Name;
                            fileItem.Output.FilePath = file.Path;
                            fileItem.Output.Extension = Path.GetExtension(file.Path);
                            fileItem.Output.FileSize = args.DataArray.Length;
                        }

                        // Saves the finished item and replaces the temporary row before any
                        // interstitial ad is shown.
                        RefreshListView(element, fileItem);

                        // Show Ads
                        if (Settings.HasAds)
                        {
                            var adInterstitial = DependencyService.Get<IAdMobInterstitial>();
                            adInterstitial.Show();
                        }
                    }
                    else
                    {
                        fileItem.FileStatus = FileStatus.DownloadFailed;
                        RefreshListView(element, fileItem);
                    }
                };

                var url = $"https://www.convertservice.example/Micro/DownloadFile?fileName={convertedFileName}";
                await webClient.DownloadFile(url);
            }
            catch (Exception)
            {
                fileItem.FileStatus = FileStatus.DownloadFailed;
                RefreshListView(element, fileItem);
            }
        }

        /// <summary>
        /// Inserts the item at the head of the stored JSON list only when its Id is not already
        /// there, and then removes the temporary row. An item already stored is not rewritten, but
        /// the view model is always reloaded.
        /// </summary>
        private void RefreshListView(StackLayout element, FileItem fileItem)
        {
            // Update ViewModel data
            var items = JsonConvert.DeserializeObject<List<FileItem>>(Settings.CurrentItems);
            if (items.All(p => p.Id != fileItem.Id))
            {
                items.Insert(0, fileItem);
                Settings.CurrentItems = JsonConvert.SerializeObject(items);

                NewItemContainer?.Children.Remove(element);
            }

            AppContext.CurrentViewModel.LoadItemsCommand.Execute(null);
        }

        /// <summary>
        /// Needs SetWorkingFile to have been called, because the PDF info and thumbnails come from
        /// the service's working file. It first shows placeholder pages, then replaces their images
        /// batch by batch.
        /// </summary>
        private async Task RenderThumbnail()
        {
            // Get pdf info
            var pdfInfo = _pdfService.GetPdfInfo();

            // Adjust layout
            AdjustLayout(pdfInfo.PdfMode);

            // Calc thumbnail size
            var spanCount = 2;
            // Reads back the span that AdjustLayout has just set; if neither list view is
            // registered, the default of 2 is used for sizing.
            if (SfThumbnail != null) spanCount = ((GridLayout)SfThumbnail.LayoutManager).SpanCount;
            else if (RadThumbnail != null) spanCount = ((ListViewGridLayout) RadThumbnail.LayoutDefinition).SpanCount;

            var thumbnailWidth = CalcThumbnailWidth(spanCount);
            var thumbnailHeight = CalcThumbnailHeight(pdfInfo.PdfMode, spanCount);

            // Item size is set to the thumbnail height, so each row of the grid fits one page at
            // its aspect ratio.
            if (SfThumbnail != null)
                SfThumbnail.ItemSize = thumbnailHeight;
            if (RadThumbnail != null)
                ((ListViewGridLayout) RadThumbnail.LayoutDefinition).ItemLength = thumbnailHeight;

            // Add pages
            var pages = new List<PageModel>();
            for (var i = 0; i < pdfInfo.PageCount; i++)
            {
                // Each page gets a new Guid as Id; the selection handlers use this Id to find it,
                // and it is set to a placeholder image until its thumbnail is ready.
                pages.Add(new PageModel
                {
                    Id = Guid.NewGuid().ToString(),
                    FileStream = SelectedFile?.Input.First().Stream,
                    PageNumber = i + 1,
                    IsSelected = false,
                    Degree = 0,
                    ThumbnailPath = pdfInfo.PdfMode == PdfMode.Portrait ?
                                    "no_thumbnail_portrait" :
                                    "no_thumbnail_landscap"
                });
            }

            AppContext.CurrentViewModel.ReplaceThumbRange(pages);

            // Waits one second after the placeholders are bound before any thumbnails are
            // rendered.
            await Task.Delay(TimeSpan.FromSeconds(1));

            // Generating thumbnail
            _canGeneratingThumbnail = true;

            // Splits the pages into batches of ProcessorCount, rounding up. For example, 10 pages
            // with 4 processors give 3 batches: indexes 0-3, 4-7 and 8-9.
            var count = pdfInfo.PageCount / Environment.ProcessorCount;
            if (pdfInfo.PageCount % Environment.ProcessorCount > 0) count += 1;

            for (var i = 0; i < count; i++)
            {
                var start = i * Environment.ProcessorCount;
                var end = Math.Min(start + Environment.ProcessorCount, pdfInfo.PageCount);

                // Page indexes here are zero-based, matching the index the double-tap handler gets
                // from PageNumber - 1.
                var pageNumbers = Enumerable.Range(start, end - start).ToList();
                var thumbnailPaths = await _pdfService.CreateThumbnails(pageNumbers, thumbnailWidth, thumbnailHeight);

                for (var k = start; k < end; k++)
                {
                    // Skips indexes that ThumbnailPages no longer holds, for example after the
                    // list has been cleared or replaced while a batch was rendering.
                    if (AppContext.CurrentViewModel.ThumbnailPages.Count <= k) continue;
                    // The k - start offset maps the page index onto its position in this batch's
                    // result.
                    AppContext.CurrentViewModel.ThumbnailPages[k].ThumbnailPath = thumbnailPaths[k - start];
                }
            }
        }

        /// <summary>
        /// Picks the number of columns from the device orientation, the PDF's mode and the device
        /// type. In portrait, landscape PDFs get 3 on a phone or 6 otherwise, and portrait PDFs 4
        /// or 8. In landscape, those become 2 or 4 and 3 or 6.
        /// </summary>
        private void AdjustLayout(PdfMode pdfMode)
        {
            var spanCount = 2;
            if (PageOrientation == PageOrientation.Portrait)
            {
                if (pdfMode == PdfMode.Landscape)
                {
                    spanCount = Device.Idiom == TargetIdiom.Phone ? 3 : 6;
                }
                else
                {
                    spanCount = Device.Idiom == TargetIdiom.Phone ? 4 : 8;
                }
            }
            else
            {
                if (pdfMode == PdfMode.Landscape)
                {
                    spanCount = Device.Idiom == TargetIdiom.Phone ? 2 : 4;
                }
                else
                {
                    spanCount = Device.Idiom == TargetIdiom.Phone ? 3 : 6;
                }
            }

            // New layout objects are assigned to the controls instead of changing the current
            // ones; the 5 spacing used here is the same 5 subtracted per gap in
            // CalcThumbnailWidth.
            var syncLayout = new GridLayout { SpanCount = spanCount };
            var radLayout = new ListViewGridLayout
            {
                SpanCount = spanCount,
                VerticalItemSpacing = 5,
                HorizontalItemSpacing = 5
            };

            // Adjust Syncfusion layout
            if (SfThumbnail != null) SfThumbnail.LayoutManager = syncLayout;

            // Adjust Rad layout
            if (RadThumbnail != null) RadThumbnail.LayoutDefinition = radLayout;
        }

        private int CalcThumbnailWidth(int spanCount)
        {
            // Takes 20 for margins and 5 for each gap between columns, then divides the rest by
            // the span. For example, width 360 and span 4 give (360 - 20 - 15) / 4 = 81.25, stored
            // as 81.
            return Convert.ToInt32((Width - 20 - (spanCount - 1) * 5) / spanCount);
        }

        /// <summary>
        /// Portrait pages are taller than wide and landscape pages shorter. With width 81, portrait
        /// gives 81 * 1.4142 = 114.55, stored as 115, and landscape gives 81 / 1.4142 = 57.28,
        /// stored as 57.
        /// </summary>
        private int CalcThumbnailHeight(PdfMode pdfMode, int spanCount)
        {
            var portraitHeightRatio = 1.4142;
            var landscapeHeightRatio = 1.4142;
            var width = CalcThumbnailWidth(spanCount);
            return Convert.ToInt32(pdfMode == PdfMode.Portrait ? width * portraitHeightRatio : width / landscapeHeightRatio);
        }
        #endregion
    }
}
