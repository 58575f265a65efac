/*
 * Keeps menu items persisted as JSON in Settings.MenuItems and exposes three commands over them.
 * Init writes twelve default entries when the stored list deserializes to null or is empty. Load
 * copies the stored list into the bindable MenuItems collection. The timer update refreshes
 * purchase state and a four-hour countdown on each displayed item from the stored copy. Load only
 * shows what init or other code has stored, and timer updates only touch items load has already
 * put in MenuItems. All three commands share IsBusy as a guard and discard any exception they
 * raise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Talnodex.Theta.Helpers;
using Talnodex.Theta.Models;
using MvvmHelpers;
using Newtonsoft.Json;
using Xamarin.Forms;
using MenuItem = Talnodex.Theta.Models.MenuItem;

namespace Talnodex.Theta.ViewModels
{
    public class MenuViewModel : AlphaBaseViewModel
    {
        public Xamarin.Forms.Command InitMenuItemsCommand { get; set; }

        public Xamarin.Forms.Command LoadMenuItemsCommand { get; set; }

        public Xamarin.Forms.Command UpdateTimerMenuItemsCommand { get; set; }

        public ObservableRangeCollection<MenuItem> MenuItems { get; } = new ObservableRangeCollection<MenuItem>();

        public MenuViewModel()
        {
            InitMenuItemsCommand = new Command(ExecuteInitMenuItemsCommand);

            LoadMenuItemsCommand = new Command(ExecuteLoadMenuItemsCommand);

            // The lambda reads DateTime.UtcNow each time the command runs, so each tick measures
            // against the current UTC time rather than the construction time.
            UpdateTimerMenuItemsCommand = new Command(() => { ExecuteUpdateTimerMenuItemsCommand(DateTime.UtcNow); });
        }

        void ExecuteInitMenuItemsCommand()
        {
            // A command that arrives while any of the three is running is dropped, not queued.
            if (IsBusy)
                return;

            IsBusy = true;

            try
            {
                var menuItemList = JsonConvert.DeserializeObject<List<MenuItem>>(Settings.MenuItems);

                // An existing non-empty stored list is left untouched, so purchase state and
                // last-use times saved in it survive this call.
                if (menuItemList == null || menuItemList.Count <= 0)
                {
                    // The defaults fall into four Group strings, and each one starts unpurchased
                    // with its timer hidden and its timer text empty; the list is then serialized
                    // back into Settings.
                    menuItemList = new List<MenuItem>()
                {
                    new MenuItem{ Icon = "ToPdf",Name = MenuItemEnum.ToPdf, Foreground = ColorEx.ToPdfColor.ToHex(), Text = "TO PDF", Group = "MANAGE DOCUMENTS", IsItemPurchased = false, PurchasedColor = Color.MediumSeaGreen.ToHex() , IsTimerVisible= false,TimerText = string.Empty ,TimerColor = Color.Gray.ToHex()},
                    new MenuItem{ Icon = "Merge",Name = MenuItemEnum.Merge, Foreground = ColorEx.MergeColor.ToHex(), Text = "MERGE", Group = "MANAGE DOCUMENTS", IsItemPurchased = false, PurchasedColor = Color.MediumSeaGreen.ToHex() , IsTimerVisible= false,TimerText = string.Empty ,TimerColor = Color.Gray.ToHex()},
                    new MenuItem{ Icon = "Compress",Name = MenuItemEnum.Compress,  Foreground = ColorEx.CompressColor.ToHex(),  Text = "COMPRESS", Group = "MANAGE DOCUMENTS", IsItemPurchased = false, PurchasedColor = Color.MediumSeaGreen.ToHex() , IsTimerVisible= false,TimerText = string.Empty,TimerColor = Color.Gray.ToHex()},
                    new MenuItem{ Icon = "Flatten",Name = MenuItemEnum.Flatten,  Foreground = ColorEx.FlattenColor.ToHex(),  Text = "FLATTEN", Group = "MANAGE DOCUMENTS", IsItemPurchased = false, PurchasedColor = Color.MediumSeaGreen.ToHex() , IsTimerVisible= false,TimerText = string.Empty,TimerColor = Color.Gray.ToHex()},

                    new MenuItem{ Icon = "Fetch",Name = MenuItemEnum.Fetch,  Foreground = ColorEx.FetchColor.ToHex(),  Text = "FETCH", Group = "MANAGE PAGES", IsItemPurchased = false, PurchasedColor = Color.MediumSeaGreen.ToHex() , IsTimerVisible= false,TimerText = string.Empty,TimerColor = Color.Gray.ToHex()},
                    new MenuItem{ Icon = "Delete",Name = MenuItemEnum.Delete,  Foreground = ColorEx.DeleteColor.ToHex(),  Text = "DELETE", Group = "MANAGE PAGES", IsItemPurchased = false, PurchasedColor = Color.MediumSeaGreen.ToHex() , IsTimerVisible= false,TimerText = string.Empty,TimerColor = Color.Gray.ToHex()},
                    new MenuItem{ Icon = "Rotate",Name = MenuItemEnum.Rotate,  Foreground = ColorEx.RotateColor.ToHex(),  Text = "ROTATE", Group = "MANAGE PAGES", IsItemPurchased = false, PurchasedColor = Color.MediumSeaGreen.ToHex() , IsTimerVisible= false,TimerText = string.Empty,TimerColor = Color.Gray.ToHex()},
                    new MenuItem{ Icon = "Reorder",Name = MenuItemEnum.Reorder,  Foreground = ColorEx.ReorderColor.ToHex(),  Text = "RE-ORDER", Group = "MANAGE PAGES", IsItemPurchased = false, PurchasedColor = Color.MediumSeaGreen.ToHex() , IsTimerVisible= false,TimerText = string.Empty,TimerColor = Color.Gray.ToHex()},

                    new MenuItem{ Icon = "ExtractText",Name = MenuItemEnum.ExtractText, Foreground = ColorEx.ExtractTextColor.ToHex(), Text = "TO TEXT", Group = "EXTRACTION", IsItemPurchased = false, PurchasedColor = Color.MediumSeaGreen.ToHex() , IsTimerVisible= false,TimerText = string.Empty,TimerColor = Color.Gray.ToHex()},
                    new MenuItem{ Icon = "ExtractImage",Name = MenuItemEnum.ExtractImage, Foreground = ColorEx.ExtractImageColor.ToHex(), Text = "TO IMAGES", Group = "EXTRACTION", IsItemPurchased = false, PurchasedColor = Color.MediumSeaGreen.ToHex() , IsTimerVisible= false,TimerText = string.Empty,TimerColor = Color.Gray.ToHex()},

                    new MenuItem{ Icon = "Lock",Name = MenuItemEnum.Lock, Foreground = ColorEx.LockColor.ToHex(), Text = "LOCK", Group = "SECURITY", IsItemPurchased = false, PurchasedColor = Color.MediumSeaGreen.ToHex() , IsTimerVisible= false,TimerText = string.Empty,TimerColor = Color.Gray.ToHex()},
                    new MenuItem{ Icon = "Unlock",Name = MenuItemEnum.Unlock, Foreground = ColorEx.LockColor.ToHex(), Text = "UNLOCK", Group = "SECURITY", IsItemPurchased = false, PurchasedColor = Color.MediumSeaGreen.ToHex() , IsTimerVisible= false,TimerText = string.Empty,TimerColor = Color.Gray.ToHex()},
                };

                    // update settings
                    Settings.MenuItems = JsonConvert.SerializeObject(menuItemList);
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                // Cleared in finally, so an exception swallowed by the empty catch cannot leave
                // IsBusy stuck and block every later command.
                IsBusy = false;
            }
        }

        void ExecuteLoadMenuItemsCommand()
        {
            if (IsBusy)
                return;

            IsBusy = true;

            try
            {
                var menuItemList = JsonConvert.DeserializeObject<List<MenuItem>>(Settings.MenuItems);
                // ReplaceRange swaps out the whole contents, so earlier item objects are dropped
                // in favor of new ones built from the stored JSON.
                MenuItems.ReplaceRange(menuItemList);
            }
            catch (Exception)
            {
            }
            finally
            {
                IsBusy = false;
            }
        }

        void ExecuteUpdateTimerMenuItemsCommand(DateTime dtNow)
        {
            if (IsBusy)
                return;

            IsBusy = true;

            try
            {
                if (MenuItems.Count < 0)
                    return;

                // The stored JSON supplies purchase state and last use, and the shown items are
                // updated in place rather than replaced.
                var menuItemList = JsonConvert.DeserializeObject<List<MenuItem>>(Settings.MenuItems);
                foreach (var menu in MenuItems)
                {
                    // Matching is by Name; an item with no stored match makes the next line throw,
                    // which ends the loop in the catch and leaves the remaining items unchanged.
                    var retrievedMenu = menuItemList.FirstOrDefault(p => p.Name == menu.Name);
                    menu.IsItemPurchased = retrievedMenu.IsItemPurchased;
                    menu.LastUsed = retrievedMenu.LastUsed;
                    // Example: an unpurchased item last used 1 h 15 m before dtNow has 1:15 under
                    // 4:00, so its timer is shown.
                    menu.IsTimerVisible = !menu.IsItemPurchased && (dtNow - menu.LastUsed) < TimeSpan.FromHours(4);

                    // The remaining time is computed for every item but only printed when visible;
                    // 4 h minus 1 h 15 m gives 2 h 45 m, formatted as 02:45:00.
                    var timer = TimeSpan.FromHours(4) - (dtNow - menu.LastUsed);
                    menu.TimerText = menu.IsTimerVisible ? string.Format($"{timer.Hours:00}:{timer.Minutes:00}:{timer.Seconds:00}") : string.Empty;
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
