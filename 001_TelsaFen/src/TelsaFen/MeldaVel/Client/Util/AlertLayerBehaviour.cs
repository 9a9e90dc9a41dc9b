using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace TelsaFen.MeldaVel.Client.Util
{
    /// <summary>
    /// Modal alert made from the Resources prefab "AlertLayer": a message and one button per action.
    /// </summary>
    public class AlertLayerBehaviour : MonoBehaviour
    {
        [SerializeField]
        private Text messageText;

        /// <summary>
        /// Hidden template that ApplyActions copies for each action.
        /// </summary>
        [SerializeField]
        private Button actionButton;

        /// <summary>
        /// Plays the sound prefab and returns the new alert; ApplyText and ApplyActions fill it.
        /// </summary>
        public static GameObject NewInstance(string sound)
        {
            AudioPlayer.Instance.PlayPreloaded(sound);
            return Instantiate(Resources.Load<GameObject>("AlertLayer"));
        }

        public static void ApplyText(GameObject alert, string text)
        {
            alert.GetComponent<AlertLayerBehaviour>().messageText.text = text;
        }

        /// <summary>
        /// Keys are the button captions. The alert stays until the caller destroys it.
        /// </summary>
        public static void ApplyActions(GameObject alert, Dictionary<string, Action> actions)
        {
            var template = alert.GetComponent<AlertLayerBehaviour>().actionButton;
            template.gameObject.SetActive(false);
            foreach (var pair in actions)
            {
                var action = pair.Value;
                var button = Instantiate(template, template.transform.parent);
                button.SetText(pair.Key);
                button.onClick.AddListener(() =>
                {
                    if (action != null)
                        action();
                });
                button.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Ok and Cancel buttons; either one closes the alert before its action runs.
        /// </summary>
        public static void Present(string message, Action ok, Action cancel, string sound)
        {
            var catalog = Messages.UnsafeInstance().Catalog;
            Show(message, sound, new Dictionary<string, Action>
            {
                { catalog.GetString("Ok"), ok },
                { catalog.GetString("Cancel"), cancel },
            });
        }

        /// <summary>
        /// A single Ok button that closes the alert and then runs ok (which may be null).
        /// </summary>
        public static void PresentSimple(string message, Action ok, string sound)
        {
            Show(message, sound, new Dictionary<string, Action> { { Messages.UnsafeInstance().Catalog.GetString("Ok"), ok } });
        }

        public static void ShowDialog(string message, Action ok, string sound)
        {
            PresentSimple(message, ok, sound);
        }

        private static void Show(string message, string sound, Dictionary<string, Action> actions)
        {
            var alert = NewInstance(sound);
            ApplyText(alert, message);
            var closing = new Dictionary<string, Action>();
            foreach (var pair in actions)
            {
                var action = pair.Value;
                closing[pair.Key] = () =>
                {
                    Destroy(alert);
                    if (action != null)
                        action();
                };
            }
            ApplyActions(alert, closing);
        }
    }
}
