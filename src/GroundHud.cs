/*
 * Chooses between a normal and a low-end ground object at Awake, using DeviceInfo.IsLowEndDevice.
 * The renderer property returns whichever is active. If GroundLowEnd is unassigned, GroundNormal
 * is left as it is and always used.
 */
using UnityEngine;

public class GroundHud : MonoBehaviour 
{
	//----------------------------
	// Public Vars
	//----------------------------
	public GameObject GroundNormal;
    public GameObject GroundLowEnd;
	
	//----------------------------
	// Public Properties
	//----------------------------
	public MeshRenderer GroundMeshRenderer
	{
		// Uses the low-end renderer only when that object exists and is active itself; otherwise
		// it falls back to GroundNormal.
		get { return GroundLowEnd != null && GroundLowEnd.activeSelf ? GroundLowEnd.GetComponent<MeshRenderer>() : GroundNormal.GetComponent<MeshRenderer>(); }
	}
	
	
	//----------------------------
	// Unity Methods
	//----------------------------
	private void Awake()
	{
		if (GroundLowEnd != null)
		{
			bool isLowEnd = DeviceInfo.IsLowEndDevice();
			GroundNormal.SetActive(!isLowEnd);
			GroundLowEnd.SetActive(isLowEnd);
		}
	}
}
