/*
 * A horizontally scrolling strip of character icons with one selected at a time. Init clones the
 * template for each icon, spaces the clones 140 apart, loads each icon from the asset pool and
 * destroys the template. It then registers UpdateView and the caller's handler on onSelectEvent
 * and selects the first key. Taps, Next and Prev all go through Select, which skips the current
 * key, records the key's index and raises onSelectEvent. Icons follow the user data manager's
 * gitai flag for their tint, and the loaded icons are unloaded on destroy.
 */
using System;
using System.Collections.Generic;
using Engine.Common;
using Game.Manager;
using Engine.Platform.Unity;
using UnityEngine;

namespace Game.Bacon.Extra
{
	public class ProfileCharacterSelectView : MonoBehaviour
	{
		/// <summary>
		/// 作成元です。
		/// </summary>
		[SerializeField]private Engine.Platform.Unity.NGUI.InteractionView _src;

		/// <summary>
		/// アイテム辞書です。
		/// </summary>
		private Dictionary<string, Engine.Platform.Unity.NGUI.InteractionView> _itemDict;

		/// <summary>
		/// 表示中のINDEXです。
		/// </summary>
		private int _index;

		/// <summary>
		/// 選択イベント
		/// </summary>
		public event Action<string> onSelectEvent;

		/// <summary>
		/// 選択中のイベントキーです。
		/// </summary>
		private List<string> _eventKeys;
		/// <summary>
		/// Select compares against this key so that reselecting the shown key raises nothing.
		/// </summary>
		private string _currentKey =  string.Empty;

		private event Action onDestroyEvent;

		private void Start()
		{
			// Subscribing in Start and unsubscribing in OnDestroy keeps the manager from calling
			// into a destroyed view.
			UserDataManager.instance.gitaiListener += this.OnGitai;
		}

		private void OnDestroy()
		{
			UserDataManager.instance.gitaiListener -= this.OnGitai;
			if(null != this.onDestroyEvent)
			{
				this.onDestroyEvent();
			}
		}

		private void OnGitai(bool gitai)
		{
			// Only items whose icon has loaded have a UITexture to recolour; icons still loading
			// read the flag in OnIconLoad instead.
			foreach(var item in this._itemDict.Values)
			{ 
				var tex = item.GetComponentInChildren<UITexture>();
				if(null != tex)
				{
					tex.color = gitai ? Color.blue : Color.gray;
				}
			}
		}

		/// <summary>
		/// 開始時の処理を行います。
		/// </summary>
		/// <param name="icon_asset_name_list">アイコン配列。</param>
		/// <param name="event_keys">選択時に発火するイベントキー。</param>
		public void Init(List<string> icon_asset_name_list, List<string> event_keys, Action<string> onselect)
		{
			this._index = 0;
			this._eventKeys = event_keys;
			this._itemDict = new Dictionary<string, Engine.Platform.Unity.NGUI.InteractionView>();

			// 辞書生成
			for(var i = 0; i < icon_asset_name_list.Count; i++)
			{
				var item = UnityEngine.Object.Instantiate<Engine.Platform.Unity.NGUI.InteractionView>(this._src);
				item.transform.ResetTo(gameObject);
				item.transform.localPosition += Vector3.right * 140f * i;
				Singleton<GameInstance>.instance.assetPool.Load(icon_asset_name_list[i], this.OnIconLoad(item));
				// タップイベント
				item.tappedAction += this.Instance_tappedAction(event_keys[i]);
				item.name = i.ToString();

				// 辞書に登録
				this._itemDict.Add(event_keys[i], item);
			}
			// Destroying the template leaves only the clones under this object.
			Destroy(_src.gameObject);

			// The closure captures the list passed in, so each icon requested here is unloaded
			// when this object is destroyed.
			this.onDestroyEvent += () =>
			{
				for(var i = 0; i < icon_asset_name_list.Count; i++)
				{
					Singleton<GameInstance>.instance.assetPool.Unload(icon_asset_name_list[i]);
				}
			};

			// 表示系の更新処理を登録する
			this.onSelectEvent += this.UpdateView;
			this.onSelectEvent += onselect;

			// 選択肢が存在する場合は選択中にする
			if(0 < event_keys.Count)
			{
				this.Select(event_keys[0]);
			}
			this.GetComponent<UIScrollView>().ResetPosition();
		}

		/// <summary>
		/// 指定キーを選択状態にします。
		/// </summary>
		/// <param name="key">イベントキー。</param>
		public void Select(string key)
		{
			// The key's position is found by a linear scan of _eventKeys.
			if(key != this._currentKey)
			{
				var i = 0;
				foreach(var k in this._eventKeys)
				{
					if(k == key)
					{
						this._index = i;
						break;
					}
					++i;
				}
				this._currentKey = key;
				this.onSelectEvent(key);
			}
		}

		/// <summary>
		/// 次の要素の選択状態にします。
		/// </summary>
		public void Next()
		{
			if(this._index < this._eventKeys.Count - 1)
			{
				this._index++;
				this.Select(_eventKeys[this._index]);
				// Scroll receives (index+1)/count. For example, moving to index 2 of four keys
				// passes 0.75.
				this.GetComponent<UIScrollView>().Scroll((float)(this._index + 1) / this._eventKeys.Count);
			}
		}

		/// <summary>
		/// 前の要素の選択状態にします。
		/// </summary>
		public void Prev()
		{
			if(0 < this._index)
			{
				this._index--;
				this.Select(_eventKeys[this._index]);
				// The same ratio is computed for the new index and negated. For example, moving
				// back to index 1 of four passes -0.5.
				this.GetComponent<UIScrollView>().Scroll(-(float)(this._index + 1) / this._eventKeys.Count);
			}
		}

		/// <summary>
		/// 表示を更新します。
		/// </summary>
		/// <param name="key">キー。</param>
		private void UpdateView(string key)
		{
			// All icons shrink to 0.8 and drop to half alpha, then the selected one is restored to
			// full size and opacity.
			foreach(var item in this._itemDict.Keys)
			{
				this._itemDict[item].transform.localScale = Vector3.one * 0.8f;
				this._itemDict[item].alpha = 0.5f;
			}
			this._itemDict[key].transform.localScale = Vector3.one;
			this._itemDict[key].alpha = 1f;
		}

		private Action<UnityEngine.Object> Instance_tappedAction(string key)
		{
			return (obj) =>
			{
				this.Select(key);
			};
		}

		private Action<IAsset> OnIconLoad(Engine.Platform.Unity.NGUI.InteractionView view)
		{
			return (asset) =>
			{
				// The view check covers items destroyed before their icon finished loading. Icons
				// loaded while gitai is on are tinted blue to match OnGitai.
				if(null != view && null != asset.asset)
				{
					var item = GameObject.Instantiate<GameObject>(asset.asset as GameObject);
					item.transform.ResetTo(view);
					if(UserDataManager.instance.gitai)
					{
						item.GetComponentInChildren<UITexture>().color = Color.blue;
					}
				}
			};
		}
	}
}
