/*
 * Shows a page's thumbnail in an image editor so the user can crop it. Each time the page appears,
 * a fresh editor is built and placed as the only child of StackImage, where both button handlers
 * look for it. When the editor reports a saved image, that file is moved over a new temp image.
 * The page model's ThumbnailPath is then pointed at the new file, and a CropSelected message
 * carries the model to listeners.
 */
using System;
using System.IO;
using Talnodex.Theta.Helpers;
using Talnodex.Theta.Models;
using FormsToolkit;
using PCLStorage;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FileSystem = PCLStorage.FileSystem;

namespace Talnodex.Theta.Views.Crop
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CropPreviewPage : ContentPage
    {
        private readonly PageModel _selectedPage;

        public CropPreviewPage(PageModel selectedPage)
        {
            InitializeComponent();
            _selectedPage = selectedPage;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // With no page model the editor is never built, so the button handlers would find no
            // editor at Children[0].
            if (_selectedPage == null) return;
            var imagePath = _selectedPage.ThumbnailPath;

            var editor = new Renderers.Syncfusion.SfImageEditorEx()
            {
                Source = ImageSource.FromFile(imagePath),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                IsToolbarVisible = true
            };

            editor.ImageSaved += async (sender, args) =>
            {
                //Create new file
                var croppedImage = await AppContext.CurrentViewModel.CreateTempImage();

                //Move new image over the temp file created
                var tempCrop = await FileSystem.Current.GetFileFromPathAsync(args.Location);
                // ReplaceExisting lets the move overwrite the file CreateTempImage has just
                // created.
                await tempCrop.MoveAsync(croppedImage.Path, NameCollisionOption.ReplaceExisting);

                _selectedPage.ThumbnailPath = croppedImage.Path;
                MessagingService.Current.SendMessage(Constants.MessageKeys.CropSelected, _selectedPage);
            };
            
            // Clearing first keeps the editor at index 0 and drops any editor left from an earlier
            // appearance.
            StackImage.Children.Clear();
            StackImage.Children.Add(editor);
        }

        private void ToogleCrop_OnClicked(object sender, EventArgs e)
        {
            var editor = (Renderers.Syncfusion.SfImageEditorEx)StackImage.Children[0];
            editor.ToggleCropping();
        }

        private async void ApplyCrop_OnClicked(object sender, EventArgs e)
        {
            var editor = (Renderers.Syncfusion.SfImageEditorEx)StackImage.Children[0];

            editor.Crop();
            editor.Save();
            // Closes this page, which assumes it was pushed modally.
            await Navigation.PopModalAsync();
        }
    }
}
