/*
 * Animates a single banner sprite for the puzzle's ready/start, time-up and last-bonus cues. Each
 * coroutine sets the sprite name, builds a DOTween sequence from ShowTween or TimeUpTween, and
 * yields for that sequence's full duration so callers such as MainView can wait on it. ShowTween
 * pops the sprite in over duration seconds and out again starting at wait seconds; both values can
 * be set in the inspector.
 */
using Engine.Platform.Unity;
using Engine.Platform.Unity.NGUI;
using Game.Bacon.View;
using System;
using System.Collections;
using UnityEngine;
using DG.Tweening;

namespace Game.Bacon.Puzzle.View {

	public class MessageSprite : InteractionView {

		[SerializeField]
        private UISprite _sprite;

        public float duration = 0.2f;

        public float wait = 0.8f;

		/// <summary>
		/// Starts hidden at zero scale, sized to its sprite's native pixels.
		/// </summary>
		protected override void Start() {
			base.Start();
			if(_sprite != null) {
				_sprite.MakePixelPerfect();
				_sprite.transform.localScale = Vector3.zero;
			}
		}

		/// <summary>
		/// MakePixelPerfect sizes the widget to the new sprite; scale 1/0.7 (about 1.43) matches
		/// the end scale of ShowTween's pop-in.
		/// </summary>
		private void SetSprite(string spriteName) {
			if(_sprite != null) {
				_sprite.spriteName = spriteName;
				_sprite.MakePixelPerfect();
				_sprite.transform.localScale = Vector3.one / 0.7f;
			}
		}

        /// <summary>
        /// Runs two ShowTweens back to back: the first shows the ready label and, when it
        /// completes, swaps to the start label at zero scale for the second. With the defaults each
        /// lasts wait + duration = 1.0 s, so the coroutine waits 2.0 s.
        /// </summary>
        public IEnumerator StartAnimation() {
			SetSprite("work_label_ready");
			Sequence sq = DOTween.Sequence();
			sq.Append(ShowTween(_sprite, delegate() {
				_sprite.spriteName = "work_label_start";
				_sprite.MakePixelPerfect();
				_sprite.transform.localScale = Vector3.zero;
			}));
			sq.Append(ShowTween(_sprite));
			yield return new WaitForSeconds(sq.Duration(true));
        }

		public IEnumerator TimeUpAnimation() {
			SetSprite("work_label_timeup");
			Sequence sq = DOTween.Sequence();
			sq.Append(TimeUpTween(_sprite));
			// Waits for the 0.5 s sequence plus one more second, 1.5 s in all, leaving the label
			// up before the caller continues.
			yield return new WaitForSeconds(sq.Duration(true) + 1.0f);
        }
		
		public IEnumerator LastBonusAnimation() {
			SetSprite("work_label_lastbonus");
			Sequence sq = DOTween.Sequence();
			sq.Append(ShowTween(_sprite));
			yield return new WaitForSeconds(sq.Duration(true));
        }
		
		/// <summary>
		/// Scale 0→1/0.7 with OutBack and alpha 0→1 run together over duration; both out tweens are
		/// inserted at time wait, so the sprite holds from duration until wait. The defaults give a
		/// 1.0 s sequence: in from 0 to 0.2 s, held until 0.8 s, gone by 1.0 s. A null sprite
		/// returns an empty sequence so callers still get a Tween to append.
		/// </summary>
		public Tween ShowTween(UISprite sprite, Action onComplete = null) {
			if (sprite == null) { return DOTween.Sequence(); }
			sprite.transform.localScale = Vector3.zero;
			sprite.alpha = 0.0f;
			Tween iconScaleTween = sprite.transform.DOScale(Vector3.one / 0.7f, duration).SetEase(Ease.OutBack);
			Tween iconFadeTween = DOTween.To(()=>sprite.alpha, a=>sprite.alpha=a, 1.0f, duration).SetEase(Ease.OutSine);
			Tween iconOutTween = sprite.transform.DOScale(Vector3.zero, duration).SetEase(Ease.OutSine);
			Tween fadeOutTween = DOTween.To(()=>sprite.alpha, a=>sprite.alpha=a, 0.0f, duration).SetEase(Ease.OutSine);
			Sequence sqIn = DOTween.Sequence();
			sqIn.Append(iconScaleTween);
			sqIn.Join(iconFadeTween);
			sqIn.Insert(wait, iconOutTween);
			sqIn.Insert(wait, fadeOutTween);
			sqIn.OnComplete(delegate() {
				if(onComplete != null) { onComplete(); }
			});
			return sqIn;
		}
		
		/// <summary>
		/// Fades in over 0.25 s while sliding down 30 units over 0.5 s, both starting at time 0, so
		/// the sequence lasts 0.5 s.
		/// </summary>
		public Tween TimeUpTween(UISprite sprite, Action onComplete = null) {
			if (sprite == null) { return DOTween.Sequence(); }
			sprite.alpha = 0.0f;
			sprite.transform.LocalPositionY(30.0f);
			Tween fadeInTween = DOTween.To(()=>sprite.alpha, x=>sprite.alpha=x, 1.0f, 0.25f).SetEase(Ease.OutSine);
			// The target is read after LocalPositionY runs, so the sprite ends 30 units below that
			// starting point.
			Tween posTween = sprite.transform.DOLocalMoveY(sprite.transform.localPosition.y-30.0f, 0.5f).SetEase(Ease.OutSine);
			Sequence sq = DOTween.Sequence();
			sq.Insert(0.0f, fadeInTween);
			sq.Insert(0.0f, posTween);
			sq.OnComplete(delegate() {
				if(onComplete != null) { onComplete(); }
			});
			return sq;
		}
	}
}
