/*
 * Registers this GameObject's Camera with CameraSet on Awake and removes it when destroyed.
 */
using UnityEngine;

namespace Engine.Platform.Unity
{
	/// <summary>
	/// RequireComponent ensures that GetComponent in Awake finds a Camera.
	/// </summary>
	[RequireComponent(typeof(Camera))]
	public class CameraInstance : MonoBehaviour
	{
		private void Awake()
		{
			this.cam = base.GetComponent<Camera>();
			CameraSet.Attach(this.cam);
		}

		private void OnDestroy()
		{
			CameraSet.Detouch(this.cam);
		}

		private Camera cam;
	}
}
