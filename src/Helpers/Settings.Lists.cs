/*
 * Stores app lists and flags through the Plugin.Settings key-value store, with the lists kept as
 * JSON strings that callers serialize and deserialize themselves. The menu items and credentials
 * each live under one fixed key. The current items depend on the page on screen: the getter and
 * setter check the type of AppContext.CurrentPage against each tool page and use that tool's own
 * key, so every tool keeps a separate result list. An unset key, or a page that is none of the
 * tools, reads as an empty JSON list, and the ad flag defaults to true.
 */
using System.Collections.Generic;
using Talnodex.Theta.Models;
using Plugin.Settings.Abstractions;
using Plugin.Settings;
using Newtonsoft.Json;
using Talnodex.Theta.Views.Reorder;
using Talnodex.Theta.Views.ExtractText;
using Talnodex.Theta.Views.Rotate;
using Talnodex.Theta.Views.Flatten;
using Talnodex.Theta.Views.Lock;
using Talnodex.Theta.Views.Delete;
using Talnodex.Theta.Views.Fetch;
using Talnodex.Theta.Views.ToPdf;
using Talnodex.Theta.Views.ExtractImage;
using Talnodex.Theta.Views.Compress;
using Talnodex.Theta.Views.Crop;
using Talnodex.Theta.Views.Merge;

namespace Talnodex.Theta.Helpers
{
    /// <summary>
    /// This is the Settings static class that can be used in your Core solution or in any
    /// of your client applications. All settings are laid out the same exact way with getters
    /// and setters. 
    /// </summary>
    public static partial class Settings
    {
        /// <summary>
        /// Every read and write goes through CrossSettings.Current; on this host its file is the
        /// settings.json set in Phone.Start.
        /// </summary>
        private static ISettings AppSettings
        {
            get
            {
                return CrossSettings.Current;
            }
        }

        #region Setting Keys
        /// <summary>
        /// Key for the menu list, stored as one JSON string.
        /// </summary>
        private const string Menu_Items_Key = "Menu_Items_Key";

        /// <summary>
        /// Only serialized, to form the empty-list default; Json.NET writes an empty list as "[]".
        /// </summary>
        private static readonly List<MenuItem> Menu_Items_Default = new List<MenuItem>();
        #endregion

        public static string MenuItems
        {
            get
            {
                // Until something is saved, the menu reads as the empty JSON list; the value is
                // returned as text and callers deserialize it.
                return AppSettings.GetValueOrDefault(Menu_Items_Key, JsonConvert.SerializeObject(Menu_Items_Default));
            }
            set
            {
                AppSettings.AddOrUpdateValue(Menu_Items_Key, value);
            }
        }


        #region CurrentItems
        //list used to save the state of the items;
        private const string Items_Compress_Key = "Items_Compress_Key";
        private const string Items_Crop_Key = "Items_Crop_Key";
        private const string Items_Flatten_Key = "Items_Flatten_Key";
        private const string Items_Delete_Key = "Items_Delete_Key";

        private const string Items_Fetch_Key = "Items_Fetch_Key";
        private const string Items_Lock_Key = "Items_Lock_Key";

        private const string Items_Merge_Key = "Items_Merge_Key";
        private const string Items_Rotate_Key = "Items_Rotate_Key";

        private const string Items_Reorder_Key = "Items_Reorder_Key";
        private const string Items_ToPdf_Key = "Items_ToPdf_Key";

        private const string Items_ExtractText_Key = "Items_ExtractText_Key";
        private const string Items_ExtractImage_Key = "Items_ExtractImage_Key";

        private const string Items_Unlock_Key = "Items_Unlock_Key";

        /// <summary>
        /// Serialized as the default for every tool key below, so an unsaved tool list reads as
        /// "[]".
        /// </summary>
        private static readonly List<FileItem> Items_Default = new List<FileItem>();
        #endregion

