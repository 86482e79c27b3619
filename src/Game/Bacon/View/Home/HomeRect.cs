/*
 * Plays a one-shot effect on the sprite: it fades in while shrinking from 1.2 to 1.0 over 0.5 s,
 * holds for 3 s, fades out while growing back to 1.2, and then destroys the object.
 */
using UnityEngine;

using DG.Tweening;

namespace Game.Bacon.View.Home{
	public class HomeRect : MonoBehaviour {
	
		private UISprite _spr;

		private float _duration = 0.5f;
		private float _delay    = 3.0f;

		void Start () {
			_spr = GetComponent<UISprite>();

			var seq = DOTween.Sequence();
			
			seq.Append(DOTween.To((t) => {
				_spr.transform.localScale = Vector3.one * ((1f - t) * 0.2f + 1f);
				_spr.alpha = t;
			}, 0, 1, _duration));
			
			seq.Append(DOTween.To((t) => {
				_spr.transform.localScale = Vector3.one *( t * 0.2f + 1f);
				_spr.alpha = 1f - t;
			}, 0, 1, _duration).SetDelay(_delay).OnComplete(() => { GameObject.Destroy( gameObject ); }));
		
		}
	}
}
