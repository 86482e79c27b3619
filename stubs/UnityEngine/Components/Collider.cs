// Stand-in for UnityEngine's Collider and BoxCollider (Unity is not available here): there is no
// physics; a collider keeps its switches and its box so the game (and NGUI's touch stand-in) can read
// them back.
namespace UnityEngine
{
	public class Collider : Component
	{
		bool m_enabled = true;
		bool m_isTrigger;

		public bool enabled
		{
			get { return m_enabled; }
			set { m_enabled = value; }
		}

		public bool isTrigger
		{
			get { return m_isTrigger; }
			set { m_isTrigger = value; }
		}
	}

	public sealed class BoxCollider : Collider
	{
		Vector3 m_center = Vector3.zero;
		Vector3 m_size = Vector3.one;

		/// <summary>Centre of the box in the object's local space.</summary>
		public Vector3 center
		{
			get { return m_center; }
			set { m_center = value; }
		}

		/// <summary>Size of the box in the object's local space.</summary>
		public Vector3 size
		{
			get { return m_size; }
			set { m_size = value; }
		}
	}
}
