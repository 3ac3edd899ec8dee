/*
 * Tints a sprite mesh with a two-color gradient along X or Y, multiplied by the sprite's own
 * color. Start caches the sprite and the shared mesh and applies the gradient once. In the editor,
 * outside play mode, Update reapplies it every frame so inspector edits show at once. The two
 * subclasses only add the required sprite component.
 */
using UnityEngine;

[ExecuteInEditMode]
[DisallowMultipleComponent]
public abstract class BaseGradient : MonoBehaviour {
	
	public OrientationEnum Orientation;
	public Color StartColor = new Color(1,1,1,1);
	public Color EndColor = new Color(1,1,1,1);
	
	tk2dBaseSprite _sprite;
	Mesh _mesh;
	
	void Start () {
		_sprite = GetComponent<tk2dBaseSprite>();
		_mesh = GetComponent<MeshFilter>().sharedMesh;
		UpdateGradient();
	}
	
	void Update () {
		if(!Application.isPlaying)
		{
			UpdateGradient();
		}
	}
	
	void UpdateGradient()
	{
		if (_mesh == null) return;
		
		var v = _mesh.vertices;
		var colors = new Color[v.Length];
		
		for(var i = 0; i < v.Length; i++)
		{
			// The raw local vertex coordinate is the blend factor, and Color.Lerp clamps it, so a
			// vertex at x = -0.5 gets StartColor and one at 1.5 gets EndColor.
			var lerpFactor = 0f;
			
			switch (Orientation)
			{
			case OrientationEnum.X:
				lerpFactor = v[i].x;
				break;
			case OrientationEnum.Y:
				lerpFactor = v[i].y;
				break;
			}
			
			var color = Color.Lerp(StartColor, EndColor, lerpFactor);
			color.r *= _sprite.color.r;
			color.g *= _sprite.color.g;
			color.b *= _sprite.color.b;
			color.a *= _sprite.color.a;
			
			colors[i] = color;
		}
		
		// The mesh colors are written only when some vertex color differs, which avoids assigning
		// them when nothing changed.
		for(int i = 0; i < colors.Length; i++)
		{
			if(_mesh.colors[i] != colors[i])
			{
				_mesh.colors = colors;
				break;
			}
		}
	}
	
	public enum OrientationEnum
	{
		X,
		Y
	}
}

[RequireComponent(typeof(tk2dClippedSprite))]
public class ClippedSpriteGradient : BaseGradient {}
	
[RequireComponent(typeof(tk2dSprite))]
public class SpriteGradient : BaseGradient {}
