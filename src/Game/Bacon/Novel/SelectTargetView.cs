/*
 * Shows a character profile picker. Init hands _select the icon names and keys of characters whose
 * type is above 0, and _select calls OnCharacterChange as the player moves between them.
 * OnCharacterChange fills the profile labels, fades out the old stand and caption, brings in new
 * ones, and remembers the key in _currentCharaId. Tapping _btn opens two confirmation dialogs
 * before that key reaches the onselect callback. Tapping the CV area plays a random voice line,
 * and loaded asset paths are collected so OnDestroy can unload them.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using Engine.Common;
using Engine.Sound;
using Engine.Platform.Unity;
using Engine.Platform.Unity.Asset;
using Engine.Platform.Unity.NGUI;
using Engine.Platform.Unity.NGUI.Dialog;
using Game.Bacon.Extra;
using Game.Model;
using static Game.Model.MasterModel;
using UnityEngine;

namespace Game.Bacon.Novel
{
	public class SelectTargetView : MonoBehaviour
	{
		private Dictionary<string, CharacterModel> _model;
		/// <summary>
		/// Key used by OnCharacterSelect until OnCharacterChange replaces it.
		/// </summary>
		private string _currentCharaId = "2";
		private List<string> _currentVoiceAssetNameList;

		[SerializeField]
		private UITexture _bgBase;
		[SerializeField]
		private UISprite _bg;
		[SerializeField]
		private InteractionView _profileInteraction;
		[SerializeField]
		private UILabel _nameEn;
		[SerializeField]
		private UILabel _nameJp;
		[SerializeField]
		private UILabel _birth;
		[SerializeField]
		private UILabel _age;
		[SerializeField]
		private UILabel _blood;
		[SerializeField]
		private UILabel _height;
		[SerializeField]
		private UILabel _description;
		[SerializeField]
		private InteractionView _cvContainer;
		[SerializeField]
		private UILabel _cv;

		[SerializeField]
		private Transform _standContainer;
		[SerializeField]
		private Transform _captionContainer;

		[SerializeField]
		private ProfileCharacterSelectView _select;
		
		[SerializeField]
		private InteractionView _btn;
		
		event Action<string> _onselect;
		
		private GameObject _stand;
		private GameObject _caption;

		/// <summary>
		/// Paths of voice and caption assets loaded by this view; OnDestroy unloads each one.
		/// </summary>
		private List<string> _assetNameList;

		public void Init( Dictionary<string, CharacterModel> model, Action<string> onselect )
		{
			_model = model;
			_assetNameList = new List<string>();
			_currentVoiceAssetNameList = new List<string>();
			_onselect = onselect;
			
			_cvContainer.tappedAction += _cvContainer_tappedAction;
			_profileInteraction.beginDragAction += _profileInteraction_beginDragAction;
			
			// The background is shown at five times scale and tinted gray. It is not in
			// _assetNameList, so OnDestroy unloads it by name.
			AssetPoolHelper.SetImage( _bgBase, "bg_049_256", ( obj) => {
				obj.transform.localScale = Vector3.one * 5;
				obj.color = Color.gray;
			});
			
			// Both loops walk the same keys with the same type filter, so entry n of the icon list
			// belongs to entry n of the key list.
			var _profileTypeKey = new List<string>();
			foreach( var key in _model.Keys )
			{
				if( 0 < _model[ key ].type )
				{
					_profileTypeKey.Add( _model[ key ].ProfileIconAssetName() );
				}
			}
			
			var _sortedKey = new List<string>();
			foreach( var key in _model.Keys )
			{
				if( 0 < _model[ key ].type )
				{
					_sortedKey.Add( key );
				}
			}
			
			_select.Init( _profileTypeKey, _sortedKey, OnCharacterChange );
			_btn.tappedAction += OnCharacterSelect;
		}
		
		void OnDestroy()
		{
			foreach( var assetName in _assetNameList )
			{
				GameInstance.instance.assetPool.Unload( assetName );
			}
			
			GameInstance.instance.assetPool.Unload( "bg_049_256" );
		}

		/// <summary>
		/// A drag with negative x goes to the next character and positive x to the previous one;
		/// zero x does nothing.
		/// </summary>
		void _profileInteraction_beginDragAction (Vector2 obj)
		{
			if( obj.x < 0 ) _select.Next();
			if( 0 < obj.x ) _select.Prev();
		}

		/// <summary>
		/// The int overload of Random.Range excludes the maximum, so the index falls in [0, Count).
		/// The previous "profile_se" is unloaded, then the new voice is registered under that name
		/// and played as a jingle once registration calls back.
		/// </summary>
		void _cvContainer_tappedAction (UnityEngine.Object obj)
		{
			var index = UnityEngine.Random.Range( 0, _currentVoiceAssetNameList.Count );
			var voiceName = _currentVoiceAssetNameList[ index ];
			
			AudioManagerHolder.instance.audioManager.UnloadSE( "profile_se" );
			
			GameInstance.instance.assetPool.Load( voiceName, ( asset ) => {
				 _assetNameList.Add( asset.path );
				AudioManagerHolder.instance.audioManager.RegistSE( "profile_se", asset.asset, 1.0f, () => {
					AudioManagerHolder.instance.audioManager.PlayJingle( "profile_se", 1.0f, 0.75f );
				});
			} );
		}

		/// <summary>
		/// Full-width spaces are removed from the name before it goes into both dialogs; only
		/// confirming the second dialog passes _currentCharaId to the callback.
		/// </summary>
		private void OnCharacterSelect( UnityEngine.Object obj )
		{
			string target = GameInstance.instance.masterModel.character[ _currentCharaId ].FullNameJp().Replace( "　", "" );
			
			DialogStack.instance.Push( "TargetFix" ).OnConfirmPop().OnCancelPop().OnConfirmEvent( (()=>{
				
				DialogStack.instance.Push("TargetConfirm").OnConfirmPop().OnCancelPop().OnConfirmEvent(()=>{
					_onselect( _currentCharaId );
				}).content.ReplaceMessage( target );
				
			}) ).content.ReplaceMessage( target );
		}
		
		/// <summary>
		/// The old stand and caption are faded or animated out, and their fields cleared, before
		/// the new ones are built.
		/// </summary>
		private void OnCharacterChange( string key )
		{
			if( null != _stand )
			{
				AutoDestroyStand( _stand )();
				_stand = null;
			}

			if( null != _caption )
			{
				AutoDestroy( _caption )();
				_caption = null;
			}

			var model = _model[ key ];
			
			_currentCharaId = key;
			
			_nameEn.text = model.FullNameEn();
			_nameJp.text = model.FullNameJp();
			// A birthday is shown only if it has a "-" and no "?", and it needs at least three
			// parts. Parts 1 and 2 are parsed as integers, so leading zeros drop; "04" shows as 4.
			if( !string.IsNullOrEmpty( model.personality.birthDay ) && model.personality.birthDay.Contains( "-" ) && !model.personality.birthDay.Contains( "?" ) )
			{
				_birth.text = int.Parse( model.personality.birthDay.Split( '-' )[ 1 ] ) + "月" + int.Parse( model.personality.birthDay.Split( '-' )[ 2 ] ) + "日";
			}
			else
			{
				_birth.text = "？";
			}
			
			// Any "?" in age, blood type or height shows "？" as well.
			if( !string.IsNullOrEmpty( model.personality.age ) && !model.personality.age.Contains( "?" ) )
			{
				_age.text = model.personality.age + "歳";
			}
			else
			{
				_age.text = "？";
		 	}
			
			if( !string.IsNullOrEmpty( model.personality.bloodType ) && !model.personality.bloodType.Contains( "?" ) )
			{
				_blood.text = model.personality.bloodType + "型";
			}
			else
			{
				_blood.text = "？";
			}

			if( !string.IsNullOrEmpty( model.personality.height ) && !model.personality.height.Contains( "?" ) )
			{
				_height.text = model.personality.height + "cm";
			}
			else
			{
				_height.text = "？";
			}
			
			_description.GetComponent<RandomTyping>().Set( model.personality.explain );
			
			// The key is parsed as an index into the label colour list. The colour is halved, then
			// alpha is set to 0.25f, overriding the halved alpha.
			_bg.color = Constants.characterLabelColorList[ int.Parse( key ) ] / 2;
			_bg.alpha = 0.25f;
			
			// Voice names come from cvSerif split on commas. When the CV is empty the container is
			// hidden and the previous list is kept.
			if( string.Empty != model.personality.cv )
			{
				_cvContainer.gameObject.SetActive( true );
				_cv.text = model.personality.cv;
				_currentVoiceAssetNameList = new List<string>( model.personality.cvSerif.Split( ',' ) );
			}
			else
			{
				_cvContainer.gameObject.SetActive( false );
			}
			
			if( string.Empty != model.StandAssetName() )
			{
				// The stand is fetched synchronously and instantiated; the caption below arrives
				// through a callback instead.
				StandShowTransition( GameInstance.instance.assetPool.Fetch( model.StandAssetName() ).asset as GameObject );
			}

			if( string.Empty != model.ProfileCaptionAssetName() )
			{
				GameInstance.instance.assetPool.Fetch( model.ProfileCaptionAssetName(), ( asset ) => {
					// A caption built by an earlier callback may still be here, so it is removed
					// before the new one is made.
					if( null != _caption )
					{
						AutoDestroy( _caption )();
					}
					
					if( null == _captionContainer ) // profileが開く前にclose操作が入った場合にケアする
					{
						return;
					}
					
					_caption = (GameObject)Instantiate( asset.asset as GameObject );
					_caption.transform.ResetTo( _captionContainer );
					_caption.GetComponentInChildren<Animator>().Play( "caption_show", 0, 0f );
					
					_assetNameList.Add( asset.path );
				});
			}
		}


		/// <summary>
		/// Starts the copy 50 units to the right and slides it back over 0.25 seconds while all its
		/// UITextures fade from 0 to 1.
		/// </summary>
		private void StandShowTransition( GameObject target )
		{
			_stand = (GameObject)Instantiate( target );
			_stand.transform.ResetTo( _standContainer );
			
			_stand.transform.localPosition = _stand.transform.localPosition + Vector3.right * 50;
			_stand.transform.DOLocalMoveX( ( _stand.transform.localPosition.x - 50 ), 0.25f );
			
			// Fades the instance's textures in.
			var tex = new List<UITexture>( _stand.GetComponentsInChildren<UITexture>() );
			DOTween.To( ( pNewValue ) => {
				for( int i = 0; i < tex.Count; ++i )
					tex[ i ].alpha = pNewValue;
			}, 0f, 1.0f, 0.25f );
		}

		/// <summary>
		/// Collects the textures now. The returned action fades them from 1 to 0 over 0.25 seconds
		/// and destroys the object when the tween completes.
		/// </summary>
		private Action AutoDestroyStand( GameObject target )
		{
			var tex = new List<UITexture>( target.GetComponentsInChildren<UITexture>() );
			
			return () => {
				DOTween.To( ( pNewValue ) => {
						for( int i = 0; i < tex.Count; ++i )
							tex[ i ].alpha = pNewValue;
					}, 1.0f, 0f, 0.25f ).OnComplete( () => {
						Destroy( target );
					}
				);
			};
		}
		
		/// <summary>
		/// The returned action plays "caption_hide" and destroys the object when the observer calls
		/// back.
		/// </summary>
		private Action AutoDestroy( GameObject target )
		{
			return () => {
					new AnimatorObserver( target.GetComponentInChildren<Animator>(), "caption_hide", () => {
						Destroy( target );
					}).Play();
				};
		}
	}
}
