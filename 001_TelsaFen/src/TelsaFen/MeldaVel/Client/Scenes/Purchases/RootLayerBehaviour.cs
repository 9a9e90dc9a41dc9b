/*
 * Runs the shop screen. Depending on tutorial progress it shows either a locked notice or the
 * shop. Once the in-app store has initialized, it fills the chest, gold and gems sections, and it
 * turns card clicks into purchases. Chest and gold cards open a preview layer, and that layer's
 * purchase events send server requests. Gem cards are bought either by a server request or through
 * the in-app store, depending on Defines.InnerPurchasesEnabled. Render must run before any click
 * is handled, because it sets the player, rank and store that the handlers read. Results go out
 * through the Purchase, Refresh, Retry and Cancel observables, and every subscription is collected
 * so OnDestroy can dispose of it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using TelsaFen.MeldaVel.Client.Net.Http;
using TelsaFen.MeldaVel.Client.Scenes.Map.Views;
using TelsaFen.MeldaVel.Client.Scenes.Purchases.Views;
using TelsaFen.MeldaVel.Client.Services.Analytics;
using TelsaFen.MeldaVel.Client.Services.Store;
using TelsaFen.MeldaVel.Client.Settings;
using TelsaFen.MeldaVel.Client.Util;
using TelsaFen.MeldaVel.Protocol;
using TelsaFen.MeldaVel.Protocol.Meta;
using TelsaFen.MeldaVel.Protocol.Players;
using TelsaFen.MeldaVel.Protocol.Purchases;
using NGettext;
using UniRx;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace TelsaFen.MeldaVel.Client.Scenes.Purchases
{
    public class RootLayerBehaviour : MonoBehaviour
    {
        [SerializeField] private GameObject shopBlockedLayout;
        [SerializeField] private GameObject shopLayout;
        [SerializeField] private Text titleText;
        [SerializeField] private GameObject scrollViewLayout;
        [SerializeField] private GameObject resource1Layout;
        [SerializeField] private GameObject resource2Layout;
        [SerializeField] private Text resource1Text;
        [SerializeField] private Text resource2Text;
        [SerializeField] private GameObject infProgressLayout;
        [SerializeField] private PurchaseSectionViewBehaviour boxesSectionBehaviour;
        [SerializeField] private PurchaseSectionViewBehaviour resource1SectionBehaviour;
        [SerializeField] private PurchaseSectionViewBehaviour resource2SectionBehaviour;
        [SerializeField] private Map.Views.RankedRewardLayerBehaviour rewardPreviewLayer;

        [Header("post purchace effects")]
        [SerializeField] private GameObject goldBurstRoot;

        [SerializeField] private GameObject gemsBurstRoot;

        [Header("plus button effects")]
        [SerializeField] private RectTransform anchorTo;
        [SerializeField] private RectTransform gemsAnchor;
        [SerializeField] private RectTransform goldAnchor;
        [SerializeField] private RectTransform scrollcontent;

        /// <summary>
        /// Subjects behind the public receivers declared further down. The owner of this screen
        /// listens to them to react to purchases, refreshes and alert choices.
        /// </summary>
        private readonly ISubject<PurchaseEntity> onPurchaseListener = new Subject<PurchaseEntity>();
        private readonly ISubject<Unit> onRefreshListener = new Subject<Unit>();
        private readonly ISubject<Unit> retrySubject = new Subject<Unit>();
        private readonly ISubject<Unit> cancelSubject = new Subject<Unit>();

        /// <summary>
        /// Holds every subscription made by Start, Render and the purchase handlers so that
        /// OnDestroy can dispose of them. Entries are only ever added here.
        /// </summary>
        private readonly List<IDisposable> subscriptions = new List<IDisposable>();

        /// <summary>
        /// Box rank ids shown in the chest section. RenderContent keeps only boxes with these
        /// ranks, sorted ascending, so the first chest card gets rank 4.
        /// </summary>
        private static readonly List<int> BoxesRanks = new List<int> {4, 5, 6};

        private StorageImpl Storage { get; set; }

        private PlayerEntity currentPlayer;
        private GameObject currentAlertLayer;

        /// <summary>
        /// Set by the Render callback once the store observable yields. Resource2Types,
        /// ProductWithId and the store purchase path all read it, so they depend on that callback
        /// having run.
        /// </summary>
        private AppleStore appleStore;

        private RankedCollectionEntity currentCollectionRank;

        [UsedImplicitly]
        private void Awake()
        {
            Storage = StorageImpl.Instance;
        }

        [UsedImplicitly]
        private void OnEnable()
        {
            ICatalog catalog = Messages.UnsafeInstance().Catalog;

            // The shop unlocks once tutorial step 13 is recorded as done or the whole tutorial is
            // complete. This check runs on every enable, so progress made while the screen was
            // hidden shows up the next time it opens.
            if (Storage.TutorialStepCompleted(13) || StorageImpl.Instance.TutorialComplete)
            {
                titleText.text = catalog.GetString("Shop");
                GameObjects.NotActive(shopBlockedLayout);
                GameObjects.Active(shopLayout);
            }
            else
            {
                titleText.text = catalog.GetString("The Shop will become available after you complete the tutorial.");
                GameObjects.Active(shopBlockedLayout);
                GameObjects.NotActive(shopLayout);
            }
        }

        [UsedImplicitly]
        private void Start()
        {
            // All three sections share one click handler, which tells card kinds apart by the
            // entity each card holds.
            List<PurchaseCardViewBehaviour> boxesPurchases = boxesSectionBehaviour.Cells();
            List<PurchaseCardViewBehaviour> resource1Purchases = resource1SectionBehaviour.Cells();
            List<PurchaseCardViewBehaviour> resource2Purchases = resource2SectionBehaviour.Cells();

            for (int i = 0; i < boxesPurchases.Count; i++)
            {
                subscriptions.Add(boxesPurchases[i].ClickReceiver.Subscribe(OnPurchaseCellViewClick));
            }

            for (int i = 0; i < resource1Purchases.Count; i++)
            {
                subscriptions.Add(resource1Purchases[i].ClickReceiver.Subscribe(OnPurchaseCellViewClick));
            }

            for (int i = 0; i < resource2Purchases.Count; i++)
            {
                subscriptions.Add(resource2Purchases[i].ClickReceiver.Subscribe(OnPurchaseCellViewClick));
            }

            // The preview layer reports close, chest purchase and gold purchase separately, and
            // each goes to its own handler below.
            subscriptions.Add(rewardPreviewLayer.CloseReceiver.Subscribe(OnPreviewCloseReceiver));
            subscriptions.Add(rewardPreviewLayer.PurchaseRewardReceiver.Subscribe(OnPreviewPurchaseRewardBox));
            subscriptions.Add(rewardPreviewLayer.PurchaseResource1Receiver.Subscribe(OnPreviewPurchaseResoruce1));
        }

        [UsedImplicitly]
        private void OnDestroy()
        {
            // Each disposal is wrapped on its own, so a subscription that throws is logged and the
            // remaining ones are still disposed.
            foreach (IDisposable disposable in subscriptions)
            {
                if (disposable != null)
                {
                    try
                    {
                        disposable.Dispose();
                    }
                    catch (Exception ex)
                    {
                        Debug.LogException(ex);
                    }
                }
            }
        }

        public void Render(PlayerEntity player, RankedCollectionEntity collectionRank)
        {
            // Stored in fields because the store callback may run later and the click handlers
            // need the current player and rank.
            currentCollectionRank = collectionRank;
            currentPlayer = player;

            // Content is rendered only after the store observable yields. If the store reports an
            // inner failure, the error alert is shown instead.
            IObservable<AppleStore> observable = AppleStore.GetOrCreate();

            subscriptions.Add(observable.Subscribe(delegate(AppleStore initializedShop)
            {
                appleStore = initializedShop;

                if (appleStore.IsInnerFailure)
                {
                    ICatalog catalog = Messages.UnsafeInstance().Catalog;

                    RenderError(catalog.GetString("Can't initialize in-app purchases."));
                }
                else
                {
                    RenderContent(currentPlayer, currentCollectionRank);
                }
            }));
        }

        public void RenderError(string message)
        {
            // Hides progress, content and preview so only the alert remains. Its Cancel and Retry
            // buttons lead to OnAlertCancelClick and OnAlertRetryClick, which the owner observes
            // through CancelReceiver and RetryReceiver.
            GameObjects.NotActive(infProgressLayout, scrollViewLayout, resource1Layout, resource2Layout,
                rewardPreviewLayer.gameObject);

            ICatalog catalog = Messages.UnsafeInstance().Catalog;

            var actions = new Dictionary<string, Action>
            {
                {catalog.GetString("Cancel"), OnAlertCancelClick},
                {catalog.GetString("Retry"), OnAlertRetryClick},
            };

            // The reference is kept so that the alert handlers can destroy this alert later.
            currentAlertLayer = AlertLayerBehaviour.NewInstance("ErrorSoundPrefab");
            AlertLayerBehaviour.ApplyText(currentAlertLayer, message);
            AlertLayerBehaviour.ApplyActions(currentAlertLayer, actions);
        }

        public void RenderProgress()
        {
            // Shown while a request is in flight. Every purchase path calls this before sending
            // its request.
            GameObjects.Active(infProgressLayout);
            GameObjects.NotActive(scrollViewLayout, resource1Layout, resource2Layout, rewardPreviewLayer.gameObject);
        }

        public void ScrollToGems()
        {
            // Shifts the content vertically so the gems anchor lines up with anchorTo, keeping x
            // unchanged. For example, anchorTo at y -100 and gemsAnchor at y -900 set the
            // content's y to 800.
            scrollcontent.anchoredPosition = new Vector2(scrollcontent.anchoredPosition.x,
                anchorTo.anchoredPosition.y - gemsAnchor.anchoredPosition.y);
        }

        public void ScrollToGold()
        {
            // Same alignment as ScrollToGems, but using the gold anchor.
            scrollcontent.anchoredPosition = new Vector2(scrollcontent.anchoredPosition.x,
                anchorTo.anchoredPosition.y - goldAnchor.anchoredPosition.y);
        }

        private void RenderContent(PlayerEntity player, RankedCollectionEntity collectionRank)
        {
            ICatalog catalog = Messages.UnsafeInstance().Catalog;
            // The chest and gold subtitle is the localized label plus the rank id, so rank 3
            // yields the label followed by " 3". The gems section gets a fixed line instead.
            int rankId = collectionRank.RankLayer.RankId;
            var title = catalog.GetString("For Collection Rank") + " " + rankId;

            GameObjects.NotActive(infProgressLayout, rewardPreviewLayer.gameObject);
            GameObjects.Active(scrollViewLayout, resource1Layout, resource2Layout);

            boxesSectionBehaviour.Render(catalog.GetString("REWARDS CHESTS"), title);
            resource1SectionBehaviour.Render(catalog.GetString("GOLD"), title);
            resource2SectionBehaviour.Render(catalog.GetString("GEMS"), catalog.GetString("Prices for your country"));

            resource1Text.text = player.Resource1.ToString();
            resource2Text.text = player.Resource2.ToString();

            List<PurchaseCardViewBehaviour> boxes = boxesSectionBehaviour.Cells();
            List<PurchaseCardViewBehaviour> resources1 = resource1SectionBehaviour.Cells();
            List<PurchaseCardViewBehaviour> resources2 = resource2SectionBehaviour.Cells();

            // Keeps only boxes whose rank is in BoxesRanks and orders them by rank, so box i
            // matches chest card i. For example, spec ranks 6, 2, 4, 5 become cards 4, 5, 6.
            List<RankedBoxEntity> rankedBoxes = collectionRank.BoxContentsSpec.Boxes
                .Where(b => BoxesRanks.Exists(rId => rId == b.BoxContents.BoxRankId))
                .OrderBy(b => b.BoxContents.BoxRankId).ToList();

            List<PurchaseCardViewBehaviour.Resource2Type> resource2Types = Resource2Types();

            // The loops use fixed counts: three chest cards, three gold cards and six gem cards.
            // The sections must hold at least that many cells, and rankedBoxes at least three
            // entries, or indexing throws.
            for (var i = 0; i < 3; i++)
            {
                boxes[i].RenderBox(rankedBoxes[i]);
            }

            for (var i = 0; i < 3; i++)
            {
                // Gold cards get one-based ranks 1 to 3, each paired with the collection rank's
                // gold spec.
                resources1[i].RenderResource1(i + 1, collectionRank.Resource1EntitySpec);
            }

            for (var i = 0; i < 6; i++)
            {
                resources2[i].RenderResource2(resource2Types[i]);
            }
        }

        private void HandleException(Exception ex)
        {
            ICatalog catalog = Messages.UnsafeInstance().Catalog;
            // Turns the exception into a localized message and shows it in the Retry/Cancel alert.
            // This is the error callback of every request in the class.
            string message = HttpException.DefaultMessage(ex, catalog);

            RenderError(message);
        }

        private List<PurchaseCardViewBehaviour.Resource2Type> Resource2Types()
        {
            // Each gem pack carries a position, a display label, a product id, a gem count, a
            // price and the store product with that id. The count is sent in the server-side
            // purchase, and the price is reported to analytics after a store purchase.
            var resource2Types = new List<PurchaseCardViewBehaviour.Resource2Type>
            {
                new PurchaseCardViewBehaviour.Resource2Type(1, "80", "com.telsafen.meldavel.root.resource2.80",
                    80, 0.99f, ProductWithId("com.telsafen.meldavel.root.resource2.80")),

                new PurchaseCardViewBehaviour.Resource2Type(2, "500", "com.telsafen.meldavel.root.resource2.500",
                    500, 4.99f, ProductWithId("com.telsafen.meldavel.root.resource2.500")),

                new PurchaseCardViewBehaviour.Resource2Type(3, "1200", "com.telsafen.meldavel.root.resource2.1200",
                    1200, 9.99f, ProductWithId("com.telsafen.meldavel.root.resource2.1200")),

                new PurchaseCardViewBehaviour.Resource2Type(4, "2500", "com.telsafen.meldavel.root.resource2.2500",
                    2500, 19.99f, ProductWithId("com.telsafen.meldavel.root.resource2.2500")),

                new PurchaseCardViewBehaviour.Resource2Type(5, "6500", "com.telsafen.meldavel.root.resource2.6500",
                    6500, 49.99f, ProductWithId("com.telsafen.meldavel.root.resource2.6500")),

                new PurchaseCardViewBehaviour.Resource2Type(6, "14000", "com.telsafen.meldavel.root.resource2.14000",
                    14000, 99.99f, ProductWithId("com.telsafen.meldavel.root.resource2.14000"))
            };

            return resource2Types;
        }

        private Product ProductWithId(string productId)
        {
            // Looks the id up in the initialized store controller's product list, so appleStore
            // must already be set by Render.
            return appleStore.Controller.products.WithID(productId);
        }

        private void OnPurchaseCellViewClick(PurchaseCardViewBehaviour behaviour)
        {
            // Checks run in a fixed order. A card holding a box opens the box preview. Next, a
            // card with a non-zero gold rank and a gold entity opens the gold preview. Only after
            // both checks is a gem pack bought directly, without a preview.
            if (behaviour.BoxEntity != null)
            {
                rewardPreviewLayer.RenderBox(currentPlayer, behaviour.BoxEntity.BoxContents, true, false, false, null);
                GameObjects.Active(rewardPreviewLayer.gameObject);

                return;
            }

            if (behaviour.Resource1RankId != 0 && behaviour.Resource1Entity != null)
            {
                rewardPreviewLayer.RenderResource1Purchase(currentPlayer, behaviour.Resource1Entity, behaviour.Resource1RankId);
                GameObjects.Active(rewardPreviewLayer.gameObject);

                return;
            }

            if (behaviour.Resource2TypeEntity != null)
            {
                // With inner purchases enabled, gems are bought by a server request carrying the
                // pack's count, and the store is bypassed.
                if (Defines.InnerPurchasesEnabled())
                {
                    int count = behaviour.Resource2TypeEntity.Count;

                    RenderProgress();

                    subscriptions.Add(Executor.Execute(new PutPurchaseInnerResource2Request(count)).Subscribe(
                        delegate (IntEntity r)
                        {
                            // Deactivating before activating re-enables the burst objects, so the
                            // effect plays again even if it is still active from an earlier
                            // purchase.
                            GameObjects.NotActive(gemsBurstRoot);
                            GameObjects.Active(gemsBurstRoot);

                            onRefreshListener.OnNext(Unit.Default);
                        }, HandleException));

                    return;
                }

                RenderProgress();

                subscriptions.Add(appleStore.Purchase(behaviour.Resource2TypeEntity.ResourceId).Subscribe(
                    (AppleStore.InnerProduct r) =>
                    {
                        // A result counts as a success only when it is non-null and its response
                        // id is positive. On success the burst plays and the purchase is tracked
                        // with the pack's listed price; otherwise only a warning is logged.
                        if (r != null && r.Response.Id != -1 && r.Response.Id > 0)
                        {
                            GameObjects.NotActive(gemsBurstRoot);
                            GameObjects.Active(gemsBurstRoot);

                            AnalyticsWrapper.TrackInAppPurchase(r.Args, behaviour.Resource2TypeEntity.Price);
                        }
                        else
                        {
                            Debug.LogWarning("Store::Purchase::Failure[Inner->" +
                                             Defines.InnerPurchasesEnabled() + "]");
                        }

                        // Refresh is emitted whether or not the purchase succeeded, so the owner
                        // reloads in both cases. A thrown error goes to HandleException instead.
                        onRefreshListener.OnNext(Unit.Default);
                    }, HandleException));
            }
        }

        private void OnAlertCancelClick()
        {
            // Emits only while an alert is present. Unity's overloaded null comparison also treats
            // a destroyed alert as missing.
            if (null != currentAlertLayer)
            {
                Object.Destroy(currentAlertLayer);

                cancelSubject.OnNext(Unit.Default);
            }
        }

        private void OnAlertRetryClick()
        {
            if (null != currentAlertLayer)
            {
                Object.Destroy(currentAlertLayer);

                retrySubject.OnNext(Unit.Default);
            }
        }

        private void OnPreviewCloseReceiver(Unit unit)
        {
            GameObjects.NotActive(rewardPreviewLayer.gameObject);
        }

        /// <summary>
        /// Emitted when the user picks Retry or Cancel in the error alert; the alert itself is
        /// already destroyed by then.
        /// </summary>
        public IObservable<Unit> RetryReceiver => retrySubject;
        public IObservable<Unit> CancelReceiver => cancelSubject;

        public IObservable<PurchaseEntity> PurchaseReceiver => onPurchaseListener;

        public IObservable<Unit> RefreshReceiver => onRefreshListener;

        /// <summary>
        /// Chest purchase from the preview. On success the purchase entity goes to PurchaseReceiver
        /// rather than Refresh, and the spend is tracked with the box's cost and rank.
        /// </summary>
        private void OnPreviewPurchaseRewardBox(BoxDefEntity entity)
        {
            RenderProgress();

            subscriptions.Add(Executor.Execute(new PutPurchaseBoxRequest(entity.BoxRankId)).Subscribe(
                delegate(PurchaseEntity r)
                {
                    AnalyticsWrapper.TrackResouce2ExpensePurchaseBox(entity.Resouce2Cost, entity.BoxRankId);

                    onPurchaseListener.OnNext(r);
                }, HandleException));
        }

        private void OnPreviewPurchaseResoruce1(int resource1RankId)
        {
            RenderProgress();

            // Gold purchase by rank. On success, Refresh is emitted first and then the gold burst
            // is restarted the same way as the gems burst.
            subscriptions.Add(Executor.Execute(new PutPurchaseResource1RankRequest(resource1RankId)).Subscribe(
                delegate (IntEntity result)
                {
                    onRefreshListener.OnNext(Unit.Default);

                    GameObjects.NotActive(goldBurstRoot);
                    GameObjects.Active(goldBurstRoot);
                }, HandleException));
        }
    }
}
