/*
 * Animation contract whose Play signature matches IAnimation but under a separate name.
 */
using UnityEngine;
using System;

namespace Engine.Common{
	/// <summary>
	/// アニメーションインタフェース
	/// </summary>
	public interface WebViewAnimation {
		void Play (GameObject obj, float time, Action callback);
	}
}
