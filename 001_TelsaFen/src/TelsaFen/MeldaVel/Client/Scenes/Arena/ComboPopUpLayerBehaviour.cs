/*
 * Loads the combo pop-up prefab from Resources, spawns it at the world origin and turns on the one
 * banner that matches a combo count of 2, 3 or 4. NewInstance does the loading and hands the new
 * copy to ApplyContent. ApplyContent reads the banner references from the copy's own component and
 * schedules the whole copy for destruction after LifeTime seconds.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TelsaFen.MeldaVel.Client.Scenes.Arena
{
    public class ComboPopUpLayerBehaviour : MonoBehaviour
    {
        private const string PrefabPath = "Ui/Scenes/Arena/Effects/InfoPanel/ComboUIPopUp";
        private const float LifeTime = 3f;

        private const int DoubleComboValue = 2;
        private const int TrippleComboValue = 3;
        private const int QuadroComboValue = 4;

        [SerializeField] private GameObject doubleCombo;
        [SerializeField] private GameObject trippleCombo;
        [SerializeField] private GameObject quadroCombo;
        [SerializeField] private Animator animator;

        public static GameObject NewInstance(int value)
        {
            // Returns null when no prefab exists at that Resources path or the cast fails, so
            // callers must check the result.
            GameObject prefab = Resources.Load(PrefabPath) as GameObject;
            if (null != prefab)
            {
                var instance = Instantiate(prefab, Vector3.zero, Quaternion.identity) as GameObject;
                if (null != instance)
                {
                    ApplyContent(instance, value);
                    return instance;
                }
            }

            return null;
        }

        /// <summary>
        /// When the layout lacks this component nothing happens, and the layout is not scheduled
        /// for destruction either.
        /// </summary>
        public static void ApplyContent(GameObject layout, int value)
        {
            var comboPopUpLayerBehaviour = layout.GetComponent<ComboPopUpLayerBehaviour>();
            if (null != comboPopUpLayerBehaviour)
            {
                switch (value)
                {
                    case DoubleComboValue:
                        comboPopUpLayerBehaviour.doubleCombo.SetActive(true);
                        break;
                    case TrippleComboValue:
                        comboPopUpLayerBehaviour.trippleCombo.SetActive(true);
                        break;
                    case QuadroComboValue:
                        comboPopUpLayerBehaviour.quadroCombo.SetActive(true);
                        break;
                    default:
                        // текущие значения срабатывают только на выше перечисленное,
                        // поэтому иное не рассматривается
                        break;
                }
                
                // Destruction is scheduled even when no banner matched, so a count of 5 gives an
                // empty layout that disappears after three seconds.
                Destroy(layout, LifeTime);
            }
        }
    }
}
