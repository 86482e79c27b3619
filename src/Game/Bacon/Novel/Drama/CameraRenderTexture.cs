/*
 * Makes a camera draw into an off-screen texture that a child UITexture then displays. Init must
 * run before depth or Clear, because it creates every field they use.
 */
using Engine.Common;
using Engine.Platform.Unity;
using UnityEngine;
using Engine.Platform.Unity.NGUI;

namespace Game.Bacon.Novel.Drama
{
	[ExecuteInEditMode]
	public class CameraRenderTexture : MonoBehaviour
	{
		Camera _cam;
		RenderTexture _renderTexture;
		UITexture _uitex;
		
		/// <summary>
		/// The camera and the UITexture must be on this object and one of its children. Otherwise
		/// the later calls on _cam or _uitex fail.
		/// </summary>
		public void Init()
		{
			_cam = GetComponent<Camera>();
			_uitex = GetComponentInChildren<UITexture>();

			// The texture takes the UI resolution's width and height, a 24-bit depth buffer and
			// 32-bit ARGB colour. MarkRestoreExpected tells Unity the texture may be rendered into
			// without being cleared first.
			_renderTexture = new RenderTexture( SingletonBehaviour<UIResolution>.instance.width , SingletonBehaviour<UIResolution>.instance.height , 24 , RenderTextureFormat.ARGB32 , RenderTextureReadWrite.Default );
			_renderTexture.MarkRestoreExpected();

			_cam.targetTexture = _renderTexture;

			_uitex.mainTexture = _cam.targetTexture;
			_uitex.MakePixelPerfect();

			// The material is copied before _Cutoff is set, so the change does not reach other
			// widgets that share the original material.
			_uitex.material = new Material( _uitex.material );
			_uitex.material.SetFloat( "_Cutoff" , 1.0f );
		}

		public int depth
		{
			set
			{
				_uitex.depth = value;
			}
		}
		
		/// <summary>
		/// Wipes the render texture to fully transparent black and clears its depth to 0.
		/// </summary>
		public void Clear()
		{
			Graphics.SetRenderTarget( _renderTexture );
			GL.Clear( true , true , new Color( 0.0f , 0.0f , 0.0f , 0.0f ) , 0.0f );
		}
	}
}
