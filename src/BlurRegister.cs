/*
 * Registers this object's mesh renderer with the blur controller, hides the renderer, sizes the
 * object to the controller's camera scale, and unregisters the renderer when destroyed.
 */
using UnityEngine;

public class BlurRegister : MonoBehaviour
{
	private MeshRenderer meshRender;
	
	void Start ()
	{
		if(BlurController.Instance != null)
		{
			meshRender = GetComponent<MeshRenderer>();
			
			if(meshRender != null)
			{
				Debug.Log("AddMaterial");
				BlurController.Instance.AddMaterial(meshRender);
				meshRender.enabled = false;
			}

			transform.localScale = BlurController.Instance.GetCameraScale();
		}
	}

	void OnDestroy()
	{
		if(BlurController.Instance != null && meshRender != null)
		{
			BlurController.Instance.RemoveMaterial(meshRender);
		}
	}
}
