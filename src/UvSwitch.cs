/*
 * Steps the material's texture offset and tiling through Frames, one frame after each TimePerFrame
 * seconds, and wraps back to the first. A null or empty Frames array leaves the material
 * unchanged.
 */
using UnityEngine;

public class UVSwitch : MonoBehaviour {

	public FrameInfo[] Frames;
	public float TimePerFrame = 1.0f;
	float _lastChange;
	Material _material;
	int _index;

	void Start()
	{
		// renderer.material gives this renderer its own material copy, so other renderers sharing
		// the material keep their frame.
		_material = renderer.material;
		_index = 0;
		UpdateOffset();
	}

	void UpdateOffset()
	{
		if (Frames == null || Frames.Length == 0)
			return;
	
		_lastChange = Time.time;
	
		_material.mainTextureOffset = Frames[_index].Offset;
		_material.mainTextureScale = Frames[_index].Tilling;
	}

	void Update ()
	{
		if (Frames == null || Frames.Length == 0)
			return;
		// Advances only after more than TimePerFrame has passed since the last change. _lastChange
		// is reset inside UpdateOffset.
		if (Time.time - _lastChange > TimePerFrame)
		{
			_index++;
			if (_index == Frames.Length)
				_index = 0;
			UpdateOffset();
		}
	}

	[System.Serializable]
	public class FrameInfo
	{
		public Vector2 Tilling;
		public Vector2 Offset;
	}
}
