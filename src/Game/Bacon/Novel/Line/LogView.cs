/*
 * Stacks chat bubbles downward inside an NGUI scroll view. Each bubble is cloned from a hidden
 * left or right template and placed at the running height by Create, but stays inactive until
 * Append. Append, Remove and content swaps all update the running height and tween the scroll to
 * its new bottom. Delayed text swaps and option changes are scheduled with DelayObserver.
 */
using UnityEngine;
using System.Collections.Generic;
using Engine.Platform.Unity;
using DG.Tweening;
using DG.Tweening.Core;

namespace Game.Bacon.Novel.Line
{
	public class LogView : MonoBehaviour
	{
		const float _defaultFadeDuration = 0.2f;

		[SerializeField]
		MessageView rightSrc;
		[SerializeField]
		MessageView leftSrc;

		public UIScrollView scroll;

		List<MessageView> _list;

		/// <summary>
		/// The sum of the heights of the appended bubbles. It is the y offset, going down, at which
		/// the next bubble is placed.
		/// </summary>
		float _totalHeight = 0.0f;

		void Awake()
		{
			_list = new List<MessageView>();
			rightSrc.gameObject.SetActive(false);
			leftSrc.gameObject.SetActive(false);
		}

		public MessageView CreateRight(Texture tex, string label, string message, string option)
		{
			var view = (rightSrc.Clone<MessageView>(this.gameObject));
			view.Init(tex, label, message, option);
			return Create(view);
		}
		
		public MessageView CreateLeft(Texture tex, string label, string message, string option)
		{
			var view = (leftSrc.Clone<MessageView>(this.gameObject));
			view.Init(tex, label, message, option);
			return Create(view);
		}

		public MessageView CreateRight(Texture tex, string label, Texture stamp, string option)
		{
			var view = (rightSrc.Clone<MessageView>(this.gameObject));
			view.Init(tex, label, stamp, option);
			return Create(view);
		}
		
		public MessageView CreateLeft(Texture tex, string label, Texture stamp, string option)
		{
			var view = (leftSrc.Clone<MessageView>(this.gameObject));
			view.Init(tex, label, stamp, option);
			return Create(view);
		}

		private MessageView Create(MessageView view)
		{
			view.onSwap += OnSwapHandler;
			view.transform.ResetTo(scroll.gameObject.transform);
			// Uses the height at creation time, so bubbles must be appended in the order they were
			// created.
			view.transform.localPosition = Vector3.down*_totalHeight;
			view.gameObject.SetActive(false);
			return view;
		}

		public void PreserveSwap(MessageView view, float dur, string message)
		{
			if(dur<0.0f)
			{
				// A negative duration removes the bubble after its absolute value; zero swaps the
				// text at once.
				var obs = new DelayObserver(-dur, ()=>
				                            {
					if(null!=view)
					{
						Remove(view);
					}
				});
				obs.Play();
			}else if(0.0f<dur)
			{
				var obs = new DelayObserver(dur, ()=>
				                            {
					if(null!=view)
					{
						view.SwapMessage(message);
					}
				});
				obs.Play();
			}else{
				view.SwapMessage(message);
			}
		}

		public void PreserveOption(MessageView view, float dur, string option)
		{
			if(0.0f<dur)
			{
				var obs = new DelayObserver(dur, ()=>
				                            {
					if(null!=view)
					{
						view.PrependOption(option);
					}
				});
				obs.Play();
			}else{
				view.PrependOption(option);
			}
		}

		/// <summary>
		/// Registers a created bubble, shows it and scrolls to the new bottom, 20 units above the
		/// total height.
		/// </summary>
		public void Append(MessageView view)
		{
			_totalHeight += view.height;

			_list.Add(view);
			view.gameObject.SetActive(true);

			// The bubble hangs down from its origin, so the 640-wide collider is centred half its
			// height below that point.
			view.GetComponent<BoxCollider>().center = new Vector3(0.0f, -view.height/2, 0.0f);
			view.GetComponent<BoxCollider>().size = new Vector3(640,view.height,0);

			DOTween.To(Scroll(_totalHeight-20.0f), 0.0f, 1.0f, _defaultFadeDuration);
		}

		public void Remove(MessageView view)
		{
			_totalHeight -= view.height;
			int idx = _list.IndexOf(view);
			// Moves each later bubble up by the removed height. If the view is not in the list,
			// idx is -1 and the 0 < i check skips the loop.
			for(int i = idx+1; 0<i && i<_list.Count; i++)
			{
				_list[i].transform.localPosition += Vector3.up*view.height;
			}
			_list.Remove(view);
			DOTween.To(Scroll(_totalHeight-20.0f), 0.0f, 1.0f, _defaultFadeDuration)
				.OnComplete(()=>Destroy(view.gameObject));
		}

		private void OnSwapHandler(MessageView view, Vector2 before_scale, Vector2 after_scale)
		{
			// Takes out the height from before the swap and adds the new one; after_scale already
			// holds the bubble's 24 of vertical padding.
			_totalHeight -= view.recentHeight;
			_totalHeight += after_scale.y;

			view.GetComponent<BoxCollider>().center = new Vector3(0.0f, -after_scale.y/2, 0.0f);
			view.GetComponent<BoxCollider>().size = new Vector3(640,after_scale.y,0);

			DOTween.To(Scroll(_totalHeight-20.0f), 0.0f, 1.0f, _defaultFadeDuration);
		}

		/// <summary>
		/// Stops any drag momentum and captures the current y. It returns a tween setter that lerps
		/// the panel up toward pos while shifting the clip offset down by the same amount, so the
		/// visible window stays put while the content slides.
		/// </summary>
		private DOSetter<float> Scroll(float pos)
		{
			scroll.currentMomentum = Vector3.zero;
			scroll.SetDragAmount(1.0f, 1.0f, true);
			float current = scroll.transform.localPosition.y;
			return (val)=>{
				scroll.transform.localPosition = Vector3.up*Mathf.Lerp(
					current, 
					pos,
					val);
				Vector2 clp = scroll.panel.clipOffset;
				clp.y = -Mathf.Lerp(current, pos, val);
				scroll.panel.clipOffset = clp;
			};
		}
	}
}
