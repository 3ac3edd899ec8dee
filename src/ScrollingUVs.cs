/*
 * Adds uvAnimationRate per second to an offset each LateUpdate and writes it to one shared
 * material's texture only while the renderer is enabled. As a shared material, it moves every
 * renderer using that material.
 */
using UnityEngine;

public class ScrollingUVs : MonoBehaviour
{
	public int materialIndex = 0;
	public Vector2 uvAnimationRate = new Vector2(1.0f,0.0f);
	public string textureName = "_MainTex";
	
	private Vector2 uvOffset = Vector2.zero;
	
	void LateUpdate()
	{
		uvOffset += ( uvAnimationRate * Time.deltaTime );
		if(renderer.enabled)
		{
			renderer.sharedMaterials[materialIndex].SetTextureOffset(textureName, uvOffset);
		}
	}
}
