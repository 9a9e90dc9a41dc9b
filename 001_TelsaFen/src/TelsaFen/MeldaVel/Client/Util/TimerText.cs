using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace TelsaFen.MeldaVel.Client.Util
{
    /// <summary>
    /// Text that counts down to zero as hh:mm:ss, once a second; a new countdown replaces the old.
    /// </summary>
    public class TimerText : Text
    {
        private int countdownId;

        /// <summary>
        /// At the end the text becomes doneText, looked up in the catalogue.
        /// </summary>
        public void StartCountdown(long millisLeft, string doneText)
        {
            StartCountdown(millisLeft, () => text = Messages.UnsafeInstance().Catalog.GetString(doneText));
        }

        public void StartCountdown(long millisLeft, Action onDone)
        {
            StartCoroutine(Countdown(++countdownId, RichTime.UnixTime() + millisLeft, onDone));
        }

        private IEnumerator Countdown(int id, long endsAt, Action onDone)
        {
            long left;
            while (id == countdownId && (left = endsAt - RichTime.UnixTime()) > 0)
            {
                text = TimeSpan.FromMilliseconds(left).ToString(@"hh\:mm\:ss");
                yield return new WaitForSeconds(1f);
            }

            if (id == countdownId && onDone != null)
                onDone();
        }
    }
}
