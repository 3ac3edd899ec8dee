// Stands in for 2D Toolkit's text mesh (tk2dTextMesh) and font asset (tk2dFontData). Nothing is drawn: the text mesh
// keeps its text, colours, scale, font and settings; Commit does nothing more.
using UnityEngine;

public class tk2dFontData : MonoBehaviour
{
}

[RequireComponent(typeof(MeshRenderer))]
public class tk2dTextMesh : MonoBehaviour
{
	// Estimated glyph size in text units (no font data): a character is half a line wide.
	const float kLineHeight = 1f;
	const float kCharWidth = 0.5f;

	[SerializeField] string _text = "";
	[SerializeField] Color _color = Color.white;
	[SerializeField] Color _color2 = Color.white;
	[SerializeField] bool _useGradient = false;
	[SerializeField] Vector3 _scale = Vector3.one;
	[SerializeField] tk2dFontData _font;
	[SerializeField] TextAnchor _anchor = TextAnchor.LowerLeft;
	[SerializeField] int _maxChars = 16;

	public bool AddWaving;
	public float WavingScale = 1f;

	public string text { get { return _text; } set { _text = value; } }
	public Color color { get { return _color; } set { _color = value; } }
	public Color color2 { get { return _color2; } set { _color2 = value; } }
	public bool useGradient { get { return _useGradient; } set { _useGradient = value; } }
	public Vector3 scale { get { return _scale; } set { _scale = value; } }
	public tk2dFontData font { get { return _font; } set { _font = value; } }
	public TextAnchor anchor { get { return _anchor; } set { _anchor = value; } }
	public int maxChars { get { return _maxChars; } set { _maxChars = value; } }

	public void Commit()
	{
	}

	// Local bounds of the string as this mesh would lay it out, from its longest line and its line count.
	public Bounds GetEstimatedMeshBoundsForString(string str)
	{
		string[] lines = (str ?? "").Split('\n');
		int longest = 0;
		foreach (string line in lines)
			longest = Mathf.Max(longest, line.Length);
		Vector3 size = new Vector3(longest * kCharWidth * _scale.x, lines.Length * kLineHeight * _scale.y, 0f);
		return new Bounds(Vector3.zero, size);
	}
}
