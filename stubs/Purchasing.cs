// Stand-in for the engine's in-app purchasing (UnityEngine.Purchasing) over a store that answers
// unpaid: a purchase fails as cancelled, nothing is owned and a restore brings nothing back.
// Only a test's own call to StoreStandIn.Grant makes a product owned.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum PurchaseFailureReason { ProductUnavailable, UserCancelled, DuplicateTransaction }
    public enum InitializationFailureReason { }
    public enum PurchaseProcessingResult { Complete }

    public static class StoreStandIn
    {
        static readonly HashSet<string> owned = new HashSet<string>();
        /// <summary>For tests only: the store reports this product as paid and owned.</summary>
        public static void Grant(string productId) => owned.Add(productId);
        public static void Clear() => owned.Clear();
        internal static bool Owns(string productId) => owned.Contains(productId);
    }

    public class ProductDefinition
    {
        public string id { get; internal set; }
        public ProductType type { get; internal set; }
    }

    public class ProductMetadata
    {
        /// <summary>
        /// Every product gets this fixed price string, while a real store gives each product its
        /// own localized price.
        /// </summary>
        public string localizedPriceString => "$0.99";
    }

    public class Product
    {
        public ProductDefinition definition { get; internal set; }
        public ProductMetadata metadata { get; } = new ProductMetadata();
        public bool hasReceipt => StoreStandIn.Owns(definition.id);
    }

    public class ProductCollection
    {
        internal readonly List<Product> list = new List<Product>();
        public Product WithID(string id) => list.FirstOrDefault(p => p.definition.id == id);
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; internal set; }
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(string productId);
    }

    public interface IStoreExtension { }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool, string> callback);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs purchaseEvent);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
    }

    public class StandardPurchasingModule
    {
        public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
    }

    public class ConfigurationBuilder
    {
        internal readonly ProductCollection products = new ProductCollection();
        public static ConfigurationBuilder Instance(StandardPurchasingModule module) => new ConfigurationBuilder();

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.list.Add(new Product { definition = new ProductDefinition { id = id, type = type } });
            return this;
        }
    }

    public static class UnityPurchasing
    {
        /// <summary>The store answers at the end of the frame.</summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new Store(listener, builder.products);
            // Initialization always succeeds here, so OnInitializeFailed is never called, although
            // a real store can fail to initialize.
            FrameDriver.frameTasks.Add(() => listener.OnInitialized(store, store));
        }

        class Store : IStoreController, IExtensionProvider, IAppleExtensions
        {
            readonly IStoreListener listener;
            public ProductCollection products { get; }
            public Store(IStoreListener listener, ProductCollection products) { this.listener = listener; this.products = products; }

            public void InitiatePurchase(string productId)
            {
                Product product = products.WithID(productId);
                Debug.Log("[Store] purchase asked: " + productId);
                FrameDriver.frameTasks.Add(() =>
                {
                    if (product == null) listener.OnPurchaseFailed(new Product { definition = new ProductDefinition { id = productId } }, PurchaseFailureReason.ProductUnavailable);
                    else if (product.hasReceipt) listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
                    else listener.OnPurchaseFailed(product, PurchaseFailureReason.UserCancelled);
                });
            }

            public T GetExtension<T>() where T : IStoreExtension => (T)(object)this;

            public void RestoreTransactions(Action<bool, string> callback)
            {
                Debug.Log("[Store] restore asked");
                FrameDriver.frameTasks.Add(() =>
                {
                    foreach (Product p in products.list.Where(p => p.hasReceipt && p.definition.type != ProductType.Consumable))
                        listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = p });
                    callback?.Invoke(true, string.Empty);
                });
            }
        }
    }
}