        /// <summary>
        /// A value written here is read back only while a page of the same type is current, since
        /// the key is chosen from the page at each call.
        /// </summary>
        public static string CurrentItems
        {
            get
            {
                // Checked in this order and the first matching type wins; a null current page
                // matches none.
                if (AppContext.CurrentPage is CompressPage)
                {
                    return AppSettings.GetValueOrDefault(Items_Compress_Key, JsonConvert.SerializeObject(Items_Default));
                }
                else if (AppContext.CurrentPage is CropPage)
                {
                    return AppSettings.GetValueOrDefault(Items_Crop_Key, JsonConvert.SerializeObject(Items_Default));
                }
                else if (AppContext.CurrentPage is FlattenPage)
                {
                    return AppSettings.GetValueOrDefault(Items_Flatten_Key, JsonConvert.SerializeObject(Items_Default));
                }
                else if (AppContext.CurrentPage is DeletePage)
                {
                    return AppSettings.GetValueOrDefault(Items_Delete_Key, JsonConvert.SerializeObject(Items_Default));
                }
                else if (AppContext.CurrentPage is FetchPage)
                {
                    return AppSettings.GetValueOrDefault(Items_Fetch_Key, JsonConvert.SerializeObject(Items_Default));
                }
                else if (AppContext.CurrentPage is LockPage)
                {
                    return AppSettings.GetValueOrDefault(Items_Lock_Key, JsonConvert.SerializeObject(Items_Default));
                }
                else if (AppContext.CurrentPage is MergePage)
                {
                    return AppSettings.GetValueOrDefault(Items_Merge_Key, JsonConvert.SerializeObject(Items_Default));
                }
                else if (AppContext.CurrentPage is RotatePage)
                {
                    return AppSettings.GetValueOrDefault(Items_Rotate_Key, JsonConvert.SerializeObject(Items_Default));
                }
                else if (AppContext.CurrentPage is ReorderPage)
                {
                    return AppSettings.GetValueOrDefault(Items_Reorder_Key, JsonConvert.SerializeObject(Items_Default));
                }
                else if (AppContext.CurrentPage is ToPdfPage)
                {
                    return AppSettings.GetValueOrDefault(Items_ToPdf_Key, JsonConvert.SerializeObject(Items_Default));
                }
                else if (AppContext.CurrentPage is ExtractTextPage)
                {
                    return AppSettings.GetValueOrDefault(Items_ExtractText_Key, JsonConvert.SerializeObject(Items_Default));
                }
                else if (AppContext.CurrentPage is ExtractImagePage)
                {
                    return AppSettings.GetValueOrDefault(Items_ExtractImage_Key, JsonConvert.SerializeObject(Items_Default));
                }
                else if (AppContext.CurrentPage is UnlockPage)
                {
                    return AppSettings.GetValueOrDefault(Items_Unlock_Key, JsonConvert.SerializeObject(Items_Default));
                }

                // A page of none of these types reads an empty list without touching storage.
                return JsonConvert.SerializeObject(Items_Default);
            }
            set
            {
                // Each check is separate, so the value is written under every key whose page type
                // matches; a page matching none stores nothing and the value is dropped.
                if (AppContext.CurrentPage is CompressPage)
                {
                    AppSettings.AddOrUpdateValue(Items_Compress_Key, value);
                }
                if (AppContext.CurrentPage is CropPage)
                {
                    AppSettings.AddOrUpdateValue(Items_Crop_Key, value);
                }
                if (AppContext.CurrentPage is FlattenPage)
                {
                    AppSettings.AddOrUpdateValue(Items_Flatten_Key, value);
                }
                if (AppContext.CurrentPage is DeletePage)
                {
                    AppSettings.AddOrUpdateValue(Items_Delete_Key, value);
                }
                if (AppContext.CurrentPage is FetchPage)
                {
                    AppSettings.AddOrUpdateValue(Items_Fetch_Key, value);
                }
                if (AppContext.CurrentPage is LockPage)
                {
                    AppSettings.AddOrUpdateValue(Items_Lock_Key, value);
                }
                if (AppContext.CurrentPage is MergePage)
                {
                    AppSettings.AddOrUpdateValue(Items_Merge_Key, value);
                }
                if (AppContext.CurrentPage is RotatePage)
                {
                    AppSettings.AddOrUpdateValue(Items_Rotate_Key, value);
                }
                if (AppContext.CurrentPage is ReorderPage)
                {
                    AppSettings.AddOrUpdateValue(Items_Reorder_Key, value);
                }
                if (AppContext.CurrentPage is ToPdfPage)
                {
                    AppSettings.AddOrUpdateValue(Items_ToPdf_Key, value);
                }
                if (AppContext.CurrentPage is ExtractTextPage)
                {
                    AppSettings.AddOrUpdateValue(Items_ExtractText_Key, value);
                }
                if (AppContext.CurrentPage is ExtractImagePage)
                {
                    AppSettings.AddOrUpdateValue(Items_ExtractImage_Key, value);
                }
                if (AppContext.CurrentPage is UnlockPage)
                {
                    AppSettings.AddOrUpdateValue(Items_Unlock_Key, value);
                }
            }
        }

        #region Credentials


        #region Setting Keys

        /// <summary>
        /// The credentials are one JSON list under this single key.
        /// </summary>
        private const string CredentialListKey = "credentiallist";

        //Default Value provided for UI and testing;
        private static readonly List<Credential> CredentialListDefault = new List<Credential>();

        #endregion


        public static string Credentials
        {
            get
            {
                // With nothing saved this reads as "[]", so callers always get a list to
                // deserialize.
                return AppSettings.GetValueOrDefault(CredentialListKey, JsonConvert.SerializeObject(CredentialListDefault));
            }
            set
            {
                AppSettings.AddOrUpdateValue(CredentialListKey, value);
            }
        }
        #endregion


        #region HasAds
        private const string HasAdsKey = "hasads";
        /// <summary>
        /// Ads count as on until a false has been saved under this key.
        /// </summary>
        private static readonly bool HasAdsDefault = true;

        public static bool HasAds
        {
            get
            {
                return AppSettings.GetValueOrDefault(HasAdsKey, HasAdsDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(HasAdsKey, value);
            }
        }
        #endregion
    }
}
