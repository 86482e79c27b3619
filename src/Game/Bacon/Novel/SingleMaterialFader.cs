/*
 * Fades a child NGUI UITexture in one of two ways: by tweening its tint colour with DOTween, or by
 * swapping in a copy of a transition material and tweening that material's _Cutoff value. Awake
 * caches the child texture and its original material and clones the serialized transition
 * material, so it must run before any fade call. Colour fades blend from the colour at call time
 * to a target colour. Texture fades set the shader inputs first, then re-register the widget with
 * its panel after every change.
 */
namespace Game.Bacon.Novel
{

	using System;
	using UnityEngine;
	
	using Engine.Platform.Unity;
	
	using DG.Tweening;
	
	[ExecuteInEditMode]
	public class SingleMaterialFader : MonoBehaviour, IFader
	{
		private UITexture _tex = null;
		private Tween _tweener = null;
		[SerializeField]
		private Material _transitionMaterial = null;
		private Material _originalMaterial = null;

	
		private void Awake()
		{
		

			_tex = GetComponentInChildren<UITexture>();
			
			_originalMaterial = _tex.material;
		
			// Instantiating gives this fader its own material copy, so the SetFloat and SetTexture
			// calls below do not alter the shared serialized asset.
			_transitionMaterial = UnityEngine.Object.Instantiate(_transitionMaterial);
			
			_tweener = null;
		
		}

		private void Update(){
			
		}
		
		public void ColorFadeOut(float duration, Action onComplete)
		{
			var color = _tex.color;
			var last = new Color(color.r, color.g, color.b, 0.0f);
			ColorFade(last, duration, onComplete);
		}


		public void ColorFadeIn(float duration, Action onComplete)
		{
			var color = _tex.color;
			var end = new Color(color.r, color.g, color.b, 1.0f);
			ColorFade(end, duration, onComplete);
		}
		
		/// <summary>
		/// A duration of zero or less applies the end colour at once and calls onComplete
		/// synchronously; for example, ColorFadeOut on (1,1,1,1) ends at (1,1,1,0).
		/// </summary>
		public void ColorFade(Color end, float duration, Action onComplete = null)
		{
			if(0.0f < duration){
				// start is captured once, so each step lerps between fixed endpoints; a tween
				// value of 0.5 gives the midpoint colour.
				var start = _tex.color;
				DOTween.To((pNewValue) => {
					_tex.color = Color.Lerp(start, end, pNewValue);
					_tex.MarkAsChanged();
				}, 0.0f, 1.0f, duration).OnComplete(() => {
					if(null != onComplete) onComplete();
				});
				return;
			}else{
				_tex.color = end;
				_tex.MarkAsChanged();
				if(null != onComplete) onComplete();
				return;
			}
		}



		
		public void TextureFade(Texture tex, float start, float end, float duration, int orientation, float softness, Action onComplete = null)
		{
			var tmpPanel = _tex.panel;
			_tex.material   = _transitionMaterial;
			_tex.panel = tmpPanel;

			if(null != _tex.panel){
				// Removing and re-adding the widget makes its panel take it up again with the
				// newly assigned material and shader values.
				_tex.panel.RemoveWidget(_tex);
				_tex.panel.AddWidget(_tex);
			}
			
			_tex.material.SetFloat("_Cutoff",       start);
			_tex.material.SetTexture("_TransitionTex", tex);
			_tex.material.SetInt("_Orientation",     orientation);
			_tex.material.SetFloat("_Softness",    softness);
			
			if(0.0f < duration){
				
				// Only the texture tween is tracked; Kill(true) completes the running fade, firing
				// its onComplete, before the new one starts.
				if(null != _tweener){
					_tweener.Kill(true);
				}
				
				_tweener = DOTween.To((pNewValue) => {
					_tex.material.SetFloat("_Cutoff", pNewValue);
					if(null != _tex.panel){
						_tex.panel.RemoveWidget(_tex);
						_tex.panel.AddWidget(_tex);
					}
				}, start, end, duration).OnComplete(() => {
					if(null != onComplete) onComplete();
				});
				
				_tweener.PlayForward();
			}else{
				_tex.material.SetFloat("_Cutoff", end);
				if(null != _tex.panel){
					_tex.panel.RemoveWidget(_tex);
					_tex.panel.AddWidget(_tex);
				}
				if(null != onComplete) onComplete();
			}

		}
		
		

		/// <summary>
		/// Puts back the material cached in Awake, with the same panel save, restore and
		/// re-registration used when switching to the transition material.
		/// </summary>
		private void ResetMaterial()
		{
			var tmpPanel = _tex.panel;
			_tex.material   = _originalMaterial;
			_tex.panel = tmpPanel;

			if(null != _tex.panel){
				_tex.panel.RemoveWidget(_tex);
				_tex.panel.AddWidget(_tex);
			}
		
		}

	}
}
