/*
 * Draws a gauge fill by setting the gauge sprite's X scale to a value between 0 and 1. The change
 * is applied either at once or as a 0.3-second tween with an optional completion callback.
 */
using UnityEngine;
using Engine.Platform.Unity.NGUI;
using DG.Tweening;
using System;

namespace Game.Bacon.View.Work
{
	public class ExpGaugeView : InteractionView
	{
		public UISprite 	gaugeSprite;
		private int			_gaugeWidth;
		private float		_value = 1f;
		Tween				_currentTween;

		protected override void Start()
		{
			if (gaugeSprite != null)
			{
				_gaugeWidth = gaugeSprite.width;
			}
		}

		public void UpdateView(bool animate = false, Action onComplete = null)
		{
			if (gaugeSprite != null)
			{
				if (animate == true)
				{
					GaugeAnimation(_value, 0.3f, onComplete);
				}
				else
				{
					gaugeSprite.transform.localScale = new Vector3(
						_value, gaugeSprite.transform.localScale.y, gaugeSprite.transform.localScale.z);
				}
			}
		}

		public void SetValue(float value , bool animate = false, Action onComplete = null)
		{
			_value = value;
			_value = Mathf.Min(_value, 1f);
			// Clamps the value to 0..1, so 1.4 becomes 1 and -0.2 becomes 0.
			_value = Mathf.Max(_value, 0f);
			UpdateView(animate, onComplete);
		}

		public void SetGaugeWidth(int gaugeWidth)
		{
			_gaugeWidth = gaugeWidth;
			if (gaugeSprite != null)
			{
				gaugeSprite.width = _gaugeWidth;
			}
		}

		public void GaugeAnimation(float value, float duration, Action onComplete = null)
		{
			if (gaugeSprite == null)
			{
				return;
			}
			if (_currentTween != null)
			{
				// The previous tween's completion callback is removed and the tween is killed, so
				// only the newest animation drives the scale and calls its onComplete.
				_currentTween.OnComplete(null);
				_currentTween.Kill();
			}
			_currentTween = gaugeSprite.transform.DOScaleX(value, duration);
			_currentTween.OnComplete(() =>
			{
				if (onComplete != null)
					onComplete();
			});
		}
	}
}
