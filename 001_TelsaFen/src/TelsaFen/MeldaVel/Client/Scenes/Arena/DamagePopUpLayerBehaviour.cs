/*
 * Spawns a floating number for a stat change on an arena entity and keeps it turned toward the
 * camera. The number is tinted by which stat changed and whether the change was a loss.
 * NewInstance loads the prefab and records the key in a static field shared by all instances.
 * ApplyContent then colours the text and its shadow, picks the stat icon and queues destruction
 * after three seconds. Update billboards the number once an active camera is found, and Start sets
 * StartNextPopUp one second after spawn so that outside code can poll it.
 */
using System.Collections.Generic;
using TelsaFen.MeldaVel.Client.Models;
using UnityEngine;
using UnityEngine.UI;

namespace TelsaFen.MeldaVel.Client.Scenes.Arena
{
    public class DamagePopUpLayerBehaviour : MonoBehaviour
    {
        private const string PrefabPath = "Ui/Scenes/Arena/Effects/InfoPanel/PopUpPlayerInfo";
        private const float LifeTime = 3f;
        private const float NextPopUpStartTime = 1f;

        [SerializeField] private Text valueText;
        [SerializeField] private Image parameterImage;
        [SerializeField] private Color grayColor;
        [SerializeField] private Color yellowColor;
        [SerializeField] private Color greenColor;
        [SerializeField] private Color blueColor;
        [SerializeField] private Color violetColor;
        [SerializeField] private Color grayColorShadow;
        [SerializeField] private Color yellowColorShadow;
        [SerializeField] private Color greenColorShadow;
        [SerializeField] private Color blueColorShadow;
        [SerializeField] private Color violetColorShadow;
        [SerializeField] private Animator animator;

        private Transform cameraTransform;

        // текущий активный target
        private static string entityKey;

        private bool startNextPopUp;

        /// <summary>
        /// Reads and writes the static entityKey, so every instance reports the key from the most
        /// recent NewInstance call, not the key it was created with.
        /// </summary>
        public string EntityKey
        {
            get { return entityKey; }
            set { entityKey = value; }
        }

        /// <summary>
        /// Set to true one second after Start by CheckNextPopUp and never reset in this class.
        /// </summary>
        public bool StartNextPopUp
        {
            get { return startNextPopUp; }
            set { startNextPopUp = value; }
        }

        private static Dictionary<string, int> adc;

        public static GameObject NewInstance(string key, int value, string targetParameter = "")
        {
            GameObject prefab = Resources.Load(PrefabPath) as GameObject;
            // The key is stored before the prefab load is checked, so it changes even when
            // NewInstance returns null.
            entityKey = key;

            if (null != prefab)
            {
                var instance = Instantiate(prefab, Vector3.zero, Quaternion.identity) as GameObject;
                if (null != instance)
                {
                    ApplyContent(instance, value, targetParameter);
                    return instance;
                }
            }

            return null;
        }

        private void Update()
        {
            // Searches again each frame until it finds a camera. Among objects tagged MainCamera
            // that have a Camera component, the last one found that is both active and enabled is
            // kept.
            if (null == cameraTransform)
            {
                GameObject[] cameraObjects = GameObject.FindGameObjectsWithTag("MainCamera");
                foreach (var cameraObject in cameraObjects)
                {
                    if (null != cameraObject.GetComponent<Camera>())
                    {
                        Camera camera = cameraObject.GetComponent<Camera>();

                        if (cameraObject.activeSelf && camera.enabled)
                        {
                            cameraTransform = cameraObject.transform;
                        }
                    }
                }
            }

            if (null == cameraTransform)
            {
                return;
            }

            // И развернуть к нам.
            transform.LookAt(Camera.main.transform);
            // LookAt aims at Camera.main, not at the cached transform, which only decides whether
            // the rotation runs. Keeping only the yaw and adding 180 degrees turns the text's
            // front toward the viewer and keeps it upright, e.g. a yaw of 30 becomes 210.
            transform.localEulerAngles = new Vector3(0, transform.localEulerAngles.y + 180, 0);
        }

        public static void ApplyContent(GameObject layout, int value, string targetParameter)
        {
            var damagePopUpLayerBehaviour = layout.GetComponent<DamagePopUpLayerBehaviour>();

            // The shown text keeps the sign, so -15 appears as "-15", while a positive value has
            // no plus sign.
            string applyValue = value.ToString();
            string valueDescription = string.Empty;
            string typedParameter = string.Empty;

            if (null != damagePopUpLayerBehaviour)
            {
                // Only the sign is added to the stat name: -15 with "attack" gives the key
                // "-attack", while zero or positive values give the bare name.
                if (value < 0)
                {
                    valueDescription = "-";
                }

                typedParameter = valueDescription + targetParameter;

                // Attack or defence gains turn yellow and losses gray, and resource gains turn
                // blue and losses violet. Health shows green for any non-negative value, while
                // "-health" or an unknown name keeps the prefab's colours.
                switch (typedParameter)
                {
                    case "attack":
                    case "defence":
                        damagePopUpLayerBehaviour.valueText.color = damagePopUpLayerBehaviour.yellowColor;
                        damagePopUpLayerBehaviour.valueText.GetComponent<Shadow>().effectColor = damagePopUpLayerBehaviour
                            .yellowColorShadow;
                        break;
                    case "-attack":
                    case "-defence":
                        damagePopUpLayerBehaviour.valueText.color = damagePopUpLayerBehaviour.grayColor;
                        damagePopUpLayerBehaviour.valueText.GetComponent<Shadow>().effectColor = damagePopUpLayerBehaviour
                            .grayColorShadow;
                        break;
                    case "resource":
                        damagePopUpLayerBehaviour.valueText.color = damagePopUpLayerBehaviour.blueColor;
                        damagePopUpLayerBehaviour.valueText.GetComponent<Shadow>().effectColor = damagePopUpLayerBehaviour
                            .blueColorShadow;
                        break;
                    case "-resource":
                        damagePopUpLayerBehaviour.valueText.color = damagePopUpLayerBehaviour.violetColor;
                        damagePopUpLayerBehaviour.valueText.GetComponent<Shadow>().effectColor = damagePopUpLayerBehaviour
                            .violetColorShadow;
                        break;
                    case "health":
                        damagePopUpLayerBehaviour.valueText.color = damagePopUpLayerBehaviour.greenColor;
                        damagePopUpLayerBehaviour.valueText.GetComponent<Shadow>().effectColor = damagePopUpLayerBehaviour
                            .greenColorShadow;
                        break;
                    default:
                        break;
                }

                // The icon is looked up with the signed key, e.g. "-attack", and shown whenever a
                // stat name is given; with no name the icon is hidden.
                if (!string.IsNullOrEmpty(targetParameter))
                {
                    damagePopUpLayerBehaviour.parameterImage.sprite = Effects.IconForEffectValue(typedParameter);
                    damagePopUpLayerBehaviour.parameterImage.gameObject.SetActive(true);
                }
                else
                {
                    damagePopUpLayerBehaviour.parameterImage.gameObject.SetActive(false);
                }

                damagePopUpLayerBehaviour.valueText.text = applyValue;
                Destroy(layout, LifeTime);
            }
        }

        private void Start()
        {
            // Invoke finds the method by its name string, so CheckNextPopUp must keep that exact
            // name. It runs one second after the pop-up starts.
            Invoke("CheckNextPopUp", NextPopUpStartTime);
        }

        private void CheckNextPopUp()
        {
            startNextPopUp = true;
        }
    }
}
