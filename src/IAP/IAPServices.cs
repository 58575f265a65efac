/*
 * Keeps a process-wide cache of store products and owned purchases. It loads the products for a
 * fixed list of product ids, then the purchases. The purchases are mirrored into the menu-item
 * JSON and the ads flag in Settings. Each loader connects to CrossInAppBilling, disconnects in a
 * finally block and then disposes the plugin, so the next caller of Current gets a fresh instance.
 * Failures are reported as an info toast and never rethrown, so callers cannot tell whether
 * loading succeeded.
 */
using Talnodex.Theta.Helpers;
using Talnodex.Theta.Interfaces;
using Talnodex.Theta.Models;
using Newtonsoft.Json;
using Plugin.InAppBilling;
using Plugin.InAppBilling.Abstractions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using static Talnodex.Theta.Helpers.Extenstions;
using static Talnodex.Theta.IAP.IAPConstants;
using Settings = Talnodex.Theta.Helpers.Settings;

namespace Talnodex.Theta.IAP
{
	public class IAPServices
    {
        /// <summary>
        /// Static state shared by every caller. LoadPurchased replaces it, and the menu items in
        /// Settings are updated from it.
        /// </summary>
        public static List<InAppBillingPurchase> PurchasedProducts { get; set; } = new List<InAppBillingPurchase> { };
        /// <summary>
        /// Starts empty, so the first EnsureDataLoaded call always triggers a load.
        /// </summary>
        public static List<InAppBillingProduct> BillingProducts { get; set; } = new List<InAppBillingProduct>();

        public static async Task EnsureDataLoaded()
        {
            // An empty product list counts as "not loaded". If the store returns no products or
            // loading fails, every later call tries both loads again. Products load before
            // purchases, one after the other.
            if (BillingProducts == null || !BillingProducts.Any())
            {
                await LoadProducts();
                await LoadPurchased();
            }
        }

        public static async Task LoadProducts()
        {
            var billing = CrossInAppBilling.Current;
            // Any exception here ends in a toast. BillingProducts then keeps whatever value it had
            // before.
            try
            {
                // The products call connects for in-app purchases explicitly. LoadPurchased calls
                // ConnectAsync with no item type.
                var connected = await billing.ConnectAsync(ItemType.InAppPurchase);
                if (connected)
                {
                    // The thirteen product ids come from the static import of IAPConstants. The
                    // store returns info only for the ids it knows.
                    IEnumerable<InAppBillingProduct> products = await billing.GetProductInfoAsync(ItemType.InAppPurchase,
                        new string[] {
                            RemoveAds,ToPdf,Merge,Compress,Flatten,Fetch,Delete,Rotate,Reorder,
					        ToText, ToImage,Lock,Unlock
                        });

                    // A null result from the store becomes an empty list, so BillingProducts is
                    // never set to null here.
                    BillingProducts = products?.ToList() ?? new List<InAppBillingProduct>();
                }
                else
                {
                    // Returning here still runs the finally block's disconnect, but the
                    // CrossInAppBilling.Dispose() call after the try does not run on this path.
                    return;
                }
            }
            catch (Exception)
            {
                "Error occurred while retrieving purchased items. Check you connection and try again.".ToToast(type: ToastNotificationType.Info);
            }
            finally
            {
                // Exceptions from DisconnectAsync are swallowed so that control still reaches the
                // Dispose call after the finally block.
                try
                {// if something thows an exception the CrossInAppBilling.Dispose() won't be called 
                    await billing.DisconnectAsync();

                }
                catch (Exception)
                {
                }
            }
            // Dispose the CrossInAppBilling to set the local _billing and all listeners to null.
            // This is important if we access the CrossInAppBilling.Current instance afterwards and the connection has been lost.
            CrossInAppBilling.Dispose();
        }



        // The items must also be set to purchased.

