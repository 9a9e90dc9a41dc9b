/*
 * Sets up Unity IAP for six consumable products and turns its callbacks into observables.
 * GetOrCreate builds one shared instance, registers the products and starts initialization. The
 * success or failure callback then pushes the instance into a replay subject, so subscribers get
 * it even if they subscribe later. Each purchase receipt is sent to the server, using the Apple
 * request on Apple and the Google one otherwise. The purchase is confirmed with the store only
 * when the server replies with a positive id. Every outcome goes to one shared purchase subject,
 * with null meaning failure.
 */
using System;
using TelsaFen.MeldaVel.Client.Models;
using TelsaFen.MeldaVel.Client.Net.Http;
using TelsaFen.MeldaVel.Client.Util;
using TelsaFen.MeldaVel.Protocol;
using UniRx;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Extension;

namespace TelsaFen.MeldaVel.Client.Services.Store
{
    public class AppleStore : IStoreListener
    {
        /// <summary>
        /// Pairs the store's purchase arguments with the server's reply; it is built only for a
        /// purchase the server accepted.
        /// </summary>
        public class InnerProduct
        {
            private readonly PurchaseEventArgs args;
            private readonly IntEntity response;

            public InnerProduct(global::UnityEngine.Purchasing.PurchaseEventArgs args, IntEntity response)
            {
                this.args = args;
                this.response = response;
            }

            public PurchaseEventArgs Args
            {
                get { return args; }
            }

            public IntEntity Response
            {
                get { return response; }
            }
        }

        public const string Product1Id = "com.telsafen.meldavel.root.resource2.80";
        public const string Product2Id = "com.telsafen.meldavel.root.resource2.500";
        public const string Product3Id = "com.telsafen.meldavel.root.resource2.1200";
        public const string Product4Id = "com.telsafen.meldavel.root.resource2.2500";
        public const string Product5Id = "com.telsafen.meldavel.root.resource2.6500";
        public const string Product6Id = "com.telsafen.meldavel.root.resource2.14000";

        public const int Resource2FailureAmount = -1;

        /// <summary>
        /// Only the latest instance notification is kept for new subscribers.
        /// </summary>
        private const int ReplayBufferSize = 1;

        private static AppleStore instance;

        /// <summary>
        /// Receives the instance once initialization ends, whether it succeeded or failed, so
        /// subscribers should check IsInnerFailure before using Controller.
        /// </summary>
        private readonly ISubject<AppleStore> onInstanceSubject = new ReplaySubject<AppleStore>(ReplayBufferSize);
        /// <summary>
        /// A plain subject: only current subscribers see a result, and every subscriber sees every
        /// purchase result, not just the purchase it started.
        /// </summary>
        private readonly ISubject<InnerProduct> onPurchaseSubject = new Subject<InnerProduct>();

        public AppleStore()
        {
        }

        /// <summary>
        /// A later call pushes the existing instance again, so both new and existing subscribers
        /// receive it. If initialization has not completed yet, this push delivers an instance
        /// whose Controller is still null.
        /// </summary>
        public static IObservable<AppleStore> GetOrCreate()
        {
            if (instance != null)
            {
                instance.onInstanceSubject.OnNext(instance);

                return instance.onInstanceSubject;
            }

            instance = new AppleStore();

            var module = StandardPurchasingModule.Instance();

            var builder = ConfigurationBuilder.Instance(module);

            builder.AddProduct(Product1Id, ProductType.Consumable);
            builder.AddProduct(Product2Id, ProductType.Consumable);
            builder.AddProduct(Product3Id, ProductType.Consumable);
            builder.AddProduct(Product4Id, ProductType.Consumable);
            builder.AddProduct(Product5Id, ProductType.Consumable);
            builder.AddProduct(Product6Id, ProductType.Consumable);

            // Initialization reports back through OnInitialized or OnInitializeFailed on this
            // instance.
            UnityPurchasing.Initialize(instance, builder);

            return instance.onInstanceSubject;
        }

