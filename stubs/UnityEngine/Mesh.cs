// Stands in for UnityEngine.Mesh and MeshFilter: a mesh keeps its vertex data; setting the vertices
// recalculates its bounds. MeshFilter.mesh gives the filter its own copy of the shared mesh, as in the engine.
namespace UnityEngine
{
	public class Mesh : Object
	{
		internal MeshFilter m_Owner;   // the filter whose own copy this is (MeshFilter.mesh)
		private Vector3[] _vertices = new Vector3[0];

		public Vector3[] vertices
		{
			get { return (Vector3[])_vertices.Clone(); }
			set
			{
				_vertices = value != null ? (Vector3[])value.Clone() : new Vector3[0];
				RecalculateBounds();
			}
		}

		public int vertexCount { get { return _vertices.Length; } }
		public Vector2[] uv { get; set; }
		public Color[] colors { get; set; }
		public Color32[] colors32 { get; set; }
		public int[] triangles { get; set; }
		public Bounds bounds { get; set; }

		public void RecalculateBounds()
		{
			if (_vertices.Length == 0) { bounds = new Bounds(); return; }
			Bounds b = new Bounds(_vertices[0], Vector3.zero);
			foreach (Vector3 v in _vertices) b.Encapsulate(v);
			bounds = b;
		}

		internal Mesh Copy()
		{
			Mesh m = new Mesh();
			m.name = name;
			m._vertices = _vertices;
			m.uv = uv; m.colors = colors; m.colors32 = colors32; m.triangles = triangles;
			m.bounds = bounds;
			return m;
		}
	}

	public class MeshFilter : Component
	{
		private Mesh _mesh;

		public Mesh sharedMesh { get { return _mesh; } set { _mesh = value; } }

		public Mesh mesh
		{
			get
			{
				if (_mesh != null && !ReferenceEquals(_mesh.m_Owner, this))
				{
					_mesh = _mesh.Copy();
					_mesh.name += " Instance";
					_mesh.m_Owner = this;
				}
				return _mesh;
			}
			set { sharedMesh = value; }
		}
	}
}
