// Stand-in for Unity IAP (UnityEngine.Purchasing): the store answers unpaid, every purchase fails; only a test may set StandardPurchasingModule.TestPays.
using System;
using System.Collections.Generic;
using UnityEngine.Purchasing.Extension;

namespace UnityEngine.Purchasing.Extension
{
    public interface IPurchasingModule
    {
    }
}

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable
    }

    public enum InitializationFailureReason
    {
    }

    public enum PurchaseFailureReason
    {
        PaymentDeclined
    }

    public enum PurchaseProcessingResult
    {
        Complete,
        Pending
    }

    public class ProductDefinition
    {
        public string storeSpecificId { get; internal set; }
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; internal set; }
    }

    public class Product
    {
        public ProductDefinition definition { get; internal set; }
        public ProductMetadata metadata { get; internal set; }
        public string receipt { get; internal set; }
    }

    public class ProductCollection
    {
        internal readonly Dictionary<string, Product> byId = new Dictionary<string, Product>();

        public Product WithID(string id)
        {
            Product product;
            return byId.TryGetValue(id, out product) ? product : null;
        }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; internal set; }
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(string productId);
        void ConfirmPendingPurchase(Product product);
    }

    public interface IExtensionProvider
    {
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        /// <summary>
        /// False: every purchase fails with PaymentDeclined. Only a test sets it, to make purchases
        /// pay with a receipt {"Store":"LocalTestStore","TransactionID":...,"Payload":productId}.
        /// </summary>
        public static bool TestPays;

        public static StandardPurchasingModule Instance()
        {
            return new StandardPurchasingModule();
        }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<string> productIds = new List<string>();

        public static ConfigurationBuilder Instance(IPurchasingModule module)
        {
            // The module argument is ignored, unlike Unity IAP, where the builder takes its store
            // configuration from the module.
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            // The product type is ignored and only the id is kept.
            productIds.Add(id);
            return this;
        }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var controller = new StoreController(listener);
            foreach (var id in builder.productIds)
            {
                controller.products.byId[id] = new Product
                {
                    definition = new ProductDefinition { storeSpecificId = id },
                    metadata = new ProductMetadata { localizedPriceString = "$0.01" } // the local test store's price for every product
                };
            }

            // OnInitialized runs at once, inside Initialize, unlike Unity IAP, which reports
            // initialization later, after the store has answered.
            listener.OnInitialized(controller, controller);
        }
    }

    /// <summary>
    /// Answers a purchase on the next frame, as a store does after its dialog, so the caller has
    /// subscribed to the result by then.
    /// </summary>
    internal class StoreController : IStoreController, IExtensionProvider
    {
        private readonly IStoreListener listener;

        public StoreController(IStoreListener listener)
        {
            this.listener = listener;
        }

        public ProductCollection products { get; } = new ProductCollection();

        public void InitiatePurchase(string productId)
        {
            var product = products.WithID(productId);
            EngineLoop.Post(() =>
            {
                if (product == null || !StandardPurchasingModule.TestPays)
                {
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                    return;
                }

                product.receipt = "{\"Store\":\"LocalTestStore\",\"TransactionID\":\"" + Guid.NewGuid().ToString("N") +
                                  "\",\"Payload\":\"" + productId + "\"}";
                // The listener's result is ignored, so returning Pending leaves nothing pending,
                // unlike Unity IAP, which holds the transaction until ConfirmPendingPurchase.
                listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
            });
        }

        /// <summary>
        /// Empty body: nothing is confirmed to a store.
        /// </summary>
        public void ConfirmPendingPurchase(Product product)
        {
        }
    }
}
