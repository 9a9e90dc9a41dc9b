using UnityEngine;

public class LookAtCameraBehaviour : MonoBehaviour {
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		// Camera.current can be null outside rendering, so the frame is skipped.
		if (Camera.current == null)
		{
			return;
		}
		
		// The camera's height is replaced by this object's own, so it only turns about the
		// vertical axis.
		transform.LookAt(new Vector3(Camera.current.transform.position.x, transform.position.y, Camera.current.transform.position.z));
	}
}
