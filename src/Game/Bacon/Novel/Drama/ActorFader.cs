/*
 * Fades an ActorEntity by tweening its color property from the current colour to a target. The
 * fade-in and fade-out helpers keep the current RGB and only change alpha to 1 or 0.
 */
using System;
using DG.Tweening;
using UnityEngine;

namespace Game.Bacon.Novel.Drama
{
	/// <summary>
	/// アクター生成用API
	/// フェイドアウト処理を担当している
	/// </summary>
	[ExecuteInEditMode]
	public class ActorFader : MonoBehaviour , Engine.Platform.Unity.IFader
	{
		/// <summary>
		/// Found on the same GameObject in Awake. Each fade reads its start colour from, and writes
		/// to, this entity.
		/// </summary>
		ActorEntity _entity;
		Tweener _tweener;

		void Awake()
		{
			_entity = GetComponent<ActorEntity>();
		}

		void Update()
		{
		}

		public void ColorFadeOut( float duration , Action onComplete )
		{
			var c = _entity.color;
			c.a = 0.0f;
			ColorFade( c , duration , onComplete );
		}

		public void ColorFadeIn( float duration , Action onComplete )
		{
			var c = _entity.color;
			c.a = 1.0f;
			ColorFade( c , duration , onComplete );
		}

		public void ColorFade( Color end , float duration , Action onComplete = null )
		{
			// A running fade is killed first, so two tweens never write the entity colour at the
			// same time.
			if( _tweener != null )
			{
				_tweener.Kill();
			}
			// A zero or negative duration applies the end colour at once and invokes onComplete
			// synchronously, before ColorFade returns.
			if( 0.0f < duration )
			{
				var start = _entity.color;
				_tweener = DOTween.To( fading( start , end ) , 0 , 1 , duration ).OnComplete( () =>
				{
					if( onComplete != null )
					{
						onComplete.Invoke();
					}
				} );
			}
			else
			{
				_entity.color = end;
				if( onComplete != null )
				{
					onComplete.Invoke();
				}
			}
		}

		/// <summary>
		/// Builds the setter that DOTween drives from 0 to 1. Fading from alpha 1 to alpha 0, a
		/// value of 0.5 gives alpha 0.5, which ActorEntity's color setter routes to the panel.
		/// </summary>
		DG.Tweening.Core.DOSetter<float> fading( Color start , Color end )
		{
			return delegate( float value )
			{
				_entity.color = Color.Lerp( start , end , value );
			};
		}

		public void TextureFade( Texture tex , float start , float end , float duration , int orientation , float softness , Action onComplete = null )
		{
			throw new NotImplementedException( "actorFader::TextureFade is not implemented" );
		}
	}			
}
