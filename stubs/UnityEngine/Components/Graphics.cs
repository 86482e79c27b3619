// Stand-in for UnityEngine's Graphics and GL (Unity is not available here): there is no GPU, so
// copying images between render targets and clearing them change nothing visible.
namespace UnityEngine
{
	public static class Graphics
	{
		public static void Blit(Texture source, RenderTexture dest) { }

		public static void Blit(Texture source, RenderTexture dest, Material mat, int pass = -1) { }

		public static void SetRenderTarget(RenderTexture rt) { }
	}

	public static class GL
	{
		public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor, float depth = 1f) { }
	}
}
