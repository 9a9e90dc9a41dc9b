using UnityEngine.UI;

namespace TelsaFen.MeldaVel.Client.Util
{
    /// <summary>
    /// Tab-like button states: Highlited (the chosen one) and Normal can be pressed, Disabled not.
    /// </summary>
    public static class SelectableButtonBehaviour
    {
        public enum State
        {
            Normal,
            Highlited,
            Disabled
        }

        public static void ApplyState(this Button button, State state)
        {
            button.interactable = state != State.Disabled;
        }
    }
}
