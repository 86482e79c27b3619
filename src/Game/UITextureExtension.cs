/*
 * Downloads images from URLs into UITexture objects, letting only the most recent request for a
 * texture set its image. AsyncRawLoad records the URL in _latest and starts Load on a runner that
 * persists across scenes. Load waits for the download, drops stale or failed results, then assigns
 * the image and calls the callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Engine.Platform.Unity;
using UnityEngine;

namespace Game
{
	/// <summary>
	///  UITexture の拡張メソッドです。
	/// </summary>
	public static class UITextureExtension
	{
		/// <summary>
		///  テクスチャごとに最後に頼まれた URL。古い読み込みが後から終わっても上書きしないために使います。
		/// </summary>
		private static Dictionary<UITexture, string> _latest = new Dictionary<UITexture, string>();

		/// <summary>
		///  url の画像をダウンロードして texture に貼り、貼れたら onLoaded を呼びます。
		///  読み込みはテクスチャが非アクティブでも進みます。失敗したときは警告を出し、今の画像を残します。
		/// </summary>
		public static void AsyncRawLoad(this UITexture texture, string url, Action<UITexture> onLoaded = null)
		{
			if (null == texture || string.IsNullOrEmpty(url))
			{
				return;
			}
			_latest[texture] = url;
			// The coroutine runs on the runner, not on the texture's object, so deactivating that
			// object does not stop the download.
			RawLoadRunner.instance.StartCoroutine(Load(texture, url, onLoaded));
		}

		private static IEnumerator Load(UITexture texture, string url, Action<UITexture> onLoaded)
		{
			WWW www = new WWW(url);
			yield return www;

			string latest;
			// Worked case: URL A is requested, then URL B for the same texture. When A finishes,
			// latest is B, so A's result is dropped and B's entry stays for B's own load.
			bool current = _latest.TryGetValue(texture, out latest) && latest == url;
			if (current)
			{
				_latest.Remove(texture);
			}

			// 読み込み中に破棄されたか、別の URL が後から頼まれたときは貼りません。
			if (null == texture || !current)
			{
				www.Dispose();
				yield break;
			}
			if (!string.IsNullOrEmpty(www.error))
			{
				Debug.LogWarning("AsyncRawLoad failed: " + url + " : " + www.error);
				www.Dispose();
				yield break;
			}

			texture.mainTexture = www.texture;
			www.Dispose();
			if (null != onLoaded)
			{
				onLoaded(texture);
			}
		}

		/// <summary>
		///  読み込みのコルーチンを動かすだけのコンポーネントです。シーンをまたいで残ります。
		/// </summary>
		private class RawLoadRunner : SingletonBehaviour<RawLoadRunner>
		{
			protected override void OnAwake()
			{
				DontDestroyOnLoad(gameObject);
			}
		}
	}
}
