using UnityEngine;

public class LookAtBehaviour : MonoBehaviour
{
    public Transform Target;
    
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
        // With no target set the object keeps its current facing.
        if (Target != null)
            transform.LookAt(Target);
	}
}
