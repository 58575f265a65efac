/*
 * Works out which tool screen is showing and derives per-tool details from it. Theme colors come
 * from the page type, while the in-app product id, menu entry, purchase flag and last-used time
 * come from the page's view model. Every value is recomputed on each read from the
 * NavigationPage's current page, so results follow navigation without any cached state. Purchase
 * and last-used data live in one JSON list in Helpers.Settings.MenuItems. Each read deserializes
 * it, and each write deserializes it, changes one entry and serializes the whole list back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Plugin.InAppBilling.Abstractions;
using Xamarin.Forms;
using Talnodex.Theta.IAP;
using Talnodex.Theta.ViewModels;

namespace Talnodex.Theta
{
    public static class AppContext
    {
        /// <summary>
        /// Requires Application.Current.MainPage to be a NavigationPage, because any other root
        /// page makes this cast throw InvalidCastException. Every member below reads through this
        /// property.
        /// </summary>
        public static Page CurrentPage
        {
            get { return ((NavigationPage)Application.Current.MainPage).CurrentPage; }
        }

        /// <summary>
        /// This is null when the current page's BindingContext is not an AlphaBaseViewModel. In
        /// that case every is-check below fails and the default result is returned.
        /// </summary>
        public static AlphaBaseViewModel CurrentViewModel
        {
            get { return CurrentPage.BindingContext as AlphaBaseViewModel; }
        }

        /// <summary>
        /// Checks run top to bottom and the first matching page type wins, while any unlisted page
        /// falls through to ColorEx.Primary. For example, a MergePage yields MergeColor, which is
        /// #0F9D58.
        /// </summary>
        public static Color CurrentPrimary
        {
            get
            {
                if (CurrentPage is Views.Compress.CompressPage)
                    return ColorEx.CompressColor;
                if (CurrentPage is Views.Crop.CropPage)
                    return ColorEx.CropColor;
                if (CurrentPage is Views.Flatten.FlattenPage)
                    return ColorEx.FlattenColor;
                if (CurrentPage is Views.Delete.DeletePage)
                    return ColorEx.DeleteColor;
                if (CurrentPage is Views.Fetch.FetchPage)
                    return ColorEx.FetchColor;
                if (CurrentPage is Views.Lock.LockPage)
                    return ColorEx.LockColor;
                if (CurrentPage is Views.Merge.MergePage)
                    return ColorEx.MergeColor;
                if (CurrentPage is Views.Rotate.RotatePage)
                    return ColorEx.RotateColor;
                if (CurrentPage is Views.Reorder.ReorderPage)
                    return ColorEx.ReorderColor;
                if (CurrentPage is Views.ToPdf.ToPdfPage)
                    return ColorEx.ToPdfColor;
                if (CurrentPage is Views.ExtractText.ExtractTextPage)
                    return ColorEx.ExtractTextColor;
                if (CurrentPage is Views.ExtractImage.ExtractImagePage)
                    return ColorEx.ExtractImageColor;
                if (CurrentPage is Views.Lock.UnlockPage)
                    return ColorEx.UnlockColor;
                return ColorEx.Primary;
            }
        }

        /// <summary>
        /// Mirrors CurrentPrimary check for check but returns the darker shade. A page type added
        /// to one getter needs the same entry here to keep the two colors paired.
        /// </summary>
        public static Color CurrentPrimaryDark
        {
            get
            {
                if (CurrentPage is Views.Compress.CompressPage)
                    return ColorEx.CompressColorDark;
                if (CurrentPage is Views.Crop.CropPage)
                    return ColorEx.CropColorDark;
                if (CurrentPage is Views.Flatten.FlattenPage)
                    return ColorEx.FlattenColorDark;
                if (CurrentPage is Views.Delete.DeletePage)
                    return ColorEx.DeleteColorDark;
                if (CurrentPage is Views.Fetch.FetchPage)
                    return ColorEx.FetchColorDark;
                if (CurrentPage is Views.Lock.LockPage)
                    return ColorEx.LockColorDark;
                if (CurrentPage is Views.Merge.MergePage)
                    return ColorEx.MergeColorDark;
                if (CurrentPage is Views.Rotate.RotatePage)
                    return ColorEx.RotateColorDark;
                if (CurrentPage is Views.Reorder.ReorderPage)
                    return ColorEx.ReorderColorDark;
                if (CurrentPage is Views.ToPdf.ToPdfPage)
                    return ColorEx.ToPdfColorDark;
                if (CurrentPage is Views.ExtractText.ExtractTextPage)
                    return ColorEx.ExtractTextColorDark;
                if (CurrentPage is Views.ExtractImage.ExtractImagePage)
                    return ColorEx.ExtractImageColorDark;
                if (CurrentPage is Views.Lock.UnlockPage)
                    return ColorEx.UnlockColorDark;
                return ColorEx.PrimaryDark;
            }
        }

        /// <summary>
        /// Maps the view model, not the page, to an IAPConstants product id. A page whose
        /// BindingContext is unexpected therefore yields no product, even if its color matched
        /// above.
        /// </summary>
        public static string CurrentProductId
        {
            get
            {
                if (CurrentViewModel is ToPdfViewModel)
                    return IAPConstants.ToPdf;
                if (CurrentViewModel is MergeViewModel)
                    return IAPConstants.Merge;
                if (CurrentViewModel is CompressViewModel)
                    return IAPConstants.Compress;
                if (CurrentViewModel is FlattenViewModel)
                    return IAPConstants.Flatten;
                if (CurrentViewModel is FetchViewModel)
                    return IAPConstants.Fetch;
                if (CurrentViewModel is DeleteViewModel)
                    return IAPConstants.Delete;
                if (CurrentViewModel is RotateViewModel)
                    return IAPConstants.Rotate;
                if (CurrentViewModel is ReorderViewModel)
                    return IAPConstants.Reorder;
                if (CurrentViewModel is ExtractTextViewModel)
                    return IAPConstants.ToText;
                if (CurrentViewModel is ExtractImageViewModel)
                    return IAPConstants.ToImage;
                if (CurrentViewModel is LockViewModel)
                    return IAPConstants.Lock;
                if (CurrentViewModel is UnlockViewModel)
                    return IAPConstants.Unlock;
                // String.Empty is returned for any view model not listed, including when
                // CurrentViewModel is null.
                return string.Empty;
            }
        }

        /// <summary>
        /// Searches IAPServices.BillingProducts for the current id and returns null when nothing
        /// matches. CurrentProductId is re-evaluated for every product the predicate inspects.
        /// </summary>
        public static InAppBillingProduct CurrentProduct
        {
            get { return IAPServices.BillingProducts.FirstOrDefault(p => p.ProductId == CurrentProductId); }
        }

        /// <summary>
        /// Uses the same view-model order as CurrentProductId, so the product id and menu entry
        /// stay in step. ExtractText pairs with IAPConstants.ToText above and with
        /// MenuItemEnum.ExtractText here, and unlisted view models fall back to MainMenu.
        /// </summary>
        public static Models.MenuItemEnum CurrentMenuItem
        {
            get
            {
                if (CurrentViewModel is ToPdfViewModel)
                    return Models.MenuItemEnum.ToPdf;
                if (CurrentViewModel is MergeViewModel)
                    return Models.MenuItemEnum.Merge;
                if (CurrentViewModel is CompressViewModel)
                    return Models.MenuItemEnum.Compress;
                if (CurrentViewModel is FlattenViewModel)
                    return Models.MenuItemEnum.Flatten;
                if (CurrentViewModel is FetchViewModel)
                    return Models.MenuItemEnum.Fetch;
                if (CurrentViewModel is DeleteViewModel)
                    return Models.MenuItemEnum.Delete;
                if (CurrentViewModel is RotateViewModel)
                    return Models.MenuItemEnum.Rotate;
                if (CurrentViewModel is ReorderViewModel)
                    return Models.MenuItemEnum.Reorder;
                if (CurrentViewModel is ExtractTextViewModel)
                    return Models.MenuItemEnum.ExtractText;
                if (CurrentViewModel is ExtractImageViewModel)
                    return Models.MenuItemEnum.ExtractImage;
                if (CurrentViewModel is LockViewModel)
                    return Models.MenuItemEnum.Lock;
                if (CurrentViewModel is UnlockViewModel)
                    return Models.MenuItemEnum.Unlock;
                return Models.MenuItemEnum.MainMenu;
            }
        }

        public static bool IsCurrentProductPurchased
        {
            get
            {
                // Deserializes the whole stored list on every read and takes the first entry whose
                // Name equals the current menu item, so any later duplicates are ignored.
                var item = JsonConvert.DeserializeObject<List<Models.MenuItem>>(Helpers.Settings.MenuItems)
                    .FirstOrDefault(p => p.Name == CurrentMenuItem);
                // A missing entry counts as not purchased.
                if (item == null)
                    return false;
                return item.IsItemPurchased;
            }
            // Reads, modifies and writes back the full list. If no entry matches, the list is
            // still serialized back unchanged, and a change stored by another writer between this
            // read and this write is overwritten.
            set
            {
                var items = JsonConvert.DeserializeObject<List<Models.MenuItem>>(Helpers.Settings.MenuItems);
                var item = items.FirstOrDefault(p => p.Name == CurrentMenuItem);
                if (item != null)
                    item.IsItemPurchased = value;
                Helpers.Settings.MenuItems = JsonConvert.SerializeObject(items);
            }
        }

        /// <summary>
        /// Uses the same lookup as IsCurrentProductPurchased, but for the LastUsed timestamp.
        /// </summary>
        public static DateTime CurrentProductLastUsed
        {
            get
            {
                var item = JsonConvert.DeserializeObject<List<Models.MenuItem>>(Helpers.Settings.MenuItems)
                    .FirstOrDefault(p => p.Name == CurrentMenuItem);
                // DateTime.MinValue stands in for a missing entry, so time comparisons treat it as
                // the oldest possible use.
                if (item == null)
                    return DateTime.MinValue;
                return item.LastUsed;
            }
            // Follows the same pattern as the setter above. Setting LastUsed also rewrites every
            // other entry, including IsItemPurchased, from the freshly read copy.
            set
            {
                var items = JsonConvert.DeserializeObject<List<Models.MenuItem>>(Helpers.Settings.MenuItems);
                var item = items.FirstOrDefault(p => p.Name == CurrentMenuItem);
                if (item != null)
                    item.LastUsed = value;
                Helpers.Settings.MenuItems = JsonConvert.SerializeObject(items);
            }
        }
    }
}
