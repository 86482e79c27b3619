/*
 * Drives a stripe-fill shader on a UITexture. Awake gives the widget its own copy of the material,
 * using the Custom/StripeFill shader and the texture's height/width aspect. Update then pushes the
 * inspector values to that material every frame.
 */
using UnityEngine;

public class StripeFill : MonoBehaviour {

	UITexture	tex;

	[Range(0.0f, 0.1f)] public float	width;
		[Range(0.0f, 1f)] public float fill;
	public Color color;
	[Range(0.0f, 1f)] public float brend;

	void Awake() {
		tex = GetComponent<UITexture>();
		tex.material = Object.Instantiate( tex.material );
		tex.material.shader = Shader.Find("Custom/StripeFill");
		tex.material.SetTexture("_MainTex", tex.mainTexture );
		tex.material.SetFloat("_Aspect", (float)tex.height / (float)tex.width );
	}

	void Update() {
		tex.material.SetFloat("_Fill", fill );
		tex.material.SetFloat("_StripeWidth", width );
		tex.material.SetColor("_Color", color );
		tex.material.SetFloat("_Brend", brend );
		// Removing and re-adding the widget makes its panel rebuild the draw call, so the new
		// material values are shown.
		if ( null != tex.drawCall && null != tex.panel ) {
			tex.panel.RemoveWidget(tex);
			tex.panel.AddWidget(tex);
		}
	}

}
