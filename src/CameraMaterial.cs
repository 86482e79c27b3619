/*
 * Copies each rendered camera frame to its target, through material when one is assigned.
 */
using UnityEngine;

public class CameraMaterial : MonoBehaviour {
	public Material material;

	void OnRenderImage(RenderTexture source, RenderTexture destination){
		if(null != material){
			Graphics.Blit(source, destination, material);
		}else{
			Graphics.Blit(source, destination);
		}
	}
}
