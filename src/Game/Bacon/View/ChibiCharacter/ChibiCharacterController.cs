/*
 * Builds a chibi character asset under this object and plays its animations. Init stores the id
 * and type, creates the asset and applies the stored offset and scale. It then fixes sprite
 * atlases and attaches a GitaiView with the character color to each sprite. Sprite tint follows
 * the user's gitai flag: the character color when it is on and gray when it is off. The tint is
 * applied at Init and again on every change reported while subscribed. Play turns a state into an
 * animator state name and plays it on layer 0 and layer 1.
 */
using UnityEngine;
using System;
using Game.Bacon.Type;
using Game.Model;
using Engine.Common;
using Engine.Platform.Unity;

namespace Game.Bacon.View.ChibiCharacter
{
	public class ChibiCharacterController : MonoBehaviour
	{
		private string _charaId = null;
		private CharacterType _type;
		private GameObject _character = null;
		private Animator _animator = null;
		private ChibiState _currentState;
		
		[SerializeField] private Transform _effect;
		[SerializeField] private Transform _desk;
		
		public UIPanel panel;	//< 本来は全てにつけたいが、負荷があがるのでここに置いている

		private Vector2 _offset = Vector2.zero;
		private Vector2 _scale = Vector2.one;	// スケールがつかえないので、オブジェクトにかける
		
		void Awake()
		{
			// キャラ表示に影響するので、Startの前にやっておく
			OnGitai(Manager.UserDataManager.instance.gitai);
		}
		
		void Start()
		{
			// The listener is added in Start and removed in OnDestroy, so gitai changes in between
			// recolor the sprites.
			Manager.UserDataManager.instance.gitaiListener += OnGitai;
		}
		
		void OnDestroy()
		{
			Manager.UserDataManager.instance.gitaiListener -= OnGitai;
		}
		
		private void OnGitai(bool gitai)
		{
			// This returns at once until Init has built a character, so the Awake call has an
			// effect only if Init already ran.
			if (_character == null)
			{
				return;
			}
			
			// 色の切替
			UISprite[] sprites = _character.gameObject.GetComponentsInChildren<UISprite>();
			if (gitai)
			{
				Color color = GetGitaiColor();
				foreach (UISprite sprite in sprites)
				{
					sprite.color = color;
				}
			}
			else
			{
				foreach (UISprite sprite in sprites)
				{
					sprite.color = Color.gray;
				}
			}
		}
		
		private Color GetGitaiColor()
		{
			Color color;
			int k = int.Parse(_charaId);
			// The id must parse as an int; an id at or beyond the list length gets red instead of
			// a list color.
			if( Constants.characterColorList.Count > k ){
				color = Constants.characterColorList[k];
			}else {
				color = Color.red; // エラー
			}
			return color;
		}
		
		
		/// <summary>
		/// キャラクターの初期化。どの演出に対応するか指名する。
		/// </summary>
		public void Init(string charaId, CharacterType type)
		{
			_charaId = charaId;
			_type = type;
			
			//< 前処理
			GameObject character = charaId.CreateChibiAsset((int)_type);
			// When no asset is created, the id and type are still stored but the previous
			// character and animator are kept.
			if (character == null)
			{
				return;
			}
			character.transform.ResetTo(this.gameObject);
			character.transform.localPosition = _offset;
			character.transform.localScale = _scale;
			_character = character;
			
			_animator = character.GetComponent<Animator>();
			
			// panel調整
			if( _character != null ){
				UISprite[] sp = _character.gameObject.GetComponentsInChildren<UISprite>();
				foreach (UISprite spr in sp) {
					GitaiView gv = spr.gameObject.AddComponent<GitaiView>();
					if( gv != null ){
						gv.gitaiColor = GetGitaiColor();
					}
				}
			}
			
			// 剣エフェクトはそのキャラ用のものを出すようにする
			_effect = _character.transform.FindChild("Effect");
			GameObject atlasAssetEffect = Singleton<GameInstance>.instance.assetPool.Fetch("sd_effectatlas").asset as GameObject;
			if (_effect != null && atlasAssetEffect != null) {
				UISprite[] spAtlasEffects = _effect.gameObject.GetComponentsInChildren<UISprite>();
				foreach (UISprite spr in spAtlasEffects) {
					spr.atlas = atlasAssetEffect.GetComponent<UIAtlas>();
				}
			}
			
			// 立ち絵内のスプライトがせってされてない場合は、共通のスプライトでアトラスつける。
			GameObject atlasAssetExtra = Singleton<GameInstance>.instance.assetPool.Fetch("sd_extraatlas").asset as GameObject;
			if (atlasAssetExtra != null) {
				UISprite[] spExtras = _character.gameObject.GetComponentsInChildren<UISprite>();
				foreach (UISprite spr in spExtras) {
					// Sprites that already have an atlas, such as effect sprites set above, keep
					// it; only the rest get "sd_extraatlas".
					if( spr.atlas != null ) continue;	// 設定されてたら処理しない
					spr.atlas = atlasAssetExtra.GetComponent<UIAtlas>();	
				}
			}
			
			// The current gitai coloring is applied now that the sprites exist.
			OnGitai(Manager.UserDataManager.instance.gitai);
		}
		
