/*
 * Fades a blocking overlay canvas in and out, optionally with a notice text, and activates or
 * deactivates its GameObject around the fades.
 */
using System;
using TelsaFen.MeldaVel.Client.Assets.Sources.Util;
using UnityEngine;
using UnityEngine.UI;

namespace TelsaFen.MeldaVel.Client.Scenes
{
    public class PendingScreen : MonoBehaviour
    {
        [SerializeField]
        private CanvasGroup canvas;

        [SerializeField]
        private Text noticeText;

        public const float DefaultFadeInDuration = 0.5f;
        
        public void Show(float fadeInDuration, string text = "", Action doWhenShown = null)
        {
            if (noticeText != null)
            {
                noticeText.text = text;
            }

            gameObject.SetActive(true);
            // Stopping running coroutines cancels any fade-out in progress, whose completion would
            // otherwise deactivate the screen right after it is shown.
            StopAllCoroutines();
            StartCoroutine(RichUi.CrossFadeAlpha(canvas, 0f, 1f, fadeInDuration, doWhenShown));
        }

        public void Hide(float fadeOutDuration, Action doWhenHidden = null)
        {
            // When the screen is already inactive, doWhenHidden is not invoked.
            if (!isActiveAndEnabled)
            {
                return;
            }
            
            StartCoroutine(RichUi.CrossFadeAlpha(canvas, 1f, 0f, fadeOutDuration, () =>
            {
                gameObject.SetActive(false);
                
                if (doWhenHidden != null)
                {
                    doWhenHidden();
                }
            }));
        }
    }
}
