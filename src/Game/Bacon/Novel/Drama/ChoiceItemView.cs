/*
 * One selectable option inside ChoiceView, showing either a text label or a 128 by 128 texture.
 * Show, Decide and Decline each play a named Animator state through an AnimatorObserver, or finish
 * at once when no Animator is assigned. The matching event is then raised, and after Decide or
 * Decline the item destroys itself.
 */
using System;
using Engine.Platform.Unity;
using Engine.Platform.Unity.NGUI;
using UnityEngine;

using Debug = UnityEngine.Debug;

namespace Game.Bacon.Novel.Drama
{
    public class ChoiceItemView : InteractionView
    {
		public string showAnimName;
		public string decideAnimName;
		public string declineAnimName;
		
		[SerializeField]
		UILabel _label;
		
		[SerializeField]
		UITexture _tex;

		[SerializeField]
		Animator _anim;
		
		AnimatorObserver _observe;
		
		public event Action onShowTransitionComplete;
		public event Action<int , int> onDecideTransitionComplete;
		public event Action onDeclineTransitionComplete;

		/// <summary>
		/// _index is the item's position in the choice, and _ptr is the script line of its
		/// choice_item. OnDecide reports both.
		/// </summary>
		int _index;
		int _ptr;

		/// <summary>
		/// Resetting each event to an empty delegate drops any earlier handlers and lets Invoke run
		/// without a null check.
		/// </summary>
		public void Init( ChoiceParam param , int index )
		{
			onShowTransitionComplete = delegate {};
			onDecideTransitionComplete = delegate {};
			onDeclineTransitionComplete = delegate {};
			Debug.Log( param.GetType().ToString() );
			// The exact runtime type picks the content kind. A ChoiceParam of any other type
			// leaves the label, texture, index and pointer unchanged.
			if( param.GetType() == typeof( StringChoiceParam ) )
			{
				SetString( param.content[index] as string , index , param.ptr[index] );
			}
			else if( param.GetType() == typeof( TextureChoiceParam ) )
			{
				SetTexture( param.content[index] as Texture , new Vector2( 128.0f , 128.0f ) , index , param.ptr[index] );
			}
		}
		
		public void SetString( string text , int index , int ptr )
		{
			_label.text = text;
			_index = index;
			_ptr = ptr;
		}

		public void SetTexture( Texture tex , Vector2 size , int index , int ptr )
		{
			_label.text = string.Empty;
			_tex.mainTexture = tex;
			_tex.width = ( int )size.x;
			_tex.height = ( int )size.y;
			_index = index;
			_ptr = ptr;
		}

		/// <summary>
		/// The argument is not read. The callback runs when the AnimatorObserver reports the show
		/// state, or immediately without an Animator.
		/// </summary>
		public void Show( UnityEngine.Object obj )
		{
			if( null == _anim )
			{
				OnShow();
				return;
			}
			_observe = new AnimatorObserver( _anim , showAnimName , OnShow );
			_observe.Play();
		}

		void OnShow()
		{
			onShowTransitionComplete.Invoke();
		}

		public void Decide( UnityEngine.Object obj )
		{
			if( null == _anim )
			{
				OnDecide();
				return;
			}
			_observe = new AnimatorObserver( _anim , decideAnimName , OnDecide );
			_observe.Play();
		}

		/// <summary>
		/// The decided item reports its index and script pointer, then removes its own GameObject.
		/// </summary>
		void OnDecide()
		{
			onDecideTransitionComplete.Invoke( _index , _ptr );
			Destroy( gameObject );
		}

		public void Decline( UnityEngine.Object obj )
		{
			if( null == _anim )
			{
				OnDecline();
				return;
			}
            _observe = new AnimatorObserver( _anim , declineAnimName , OnDecline );
			_observe.Play();
		}

		void OnDecline()
		{
			onDeclineTransitionComplete.Invoke();
			Destroy( gameObject );
		}
	}    
}