		/// <summary>
		/// 現在の状態を返します。
		/// </summary>
		public ChibiState state
		{
			get
			{
				return _currentState;
			}
		}
		
		// 初期化位置を設定する
		public void SetOffset(Vector2 offset)
		{
			_offset = offset;
			if (_character != null)
			{
				_character.transform.localPosition = offset;
			}
		}
		public void SetScale(Vector2 scale)
		{
			_scale = scale;	// スケールがつかえないので、オブジェクトにかける
			if (_character != null)
			{
				_character.transform.localScale = scale;
			}
		}
		public void SetScale(float x, float y)
		{
			SetScale(new Vector2(x, y));
		}
		
		// ランダムな状態を返す
		public ChibiState GetRandomState()
		{
			System.Array values = Enum.GetValues(typeof(ChibiState));
			// Random.Range with int bounds excludes the maximum, so every index of the declared
			// values can be picked.
			return (ChibiState)values.GetValue(UnityEngine.Random.Range(0, values.Length));
		}
		
		/// <summary>
		/// Body（下半身）パーツについて、コマンド名を指定して再生する。
		/// </summary>
		private void PlayBody(string bodyStateName)
		{
			if (string.IsNullOrEmpty(bodyStateName))
			{
				return;
			}
			
			_animator.Play(bodyStateName, 0);
		}
		
		/// <summary>
		/// Head（上半身）パーツについて、コマンド名を指定して再生する。
		/// </summary>
		private void PlayHead(string headStateName)
		{
			if (string.IsNullOrEmpty(headStateName))
			{
				return;
			}
			
			_animator.Play(headStateName, 1);
		}
		
		/// <summary>
		/// 演出を再生する。
		/// </summary>
		public void Play(ChibiState state)
		{
			// Only this overload records _currentState; Play(string) leaves the state property
			// unchanged.
			_currentState = state;
			
			string bodyStateName = GetBodyStateName(state);
			PlayBody(bodyStateName);
			
			string headStateName = GetHeadStateName(state);
			PlayHead(headStateName);
		}
		
		// 外部でStringで管理してる状態
		public void Play(string stateString)
		{
			if (string.IsNullOrEmpty(stateString))
			{
				return;
			}
			
			string bodyStateName = GetBodyStateName(stateString);
			PlayBody(bodyStateName);
			
			string headStateName = GetHeadStateName(stateString);
			PlayHead(headStateName);
		}
		
		private string GetBodyStateName(string stateString)
		{
			// Body and head names both append "Animation", so a state named S plays "SAnimation"
			// on layer 0 and on layer 1.
			return stateString + "Animation";
		}
		private string GetBodyStateName(ChibiState state)
		{
			return GetBodyStateName(state.ToString());
		}
		
		private string GetHeadStateName(string stateString)
		{
			return stateString + "Animation";
		}
		private string GetHeadStateName(ChibiState state)
		{
			return GetHeadStateName(state.ToString());
		}
	}
}
