// Stand-in for UnityEngine's Texture, Texture2D and RenderTexture (Unity is not available here): no
// pixels are kept or drawn; a texture is a name and a size. A blank texture (missing art) is 8x8, the
// size of Unity's "missing image" texture.
namespace UnityEngine
{
	public class Texture : Object
	{
		internal const int BlankSize = 8;

		internal int m_width = BlankSize;
		internal int m_height = BlankSize;

		/// <summary>A blank texture (missing art).</summary>
		protected internal Texture() { }

		public int width { get { return m_width; } }
		public int height { get { return m_height; } }
	}

	public sealed class Texture2D : Texture
	{
		internal Texture2D() { }

		public Texture2D(int width, int height)
		{
			m_width = width;
			m_height = height;
		}
	}

	public class RenderTexture : Texture
	{
		/// <summary>Depth buffer, format and colour space only matter to a GPU and are not kept.</summary>
		public RenderTexture(int width, int height, int depth, RenderTextureFormat format, RenderTextureReadWrite readWrite)
		{
			m_width = width;
			m_height = height;
		}

		/// <summary>Tells the engine the old contents will be drawn over; nothing to do without a GPU.</summary>
		public void MarkRestoreExpected() { }
	}
}
