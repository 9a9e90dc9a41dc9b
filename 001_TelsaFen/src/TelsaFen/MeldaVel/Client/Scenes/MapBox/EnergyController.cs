/*
 * Animates a player's energy locally between server confirmations. ShowEnergyAndStartTimer takes
 * the current energy, the maximum and the seconds until full, then ticks on the main thread every
 * refreshInterval seconds. Each tick interpolates linearly from the confirmed value to the maximum
 * over that span and reports value, maximum and time left through onUpdate. The timer stops once
 * the maximum is reached. DecreaceEnergyInstantly lowers the base that later ticks start from.
 */
using System;
using TelsaFen.MeldaVel.Client.Util;
using JetBrains.Annotations;
using UniRx;
using UnityEngine;

namespace TelsaFen.MeldaVel.Client.Scenes.MapBox
{
    internal class EnergyController : IDisposable
    {
        private readonly Action<int, int, TimeSpan> onUpdate;
        private readonly double refreshInterval;
        private IDisposable timerSubscription;

        private DateTime lastConfirmedEnergyTime;
        private DateTime fullEnergyTime;
        private int lastConfirmedEnergyValue;

        private int maxValue;

        public EnergyController([NotNull] Action<int, int, TimeSpan> onUpdate , float refreshInterval)
        {
            if (null == onUpdate)
                throw new ArgumentNullException("onUpdate");
            this.onUpdate = onUpdate;
            this.refreshInterval = refreshInterval;
        }

        public void ShowEnergyAndStartTimer(Protocol.Players.PlayerEntity player)
        {
            // Any earlier timer subscription is disposed before a new one starts.
            timerSubscription.DisposeSafe();

            lastConfirmedEnergyTime = DateTime.UtcNow;
            lastConfirmedEnergyValue = player.Energy.CurrentEnergy;
            maxValue = player.Energy.RootEnergy;

            fullEnergyTime = lastConfirmedEnergyTime + TimeSpan.FromSeconds(player.Energy.RefreshesIn);

            timerSubscription = Observable
                .Interval(TimeSpan.FromSeconds(refreshInterval))
                .ObserveOnMainThread()
                .Subscribe(OnTimerTick);
        }

        public void StopRenderingEnergy()
        {
            timerSubscription.DisposeSafe();
        }

        private void OnTimerTick(long nTick)
        {
            // Interval ticks count from 0, and tick 0 comes after one interval, so elapsed time
            // runs one interval behind the clock. With a 1 s interval, the fifth tick counts as 4
            // s.
            var secondsFromLastFull = nTick*refreshInterval;

            int energyValue;
            TimeSpan fullTimeSpan;
            // RefreshesIn of zero or less means energy is already full.
            if (fullEnergyTime <= lastConfirmedEnergyTime)
            {
                energyValue = maxValue;
                fullTimeSpan = TimeSpan.Zero;
            }
            else
            {
                fullTimeSpan = fullEnergyTime - lastConfirmedEnergyTime;
                // Mathf.Lerp clamps its factor to 0..1. For example, going from 20 to 100 over 400
                // s, a count of 100 s gives floor(40) = 40.
                energyValue = Mathf.FloorToInt(Mathf.Lerp(lastConfirmedEnergyValue, maxValue,
                    (float) (secondsFromLastFull/fullTimeSpan.TotalSeconds)));
            }

            var timeToNextFull = fullTimeSpan - TimeSpan.FromSeconds(secondsFromLastFull);

            onUpdate(energyValue, maxValue, timeToNextFull);

            // The maximum is reached only when the factor hits 1, so the timer runs until the full
            // time.
            if (energyValue == maxValue)
                StopRenderingEnergy();
        }

        public void Dispose()
        {
            timerSubscription.DisposeSafe();
        }

        public void DecreaceEnergyInstantly(int boxContentsEnergyDiff)
        {
            // Only the base value changes, and the next tick shows it. If the timer already
            // stopped at the maximum, the change appears only after a new ShowEnergyAndStartTimer.
            lastConfirmedEnergyValue -= boxContentsEnergyDiff;
        }
    }
}
