// Stands in for UnityEngine.Renderer, MeshRenderer and SkinnedMeshRenderer: keep their materials and enabled
// flag; nothing is drawn. bounds is the world box around the mesh of the object's MeshFilter (a point at the
// object's position without one). Reading material or materials gives this renderer its own copies, as in the engine.
namespace UnityEngine
{
	public class Renderer : Component
	{
		public bool enabled = true;
		private Material[] _materials = new Material[0];

		public Material sharedMaterial
		{
			get { return _materials.Length > 0 ? _materials[0] : null; }
			set
			{
				if (_materials.Length == 0) _materials = new Material[1];
				else _materials = (Material[])_materials.Clone();
				_materials[0] = value;
			}
		}

		// A copy of the array, as in the engine: assign it back to change it.
		public Material[] sharedMaterials
		{
			get { return (Material[])_materials.Clone(); }
			set { _materials = value != null ? (Material[])value.Clone() : new Material[0]; }
		}

		public Material material
		{
			get
			{
				if (_materials.Length == 0) _materials = new Material[1];
				return Own(0);
			}
			set { sharedMaterial = value; }
		}

		public Material[] materials
		{
			get
			{
				for (int i = 0; i < _materials.Length; i++) Own(i);
				return (Material[])_materials.Clone();
			}
			set { sharedMaterials = value; }
		}

		private Material Own(int i)
		{
			Material m = _materials[i];
			if (m == null || !ReferenceEquals(m.m_Owner, this))
			{
				_materials = (Material[])_materials.Clone();
				m = m != null ? new Material(m) : new Material((Shader)null);
				m.name = (_materials[i] != null ? _materials[i].name : "Default-Material") + " (Instance)";
				m.m_Owner = this;
				_materials[i] = m;
			}
			return m;
		}

		public Bounds bounds
		{
			get
			{
				MeshFilter filter = GetComponent<MeshFilter>();
				Mesh mesh = filter != null ? filter.sharedMesh : null;
				if (mesh == null)
					return new Bounds(transform.position, Vector3.zero);
				Bounds local = mesh.bounds;
				Matrix4x4 m = transform.localToWorldMatrix;
				Bounds world = new Bounds(m.MultiplyPoint3x4(local.center), Vector3.zero);
				Vector3 e = local.extents;
				for (int i = 0; i < 8; i++)
					world.Encapsulate(m.MultiplyPoint3x4(local.center + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z)));
				return world;
			}
		}
	}

	public class MeshRenderer : Renderer { }

	public class SkinnedMeshRenderer : Renderer { }
}
