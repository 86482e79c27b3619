/*
 * View that shows one character as either a stand or a portrait image and caches each instantiated
 * ChapterPortraitView by character id. UpdateView restarts the LoadView coroutine on GameMain.
 * LoadView builds the master model if needed, and returns early when the requested id is already
 * visible. Otherwise it fades and slides out every cached view, then either brings the cached one
 * back or loads, instantiates, tints and caches a new one. The slide direction depends on the
 * pivot passed in.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Engine.Common;
using Engine.Platform.Unity;
using Game.Model;
using Engine.Platform.Unity.Asset;
using Map = Game.Bacon.Map;
using Engine.Platform.Unity.NGUI;
using DG.Tweening;

namespace Game.Bacon.View
{
	/// <summary>
	/// 配置できるキャラクターの表示を行うビュー
	/// </summary>
	public class CharacterView: InteractionView
	{
		public enum FormType
		{
			Stand	= 0,		// 立ち絵
			Portrait= 1,		// しかく
		}
		private Coroutine	_loadCoroutine;
		
		private string _id = "1";
		private string _fileName;
		private GameObject _character;
		private Vector2 _offset = Vector2.zero;
		private Vector2 _scale = Vector2.one;	// スケールがつかえないので、オブジェクトにかける
		/// <summary>
		/// GetActiveID treats the first non-hidden entry here as the character on screen.
		/// </summary>
		Dictionary<string, Map.ChapterPortraitView> __loaded;
		public FormType type;
		public bool gitaiTransparent;
		
		private Dictionary<string, Map.ChapterPortraitView> Loaded
		{ 
			get
			{
				if (__loaded == null)
				{
					__loaded = new Dictionary<string, Map.ChapterPortraitView>();
				}
				return __loaded;
			}
		}
		
		
		protected override void Awake()
		{
			base.Awake();
		}
		
		protected override void Start()
		{
			
		}
		
		protected override void OnDestroy()
		{
			base.OnDestroy();
		}
		
		/// <summary>
		/// このビューに表示させるキャラを設定する
		/// </summary>
		public void SetCharacterId(string id)
		{
			_id = id;
		}
		
		/// <summary>
		/// このビューに表示させるキャラの初期化位置を設定する
		/// </summary>
		public void SetCharacterOffset(Vector2 offset)
		{
			_offset = offset;
			if (_character != null)
			{
				_character.transform.localPosition = offset;
			}
		}
		
		/// <summary>
		/// このビューに表示させるキャラの初期化スケールを設定する
		/// </summary>
		public void SetCharacterScale(Vector2 scale)
		{
			_scale = scale;	// スケールがつかえないので、オブジェクトにかける
			if (_character != null)
			{
				_character.transform.localScale = scale;
			}
		}
		
		/// <summary>
		/// 表示状態を更新します
		/// </summary>
		public void UpdateView()
		{
			// Any load still running is stopped before a new one starts, so only the latest
			// requested id keeps loading.
			if (_loadCoroutine != null)
			{
				SingletonBehaviour<GameMain>.instance.StopCoroutine(_loadCoroutine);
			}
			_loadCoroutine = SingletonBehaviour<GameMain>.instance.StartCoroutine(LoadView());
		}
		public void UpdateView(UIWidget.Pivot outroDirection)
		{
			if (_loadCoroutine != null)
			{
				SingletonBehaviour<GameMain>.instance.StopCoroutine(_loadCoroutine);
			}
			_loadCoroutine = SingletonBehaviour<GameMain>.instance.StartCoroutine(LoadView(outroDirection));
		}
		
		/// <summary>
		/// 再読み込みを発生させます
		/// </summary>
		public IEnumerator LoadView(UIWidget.Pivot outroDirection = UIWidget.Pivot.Center)
		{
			if (Singleton<GameInstance>.instance.masterModel == null)
			{
				Singleton<GameInstance>.instance.masterModel = new MasterModel();
				yield return StartCoroutine(Singleton<GameInstance>.instance.masterModel.Build());
			}
			
			//読み込み処理
			if (_id == GetActiveID())
			{
				yield break;
			}
			else
			{
				// キャッシュに存在しているものだったら…
				if (Loaded.Count > 0)
				{
					// All cached views slide out, including the requested one; when the requested
					// id is cached it is then slid and faded back in instead of being loaded
					// again.
					OutroAllLoaded(outroDirection);
					if (Loaded.ContainsKey(_id))
					{
						IntroSingleView(Loaded[_id], outroDirection);
						yield break;
					}
				}
			}
			
			MasterModel.CharacterModel character = Singleton<GameInstance>.instance.masterModel.character[_id];
			if (character == null)
			{
				yield break;
			}
			
			if (type == FormType.Stand)
			{
				_fileName = character.StandAssetName();
			}
			else
			{
				_fileName = character.PortraitAssetName();
			}
			
			yield return StartCoroutine(AssetPoolHelper.CoLoad(_fileName));
			
			IAsset cache = Singleton<GameInstance>.instance.assetPool.Fetch(_fileName);
			if (cache == null)
			{
				yield break;
			}
			if (cache.asset == null)
			{
				yield break;
			}
			
			// The new instance is parented here with the stored offset and scale;
			// SetCharacterOffset and SetCharacterScale later apply to the last instance only.
			GameObject go = Instantiate(cache.asset as GameObject);
			go.transform.parent = transform;
			go.transform.localPosition = _offset;
			go.transform.localScale = _scale;	// スケールがつかえないので、オブジェクトにかける
			_character = go;
			
			Map.ChapterPortraitView view = go.GetComponent<Map.ChapterPortraitView>();
			if (view != null)
			{
				// The id is parsed as an index into characterColorList; gitaiTransparent lowers
				// alpha to 0.5.
				Color gitaiColor = Constants.characterColorList[int.Parse(_id)];
				if( gitaiTransparent ) gitaiColor.a = 0.5f;
				view.SetGitaiColor(gitaiColor);
				// This uses Add, so the same id cannot be cached twice. Nothing is stored when the
				// prefab has no ChapterPortraitView.
				Loaded.Add(_id, view);
			}
		}
		
		private void OutroAllLoaded(UIWidget.Pivot outroDirection)
		{
			// Right gives a multiplier of +1, Center gives 0, and any other pivot gives -1. As val
			// goes from 1 to 0, x = _offset.x + (1 - val) * m * 120, so with Right a view ends at
			// _offset.x + 120. It then snaps back to _offset.x for a later intro.
			int xMultiplier = -1;
			if (outroDirection == UIWidget.Pivot.Right)
			{
				xMultiplier = 1;
			}
			else if (outroDirection == UIWidget.Pivot.Center)
			{
				xMultiplier = 0;
			}
			foreach (Map.ChapterPortraitView view in Loaded.Values)
			{
				view.FadeToTransparent(0.4f);
				DOTween.To((float val)=>view.transform.LocalPositionX(_offset.x+(1f-val)*xMultiplier*120f), 1f, 0f, 0.4f).SetEase(Ease.OutExpo).OnComplete(()=>view.transform.LocalPositionX(_offset.x));
			}
		}
		private void IntroSingleView(Map.ChapterPortraitView focus, UIWidget.Pivot outroDirection)
		{
			focus.FadeToCurrentColor(0.4f);
			
			// The sign is the opposite of the outro. With Right, x starts at _offset.x - 120 and
			// eases to _offset.x as val goes from 0 to 1, so the view enters from the side
			// opposite where the others left. Center only fades.
			int xMultiplier = 1;
			if (outroDirection == UIWidget.Pivot.Right)
			{
				xMultiplier = -1;
			}
			else if (outroDirection == UIWidget.Pivot.Center)
			{
				xMultiplier = 0;
			}
			DOTween.To((float val)=>focus.transform.LocalPositionX(_offset.x+(1f-val)*xMultiplier*120f), 0f, 1f, 0.4f).SetEase(Ease.OutExpo);
		}
		
		private string GetActiveID()
		{
			// Returns the first cached id whose view is not hidden, or an empty string when the
			// cache is empty or every view is hidden.
			foreach (KeyValuePair<string, Map.ChapterPortraitView> pair in Loaded)
			{
				if (!pair.Value.IsHidden)
				{
					return pair.Key;
				}
			}
			return string.Empty;
		}
	}
}
