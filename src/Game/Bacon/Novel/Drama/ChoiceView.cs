/*
 * Presents a choice. It opens a clipped background, then clones one template item per option with
 * each option's delay. Taps are accepted only after every item has finished its show transition.
 * The tapped item plays its decide transition and the others decline. The decided item's index and
 * script pointer go to onFinish, whose handlers are then dropped.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Engine.Platform.Unity;
using UnityEngine;

using Debug = UnityEngine.Debug;

//
// 選択肢
// タップされた項目以外はハズれる
//

namespace Game.Bacon.Novel.Drama
{
	public class ChoiceView : MonoBehaviour
	{
		/// <summary>
		/// Template items keyed by GameObject name, such as "Item" or "Stamp". Each ChoiceParam.src
		/// entry names one of them.
		/// </summary>
		Dictionary<string , ChoiceItemView> _itemSrc;

		List<ChoiceItemView> _itemList;

		public UIPanel bg;

		/// <summary>
		/// Counts items still showing. It starts at the option count and enables tapping when it
		/// reaches 0.
		/// </summary>
		int _transitionComplete;

		public event Action<int , int> onFinish;

		/// <summary>
		/// Templates are gathered and deactivated once, so they never appear themselves. Two child
		/// templates with the same name would make Dictionary.Add throw.
		/// </summary>
		void Awake()
		{
			_itemSrc = new Dictionary<string , ChoiceItemView>();
			var choice_item_list = GetComponentsInChildren<ChoiceItemView>();
			foreach( var c in choice_item_list )
			{
				_itemSrc.Add( c.gameObject.name , c );
				c.Inactive();
			}
		}

		public void Init( ChoiceParam param )
		{
			_itemList = new List<ChoiceItemView>();
			
			_transitionComplete = param.content.Length;

			gameObject.SetActive( true );
			StartCoroutine( Show( param ) );
		}

		IEnumerator Show( ChoiceParam param )
		{
			// Grows the w component of the background clip region from 0 to 280 over 0.25 seconds.
			// The wait below matches that time before items appear.
			DOTween.To(
				delegate( float pNewValue )
				{
					var r = bg.baseClipRegion;
					r.w = pNewValue;
					bg.baseClipRegion = r;
				} , 0.0f , 280.0f , 0.25f
			);
			yield return new WaitForSeconds( 0.25f );
			for( int i = 0 ; i < param.content.Length ; i++ )
			{
				// Each option clones the template named in src under this object. Its tap handler
				// is attached later in OnItemShow.
				var item = _itemSrc[param.src[i]].Clone<ChoiceItemView>( gameObject );
				item.Init( param , i );
				_itemList.Add( item );
				item.onShowTransitionComplete += OnItemShow;
				item.transform.localPosition =  ( Vector3 )param.pos[i];
				item.Active();
				item.Show( null );
				item.gameObject.name = param.content[i].ToString();
				if( 0.0f < param.delay[i] )
				{
					yield return new WaitForSeconds( param.delay[i] );
				}
			}
		}

		/// <summary>
		/// With three options, tapping becomes possible after the third item's show completes.
		/// </summary>
		void OnItemShow()
		{
			_transitionComplete--;
			if( _transitionComplete == 0 )
			{
				foreach( var item in _itemList )
				{
					item.tappedAction += OnItemDecide;
				}
			}
		}

		/// <summary>
		/// Every item's handler is removed first, so a second tap during the transitions does
		/// nothing. Only the tapped item gets the OnFinish hookup.
		/// </summary>
		void OnItemDecide( UnityEngine.Object obj )
		{
			var target = obj as ChoiceItemView;
			foreach( var item in _itemList )
			{
				item.tappedAction -= OnItemDecide;
				if( target == item )
				{
					item.onDecideTransitionComplete += OnFinish;
					item.Decide( null );
				}
				else
				{
					item.Decline( null );
				}
			}
		}

		/// <summary>
		/// Handlers are cleared after firing, so each Init needs callers to subscribe again.
		/// </summary>
		protected void OnFinish( int index , int ptr )
		{
			onFinish.Invoke( index , ptr );
            onFinish = null;
		}
    }   
}
