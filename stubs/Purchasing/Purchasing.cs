// Stand-in for the Unity IAP billing service. Initialization completes on a later frame with the
// products the builder was given, priced from StoreCatalog; every purchase answers unpaid
// (OnPurchaseFailed) and restoring finds nothing. Each answer writes one line to standard output.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Purchasing.Extension;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }

    public enum PurchaseProcessingResult { Complete }

    public enum PurchaseFailureReason { PaymentDeclined }

    public enum InitializationFailureReason { PurchasingUnavailable }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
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

    public interface IStoreExtension { }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public class ProductDefinition
    {
        public string id { get; internal set; }
    }

    public class ProductMetadata
    {
        public decimal localizedPrice { get; internal set; }
        public string isoCurrencyCode { get; internal set; }
    }

    public class Product
    {
        public ProductDefinition definition { get; internal set; }
        public ProductMetadata metadata { get; internal set; }
        /// <summary>
        /// Every product reports itself purchasable here. In Unity IAP this is false for a product
        /// the store did not return or cannot sell.
        /// </summary>
        public bool availableToPurchase => true;
    }

    public class ProductCollection
    {
        internal readonly List<Product> All = new List<Product>();
        public Product WithID(string id) => All.FirstOrDefault(p => p.definition.id == id);
    }

    public class PurchaseEventArgs
    {
        public PurchaseEventArgs(Product purchasedProduct) => this.purchasedProduct = purchasedProduct;
        public Product purchasedProduct { get; }
    }

    /// <summary>For the host: the prices the store console would hold for each product.</summary>
    public static class StoreCatalog
    {
        internal static readonly Dictionary<string, (decimal price, string currency)> Prices = new Dictionary<string, (decimal, string)>();
        public static void SetPrice(string productId, decimal price, string isoCurrencyCode) => Prices[productId] = (price, isoCurrencyCode);
    }

    public class ConfigurationBuilder
    {
        internal readonly List<string> Ids = new List<string>();
        /// <summary>
        /// The modules passed in are ignored, whereas Unity IAP configures its store from them.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) => new ConfigurationBuilder();

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            Ids.Add(id);
            return this;
        }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new Store(listener);
            foreach (var id in builder.Ids)
            {
                StoreCatalog.Prices.TryGetValue(id, out var price);
                store.products.All.Add(new Product { definition = new ProductDefinition { id = id }, metadata = new ProductMetadata { localizedPrice = price.price, isoCurrencyCode = price.currency ?? "" } });
            }
            // Initialization cannot fail in this stub: OnInitializeFailed is not called anywhere.
            // Unity IAP calls it when purchasing is unavailable.
            Later(() => listener.OnInitialized(store, store));
        }

        private static readonly List<(int frame, Action action)> Pending = new List<(int, Action)>();

        static UnityPurchasing()
        {
            PlayerLoop.Tick += () =>
            {
                var due = Pending.Where(p => p.frame < Time.frameCount).ToList();
                Pending.RemoveAll(due.Contains);
                due.ForEach(p => PlayerLoop.Guard(p.action));
            };
            PlayerLoop.ResetHooks += Pending.Clear;
        }

        /// <summary>Answers on a later frame, as a store does.</summary>
        private static void Later(Action action) => Pending.Add((Time.frameCount, action));

        private sealed class Store : IStoreController, IExtensionProvider, IAppleExtensions
        {
            private readonly IStoreListener _listener;
            public Store(IStoreListener listener) => _listener = listener;
            public ProductCollection products { get; } = new ProductCollection();

            public void InitiatePurchase(Product product) => Later(() =>
            {
                Console.WriteLine($"Store: purchase of {product.definition.id} answered unpaid");
                _listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
            });

            public T GetExtension<T>() where T : IStoreExtension => (T)(object)this;

            public void RestoreTransactions(Action<bool> callback) => Later(() =>
            {
                Console.WriteLine("Store: restore found no purchases");
                callback(true);
            });
        }
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
    }
}

namespace UnityEngine.Purchasing.Extension
{
    public interface IPurchasingModule { }
}
