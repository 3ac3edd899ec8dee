// Stands in for UnityEngine.Material and UnityEngine.Shader: a material keeps its shader and the colours,
// floats, textures and texture offsets/scales set on it, by property name. A colour never set reads white.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		internal Renderer m_Owner;   // the renderer whose own copy this is (Renderer.material)
		private Dictionary<string, Color> _colors = new Dictionary<string, Color>();
		private Dictionary<string, float> _floats = new Dictionary<string, float>();
		private Dictionary<string, Texture> _textures = new Dictionary<string, Texture>();
		private Dictionary<string, Vector2> _offsets = new Dictionary<string, Vector2>();
		private Dictionary<string, Vector2> _scales = new Dictionary<string, Vector2>();

		private Material() { }

		public Material(Shader shader) { this.shader = shader; }

		public Material(Material source)
		{
			name = source.name;
			shader = source.shader;
			CopyPropertiesFromMaterial(source);
		}

		public Shader shader { get; set; }

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
		public Vector2 mainTextureScale { get { return GetTextureScale("_MainTex"); } set { SetTextureScale("_MainTex", value); } }

		public void SetColor(string propertyName, Color color) { _colors[propertyName] = color; }

		public Color GetColor(string propertyName)
		{
			Color c;
			return _colors.TryGetValue(propertyName, out c) ? c : Color.white;
		}

		public void SetFloat(string propertyName, float value) { _floats[propertyName] = value; }

		public float GetFloat(string propertyName)
		{
			float f;
			return _floats.TryGetValue(propertyName, out f) ? f : 0f;
		}

		public void SetTexture(string propertyName, Texture texture) { _textures[propertyName] = texture; }

		public Texture GetTexture(string propertyName)
		{
			Texture t;
			return _textures.TryGetValue(propertyName, out t) ? t : null;
		}

		public void SetTextureOffset(string propertyName, Vector2 offset) { _offsets[propertyName] = offset; }

		public Vector2 GetTextureOffset(string propertyName)
		{
			Vector2 v;
			return _offsets.TryGetValue(propertyName, out v) ? v : Vector2.zero;
		}

		public void SetTextureScale(string propertyName, Vector2 scale) { _scales[propertyName] = scale; }

		public Vector2 GetTextureScale(string propertyName)
		{
			Vector2 v;
			return _scales.TryGetValue(propertyName, out v) ? v : Vector2.one;
		}

		public void CopyPropertiesFromMaterial(Material mat)
		{
			_colors = new Dictionary<string, Color>(mat._colors);
			_floats = new Dictionary<string, float>(mat._floats);
			_textures = new Dictionary<string, Texture>(mat._textures);
			_offsets = new Dictionary<string, Vector2>(mat._offsets);
			_scales = new Dictionary<string, Vector2>(mat._scales);
		}

		// Colours and floats that both materials have, interpolated.
		public void Lerp(Material start, Material end, float t)
		{
			foreach (KeyValuePair<string, Color> c in start._colors)
				if (end._colors.ContainsKey(c.Key))
					SetColor(c.Key, Color.Lerp(c.Value, end._colors[c.Key], t));
			foreach (KeyValuePair<string, float> f in start._floats)
				if (end._floats.ContainsKey(f.Key))
					SetFloat(f.Key, Mathf.Lerp(f.Value, end._floats[f.Key], t));
		}
	}

	public class Shader : Object
	{
		private static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();

		// Every name is found: the same Shader object for the same name.
		public static Shader Find(string name)
		{
			Shader s;
			// Unity's Shader.Find returns null for a name with no shader behind it, but here an
			// unknown name makes a new Shader with that name and caches it, so a misspelt name
			// still gives a usable shader.
			if (!s_Shaders.TryGetValue(name, out s))
			{
				s = new Shader();
				s.name = name;
				s_Shaders[name] = s;
			}
			return s;
		}
	}
}
