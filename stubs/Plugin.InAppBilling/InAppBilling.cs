// Stand-in for Plugin.InAppBilling (not served): there is no store here, so billing answers unpaid.
// Every product asked for exists, named by its id; nothing is purchased and a purchase is declined
// (null), unless a test's own call sets ApprovePurchases.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Plugin.InAppBilling.Abstractions;

namespace Plugin.InAppBilling.Abstractions
{
    public enum ItemType { InAppPurchase }

    public class InAppBillingProduct
    {
        public string ProductId { get; set; }
        public string Name { get; set; }
        public string LocalizedPrice { get; set; }
    }

    public class InAppBillingPurchase
    {
        public string Id { get; set; }
        public string ProductId { get; set; }
    }

    public interface IInAppBillingVerifyPurchase
    {
        Task<bool> VerifyPurchase(string signedData, string signature, string productId = null, string transactionId = null);
    }

    public interface IInAppBilling
    {
        Task<bool> ConnectAsync(ItemType itemType = ItemType.InAppPurchase);
        Task DisconnectAsync();
        Task<IEnumerable<InAppBillingProduct>> GetProductInfoAsync(ItemType itemType, params string[] productIds);
        Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType, IInAppBillingVerifyPurchase verifyPurchase = null);
        Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType, string payload, IInAppBillingVerifyPurchase verifyPurchase = null);
    }
}

namespace Plugin.InAppBilling
{
    public static class CrossInAppBilling
    {
        static IInAppBilling _current;

        /// <summary>False unless a test's own call sets it: then a purchase is approved and kept.</summary>
        public static bool ApprovePurchases { get; set; }

        /// <summary>What was bought while ApprovePurchases was set.</summary>
        public static readonly List<InAppBillingPurchase> Purchases = new List<InAppBillingPurchase>();

        public static IInAppBilling Current => _current ?? (_current = new UnpaidBilling());

        public static void Dispose() => _current = null;
    }

    class UnpaidBilling : IInAppBilling
    {
        public Task<bool> ConnectAsync(ItemType itemType = ItemType.InAppPurchase) => Task.FromResult(true);

        public Task DisconnectAsync() => Task.CompletedTask;

        public Task<IEnumerable<InAppBillingProduct>> GetProductInfoAsync(ItemType itemType, params string[] productIds) =>
            Task.FromResult(productIds.Select(id => new InAppBillingProduct { ProductId = id, Name = id, LocalizedPrice = "unpaid" }));

        public Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType, IInAppBillingVerifyPurchase verifyPurchase = null)
        {
            lock (CrossInAppBilling.Purchases)
                return Task.FromResult<IEnumerable<InAppBillingPurchase>>(CrossInAppBilling.Purchases.ToList());
        }

        public async Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType, string payload, IInAppBillingVerifyPurchase verifyPurchase = null)
        {
            if (!CrossInAppBilling.ApprovePurchases)
                return null;
            var purchase = new InAppBillingPurchase { Id = Guid.NewGuid().ToString(), ProductId = productId };
            // The verifier gets the payload as signedData and the made-up purchase id as both
            // signature and transactionId, not the store's signed receipt and signature that
            // Plugin.InAppBilling passes.
            if (verifyPurchase != null && !await verifyPurchase.VerifyPurchase(payload, purchase.Id, productId, purchase.Id))
                return null;
            lock (CrossInAppBilling.Purchases)
                CrossInAppBilling.Purchases.Add(purchase);
            return purchase;
        }
    }
}
