/*
 * Sets the translated captions of the arena menu's leave, concede and continue buttons once in
 * Start, using the shared message catalog. No click handlers are attached here.
 */
using TelsaFen.MeldaVel.Client.Util;
using NGettext;
using UnityEngine;
using UnityEngine.UI;

namespace TelsaFen.MeldaVel.Client.Scenes.Arena.Views
{
    public class MenuLayerBehaviour : MonoBehaviour
    {
        [SerializeField] private Button leaveButton;
        [SerializeField] private Button concedeButton;
        [SerializeField] private Button continueButton;

        // Use this for initialization
        void Start()
        {
            ICatalog catalog = Messages.UnsafeInstance().Catalog;

            // Установка надписей
            leaveButton.SetText(catalog.GetString("Leave"));
            concedeButton.SetText(catalog.GetString("Concede"));
            continueButton.SetText(catalog.GetString("Continue"));
        }
    }
}
