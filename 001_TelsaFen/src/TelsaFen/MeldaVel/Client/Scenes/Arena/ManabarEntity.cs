/*
 * Groups the three mana bar UI references (the full icon, the x2 icon and the background slider)
 * into one serializable object. Unity can then show it in the inspector as a nested field, and
 * code reads or replaces each reference through its property.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TelsaFen.MeldaVel.Client.Scenes.Arena
{
    [System.Serializable]
    public class ManabarEntity
    {
        [SerializeField]
        private GameObject manaFullIcon;
        [SerializeField]
        private GameObject manaX2Icon;
        [SerializeField]
        private Slider manaBGIcon;

        public GameObject ManaFullIcon
        {
            get { return manaFullIcon; }
            set { manaFullIcon = value; }
        }

        public GameObject ManaX2Icon
        {
            get { return manaX2Icon; }
            set { manaX2Icon = value; }
        }

        public Slider ManaBGIcon
        {
            get { return manaBGIcon; }
            set { manaBGIcon = value; }
        }
    }
}
