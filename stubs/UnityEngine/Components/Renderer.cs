// Stand-in for UnityEngine's Renderer, MeshRenderer and ParticleSystemRenderer (Unity is not available
// here): nothing is drawn; a renderer keeps its material. As in Unity, reading `material` gives the
// renderer its own copy the first time (so queue and property changes stay on this renderer), while
// `sharedMaterial` is the material as it was given. Every renderer here stands for art, so one without
// a material gets a blank one.
namespace UnityEngine
{
	public class Renderer : Component
	{
		bool m_enabled = true;
		Material m_material;

		public bool enabled
		{
			get { return m_enabled; }
			set { m_enabled = value; }
		}

		public Material sharedMaterial
		{
			get
			{
				if (m_material == null) m_material = new Material { name = name };
				return m_material;
			}
			set { m_material = value; }
		}

		public Material material
		{
			get
			{
				var shared = sharedMaterial;
				if (!ReferenceEquals(shared.m_instanceOf, this))
				{
					var copy = new Material(shared);
					copy.name = shared.name + " (Instance)";
					copy.m_instanceOf = this;
					m_material = copy;
				}
				return m_material;
			}
			set { m_material = value; }
		}
	}

	public sealed class MeshRenderer : Renderer
	{
	}

	public sealed class ParticleSystemRenderer : Renderer
	{
	}
}
