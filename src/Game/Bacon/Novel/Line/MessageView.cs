/*
 * One chat bubble holding an avatar, a name, a text or stamp body, and an option label such as a
 * time or "READ". The background sprite is sized to the content plus 64 horizontally and 24
 * vertically, and is tweened between sizes whenever the content changes. SwapMessage measures the
 * new text before showing it and reports the old and new sizes through onSwap, so LogView can
 * restack. The new text is shown only after the resize tween ends.
 */
using UnityEngine;
using DG.Tweening;
using DG.Tweening.Core;

namespace Game.Bacon.Novel.Line
{
	public class MessageView : Engine.Platform.Unity.VelroViaBehaviour
	{
		const float _defaultFadeDuration = 0.2f;

		[SerializeField] UITexture texture;
		[SerializeField] UILabel label;
		[SerializeField] UILabel message;
		[SerializeField] UITexture stamp;
		[SerializeField] UILabel option;
		[SerializeField] UISprite bg;
		[SerializeField] int padding;

		public event System.Action<MessageView, Vector2, Vector2> onSwap;

		UIWidget _content;

		int _recentHeight;

		/// <summary>
		/// The body's height plus padding. Before Init has set a body, it is padding alone.
		/// </summary>
		public int height
		{
			get
			{
				if(null==_content)
				{
					return padding;
				}
				else
				{
					return _content.height+padding;
				}
			}
		}

		public int recentHeight
		{
			get
			{
				return _recentHeight;
			}
		}

		/// <summary>
		/// Stamp bubble: the body is a fixed 371 by 321 stamp. With a null stamp, the background
		/// goes to 64 by 64 instead.
		/// </summary>
		public void Init(Texture tex, string label,  Texture stamp, string option)
		{
			texture.mainTexture = tex;
			this.stamp.mainTexture = stamp;
			this.stamp.width = 371;
			this.stamp.height = 321;
			this.label.text = label;
			this.option.text = option;

			_content = this.stamp;

			bg.enabled = false;
			// The start size comes from the message label's current printed size, which is
			// measured before the text is cleared.
			var before = message.printedSize;
			before.x += 64;
			before.y += 24;

			message.text = string.Empty;
			if(null!=stamp)
			{
				var after = new Vector2(this.stamp.width, this.stamp.height);
				bg.width = (int)after.x+64;
				bg.height = (int)after.y+24;
				DOTween.To(MessageTransition(before, after), 0.0f, 1.0f, _defaultFadeDuration);
			}else{
				var after = new Vector2(64, 64);
				bg.width = (int)after.x+64;
				bg.height = (int)after.y+24;
				DOTween.To(MessageTransition(before, after), 0.0f, 1.0f, _defaultFadeDuration);
			}
		}
		
		public void Init(Texture tex, string label,  string message, string option)
		{
			texture.mainTexture = tex;
			this.label.text = label;
			this.message.text = message;
			this.option.text = option;

			_content = this.message;

			var ms = this.message.printedSize;
			bg.width = (int)ms.x+64;
			bg.height = (int)ms.y+24;
		}

		public void SwapMessage(string message)
		{
			// Saved before any change so that LogView's swap handler can subtract the old height.
			_recentHeight = height;

			var before = this.message.printedSize;
			before.x += 64;
			before.y += 24;
			// The new text is set only long enough to read its printed size, and the old text is
			// restored; the new text appears when the resize tween completes.
			this.message.gameObject.SetActive(false);
			var tmp = this.message.text;
			this.message.text = message;
			var tmp_ = this.message.printedSize;
			this.message.text = tmp;
			this.message.gameObject.SetActive(true);

			tmp_.x += 64;
			tmp_.y += 24;

			if(null!=onSwap)
			{
				onSwap(this, before, tmp_);
			}
			DOTween.To(MessageTransition(before, tmp_), 0.0f, 1.0f, _defaultFadeDuration)
				.OnComplete(MessageTransitionComplete(message));
		}

		/// <summary>
		/// With a fade-out, any running fade-in is stopped and the text fades to 0 in 0.1 s. It is
		/// therefore hidden before the 0.2 s resize ends, and the completion callback fades it back
		/// in.
		/// </summary>
		public void SwapMessage(string message, bool fadeOutOriginal)
		{
			if(fadeOutOriginal)
			{
				if(_recentFadeIn!=null && _recentFadeIn.IsPlaying())
				{
					_recentFadeIn.Kill();
				}
				DOTween.To(FadeText(this.message.alpha, 0), 0.0f, 1.0f, _defaultFadeDuration/2.0f);
			}
			SwapMessage(message);
		}

		private DOSetter<float> MessageTransition(Vector2 fr, Vector2 to)
		{
			return (val)=>
			{
				var result = Vector2.Lerp(fr, to, val);
				bg.width = (int)result.x;
				bg.height = (int)result.y;
			};
		}

		private Tweener _recentFadeIn;
		private DOSetter<float> FadeText(float start, float end)
		{
			return (val)=>{
				var a = Mathf.Lerp(start, end, val);
				
				message.alpha = a;
			};
		}

		private TweenCallback MessageTransitionComplete(string message)
		{
			return ()=>
			{
					this.message.text = message;

				// Fades in over 0.3 s from the current alpha, and only when the text is not
				// already fully opaque.
				if(this.message.alpha<1.0f)
				{
					_recentFadeIn = DOTween.To(FadeText(this.message.alpha, 1.0f), 0.0f, 1.0f, _defaultFadeDuration*1.5f);
				}
			};
		}

		public void PrependOption(string option)
		{
			this.option.text = option + "\n" + this.option.text;
		}

		public void AppendOption(string option)
		{
			this.option.text = this.option.text + "\n" + option;
		}
	}
}
