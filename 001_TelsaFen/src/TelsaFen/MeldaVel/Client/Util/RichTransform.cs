/*
 * Transform helpers: destroying every child, listing child GameObjects, and resizing a
 * RectTransform vertically to fit its children.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TelsaFen.MeldaVel.Client.Util
{
    public static class RichTransform
    {
        public static Transform ClearUnsafe(this Transform transform)
        {
            // Object.Destroy is deferred to the end of the frame, so the children still appear in
            // this frame's child count and enumeration.
            foreach (Transform child in transform)
                Object.Destroy(child.gameObject);
            return transform;
        }

        /// <returns>Always returns list with new values, no matter what</returns>
        public static List<GameObject> GetChildren(this Transform transform)
        {
            var result = new List<GameObject>();
            // A null transform gives an empty list instead of throwing.
            if (null == transform)
                return result;
            foreach (Transform child in transform)
                result.Add(child.gameObject);
            return result;
        }
        
        public static void FitContentByHeight(this RectTransform transform, float freeSpace = 0.0f)
        {
            // Starts at 0, so only children reaching below the parent's local origin affect the
            // result.
            float newY = 0.0f;
            for (int i = 0; i < transform.childCount; i++)
            {
                // Children without a RectTransform fail the cast and are skipped.
                var child = transform.GetChild(i) as RectTransform;
                if (!child)
                    continue;

                float height = child.sizeDelta.y;
                Vector2 pivot = child.pivot;
                // Finds the child's bottom edge in parent space: its local y minus the part of its
                // height below the pivot. A child at y -100 with pivot 0.5 and height 40 has its
                // bottom at -120.
                float y = transform.InverseTransformPoint(child.position).y - pivot.y * height;
                if (newY > y)
                    newY = y;
            }

            // In that example the height becomes 120 plus freeSpace, applied to the current
            // anchors.
            float newHeight = Mathf.Abs(newY) + freeSpace;
            transform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, newHeight);
        }
    }
}
