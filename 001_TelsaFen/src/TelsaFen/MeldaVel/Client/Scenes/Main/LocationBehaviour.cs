using System;
using JetBrains.Annotations;
using UniRx;
using UnityEngine;

namespace TelsaFen.MeldaVel.Client.Scenes.Main
{
    /// <summary>
    /// Emits each new device fix as x = latitude, y = longitude.
    /// </summary>
    public class LocationBehaviour : MonoBehaviour
    {
        private readonly Subject<Vector2> receiver = new Subject<Vector2>();
        private bool hasFix;
        private double lastTimestamp;

        /// <summary>
        /// The location service starts on the first read, so it is not asked for before the caller
        /// has checked the player's consent.
        /// </summary>
        public IObservable<Vector2> Receiver
        {
            get
            {
                Input.location.Start();
                return receiver;
            }
        }

        [UsedImplicitly]
        private void Update()
        {
            if (Input.location.status != LocationServiceStatus.Running) return;

            var data = Input.location.lastData;
            if (hasFix && data.timestamp == lastTimestamp) return;

            hasFix = true;
            lastTimestamp = data.timestamp;
            receiver.OnNext(new Vector2(data.latitude, data.longitude));
        }
    }
}
