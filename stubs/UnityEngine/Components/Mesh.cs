// Stand-in for UnityEngine's Mesh and MeshFilter (Unity is not available here): nothing is drawn, so a
// mesh only keeps the vertex colours it is given. As in Unity, a filter's `mesh` is its own copy,
// made on first use; a filter without a mesh (missing art) gets a blank one.
namespace UnityEngine
{
	public sealed class Mesh : Object
	{
		Color[] m_colors = new Color[0];

		/// <summary>The filter whose `mesh` getter made this copy.</summary>
		internal MeshFilter m_instanceOf;

		public Mesh() { }

		/// <summary>Per-vertex colours (copied in and out, as Unity does).</summary>
		public Color[] colors
		{
			get { return (Color[])m_colors.Clone(); }
			set { m_colors = value == null ? new Color[0] : (Color[])value.Clone(); }
		}

		internal Mesh CopyFor(MeshFilter filter)
		{
			var copy = new Mesh();
			copy.name = name + " Instance";
			copy.m_colors = m_colors;   // replaced, never changed in place
			copy.m_instanceOf = filter;
			return copy;
		}
	}

	public sealed class MeshFilter : Component
	{
		Mesh m_mesh;

		public Mesh mesh
		{
			get
			{
				if (m_mesh == null) m_mesh = new Mesh { name = name, m_instanceOf = this };
				if (!ReferenceEquals(m_mesh.m_instanceOf, this)) m_mesh = m_mesh.CopyFor(this);
				return m_mesh;
			}
			set { m_mesh = value; }
		}
	}
}
