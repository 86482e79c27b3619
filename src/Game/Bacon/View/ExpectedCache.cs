/*
 * Keeps GameObjects alive across scene changes, keyed by string, until a destination scene marks
 * them for removal. Add parents each object under the singleton and returns an item whose remove
 * and show trigger lists are filled by chaining AddRemoveTrigger and AddShowTrigger. At the start
 * of each scene process, OnLoadHandler checks the destination path against every item. A remove
 * match destroys the object and drops its entry, a show match activates it, and any other path
 * deactivates it. Cached, Fetch and Add create the dictionary themselves if they are called before
 * OnAwake.
 */
using Engine.Platform.Unity;
using SceneSuite;
using System.Collections.Generic;
using UnityEngine;

namespace Game.Bacon.View
{
	// 指定シーン遷移後も所持し続けたいオブジェクトが、シーン遷移で削除されるまでの一時保管場
	public class ExpectedCache: SingletonBehaviour<ExpectedCache>
	{
		private Dictionary<string, ExpectedCacheItem> _itemDict;

		protected override void OnAwake()
		{
			_itemDict = new Dictionary<string, ExpectedCacheItem>();
			// The handler is registered for every scene process started while the cache exists,
			// and OnDestroy unregisters it.
			SceneMediator.GetInstance().onProcessStart.Add(OnLoadHandler);
		}

		private void OnDestroy()
		{
			SceneMediator.GetInstance().onProcessStart.Remove(OnLoadHandler);
		}

		private void OnLoadHandler()
		{
			var removeKeyList = new List<string>();
			var destinedPath = SceneMediator.GetInstance().destinedSceneId.path;
			foreach (var key in _itemDict.Keys)
			{
				// Remove triggers are checked before show triggers, so a path matching both
				// destroys the object. Keys are collected and removed after the loop because the
				// dictionary cannot change while its keys are being enumerated.
				if(_itemDict[key].removeContains(destinedPath))
				{
					// 削除されるシーン
					removeKeyList.Add(key);
					Destroy(_itemDict[key].obj);
				}else if(_itemDict[key].showContains(destinedPath))
				{
					// 表示されるシーン
					_itemDict[key].obj.SetActive(true);
				}else
				{
					// 非表示にされるシーン
					_itemDict[key].obj.SetActive(false);
				}
			}
			foreach (var key in removeKeyList)
			{
				_itemDict.Remove(key);
			}
		}

		/// <summary>
		/// 保管されているかどうか。
		/// </summary>
		public bool Cached(string key)
		{
			if(null == _itemDict){ _itemDict = new Dictionary<string, ExpectedCacheItem>(); }
			if(_itemDict.ContainsKey(key))
			{
				return true;
			}
			return false;

		}

		/// <summary>
		/// 保管されているオブジェクトを取得する。
		/// </summary>
		public GameObject Fetch(string key)
		{
			if(null == _itemDict){ _itemDict = new Dictionary<string, ExpectedCacheItem>(); }
			if(!_itemDict.ContainsKey(key)){ return null; }
			return _itemDict[key].obj;
		}

		public new ExpectedCacheItem Add(string key, GameObject obj)
		{
			if(null == _itemDict){ _itemDict = new Dictionary<string, ExpectedCacheItem>(); }

			if(_itemDict.ContainsKey(key))
			{
				// Adding an existing key destroys the previously stored object first, so the
				// replaced object does not linger under the cache.
				Destroy(_itemDict[key].obj);
				_itemDict.Remove(key);
			}
			var item = new ExpectedCacheItem();
			item.obj = obj; 
			obj.transform.SetParent(transform);
			_itemDict.Add(key, item);
			return item;
		}
	}

	public class ExpectedCacheItem
	{
		public GameObject obj;
		public List<string> removeTriggerScenePath;
		public List<string> showTriggerScenePath;
		public ExpectedCacheItem()
		{
			removeTriggerScenePath = new List<string>();
			showTriggerScenePath = new List<string>();

		}

		public bool removeContains(string path)
		{
			for(int i=0; i<removeTriggerScenePath.Count; i++)
			{
				// Matching is by substring, so a trigger "/Game/Extra" also matches a destination
				// "/Game/Extra/Album".
				if(path.Contains(removeTriggerScenePath[i])){ return true; }
			}
			return false;
		}

		public bool showContains(string path)
		{
			for(int i=0; i<showTriggerScenePath.Count; i++)
			{
				if(path.Contains(showTriggerScenePath[i])){ return true; }
			}
			return false;
		}

		public ExpectedCacheItem AddRemoveTrigger(params string[] path)
		{
			for(int i=0; i<path.Length; i++)
			{
				removeTriggerScenePath.Add(path[i]);
			}

			return this;
		}
	

		public ExpectedCacheItem AddShowTrigger(params string[] path)
		{
			for(int i=0; i<path.Length; i++)
			{
				showTriggerScenePath.Add(path[i]);
			}


			return this;
		}
	}
}
