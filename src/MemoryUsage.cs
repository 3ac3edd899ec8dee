using UnityEngine;
using System.Runtime.InteropServices;

/// <summary>
/// Debug readout of Mono heap used, heap size and their percentage.
/// </summary>
public class MemoryUsage : MonoBehaviour
{
		
	public static MemoryUsage Instance = null;
	public static bool StartActive;
	tk2dTextMesh FPSText;
	
	
	[DllImport("mono")]
	private static extern long mono_gc_get_used_size();
	[DllImport("mono")]
	private static extern long mono_gc_get_heap_size();
	
	void Awake ()
	{
		Instance = this;
		// Shows or hides the parent according to StartActive; hidden, it stays off until something enables it.
		gameObject.transform.parent.gameObject.SetActive (StartActive);
	}
	// Use this for initialization
	void Start ()
	{
		FPSText = GetComponent<tk2dTextMesh>();
	}

	// Update is called once per frame
	void Update ()
	{
		// Starts at zero so the first readout appears on the first frame.
		timeleft -= Time.deltaTime;
		if (timeleft <= 0f) {
			
			// we convert to MB and round
			float Byte_to_MB = (float)(1.0 / (1024 * 1024));
			
			
			long used =  mono_gc_get_used_size ();
			long heap =  mono_gc_get_heap_size ();
			// Returns NaN if the heap size reads zero.
			float percentage =  (float)used / (float)heap * 100;
			
			FPSText.text = string.Format("{0:0.00} MB | {1:0.00} MB | {2:0.00} %", used * Byte_to_MB, heap * Byte_to_MB, percentage);
			timeleft = UpdateInterval;
		}
	}
	
	public float UpdateInterval = 5f;
	
	float timeleft = 0f;
}
