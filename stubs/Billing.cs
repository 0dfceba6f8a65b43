// Stand-in for Plugin.InAppBilling: the store answers unpaid. It connects, sells nothing (no products,
// PurchaseAsync gives null) and holds no purchases, except one that a test's own call records.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Plugin.InAppBilling
{
    public static class CrossInAppBilling
    {
        public static InAppBillingImplementation Current { get; } = new();
    }

    public class InAppBillingImplementation
    {
        readonly List<InAppBillingPurchase> purchases = new();

        // For tests only: the purchase stands until the returned handle is disposed.
        public IDisposable RecordPurchase(string productId)
        {
            var purchase = new InAppBillingPurchase { ProductId = productId, State = PurchaseState.Purchased, IsAcknowledged = true };
            purchases.Add(purchase);
            return new Recorded(() => purchases.Remove(purchase));
        }

        public Task<bool> ConnectAsync() => Task.FromResult(true);
        public Task DisconnectAsync() => Task.CompletedTask;
        public Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType) => Task.FromResult<InAppBillingPurchase>(null);
        public Task<bool> AcknowledgePurchaseAsync(string purchaseToken) => Task.FromResult(false);
        public Task<IEnumerable<InAppBillingProduct>> GetProductInfoAsync(ItemType itemType, params string[] productIds) =>
            Task.FromResult(Enumerable.Empty<InAppBillingProduct>());
        public Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType) =>
            Task.FromResult<IEnumerable<InAppBillingPurchase>>(purchases.ToList());

        sealed class Recorded : IDisposable
        {
            readonly Action remove;
            public Recorded(Action remove) => this.remove = remove;
            public void Dispose() => remove();
        }
    }

    /// <summary>
    /// Only Subscription exists in this stub; the plugin's ItemType also has InAppPurchase.
    /// </summary>
    public enum ItemType { Subscription }
    /// <summary>
    /// Only Purchased exists in this stub; the plugin's PurchaseState also has values such as
    /// Canceled and Refunded.
    /// </summary>
    public enum PurchaseState { Purchased }

    public class InAppBillingPurchase
    {
        public string ProductId { get; set; }
        public PurchaseState State { get; set; }
        public bool IsAcknowledged { get; set; }
        public string PurchaseToken { get; set; }
    }

    public class InAppBillingProduct
    {
        public string LocalizedPrice { get; set; }
    }

    public class InAppBillingPurchaseException : Exception { }
}
