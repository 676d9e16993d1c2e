// Stand-in for Unity IAP (UnityEngine.Purchasing): a store that knows no prices and takes no payment.
// Initialize answers at once with the products added; every purchase is declined (unpaid); only a
// test's own call to UnityPurchasing.ApproveForTest reaches ProcessPurchase. One stderr line a call.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum PurchaseFailureReason { PaymentDeclined }
    public enum InitializationFailureReason { PurchasingUnavailable }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IStoreExtension { }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public class AppleAppStore { public const string Name = "AppleAppStore"; }
    public class GooglePlay { public const string Name = "GooglePlay"; }

    public class StandardPurchasingModule
    {
        public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
    }

    /// <summary>Store-specific ids of a product, keyed by id, valued by store name.</summary>
    public class IDs : Dictionary<string, string> { }

    public class ConfigurationBuilder
    {
        internal readonly List<Product> products = new List<Product>();

        public static ConfigurationBuilder Instance(StandardPurchasingModule module) => new ConfigurationBuilder();

        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            products.Add(new Product(id));
            return this;
        }
    }

    public class ProductDefinition
    {
        public string id;
        /// <summary>The general id: no store of this platform has its own.</summary>
        public string storeSpecificId;
    }

    /// <summary>Prices are not known without a store.</summary>
    public class ProductMetadata
    {
        public string localizedPriceString = "";
        public decimal localizedPrice;
        public string isoCurrencyCode = "";
    }

    public class Product
    {
        public ProductDefinition definition;
        public ProductMetadata metadata = new ProductMetadata();
        public bool availableToPurchase = true;
        public string receipt;

        internal Product(string id) { definition = new ProductDefinition { id = id, storeSpecificId = id }; }
    }

    public class ProductCollection
    {
        public Product[] all;
        public Product WithID(string id) => all.FirstOrDefault(p => p.definition.id == id);
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct;
        internal PurchaseEventArgs(Product product) { purchasedProduct = product; }
    }

    public static class UnityPurchasing
    {
        private static StandInStore store;

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            store = new StandInStore { listener = listener, products = new ProductCollection { all = builder.products.ToArray() } };
            Console.Error.WriteLine("[store] Initialize: " + builder.products.Count + " products, no prices");
            listener.OnInitialized(store, store);
        }

        /// <summary>
        /// For tests only: approves a purchase of the product, which the listener then receives in
        /// ProcessPurchase. Nothing else in the stand-in approves a purchase.
        /// </summary>
        public static PurchaseProcessingResult ApproveForTest(string productId)
        {
            Product product = store.products.WithID(productId);
            product.receipt = "{\"Store\":\"StandIn\",\"TransactionID\":\"test\",\"Payload\":\"\"}";
            Console.Error.WriteLine("[store] ApproveForTest " + productId + ": paid");
            return store.listener.ProcessPurchase(new PurchaseEventArgs(product));
        }

        private class StandInStore : IStoreController, IExtensionProvider, IAppleExtensions
        {
            public IStoreListener listener;
            public ProductCollection products { get; set; }

            public void InitiatePurchase(Product product)
            {
                Console.Error.WriteLine("[store] InitiatePurchase " + product.definition.id + ": declined (unpaid)");
                listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
            }

            public T GetExtension<T>() where T : IStoreExtension => (T)(object)this;

            public void RestoreTransactions(Action<bool> callback)
            {
                Console.Error.WriteLine("[store] RestoreTransactions: false");
                callback(false);
            }
        }
    }
}

// Receipt validation is not used; the namespace exists because Purchaser imports it.
namespace UnityEngine.Purchasing.Security
{
    internal static class NamespaceMarker { }
}
