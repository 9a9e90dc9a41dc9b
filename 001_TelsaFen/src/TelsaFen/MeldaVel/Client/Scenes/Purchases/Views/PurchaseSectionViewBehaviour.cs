/*
 * Shows a titled shop section whose content layout holds the cards. Cells returns the
 * PurchaseCardViewBehaviour of each child.
 */
using System.Collections.Generic;
using TelsaFen.MeldaVel.Client.Util;
using UnityEngine;
namespace TelsaFen.MeldaVel.Client.Scenes.Purchases.Views
{
    using NGettext;
    using UnityEngine.UI;
    using System.Linq;

    public class PurchaseSectionViewBehaviour : MonoBehaviour
    {
        [SerializeField] private Text titleText;

        [SerializeField] private GameObject contentLayout;

        public void Render(string title, string notice)
        {
            this.titleText.text = title;
        }

        /// <summary>
        /// A new list is built on each call, and a child without the component gives a null entry.
        /// </summary>
        public List<PurchaseCardViewBehaviour> Cells() =>
            this.contentLayout.transform.GetChildren()
                .Select(c => c.GetComponent<PurchaseCardViewBehaviour>())
                .ToList();
    }
}
