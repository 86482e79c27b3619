/*
 * Animates a route's background panel through hidden, shown and focused states using DOTween.
 * _state records the last requested state: -1 hidden, 0 shown, 1 focused. FocusTransition and
 * BlurTransition run mirror-image tweens of the container position, the rotation, the portrait
 * position and the panel clip height. ShowTransition and HideTransition only grow or shrink the
 * clip height. NewtralTransition returns to the shown state from either end.
 */
using UnityEngine;
using DG.Tweening;

using Engine;
using Engine.Common;
using Engine.Platform.Unity.NGUI;
using Engine.Platform.Unity.NGUI.Dialog;


using Game.Model;

namespace Game.Bacon.Map
{
	public class MainRouteBgTransition : IChapterRouteBgTransition
	{
		private UIPanel		_panel;
		private Transform 	_bgContainer;
		private Transform 	_transform;
		private GameObject	_portrait;
		/// <summary>
		/// Extra leftward offset of the portrait's focused position. Subclasses set it in their
		/// constructor.
		/// </summary>
		protected float 	_height = 0.0f;
		
		/// <summary>
		/// Starts at -1, so the first NewtralTransition shows the panel.
		/// </summary>
		private int			_state = -1;

		public MainRouteBgTransition()
		{
		}
		
		public MainRouteBgTransition(UIPanel panel, Transform bgContainer, Transform transform, GameObject _portrait)
		{
				this._panel = panel;
				this._bgContainer = bgContainer;
				this._transform = transform;
				this._portrait = _portrait;
		
				this._height = 0.0f;
		}
		
		/// <summary>
		/// Does nothing when the state is already 0.
		/// </summary>
		public void NewtralTransition(float duration)
		{
				if(0 < this._state)
				{
					this.BlurTransition(duration);
				}
				else if(this._state < 0)
				{
					this.ShowTransition(duration);
				}
		}
		
		public void FocusTransition(float duration)
		{
				this._state = 1;
				
			// Kills running tweens on these transforms so a new focus does not compete with an
			// unfinished blur.
			this._transform.DOKill();
			this._bgContainer.DOKill();
			this._portrait.transform.DOKill();
			
			DOTween.To(
				(float pNewValue) => {
					// Slides x from 0 to -120 as the tween value runs from 0 to 1.
					this._transform.localPosition = new Vector3(Mathf.Lerp(0.0f, -120.0f, pNewValue), Mathf.Lerp(0.0f, 0.0f, pNewValue), 0.0f);
				},
				0.0f, 1.0f, duration).SetEase(Ease.InQuad)
				;

			DOTween.To(
				(float pNewValue) => {
						this._transform.localRotation = Quaternion.Euler(0.0f, 0.0f, pNewValue);
						// Resets the portrait's world rotation on every step so it stays upright
						// while _transform turns from 45 to 90 degrees.
						this._portrait.transform.rotation = Quaternion.identity;
				},
				45.0f, 90.0f, duration).SetEase(Ease.InQuad)
				;
			
				DOTween.To(
					(float pNewValue) => {
						// Moves the portrait from (-70,-130) to (-70 - _height, -70); with _height
						// 0 it ends at (-70,-70).
						this._portrait.transform.localPosition = Vector3.Lerp(new Vector3(-70.0f, -130.0f, 0.0f), new Vector3(-70.0f-this._height, -70.0f, 0.0f), pNewValue);
					},
					0.0f, 1.0f, duration).SetEase(Ease.InQuad)
					;

				DOTween.To(
					(float pNewValue) => {
						Vector4 clip = this._panel.baseClipRegion;
						// Narrows the panel clip height from 355 to 240.
						clip.w = pNewValue;
						this._panel.baseClipRegion = clip;
					},
					355.0f, 240.0f, duration);
		}
		
		public void BlurTransition(float duration)
		{
				this._state = 0;
				
			this._transform.DOKill();
			this._bgContainer.DOKill();
			this._portrait.transform.DOKill();
			
			// Runs the same tweens as FocusTransition, but from end to start.
			DOTween.To(
				(float pNewValue) => {
					this._transform.localPosition = new Vector3(Mathf.Lerp(0.0f, -120.0f, pNewValue), Mathf.Lerp(0.0f, 0.0f, pNewValue), 0.0f);
				},
				1.0f, 0.0f, duration).SetEase(Ease.InQuad)
				;

			DOTween.To(
				(float pNewValue) => {
						this._transform.localRotation = Quaternion.Euler(0.0f, 0.0f, pNewValue);
						this._portrait.transform.rotation = Quaternion.identity;
				},
				90.0f, 45.0f, duration).SetEase(Ease.InQuad)
				;
			
				DOTween.To(
					(float pNewValue) => {
						this._portrait.transform.localPosition = Vector3.Lerp(new Vector3(-70.0f, -130.0f, 0.0f), new Vector3(-70.0f-this._height, -70.0f, 0.0f), pNewValue);
					},
					1.0f, 0.0f, duration).SetEase(Ease.InQuad)
					;
			
				DOTween.To(
					(float pNewValue) => {
						Vector4 clip = this._panel.baseClipRegion;
						clip.w = pNewValue;
						this._panel.baseClipRegion = clip;
					},
					240.0f, 355.0f, duration);
		}
		
		public void ShowTransition(float duration)
		{
				this._state = 0;
				// The panel stays disabled until the first tween update re-enables it. It
				// therefore reappears only as the clip height starts growing from 0 toward 355.
				this._panel.enabled = false;
				
				DOTween.To(
					(float pNewValue) => {
						Vector4 clip = this._panel.baseClipRegion;
						clip.w = 355.0f * pNewValue;
						this._panel.baseClipRegion = clip;
						
						this._panel.enabled = true;
					},
					0, 1.0f, duration).SetEase(Ease.InQuad);
		}
		
		public void HideTransition(float duration)
		{
				this._state = -1;
				
				DOTween.To(
					(float pNewValue) => {
						Vector4 clip = this._panel.baseClipRegion;
						// Shrinks the clip height from 380 to 0. The panel is disabled when the
						// tween completes.
						clip.w = 380.0f * pNewValue;
						this._panel.baseClipRegion = clip;
					},
					1.0f, 0.0f, duration).SetEase(Ease.InQuad)
					.OnComplete(()=> {
						this._panel.enabled = false;
					});
		}
	}
}
