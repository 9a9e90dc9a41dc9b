/*
 * Fills a not-enough-gold popup, asks the server how many gems the missing gold costs, and lets
 * the player either buy that gold or go to the Purchases scene. RenderPopup must run first: it
 * creates the subject that ClosePopup fires once, and it sets neededGold and ownedGems, which the
 * response and the buy click then use.
 */
using System;
using TelsaFen.MeldaVel.Client.Net.Http;
using TelsaFen.MeldaVel.Client.Util;
using TelsaFen.MeldaVel.Protocol;
using NGettext;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace TelsaFen.MeldaVel.Client.Scenes.Abilities.Views
{
    public class BuyInstantGoldBehavior : MonoBehaviour
    {
        [SerializeField]
        private Text titleText;
        [SerializeField]
        private Text titleText2;
        [SerializeField]
        private Text descriptionText;
        [SerializeField]
        private Text buttonText;
        [SerializeField]
        private Text priceInGemsText;

        [SerializeField]
        private Color enoughGemstextColor;
        [SerializeField]
        private Color notEnoughGemstextColor;

        [SerializeField]
        private Button buyButton;

        /// <summary>
        /// Written only when the gem price response arrives; until then a buy click sees the
        /// previous value, false on first use.
        /// </summary>
        private bool hasEnoughGems;
        private int ownedGems;
        private int neededGold;

        private Subject<Unit> popupSubject;

        protected ICatalog Catalog { get { return Messages.UnsafeInstance().Catalog; } }

        public IObservable<Unit> RenderPopup(int availableGold, int availablegems, int cardPrice)
        {
            popupSubject = new Subject<Unit>();
            buyButton.interactable = true;

            // Shortfall, e.g. a card price of 500 with 320 gold gives 180 needed.
            neededGold = cardPrice - availableGold;
            ownedGems = availablegems;

			titleText.text = Catalog.GetString("Oops!");

            titleText2.text = string.Format(Catalog.GetString("Not enough <color=#{0}>GOLD</color>!"),
                "EE4F1EFF");
			descriptionText.text = string.Format(Catalog.GetString("You need <b>{0} more</b> GOLD\nto upgrade this card."), neededGold);

            priceInGemsText.text = string.Empty;
            Executor.Execute(new GetResource1Resource2Request(neededGold)).
                Subscribe(_r =>
                {
                    // The response's Id is used as the gem price and is compared with the owned
                    // gems, with equal counting as enough.
                    hasEnoughGems = _r.Id <= ownedGems;

                    RenderGemsCount(_r.Id, hasEnoughGems);
                });

            return popupSubject;
        }

        public void OnPanelClick()
        {
            ClosePopup();
        }

        public void OnBuyButtonClick()
        {
            // Disabled at once so repeated clicks cannot send more requests; RenderPopup enables
            // it again.
            buyButton.interactable = false;

            if(hasEnoughGems)
            {
                Executor.Execute(new PutPurchaseResource1AmountRequest(
                    neededGold)).Subscribe(_r =>
                    { 
                        ClosePopup();
                    });
            }
            else
            {
                SceneManager.LoadScene("Purchases");
            }
        }

        /// <summary>
        /// Hides the popup first, then fires and drops the subject, so later closes only hide and
        /// the caller hears at most one close per RenderPopup.
        /// </summary>
        private void ClosePopup()
        {
            GameObjects.NotActive(gameObject);
            if (popupSubject == null)
            {
                return;
            }
            popupSubject.OnNext(Unit.Default);
            popupSubject = null;
        }

        private void RenderGemsCount(int priceInGems, bool enoughGems)
        {
            var color = enoughGems ? enoughGemstextColor : notEnoughGemstextColor;

            buttonText.text = enoughGems ? Catalog.GetString("Purchase") : Catalog.GetString("Buy gems");
            priceInGemsText.text = priceInGems.ToString();

            priceInGemsText.color = color;
        }
    }
}
