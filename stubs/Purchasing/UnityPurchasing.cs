// Stand-in for the engine's in-app purchasing package (UnityEngine.Purchasing), a billing service
// that is not rebuilt here. Initialize answers at once with every product added to the builder,
// available to buy. Every purchase is answered unpaid (the payment is declined); only a test's own
// call to StandInStore.ApproveNextPurchase lets the next one through to ProcessPurchase. Restoring
// finds nothing to restore.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable }
    /// <summary>
    /// Only Complete exists in this stub; the real enum also has Pending.
    /// </summary>
    public enum PurchaseProcessingResult { Complete }
    public enum PurchaseFailureReason { PaymentDeclined }
    public enum InitializationFailureReason { PurchasingUnavailable }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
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

    public interface IPurchasingModule { }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

        public static ConfigurationBuilder Instance(IPurchasingModule module) { return new ConfigurationBuilder(); }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.Add(new ProductDefinition { id = id, storeSpecificId = id });
            return this;
        }
    }

    public class ProductDefinition
    {
        public string id;
        public string storeSpecificId;
    }

    public class Product
    {
        public ProductDefinition definition;
        public bool availableToPurchase;
    }

    public class ProductCollection
    {
        internal readonly List<Product> all = new List<Product>();

        public Product WithID(string id) { return all.FirstOrDefault(p => p.definition.id == id); }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct;
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new StandInStore(listener);
            // Every product is marked available to buy here, while the real package marks only the
            // ones the store recognises.
            foreach (ProductDefinition d in builder.products) store.products.all.Add(new Product { definition = d, availableToPurchase = true });
            Console.WriteLine("[store] initialised with " + builder.products.Count + " products");
            // This call answers before Initialize returns, whereas the real package reports
            // initialisation later, asynchronously.
            listener.OnInitialized(store, store);
        }
    }

    /// <summary>The store that answers every purchase unpaid.</summary>
    public class StandInStore : IStoreController, IExtensionProvider, IAppleExtensions
    {
        static bool approveNext;
        readonly IStoreListener listener;
        readonly ProductCollection collection = new ProductCollection();

        internal StandInStore(IStoreListener listener) { this.listener = listener; }

        /// <summary>For tests only: the next purchase is paid.</summary>
        public static void ApproveNextPurchase() { approveNext = true; }

        public ProductCollection products { get { return collection; } }

        public void InitiatePurchase(Product product)
        {
            if (!approveNext)
            {
                Console.WriteLine("[store] " + product.definition.id + ": payment declined");
                listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                return;
            }
            approveNext = false;
            Console.WriteLine("[store] " + product.definition.id + ": paid");
            listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
        }

        public T GetExtension<T>() where T : IStoreExtension { return (T)(object)this; }

        public void RestoreTransactions(Action<bool> callback)
        {
            Console.WriteLine("[store] restore: nothing to restore");
            // The callback runs at once with true, whereas the real restore on a device answers
            // later.
            callback(true);
        }
    }
}