        public IStoreController Controller { get; private set; }

        public IExtensionProvider Extensions { get; private set; }

        public InitializationFailureReason LastInitializatonFailure { get; private set; }

        public PurchaseFailureReason LastPurchaseFailure { get; private set; }

        public Product LastFailedProduct { get; private set; }

        /// <summary>
        /// Set on an initialization failure and not reset by this class.
        /// </summary>
        public bool IsInnerFailure { get; private set; }

        public bool IsPurchaceFailure { get; private set; }

        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            Controller = controller;
            Extensions = extensions;

            onInstanceSubject.OnNext(this);
        }

        /// <summary>
        /// Still emits the instance so that waiting code can continue; Controller stays unset in
        /// this case.
        /// </summary>
        public void OnInitializeFailed(InitializationFailureReason error)
        {
            LastInitializatonFailure = error;

            IsInnerFailure = true;

            Debug.Log("AppStore::OnInitializeFailed error->" + error);

            onInstanceSubject.OnNext(this);
        }

        /// <summary>
        /// Emits null on the purchase subject, the same signal used for server rejections and
        /// request errors.
        /// </summary>
        public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
        {
            LastFailedProduct = product;
            LastPurchaseFailure = reason;

            IsPurchaceFailure = true;

            Debug.Log("AppStore::OnPurchaseFailed reason->" + reason);

            onPurchaseSubject.OnNext(null);
        }

        /// <summary>
        /// Returns Pending at once so the store keeps the transaction open. The purchase is
        /// confirmed later, inside the subscription, only after the server accepts the receipt. A
        /// zero or negative id, or an error, leaves it unconfirmed and emits null.
        /// </summary>
        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
        {
            Debug.Log("AppStore::ProcessPurchase args->" + args);

            if (RichUnity.isApple())
            {
                var request = new PutPurchaseAppleResource2Request(args.purchasedProduct.receipt);

                Executor.Execute<IntEntity>(request, true)
                    .Subscribe(r =>
                               {
                                   if (r.Id > 0)
                                   {
                                       Debug.LogWarning("AppStore::ProcessPurchase confirm->" + args.purchasedProduct);

                                       Controller.ConfirmPendingPurchase(args.purchasedProduct);

                                       onPurchaseSubject.OnNext(new InnerProduct(args, r));
                                   }
                                   else
                                   {
                                       Debug.LogWarning("AppStore::ProcessPurchase zero response->" + r);

                                       onPurchaseSubject.OnNext(null);
                                   }
                               }, ex =>
                                  {
                                      Debug.LogWarning("AppStore::ProcessPurchase exception->" + ex);

                                      onPurchaseSubject.OnNext(null);
                                  });
            }
            else
            {
                var request = new PutPurchaseGoogleResource2Request(args.purchasedProduct.receipt);

                Executor.Execute<IntEntity>(request, true)
                    .Subscribe(r =>
                               {
                                   if (r.Id > 0)
                                   {
                                       Debug.LogWarning("AppStore::ProcessPurchase confirm->" + args.purchasedProduct);

                                       Controller.ConfirmPendingPurchase(args.purchasedProduct);

                                       onPurchaseSubject.OnNext(new InnerProduct(args, r));
                                   }
                                   else
                                   {
                                       Debug.LogWarning("AppStore::ProcessPurchase zero response->" + r);

                                       onPurchaseSubject.OnNext(null);
                                   }
                               }, ex =>
                                  {
                                      Debug.LogWarning("AppStore::ProcessPurchase exception->" + ex);

                                      onPurchaseSubject.OnNext(null);
                                  });
            }

            return PurchaseProcessingResult.Pending;
        }

        /// <summary>
        /// Needs a successful initialization, since Controller is set only in OnInitialized. It
        /// starts the purchase and then returns the shared subject where the result will arrive.
        /// </summary>
        public IObservable<InnerProduct> Purchase(string productId)
        {
            Controller.InitiatePurchase(productId);

            return onPurchaseSubject;
        }
    }
}
