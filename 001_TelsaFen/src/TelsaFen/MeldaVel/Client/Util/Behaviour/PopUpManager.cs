/*
 * A lazily created singleton that loads the ErrorCanvas prefab once, in its constructor. Each
 * ThrowMessage instantiates a fresh copy at the origin and hands the text to that copy's
 * PopUpView.
 */
namespace TelsaFen.MeldaVel.Client.Util.Behaviour
{
    using UnityEngine;

    public class PopUpManager
    {
        public enum Message
        {
            Log,
            Warning,
            Error
        }

        private static PopUpManager instance;
        
        private GameObject errorPrefab;

        public PopUpManager()
        {
            errorPrefab = Resources.Load("ErrorCanvas") as GameObject;
        }

        public static PopUpManager Instance
        {
            get
            {
                if(instance == null)
                {
                    instance = new PopUpManager();
                }

                return instance;
            }
        }

        
        public void ThrowMessage(string message, Message messageType = Message.Log)
        {
            // Every call adds a separate popup; PopUpView.OnCloseEvent destroys it when it is
            // closed.
            GameObject instance = Object.Instantiate(errorPrefab, Vector3.zero, Quaternion.identity);
            PopUpView pv = instance.GetComponent<PopUpView>();
            pv.RenderMessage(message);
        }
    }
}
