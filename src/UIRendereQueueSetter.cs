/*
 * Every frame, writes newRenderQueue to the shared material of any attached particle renderer.
 */
using UnityEngine;
using Engine.Common;

public class UIRendereQueueSetter : MonoBehaviour {

	
	public int newRenderQueue;


	
	protected void Update() {
		var renderer = GetComponent<ParticleSystemRenderer>();
		if (renderer != null) {
			renderer.sharedMaterial.renderQueue = newRenderQueue;
		}
    }
}
