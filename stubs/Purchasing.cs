// Stand-in for Unity IAP (a billing service): no payment is taken. InitiatePurchase answers unpaid
// (payment declined). Only a test's own call may set UnityPurchasing.PayForTests; then the store
// issues a receipt for this app's identifier, and CrossPlatformValidator accepts only such receipts.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Purchasing.Security;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum PurchaseFailureReason { PaymentDeclined }
    public enum InitializationFailureReason { PurchasingUnavailable }

    public static class AppleAppStore { public const string Name = "AppleAppStore"; }
    public static class GooglePlay { public const string Name = "GooglePlay"; }

    public class StandardPurchasingModule
    {
        public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
    }

    /// <summary>Store-specific ids of a product, by store name.</summary>
    public class IDs : IEnumerable
    {
        internal readonly Dictionary<string, string> by_store = new Dictionary<string, string>();

        public void Add(string id, params string[] stores)
        {
            foreach (string store in stores)
                by_store[store] = id;
        }

        public IEnumerator GetEnumerator() => by_store.GetEnumerator();
    }

    public class ConfigurationBuilder
    {
        internal readonly Dictionary<string, IDs> products = new Dictionary<string, IDs>();

        public static ConfigurationBuilder Instance(StandardPurchasingModule module) => new ConfigurationBuilder();

        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            if (!products.TryGetValue(id, out IDs ids))
                products[id] = ids = new IDs();
            foreach (var pair in storeIDs.by_store)
                ids.Add(pair.Value, pair.Key);
            return this;
        }
    }

    public class ProductDefinition
    {
        public string id { get; internal set; }
        public string storeSpecificId { get; internal set; }
    }

    public class Product
    {
        public ProductDefinition definition { get; } = new ProductDefinition();
        /// <summary>
        /// Always true here; the real value depends on the store's product data.
        /// </summary>
        public bool availableToPurchase => true;
        public string receipt { get; set; }

        public Product(string id, string storeSpecificId)
        {
            definition.id = id;
            definition.storeSpecificId = storeSpecificId;
        }
    }

    public class ProductCollection
    {
        internal readonly List<Product> all = new List<Product>();

        public Product WithID(string id) => all.FirstOrDefault(p => p.definition.id == id);
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; }

        public PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IStoreExtension { }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public static class UnityPurchasing
    {
        /// <summary>Off: every purchase is declined. Only a test's own call turns it on.</summary>
        public static bool PayForTests;

        /// <summary>Receipts this store issued, with the app identifier each was issued for.</summary>
        internal static readonly Dictionary<string, (string app, IPurchaseReceipt receipt)> issued = new Dictionary<string, (string, IPurchaseReceipt)>();

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            Store store = new Store { listener = listener };
            foreach (var pair in builder.products)
                store.products.all.Add(new Product(pair.Key, pair.Value.by_store.GetValueOrDefault(GooglePlay.Name, pair.Key)));
            // Initialization completes inside this call and never reports failure; the real one is
            // asynchronous and can call OnInitializeFailed.
            listener.OnInitialized(store, store);
        }

        class Store : IStoreController, IExtensionProvider, IAppleExtensions
        {
            internal IStoreListener listener;
            public ProductCollection products { get; } = new ProductCollection();

            public void InitiatePurchase(Product product)
            {
                if (!PayForTests)
                {
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                    return;
                }
                string transaction = Guid.NewGuid().ToString("N");
                product.receipt = "stand-in store receipt " + transaction;
                issued[product.receipt] = (Application.identifier, new Receipt(product.definition.id, DateTime.UtcNow, transaction));
                // The returned result is not read, so a Pending purchase is never delivered again,
                // unlike in the real store.
                listener.ProcessPurchase(new PurchaseEventArgs(product));
            }

            public T GetExtension<T>() where T : IStoreExtension => (T)(object)this;

            /// <summary>The stand-in store holds no earlier purchases: nothing to restore.</summary>
            public void RestoreTransactions(Action<bool> callback) { callback(true); }
        }

        class Receipt : IPurchaseReceipt
        {
            public string productID { get; }
            public DateTime purchaseDate { get; }
            public string transactionID { get; }

            public Receipt(string productID, DateTime purchaseDate, string transactionID)
            {
                this.productID = productID;
                this.purchaseDate = purchaseDate;
                this.transactionID = transactionID;
            }
        }
    }
}

namespace UnityEngine.Purchasing.Security
{
    public interface IPurchaseReceipt
    {
        string productID { get; }
        DateTime purchaseDate { get; }
        string transactionID { get; }
    }

    public class IAPSecurityException : Exception { }

    public class CrossPlatformValidator
    {
        readonly string app_id;

        /// <summary>
        /// Both keys are ignored, and the check rests only on the issued table and the app id; the
        /// real validator verifies receipt signatures with these keys.
        /// </summary>
        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId) { app_id = appBundleId; }

        /// <summary>Accepts only a receipt that the stand-in store issued for this app.</summary>
        public IPurchaseReceipt[] Validate(string unityIAPReceipt)
        {
            if (unityIAPReceipt != null && UnityPurchasing.issued.TryGetValue(unityIAPReceipt, out var entry) && entry.app == app_id)
                return new[] { entry.receipt };
            throw new IAPSecurityException();
        }
    }
}
