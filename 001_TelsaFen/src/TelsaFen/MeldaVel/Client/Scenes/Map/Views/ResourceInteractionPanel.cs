/*
 * Base class for UI panels that render a chest interaction context and report when they close. A
 * caller registers the close callback with DoOnClose, which also hides the panel and returns it
 * cast to the requested subtype for chaining. OnCloseClick hides the panel and runs that callback
 * at most once. Subclasses get the localized Catalog and the run-once helpers.
 */
using System;
using JetBrains.Annotations;
using TelsaFen.MeldaVel.Client.ChestInteraction;
using TelsaFen.MeldaVel.Client.Util;
using NGettext;
using UnityEngine;

namespace TelsaFen.MeldaVel.Client.Scenes.Map.Views
{
    public abstract class ResourceInteractionPanel : MonoBehaviour
    {
        private Action onCloseAction;

        protected ResourceInteractionPanel()
        {
        }

        protected ICatalog Catalog
        {
            get { return Messages.UnsafeInstance().Catalog; }
        }

        public abstract void Render(ChestInteractionContext context);

        public virtual T DoOnClose<T>(Action onClose) where T : ResourceInteractionPanel
        {
            onCloseAction = onClose;

            gameObject.SetActive(false);
            // The cast throws InvalidCastException if T is neither this panel's actual type nor
            // one of its base types.
            return (T)this;
        }

        [UsedImplicitly]
        public void OnCloseClick()
        {
            gameObject.SetActive(false);

            // The helper clears the stored reference, so a second click calls nothing unless
            // DoOnClose is called again first.
            SafeInvokeActionOnce(ref onCloseAction);
        }

        protected void SafeInvokeActionOnce<T>(ref Action<T> action, T arg)
        {
            if (action != null)
            {
                action(arg);
                action = null;
            }
        }

        protected void SafeInvokeActionOnce(ref Action action)
        {
            if (action != null)
            {
                action();
                action = null;
            }
        }
    }
}
