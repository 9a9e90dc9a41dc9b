/*
 * Copies two drag-pixel strings, a default value and a current value, into two serialized UI Text
 * labels. The caller formats both strings, and this panel computes nothing itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class DeveloperPanelLayerBehaviour : MonoBehaviour
{
    #region SerializeFields

    [SerializeField]
    GameObject root;

    [SerializeField]
    Text dragPixelsValueText;
    
    [SerializeField]
    Text currentDragPixelsValueText;

    #endregion

    #region Public API

    public void Render(string defaultDragPixelsValue, string currentDragPixelsValue)
    {
        dragPixelsValueText.text = defaultDragPixelsValue;
        currentDragPixelsValueText.text = currentDragPixelsValue;
    }
    
    #endregion
}
