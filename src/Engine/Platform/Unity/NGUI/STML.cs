/*
 * Lays out a simple line-based markup as a vertical stack of NGUI labels and textures. InitProcess
 * runs as a coroutine in two passes. The first pass downloads each image the text refers to, one
 * at a time, into a dictionary keyed by URL. The second pass creates the widgets in line order and
 * adds each widget's height to a running offset. Lines starting with an image, link or
 * centred-text prefix get special handling; any other line becomes a plain label.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using Game;

namespace Engine.Platform.Unity.NGUI {
	public class STML : MonoBehaviour {
		[ SerializeField ]
		UILabel _labelSrc = null;
		[ SerializeField ]
		UITexture _textureSrc = null;

		[ SerializeField ]
		float _width;

		void Awake() {
		}

		public void Init(string txt){
			this.StartCoroutine(this.InitProcess(txt));
		}
		IEnumerator InitProcess(string txt){
			float height = 0.0f;
			this._labelSrc.gameObject.SetActive(false);
			this._textureSrc.gameObject.SetActive(false);

			Dictionary<string, Texture2D> texDict = new Dictionary<string, Texture2D>();
			// Splits on the newline character only, so a blank line still yields an empty label.
			var src = new List<string>(txt.Split("\n"[0]));
			for (int i = 0 ; i < src.Count ; i++) {
				if (src[i].StartsWith("¥i") || src[i].StartsWith("_i")) {
					string url = src[i].Split(" "[0])[1];

					// The asset version is added as a query parameter to every download URL, but
					// the plain URL stays the dictionary key.
					string key = "?version=" + Constants.assetVersion;
					WWW www = new WWW(url + key);

					while (!www.isDone) { yield return null; }

					// The dictionary is keyed by URL, so the same image URL on two lines shares
					// one entry.
					texDict[url] = www.texture;
					www.Dispose();
				}
				else if (src[i].StartsWith("¥l") || src[i].StartsWith("_l")) {
					string url = src[i].Split(" "[0])[2];

					if (url.StartsWith("http://") || url.StartsWith("https://")) {
						string key = "?version=" + Constants.assetVersion;
						WWW www = new WWW(url + key);

						while(!www.isDone) { yield return null; }

						texDict[url] = www.texture;
						www.Dispose();
					}
				}
			}

			// Second pass: every image line uses the texture stored in the first pass. Each widget
			// is placed at the current height, which then grows by that widget's height.
			for (int i = 0 ; i < src.Count ; i++) {
				if (src[i].StartsWith("¥i") || src[i].StartsWith("_i")) {
					string url = src[i].Split(" "[0])[1];
					var tex = AddTexture(texDict[url], height);
					height += tex.height;
				}
				else if (src[i].StartsWith("¥l") || src[i].StartsWith("_l")) {
					// Token 1 is the URL opened on tap, and token 2 is what is shown for it.
					string url = src[i].Split(" "[0])[1];
					string item = src[i].Split(" "[0])[2];

					if (item.StartsWith("http://") || item.StartsWith("https://")) {
						var tex = AddTexture(texDict[item], height);
						height += tex.height;
						tex.GetComponent<InteractionView>().tappedAction += LinkTapEvent(url);
					}
					else {
						var label = AddLabel(item, height);
						label.alignment = NGUIText.Alignment.Center;
						label.color = Color.cyan;
						height += label.height;
						label.GetComponent<InteractionView>().tappedAction += LinkTapEvent(url);
					}
				}
				else if (src[i].StartsWith("¥c") || src[i].StartsWith("_c")) {
					var label = AddLabel(src[i].Split(" "[0])[1], height);
					label.alignment = NGUIText.Alignment.Center;
					height += label.height;
				}
				else {
					var label = AddLabel(src[i], height);
					height += label.height;
				}
			}
		}
		Action<UnityEngine.Object> LinkTapEvent(string url) { return (obj) => { Application.OpenURL(url); }; }
		UITexture AddTexture(Texture2D texture, float height) {
			var instance = GameObject.Instantiate(this._textureSrc) as UITexture;

			instance.gameObject.transform.ResetTo(this.gameObject);
			instance.transform.localPosition = Vector3.down * height;

			instance.mainTexture = texture;
			instance.MakePixelPerfect();
			// With its centre at -height/2 and size height, the box spans local y from 0 down to
			// -height, covering the stacked area.
			instance.GetComponent<BoxCollider>().center = new Vector3(0, -instance.height / 2, 0);
			instance.GetComponent<BoxCollider>().size = new Vector3(instance.width, instance.height, 0);
			instance.gameObject.SetActive(true);
			return (instance);
		}
		UILabel AddLabel(string text, float height) {
			var instance = GameObject.Instantiate(this._labelSrc) as UILabel;

			instance.gameObject.transform.ResetTo(this.gameObject);
			instance.transform.localPosition = Vector3.down * height;
			// Labels are shifted left by half of _width, so text starts at the left edge of the
			// configured column.
			instance.transform.localPosition += Vector3.left * this._width / 2.0f;

			instance.text = text;
			instance.gameObject.SetActive(true);
			return (instance);
		}
	}
}
