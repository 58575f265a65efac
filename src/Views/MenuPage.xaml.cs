/*
 * Runs the app's main menu page, bound to a MenuViewModel. On its first appearance it warns when
 * offline, fills the menu, waits for in-app purchase data, starts a one-second timer that sends
 * the current UTC time to the view model, and sets up the main layout and an ad banner. Tapping a
 * menu record pushes the matching tool page. Pressing back on the root page asks to quit, deletes
 * "__Page__" files and closes the app. The rate button opens the store page for the current
 * platform.
 */
using System;
using System.Collections.Generic;
using Talnodex.Theta.IAP;
using Talnodex.Theta.Interfaces;
using Talnodex.Theta.Models;
using Talnodex.Theta.ViewModels;
using FFImageLoading.Forms;
using PCLStorage;
using Plugin.Connectivity;
using Plugin.InAppBilling;
using Syncfusion.ListView.XForms;
using Syncfusion.SfImageEditor.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MenuItem = Talnodex.Theta.Models.MenuItem;
using ItemTappedEventArgs = Syncfusion.ListView.XForms.ItemTappedEventArgs;

namespace Talnodex.Theta.Views
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class MenuPage
  {
    #region Properties

    public MenuViewModel ViewModel { get; } = new MenuViewModel();

    #endregion

    #region Constructors

    public MenuPage()
    {
      InitializeComponent();
      BindingContext = ViewModel;
    }

    #endregion

    #region Methods

    protected override async void OnAppearing()
		{
			base.OnAppearing();

		  // Setup runs once per page instance, so coming back from a pushed page does not start a
		  // second timer. The flag is set before the first await, so a reappearance during those
		  // awaits also returns here.
		  if(ViewModel.IsInitialized)
		    return;

		  ViewModel.IsInitialized = true;

      if (!CrossConnectivity.Current.IsConnected)
        await DisplayAlert("No Internet Connection", "No Internet connection. Make sure Wi-Fi or cellular data is turned on, then try again", "OK");

      if (ViewModel.MenuItems.Count == 0)
        ViewModel.InitMenuItemsCommand.Execute(null);

      // If the first command left the list empty, the load command is tried after purchase data is
      // ready.
      await IAPServices.EnsureDataLoaded();

      if (ViewModel.MenuItems.Count == 0)
        ViewModel.LoadMenuItemsCommand.Execute(null);

      // Returning true keeps the timer firing every second; nothing here stops it.
      Device.StartTimer(TimeSpan.FromSeconds(1), () =>
      {
        ViewModel.UpdateTimerMenuItemsCommand.Execute(DateTime.UtcNow);

        return true;
      });

      SetMainStack(mainStackLayout);
      CreateAdMobBanner();
    }

    protected override bool OnBackButtonPressed()
    {
      // Only the root page is intercepted; deeper pages keep the default pop.
      if (Navigation.NavigationStack.Count == 1)
      {
        // Returning true right away consumes the press, and the quit work runs later in the
        // continuation. task.Result is true when the user picks "Yes".
        DisplayAlert("Quit", "Are you sure you want to quit the app?", "Yes", "No").ContinueWith(async task =>
        {
          if (task.Result)
          {
            IFileService fileService = DependencyService.Get<IFileService>();
            IList<IFolder> folders = await fileService.RootFolder.GetFoldersAsync();

            // Only files in the root's direct subfolders are checked, not files in the root itself
            // or in deeper folders.
            foreach (IFolder folder in folders)
            {
              IList<IFile> files = await folder.GetFilesAsync();

              foreach (IFile file in files)
              {
                if (file.Name.StartsWith("__Page__"))
                  await file.DeleteAsync();
              }
            }

            // The app closes only after every matching file has been deleted.
            DependencyService.Get<IDevice>().Close();
          }
        });

        return true;
      }

      return base.OnBackButtonPressed();
    }

    private async void LvMainItems_OnItemTapped(object sender, ItemTappedEventArgs e)
    {
      // Taps on rows other than data records are ignored.
      if (e.ItemType != ItemType.Record)
        return;

      if (e.ItemData == null)
        return;

      MenuItem itemData = (MenuItem)e.ItemData;

      // A name with no case here does nothing; Unlock reuses the Lock namespace.
      switch (itemData.Name)
      {
        case MenuItemEnum.Merge:
          await Navigation.PushAsync(new Merge.MergePage());
          break;

        case MenuItemEnum.Compress:
          await Navigation.PushAsync(new Compress.CompressPage());
          break;

        case MenuItemEnum.Flatten:
          await Navigation.PushAsync(new Flatten.FlattenPage());
          break;

        case MenuItemEnum.Fetch:
          await Navigation.PushAsync(new Fetch.FetchPage());
          break;

        case MenuItemEnum.Delete:
          await Navigation.PushAsync(new Delete.DeletePage());
          break;

        case MenuItemEnum.Rotate:
          await Navigation.PushAsync(new Rotate.RotatePage());
          break;

        case MenuItemEnum.Reorder:
          await Navigation.PushAsync(new Reorder.ReorderPage());
          break;

        case MenuItemEnum.ToPdf:
          await Navigation.PushAsync(new ToPdf.ToPdfPage());
          break;

        case MenuItemEnum.ExtractText:
          await Navigation.PushAsync(new ExtractText.ExtractTextPage());
          break;

        case MenuItemEnum.ExtractImage:
          await Navigation.PushAsync(new ExtractImage.ExtractImagePage());
          break;

        case MenuItemEnum.Lock:
          await Navigation.PushAsync(new Lock.LockPage());
          break;

        case MenuItemEnum.Unlock:
          await Navigation.PushAsync(new Lock.UnlockPage());
          break;
      }
    }

    private void RateUs_OnClicked(object sender, EventArgs e)
    {
      string url = String.Empty;
      switch (Device.RuntimePlatform)
      {
        case Device.Android:
          url = Constants.AppInfo.AndroidUrl;
          break;

        case Device.iOS:
          url = Constants.AppInfo.iOSUrl;
          break;
      }

      // On platforms other than Android and iOS the url stays empty, so no page opens.
      if (String.IsNullOrEmpty(url))
        return;

      Device.OpenUri(new Uri(url));
    }
		#endregion
	}
}
