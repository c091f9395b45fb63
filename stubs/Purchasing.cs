// Stand-in for the in-app purchasing library (UnityEngine.Purchasing), a billing service that answers
// unpaid: it initialises with the products asked for and its own price table, no product has a receipt,
// every purchase fails, and restoring finds nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum InitializationFailureReason { PurchasingUnavailable }
    public enum PurchaseFailureReason { PaymentDeclined }

    public class StandardPurchasingModule
    {
        public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
    }

    public class ConfigurationBuilder
    {
        internal List<Product> products = new List<Product>();
        public static ConfigurationBuilder Instance(StandardPurchasingModule module) { return new ConfigurationBuilder(); }
        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.Add(new Product(id, type));
            return this;
        }
    }

    public class ProductDefinition
    {
        public string id, storeSpecificId;
    }

    public class ProductMetadata
    {
        public decimal localizedPrice;
    }

    public class Product
    {
        static readonly Dictionary<string, decimal> Prices = new Dictionary<string, decimal>
        {
            { "product.a", 0.99m }, { "product.b", 1.99m }, { "product.c", 2.99m }, { "noads", 1.49m }
        };
        public ProductDefinition definition;
        public ProductMetadata metadata;
        public bool availableToPurchase = true;
        public bool hasReceipt;

        public Product(string id, ProductType type)
        {
            definition = new ProductDefinition { id = id, storeSpecificId = id };
            // An id that is not in Prices throws KeyNotFoundException here, while the library
            // accepts any product id.
            metadata = new ProductMetadata { localizedPrice = Prices[id] };
        }
    }

    public class ProductCollection
    {
        internal List<Product> all;
        public Product WithID(string id) { return all.Find(p => p.definition.id == id); }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct;
        public PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }
    }

    public interface IStoreExtension { }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new Store { listener = listener, products = new ProductCollection { all = builder.products } };
            // OnInitialized runs before Initialize returns, while the library calls it later, once
            // the store answers.
            listener.OnInitialized(store, store);
        }
    }

    class Store : IStoreController, IExtensionProvider, IAppleExtensions
    {
        internal IStoreListener listener;
        public ProductCollection products { get; internal set; }
        /// <summary>
        /// OnPurchaseFailed is called at once, inside InitiatePurchase, while the library calls it
        /// later.
        /// </summary>
        public void InitiatePurchase(Product product) { listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined); }
        public T GetExtension<T>() where T : IStoreExtension { return (T)(object)this; }
        public void RestoreTransactions(Action<bool> callback) { callback(false); }
    }
}
