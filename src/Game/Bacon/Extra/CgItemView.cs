/*
 * A tappable album thumbnail that loads its CG image on demand and releases that asset when
 * destroyed. SetCg hides the lock, requests the "_256" variant through AssetPoolHelper, and adds
 * the caller's tap handler. OnTextureLoad sizes the texture and queues an unload keyed by the
 * loaded texture's name, which OnDestroy runs.
 */
using System;
using Engine.Common;
using Engine.Platform.Unity.Asset;
using UnityEngine;

namespace Game.Bacon.Extra
{
	public class CgItemView : Engine.Platform.Unity.NGUI.InteractionView
	{
		/// <summary>
		/// ロック画像です。
		/// </summary>
		[SerializeField]private UISprite _lock;

		/// <summary>
		/// テクスチャです。
		/// </summary>
		[SerializeField]private UITexture _tex;

		/// <summary>
		/// 解放時イベント
		/// </summary>
		private event Action onDestroyAction;

		/// <summary>
		/// 読み込んだテクスチャを設定します。
		/// </summary>
		/// <param name="tex">テクスチャです。</param>
		public void SetCg(string tex_name, Action<UnityEngine.Object> tapped_action)
		{
			this._lock.enabled = false;

			// 渡されてきたテクスチャ名を使用して読み込みを行う
			AssetPoolHelper.SetImage(this._tex, tex_name + "_256",
				new Action<UITexture>(this.OnTextureLoad));
			this.tappedAction += tapped_action;
		}

		/// <summary>
		/// テクスチャの読み込みが終わった際の処理を行います。
		/// </summary>
		/// <param name="tex">テクスチャです。</param>
		private void OnTextureLoad(UITexture tex)
		{
			tex.width = 270;
			tex.height = 152;
			tex.GetComponent<TweenColor>().enabled = true;
			// Registering the unload here rather than in SetCg means only a texture that finished
			// loading is released.
			this.onDestroyAction += this.OnDestroyAction(tex.mainTexture.name);
		}

		/// <summary>
		/// 離されるべきアセットを解放するイベントのインスタンスを取得します。
		/// </summary>
		/// <returns>生成されたデリゲート。</returns>
		/// <param name="asset_name">アセット名。</param>
		private Action OnDestroyAction(string asset_name)
		{
			return () =>
			{
				Singleton<GameInstance>.instance.assetPool.Unload(asset_name);
			};
		}

		/// <summary>
		/// 破棄されたことを感知する処理を行います。
		/// </summary>
		protected override void OnDestroy()
		{
			// The null check covers thumbnails that stayed locked or whose load never completed.
			if(null != this.onDestroyAction)
			{
				this.onDestroyAction();
			}
		}
	}
}
