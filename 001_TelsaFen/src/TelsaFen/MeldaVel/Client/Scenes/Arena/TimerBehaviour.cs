/*
 * Counts a battle session down from a duration given at start, measuring elapsed Time.time in
 * FixedUpdate. At ten seconds left it enables the animator that drives the final-countdown
 * display. At zero it clamps the time and stops.
 */
using UnityEngine;

namespace TelsaFen.MeldaVel.Client.Scenes.Arena
{
    public class TimerBehaviour : MonoBehaviour
    {
        public const int StartCountDownAmount = 3;
        private const float FinalCountdownValue = 10f;

        /// <summary>
        /// Этим аниматором мы активируем режим финального таймера,
        /// когда до конца битвы остается пара секунд: таймер начинает моргать и прочее
        /// </summary>
        [SerializeField] private Animator animator;

        private bool isSessionStarted;

        private float timeleft;
        private float startTime;
        private float sessionDuration = 180;

        public string TimeLeft
        {
            // Shows minutes and zero-padded seconds with the fraction dropped: 125.7 seconds left
            // prints "2:05".
            get { return string.Format("{0}:{1:00}", (int) timeleft / 60, (int) timeleft % 60); }
        }

        public bool IsRunning
        {
            get { return isSessionStarted; }
        }

        private string FormatToTime(float seconds)
        {
            return string.Format("{0}:{1:00}", (int) seconds / 60, (int) seconds % 60);
        }

        public float SessionDuration
        {
            get { return sessionDuration; }
        }

        public float TimeSpent
        {
            // Until the first FixedUpdate after StartSessionTimer, timeleft is still 0, so this
            // returns the full duration.
            get { return sessionDuration - timeleft; }
        }

        private void SetSessionDuration(float seconds)
        {
            sessionDuration = seconds;
        }

        public void StartSessionTimer(float timeLeft)
        {
            sessionDuration = timeLeft;
            startTime = Time.time;
            isSessionStarted = true;
        }

        public void EndSessionTimer()
        {
            isSessionStarted = false;
        }

        private void FixedUpdate()
        {
            if (isSessionStarted)
            {
                // Derived from the start timestamp rather than added up frame by frame, so the
                // value does not drift with frame timing.
                timeleft = sessionDuration - (Time.time - startTime);
                if (timeleft <= FinalCountdownValue)
                {
                    if (!animator.enabled)
                    {
                        animator.enabled = true;
                    }
                }

                // The animator is never disabled here, so restarting the timer keeps the
                // final-countdown mode on.
                if (timeleft <= 0)
                {
                    timeleft = 0;
                    EndSessionTimer();
                }
            }
        }
    }
}
