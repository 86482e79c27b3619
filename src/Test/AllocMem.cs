/*
 * Editor memory check behaviour that also runs in edit mode. It holds allocation and collection
 * counters and turns off GUI layout on Start.
 */
using UnityEngine;

namespace Test
{
	// Test用
	// Editor上でのメモリ確認用
    // 本番では不要
	[ExecuteInEditMode]
	public class AllocMem : Engine.Platform.Unity.SingletonBehaviour<AllocMem> {
		public bool showInEditor = false;
			
		float lastCollect    = 0;
		float lastCollectNum = 0;
		float delta          = 0;
		float lastDeltaTime  = 0.0f;
		int	  allocRate      = 0;
		int	  lastAllocMemory= 0;
        int 	allocMem;
        int		collectAlloc;
        int		peakAlloc;
		
		public bool show = true;

		float lastAllocSet = -9999;

		public void Start () {
			// Skips Unity's layout pass for this behaviour's OnGUI.
			useGUILayout = false;
		}
	}
}
