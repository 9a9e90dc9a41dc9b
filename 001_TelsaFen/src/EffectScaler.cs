/*
 * Snaps the object's uniform scale to startModifier on Awake, then each frame eases it toward
 * finalModifier, closing a fraction speed × deltaTime of the remaining gap.
 */
using UnityEngine;

public class EffectScaler : MonoBehaviour
{
    [SerializeField] private float startModifier = 1f;
    [SerializeField] private float finalModifier = 1f;
    [SerializeField] private float speed = 1f;

    private void Awake()
    {
        this.transform.localScale = new Vector3(startModifier, startModifier, startModifier);
    }

    void Update()
    {
        Vector3 final = new Vector3(finalModifier, finalModifier, finalModifier);
        this.transform.localScale = Vector3.Lerp(this.transform.localScale, final, speed * Time.deltaTime);
    }
}
