/*
 * Keeps one panel per component type and shows them one at a time. UsePanel registers panels keyed
 * by their static type T. Activate<T> hides every registered panel, then shows the one stored for
 * T and returns it typed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TelsaFen.MeldaVel.Client.Util
{
    class PanelController
    {
        private readonly Dictionary<Type, MonoBehaviour> panels = new Dictionary<Type, MonoBehaviour>();

        public PanelController()
        {
        }

        public PanelController UsePanel<T>(T panel) where T : MonoBehaviour
        {
            // Dictionary.Add throws if a panel was already registered under the same type.
            panels.Add(typeof(T), panel);

            return this;
        }

        public T Activate<T>() where T : MonoBehaviour
        {
            HideAll();

            // Lookup throws KeyNotFoundException when nothing was registered under exactly T; a
            // subclass registered as itself is not found through its base type.
            var panel = panels[typeof(T)].gameObject;

            Debug.Log("activating " + panel.name);

            var animator = panel.GetComponent<Animator>();
            if (animator != null)
            {
                // workaround for Unity to show animation from beginning
                panel.transform.localScale = Vector3.zero;
            }

            panel.SetActive(true);

            return (T)panels[typeof(T)];
        }

        public void HideAll()
        {
            Debug.Log("Hiding all panels");
            foreach (var panel in panels)
            {
                panel.Value.gameObject.SetActive(false);
            }
        }
    }
}
