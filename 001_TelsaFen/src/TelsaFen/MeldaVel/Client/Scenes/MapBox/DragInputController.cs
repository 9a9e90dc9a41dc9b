/*
 * Tells taps from drags for pointer input. BeginDrag records the start point. LateUpdate, which
 * the owner calls each frame, adds up pointer travel and reports each frame's movement to the
 * dragging callback. EndDrag raises the click callback only when the total travel stayed under a
 * threshold in millimetres converted to pixels.
 */
using System;
using UnityEngine;

namespace TelsaFen.MeldaVel.Client.Scenes.MapBox
{
    internal class DragInputController
    {
        private Action<Vector3> Clicked;
        private Action<Vector3, Vector3> Dragging;
        private bool isDragging;
        private Vector3 prevMousePosition;
        private float totalMoved;

        private readonly float dragTreshold;

        public DragInputController(float milimetersTresholdToConsiderDraggingInsteadOfTap,
            Action<Vector3> clicked, Action<Vector3, Vector3> dragging)
        {
            Clicked = clicked;
            Dragging = dragging;

            // The threshold is converted to pixels from screen dpi, e.g. 254 dpi and a setting of
            // 1 gives 10 px.
            dragTreshold = Screen.dpi / 25.4f * milimetersTresholdToConsiderDraggingInsteadOfTap;
        }

        public void BeginDrag(Vector3 mousePosition)
        {
            prevMousePosition = mousePosition;
            isDragging = true;

            totalMoved = 0;
        }

        public void EndDrag(Vector3 mousePosition)
        {
            // Exceptions from the click handler are logged and not rethrown, so isDragging is
            // still cleared.
            if (totalMoved < dragTreshold)
            {
                try
                {
                    if (Clicked != null)
                    {
                        Clicked(mousePosition);
                    }
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }

            isDragging = false;
        }

        public void LateUpdate()
        {
            // Each frame reads Input.mousePosition directly. The position given to BeginDrag only
            // seeds the first delta, and drag callbacks fire even while travel is under the
            // threshold.
            if (isDragging)
            {
                // Adds the distance moved since the previous frame, so the total only grows
                // while the pointer actually moves.
                totalMoved += (Input.mousePosition - prevMousePosition).magnitude;

                if (Dragging != null)
                    Dragging(prevMousePosition, Input.mousePosition);

                prevMousePosition = Input.mousePosition;
            }
        }
    }
}
