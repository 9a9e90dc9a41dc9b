/*
 * Fills the versus screen's portrait and name for each side. Character ids are 1-based indexes
 * into characterIcons, so id 1 uses element 0.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TelsaFen.MeldaVel.Client.Scenes.Arena
{
    public class VersusLayerBehaviour : MonoBehaviour
    {
        [SerializeField]
        private float autoDestroyTime;
        
        [SerializeField]
        private Canvas canvas;

        [SerializeField]
        private Image selfImage;
        [SerializeField]
        private Image enemyImage;
        
        [SerializeField] 
        private Text selfNameText;
        [SerializeField] 
        private Text enemyNameText;
        
        [SerializeField]
        private Sprite[] characterIcons;
        
        public void InitSelf(string selfName, int selfCharId)
        {
            // Example: selfCharId 3 uses characterIcons[2]. An id of 0 or above the array length
            // is out of range.
            selfImage.sprite = characterIcons[selfCharId - 1];
            selfNameText.text = selfName;
        }

        public void InitEnemy(string enemyName, int enemyCharId)
        {
            enemyImage.sprite = characterIcons[enemyCharId - 1];
            enemyNameText.text = enemyName;
        }
    }
}
