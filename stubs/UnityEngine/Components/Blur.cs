// Stand-in for the Standard Assets image effect UnityStandardAssets.ImageEffects.Blur (not available
// here): a camera component whose settings the game tweens; with no GPU it blurs nothing.
namespace UnityStandardAssets.ImageEffects
{
	public class Blur : UnityEngine.MonoBehaviour
	{
		/// <summary>Number of blur passes.</summary>
		public int iterations = 3;

		/// <summary>How far apart the samples of each pass are (0 = no blur).</summary>
		public float blurSpread = 0.6f;

		public UnityEngine.Shader blurShader;
	}
}
