using UnityEngine;
using UnityEngine.UI;

namespace TelsaFen.MeldaVel.Client.Util
{
    /// <summary>
    /// Show/hide helpers, called plainly (GameObjects.Active(a, b)) or as extensions (a.Active()).
    /// </summary>
    public static class GameObjects
    {
        public static void Active(this GameObject gameObject, params GameObject[] others)
        {
            gameObject.SetActive(true);
            others.Active();
        }

        public static void Active(this GameObject[] gameObjects)
        {
            foreach (var gameObject in gameObjects)
                gameObject.SetActive(true);
        }

        public static void NotActive(this GameObject gameObject, params GameObject[] others)
        {
            gameObject.SetActive(false);
            others.NotActive();
        }

        public static void NotActive(this GameObject[] gameObjects)
        {
            foreach (var gameObject in gameObjects)
                gameObject.SetActive(false);
        }

        /// <summary>
        /// Activates the object and every parent above it, so it is active in the hierarchy.
        /// </summary>
        public static void ActiveHirarchy(this GameObject gameObject)
        {
            for (var transform = gameObject.transform; transform != null; transform = transform.parent)
                transform.gameObject.SetActive(true);
        }

        /// <summary>
        /// True for an object without children, such as a placeholder; the object must not be null.
        /// </summary>
        public static bool IsEmptyUnsafe(GameObject gameObject)
        {
            return gameObject.transform.childCount == 0;
        }

        /// <summary>
        /// Sets the caption, the first Text under the button.
        /// </summary>
        public static void SetText(this Button button, string text)
        {
            button.GetComponentInChildren<Text>().text = text;
        }
    }
}
