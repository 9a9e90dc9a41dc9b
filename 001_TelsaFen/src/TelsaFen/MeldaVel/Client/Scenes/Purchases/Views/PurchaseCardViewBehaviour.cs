/*
 * Shows one shop card that can stand for a box (chest), a Gold pack ranked 1 to 3, or a Gems pack
 * backed by a Unity IAP Product. Each Render method stores its offer in the matching property,
 * fills the type, name and price texts, and toggles the slot image and the resource2 image. It
 * then fetches the icon asynchronously through Boxes. OnInnerItemClick plays a click sound and
 * publishes the card through ClickReceiver, so a subscriber can read whichever offer property was
 * set. The Render methods never clear properties set by an earlier call, so a reused card keeps
 * the values from its previous offer.
 */
namespace TelsaFen.MeldaVel.Client.Scenes.Purchases.Views
{
    using System;
    using TelsaFen.MeldaVel.Client.Models;
    using TelsaFen.MeldaVel.Client.Util;
    using TelsaFen.MeldaVel.Protocol.Abilities;
    using TelsaFen.MeldaVel.Protocol.Battle;
    using TelsaFen.MeldaVel.Protocol.Meta;
    using UniRx;
    using UnityEngine;
    using UnityEngine.Purchasing;
    using UnityEngine.UI;

    public class PurchaseCardViewBehaviour : MonoBehaviour
    {
        [SerializeField] private Image slotImage;
        [SerializeField] private Image iconImage;
        [SerializeField] private Text typeText;
        [SerializeField] private Text nameText;
        [SerializeField] private Text priceText;
        [SerializeField] private Image resource2Image;
        
        /// <summary>
        /// The subject is fed only by OnInnerItemClick and emits the card itself, not the offer.
        /// </summary>
        private readonly ISubject<PurchaseCardViewBehaviour> onClickSubject
            = new Subject<PurchaseCardViewBehaviour>();

        /// <summary>
        /// Box cards show the rank title and the box's second-resource cost. The resource2 image is
        /// switched on and the slot image is switched off.
        /// </summary>
        public void RenderBox(RankedBoxEntity entity)
        {
            var catalog = Messages.UnsafeInstance(null).Catalog;
            
            var rankId = entity.BoxContents.BoxRankId;

            this.BoxEntity = entity;
            
            this.typeText.text    = catalog.GetString("Chest");
            this.nameText.text    = Boxes.TitleForRankId(rankId, catalog);
            this.priceText.text   = entity.BoxContents.Resouce2Cost.ToString();
            
            GameObjects.Active(resource2Image.gameObject);
            GameObjects.NotActive(slotImage.gameObject);
            
            // The icon arrives asynchronously, and SetNativeSize resizes the image to the fetched
            // sprite.
            Boxes.FetchBoxPurchaseIconForRank(rankId)
                .Subscribe(s => {
                    this.iconImage.sprite = s;
                    this.iconImage.SetNativeSize();
                });
        }

        /// <summary>
        /// The rank chooses which value and cost pair is shown; for example, rank 2 shows R2Value
        /// as the name, R2ValueResource2Cost as the price, and the rank-2 icon. Any rank outside 1
        /// to 3 shows "0" for both texts and fetches no icon, so the previous sprite stays.
        /// </summary>
        public void RenderResource1(int resouce1RankId, Resource1Entity entity)
        {
            var catalog = Messages.UnsafeInstance(null).Catalog;
            
            this.Resource1RankId = resouce1RankId;
            this.Resource1Entity = entity;

            this.typeText.text    = catalog.GetString("Gold");

            if (resouce1RankId == 1) {
                this.nameText.text    = entity.R1Value.ToString();
                this.priceText.text   = entity.R1ValueResource2Cost.ToString();
                    
                Boxes.FetchResource1PurchaseIconForRank(1)
                    .Subscribe(s => {
                        this.iconImage.sprite = s;
                        this.iconImage.SetNativeSize();
                    });
            }
            else if (resouce1RankId == 2) {
                this.nameText.text    = entity.R2Value.ToString();
                this.priceText.text   = entity.R2ValueResource2Cost.ToString();
                
                Boxes.FetchResource1PurchaseIconForRank(2)
                    .Subscribe(s => {
                        this.iconImage.sprite = s;
                        this.iconImage.SetNativeSize();
                    });
            }
            else if (resouce1RankId == 3) {
                this.nameText.text    = entity.R3Value.ToString();
                this.priceText.text   = entity.R3ValueResource2Cost.ToString();
                
                Boxes.FetchResource1PurchaseIconForRank(3)
                    .Subscribe(s => {
                        this.iconImage.sprite = s;
                        this.iconImage.SetNativeSize();
                    });
            }
            else {
                this.nameText.text    = "0";
                this.priceText.text   = "0";
            }
            
            // Both the slot image and the resource2 image are switched on, whatever the rank.
            GameObjects.Active(slotImage.gameObject, resource2Image.gameObject);
        }

        public void RenderResource2(Resource2Type typeEntity)
        {
            var catalog = Messages.UnsafeInstance(null).Catalog;
            
            // The price comes from the store Product's localized price string, not from the Price
            // float in the pack.
            this.Resource2TypeEntity = typeEntity;

            this.typeText.text    = catalog.GetString("Gems");
            this.nameText.text    = typeEntity.Count.ToString();
            this.priceText.text   = typeEntity.Product.metadata.localizedPriceString;
            
            // The resource2 image is hidden here because the price text is a store price.
            GameObjects.NotActive(resource2Image.gameObject);
            GameObjects.Active(slotImage.gameObject);
                    
            // The icon is keyed by the pack's RankId, not by its count.
            Boxes.FetchResource2PurchaseIconForRank(typeEntity.RankId)
                .Subscribe(s => {
                    this.iconImage.sprite = s;
                    this.iconImage.SetNativeSize();
                });
        }

        /// <summary>
        /// Bound as a UI click handler; the sound is played by name from the preloaded set.
        /// </summary>
        public void OnInnerItemClick()
        {
            AudioPlayer.Instance.PlayPreloaded("ButtonClickSoundPrefab");

            onClickSubject.OnNext(this);
        }

        public RankedBoxEntity BoxEntity { get; private set; }
        
        public int Resource1RankId { get; private set; }

        public Resource1Entity Resource1Entity { get; private set; }

        public Resource2Type Resource2TypeEntity { get; private set; }
        
        public IObservable<PurchaseCardViewBehaviour> ClickReceiver => this.onClickSubject;

        /// <summary>
        /// An immutable description of one Gems pack, filled once through its constructor. This
        /// file reads only RankId, Count and Product.
        /// </summary>
        public class Resource2Type
        {
            public Resource2Type(
                    int rankId,
                    string title,
                    string resourceId,
                    int count,
                    float price,
                    Product product)
            {
                this.rankId     = rankId;
                this.title      = title;
                this.resourceId = resourceId;
                this.count      = count;
                this.price      = price;
                this.product    = product;
            }

            public int RankId => this.rankId;

            public string Title => this.title;

            public string ResourceId => this.resourceId;

            public int Count => this.count;

            public float Price => this.price;

            public Product Product => this.product;
            
            private readonly int rankId;

            private readonly string title;

            private readonly string resourceId;

            private readonly int count;

            private readonly float price;

            private readonly Product product;
        }
    }
}