        public static async Task LoadPurchased()
        {
            var billing = CrossInAppBilling.Current;
            try
            {
                // Returning from the else branch below skips Dispose in the same way as in
                // LoadProducts.
                var connected = await billing.ConnectAsync();
                if (connected)
                {
                    // Each purchase is checked by IAPVerify, whose VerifyPurchase always returns
                    // true. A null purchase list becomes empty, so PurchasedProducts is never
                    // null.
                    var transaction = await billing.GetPurchasesAsync(ItemType.InAppPurchase, new IAPVerify())
                        ?? new List<InAppBillingPurchase>();
                    PurchasedProducts = transaction.ToList();

                    // If Settings.MenuItems is missing, cannot be parsed, or holds no list, the
                    // exception goes to the catch below. Neither the menu items nor the HasAds
                    // flag are then updated.
                    List<MenuItem> menuItems = JsonConvert.DeserializeObject<List<MenuItem>>(Settings.MenuItems);
                    foreach (var item in menuItems)
                    {
                        // Maps each menu item to its product id: ExtractText uses ToText,
                        // ExtractImage uses ToImage, and the rest use the id of the same name.
                        // Flags are only ever set to true. A purchase that no longer appears
                        // leaves an earlier true flag in place, and items with other names stay as
                        // they are.
                        switch (item.Name)
                        {
                            case MenuItemEnum.ToPdf:
                                if (PurchasedProducts.Any(p => p.ProductId == ToPdf))
                                {
                                    item.IsItemPurchased = true;
                                }
                                break;

                            case MenuItemEnum.Merge:
                                if (PurchasedProducts.Any(p => p.ProductId == Merge))
                                {
                                    item.IsItemPurchased = true;
                                }
                                break;

                            case MenuItemEnum.Compress:
                                if (PurchasedProducts.Any(p => p.ProductId == Compress))
                                {
                                    item.IsItemPurchased = true;
                                }
                                break;

                            case MenuItemEnum.Flatten:
                                if (PurchasedProducts.Any(p => p.ProductId == Flatten))
                                {
                                    item.IsItemPurchased = true;
                                }
                                break;

                            case MenuItemEnum.Fetch:
                                if (PurchasedProducts.Any(p => p.ProductId == Fetch))
                                {
                                    item.IsItemPurchased = true;
                                }
                                break;

                            case MenuItemEnum.Delete:
                                if (PurchasedProducts.Any(p => p.ProductId == Delete))
                                {
                                    item.IsItemPurchased = true;
                                }
                                break;

                            case MenuItemEnum.Rotate:
                                if (PurchasedProducts.Any(p => p.ProductId == Rotate))
                                {
                                    item.IsItemPurchased = true;
                                }
                                break;

                            case MenuItemEnum.Reorder:
                                if (PurchasedProducts.Any(p => p.ProductId == Reorder))
                                {
                                    item.IsItemPurchased = true;
                                }
                                break;

                          

                            case MenuItemEnum.ExtractText:
                                if (PurchasedProducts.Any(p => p.ProductId == ToText))
                                {
                                    item.IsItemPurchased = true;
                                }
                                break;

                            case MenuItemEnum.ExtractImage:
                                if (PurchasedProducts.Any(p => p.ProductId == ToImage))
                                {
                                    item.IsItemPurchased = true;
                                }
                                break;

                            case MenuItemEnum.Lock:
                                if (PurchasedProducts.Any(p => p.ProductId == Lock))
                                {
                                    item.IsItemPurchased = true;
                                }
                                break;

                            case MenuItemEnum.Unlock:
                                if (PurchasedProducts.Any(p => p.ProductId == Unlock))
                                {
                                    item.IsItemPurchased = true;
                                }
                                break;
                        }
                    }
                    
                    // The whole list is written back, so the stored JSON reflects this pass even
                    // when no flag changed.
                    Settings.MenuItems = JsonConvert.SerializeObject(menuItems);
                    
                    // Ads are only ever switched off here. Settings.HasAds is never set back to
                    // true by this method.
                    if (PurchasedProducts.Any(p => p.ProductId == RemoveAds))
                    {
                        Settings.HasAds = false;
                    }
                }
                else
                {
                    return;
                }
            }
            catch (Exception)
            {
                "Error occurred while retrieving purchased items. Check you connection and try again.".ToToast(type: ToastNotificationType.Info);
            }
            finally
            {
                // As in LoadProducts, a failing disconnect is ignored so that the Dispose call
                // after the finally block still runs.
                try
                {// if something thows an exception the CrossInAppBilling.Dispose() won't be called 
                    await billing.DisconnectAsync();

                }
                catch (Exception)
                {
                }
            }
            // Dispose the CrossInAppBilling to set the local _billing and all listeners to null.
            // This is important if we access the CrossInAppBilling.Current instance afterwards and the connection has been lost.
            CrossInAppBilling.Dispose();
        }
    }
}
