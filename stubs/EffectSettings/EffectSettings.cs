// Stand-in for the magic-effects pack's EffectSettings script: holds the target and movement the client sets; nothing is drawn.
using UnityEngine;

public class EffectSettings : MonoBehaviour
{
    public GameObject Target;
    public float MoveSpeed;
    public float MoveDistance;
}
