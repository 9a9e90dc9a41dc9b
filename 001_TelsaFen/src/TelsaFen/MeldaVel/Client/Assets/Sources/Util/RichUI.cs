/*
 * Extension coroutine that fades a CanvasGroup's alpha from one value to another over a given
 * time. It measures time with unscaled time, so Time.timeScale does not affect it. At the end it
 * sets the exact target and then calls the optional callback.
 */
using System;
using System.Collections;
using UnityEngine;

namespace TelsaFen.MeldaVel.Client.Assets.Sources.Util
{
    public static class RichUi
    {
        public static IEnumerator CrossFadeAlpha(this CanvasGroup group, float srcValue, float targetValue, 
            float fadeTime, Action onFinished = null)
        {
            float endTime = Time.unscaledTime + fadeTime;
            float timeNow = Time.unscaledTime;

            // With a fadeTime of 0 the loop never runs, so the division below never sees zero and
            // the alpha jumps straight to the target.
            while (timeNow < endTime)
            {
                timeNow = Time.unscaledTime;
                yield return new WaitForEndOfFrame();

                // t is the elapsed fraction of the fade. With fadeTime 2 and 0.5 s left, t = 1 -
                // 0.25 = 0.75.
                float t = 1f - Mathf.Clamp01((endTime - timeNow) / fadeTime);
                float value = Mathf.Lerp(srcValue, targetValue, t);

                group.alpha = value;
            }
            // Snapping to the target covers the final frame, where t, sampled before the wait, may
            // have stopped short of 1.
            group.alpha = targetValue;

            yield return new WaitForEndOfFrame();

            if (onFinished != null)
            {
                onFinished();
            }
        }
    }
}
