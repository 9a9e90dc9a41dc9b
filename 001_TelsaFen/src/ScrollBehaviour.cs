/*
 * Scrolls the texture offset of one renderer material each frame by uvAnimationRate. The offset
 * keeps growing while the renderer is disabled, but it is only applied while the renderer is
 * enabled.
 */
using UnityEngine;

public class ScrollBehaviour : MonoBehaviour {
 
	public Vector2 uvAnimationRate = new Vector2( 1.0f, 0.0f );
	public string textureName = "_MainTex";
	public int materialIndex = 0;
 
	private Vector2 uvOffset = Vector2.zero;
 
	private void LateUpdate ()
	{
        uvOffset += (uvAnimationRate * Time.deltaTime);
        if (GetComponent<Renderer>().enabled)
        {
            GetComponent<Renderer>().materials[ materialIndex ].SetTextureOffset (textureName, uvOffset);
        }
	}
}
