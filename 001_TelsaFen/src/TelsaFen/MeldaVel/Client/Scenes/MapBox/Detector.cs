/*
 * Trigger-based range detector. It tracks which colliders are currently inside its capsule trigger
 * and runs enter and exit callbacks registered for specific colliders. SetRadius resizes the
 * capsule and scales an optional visual to match.
 */
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;

namespace TelsaFen.MeldaVel.Client.Scenes.MapBox
{
    public class Detector : MonoBehaviour
    {
        private readonly Dictionary<Collider, Tuple<Action, Action>> callbacks =
            new Dictionary<Collider, Tuple<Action, Action>>();

        private readonly HashSet<Collider> collidersInRange = new HashSet<Collider>();
        [SerializeField] private CapsuleCollider collider;

        [SerializeField] private Transform distanceRenderer;

        public void RegisterCallback(Collider collider, Action actionOnEnter, Action actionOnExit)
        {
            // Dictionary.Add throws if the collider already has callbacks, so unregister first to
            // replace them.
            callbacks.Add(collider, Tuple.Create(actionOnEnter, actionOnExit));
        }

        public void UnregisterCallback(Collider collider)
        {
            callbacks.Remove(collider);
        }

        private void OnTriggerEnter(Collider other)
        {
            // Every entering collider is tracked, registered or not, so IsInRange works without
            // callbacks.
            collidersInRange.Add(other);
            if (callbacks.ContainsKey(other))
            {
                callbacks[other].Item1();
            }
        }

        private void OnTriggerExit(Collider other)
        {
            collidersInRange.Remove(other);
            if (callbacks.ContainsKey(other))
            {
                callbacks[other].Item2();
            }
        }

        public bool IsInRange(Collider colliderToCheck)
        {
            if (colliderToCheck == null)
                Debug.LogWarning("colliderToCheck is NULL");
            // After the warning, the null is still checked against the set and reports false.
            return collidersInRange.Contains(colliderToCheck);
        }

        public void SetRadius(float r)
        {
            collider.radius = r;
            if (distanceRenderer != null)
            {
                // The visual is scaled to the diameter. For example, a radius of 5 gives a scale
                // of 10.
                distanceRenderer.localScale = Vector3.one * r * 2;
            }
        }
    }
}
