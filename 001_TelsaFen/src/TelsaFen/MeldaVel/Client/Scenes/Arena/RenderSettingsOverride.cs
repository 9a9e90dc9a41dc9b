/*
 * Holds a scene's ambient, skybox and fog values and writes them into Unity's global
 * RenderSettings. InitRenderSettings first swaps to low-performance objects on devices with little
 * RAM, then applies the values. An instance with parentSettings applies its own values when
 * enabled and restores the parent's values when disabled, so a nested override lasts only while
 * its object is active. GatherRenderSettings, run from the editor context menu, copies the current
 * global values back into the fields.
 */
using UnityEngine;
using UnityEngine.Rendering;

namespace TelsaFen.MeldaVel.Client.Scenes.Arena
{
    public class RenderSettingsOverride : MonoBehaviour
    {
        /// <summary>
        /// Threshold in megabytes, compared with SystemInfo.systemMemorySize; only the first entry
        /// is read.
        /// </summary>
        private static readonly int[] RamSplitThreshold = { 512 };

        [SerializeField] private AmbientMode ambientMode = AmbientMode.Flat;
        [SerializeField] private Color ambientSkyColor;
        [SerializeField] private Color ambientGroundColor;
        [SerializeField] private Color ambientEquatorColor;
        [SerializeField] private Color ambientLightColor;
        [SerializeField] private Material skyBoxMaterial;

        [SerializeField] private bool useFog;
        [SerializeField] private FogMode fogMode = FogMode.Linear;
        [SerializeField] private Color fogLinearColor;
        [SerializeField] private float fogStart;
        [SerializeField] private float fogEnd;

        [SerializeField] private GameObject[] highPerformanceObjects;
        [SerializeField] private GameObject[] lowPerformanceObjects;

        [SerializeField] public RenderSettingsOverride parentSettings;

        public void InitRenderSettings()
        {
            OptimizeRender();
            ApplyOverrideSettings();
        }

        private void OnEnable()
        {
            if (parentSettings != null) { ApplyOverrideSettings(); }
        }

        /// <summary>
        /// Restores by re-applying the parent's stored fields rather than undoing, so any change
        /// made to RenderSettings elsewhere in the meantime is overwritten.
        /// </summary>
        private void OnDisable()
        {
            if (parentSettings != null) { parentSettings.ApplyOverrideSettings(); }
        }

        public void ApplyOverrideSettings()
        {
            Debug.Log("Render settings changed");

            RenderSettings.ambientMode = ambientMode;
            RenderSettings.ambientLight = ambientLightColor;
            RenderSettings.ambientGroundColor = ambientGroundColor;
            RenderSettings.ambientEquatorColor = ambientEquatorColor;
            RenderSettings.ambientSkyColor = ambientSkyColor;
            // An unassigned material gives null, which clears the scene skybox.
            RenderSettings.skybox = skyBoxMaterial ? skyBoxMaterial : null;

            RenderSettings.fog = useFog;
            if (useFog)
            {
                RenderSettings.fogMode = fogMode;
                // Fog colour and distances are written only in Linear mode. In the exponential
                // modes the previous fog colour and density stay as they were.
                if (RenderSettings.fogMode == FogMode.Linear)
                {
                    RenderSettings.fogColor = fogLinearColor;
                    RenderSettings.fogStartDistance = fogStart;
                    RenderSettings.fogEndDistance = fogEnd;
                }
            }
        }

        [ContextMenu("Gather RenderSettings")]
        private void GatherRenderSettings()
        {
            ambientMode = RenderSettings.ambientMode;
            skyBoxMaterial = RenderSettings.skybox;
            useFog = RenderSettings.fog;
            ambientLightColor = RenderSettings.ambientLight;
            ambientGroundColor = RenderSettings.ambientGroundColor;
            ambientEquatorColor = RenderSettings.ambientEquatorColor;
            ambientSkyColor = RenderSettings.ambientSkyColor;
            useFog = RenderSettings.fog;
            fogMode = RenderSettings.fogMode;
            fogLinearColor = RenderSettings.fogColor;
            fogStart = RenderSettings.fogStartDistance;
            fogEnd = RenderSettings.fogEndDistance;
        }

        private void OptimizeRender()
        {
            // At 512 MB or less, the high-performance objects are hidden and the low-performance
            // ones shown. Above that nothing is toggled, so both sets keep their scene state.
            if (SystemInfo.systemMemorySize <= RamSplitThreshold[0])
            {
                if (highPerformanceObjects != null)
                {
                    foreach (var o in highPerformanceObjects)
                    {
                        o.SetActive(false);
                    }
                }

                if (lowPerformanceObjects != null)
                {
                    foreach (var o in lowPerformanceObjects)
                    {
                        o.SetActive(true);
                    }
                }
            }
        }
    }
}
