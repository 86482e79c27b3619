/*
 * Shows a story result dialog where each tap on the like button raises a like counter, up to the
 * model's maxLike. Init copies the current like count, shows it as three digits, hooks OnLike and
 * then the caller's onLike onto the like button, and makes the OK button confirm the parent
 * Dialog. Each tap that OnLike accepts plays a sound, spawns a particle burst, pulses the button
 * and background sprites, and floats the changing digits upward before the counter goes up.
 */
namespace Game.Bacon.Novel
{
	using UnityEngine;
	using DG.Tweening;
	using Engine.Platform.Unity;
	using Engine.Platform.Unity.NGUI.Dialog;
	using Engine.Platform.Unity.NGUI;
	using Engine.Sound;
	using Engine.Common;
	
	using Game.Model;
	using Game.Bacon;
	using Game.Bacon.Sound;
	
	public class StoryUpdateLikeDialogContent : DialogContent
	{
		
		[SerializeField]
		private UILabel titleLabel;
		
		[SerializeField]
		private UILabel descriptionLabel;
		
		public UILabel currentLike;
		
		public InteractionView likeButton;
		
		public InteractionView okButton;


		[SerializeField]
		private ParticleSystem _particleSrc;


		[SerializeField]
		private ParticleSystem _particleWideSrc;

		

		[SerializeField]
		private UILabel _messageLabel;


		[SerializeField]
		private UISprite _btnAnim;
		[SerializeField]
		private UISprite _bgAnim;




		[SerializeField]
		private UILabel _digitSrc;

		
		[SerializeField]
		private ParticleSystemRenderer _particleSrcRenderer;
		[SerializeField]
		private ParticleSystemRenderer _particleWideSrcRenderer;
		

		private StoryResultModel _model;
		
		private int _like;
		
		
		
		
		
		public void Init(StoryResultModel model, System.Action<UnityEngine.Object> onLike){
			
			_model = model;
			
			titleLabel.text = _model.displayTitle;
			descriptionLabel.text = _model.displayMessage;
			
			// _like is a local count; taps change only this copy, not the model.
			_like = _model.currentLike;
			currentLike.text = _model.currentLike.ToString("000");
			
			likeButton.tappedAction += OnLike;
			// The caller's onLike runs on every tap, including taps past the cap, because only
			// OnLike checks maxLike; it runs after OnLike because it was added second.
			likeButton.tappedAction += onLike;
		
			okButton.tappedAction += _ => {
				GetComponentInParent<Dialog> ().Confirm (new EventData ());
			};
		}
		
		
		
		
		public void OnLike(UnityEngine.Object obj){
			
			// Taps once _like has reached maxLike do nothing here.
			if(_like < _model.maxLike){
				
				// A render queue one below the button's draw call makes the particles draw before
				// the button.
				this._particleSrcRenderer.material.renderQueue = this.likeButton.widget.drawCall.renderQueue-1;
				this._particleWideSrcRenderer.material.renderQueue = this.likeButton.widget.drawCall.renderQueue-1;




			
				Singleton<AudioManagerHolder>.instance.audioManager.PlaySE(SE.LIKE.alias());
				
				ParticleSystem particle = null;
				// A taller-than-wide root (manualWidth < manualHeight) uses the narrow particle;
				// otherwise the wide one is used.
				if(GetComponentInParent<UIRoot>().manualWidth < GetComponentInParent<UIRoot>().manualHeight){
					particle = Object.Instantiate(_particleSrc) as ParticleSystem;
				}else{
					particle = Object.Instantiate(_particleWideSrc) as ParticleSystem;
				}
				
				particle.transform.ResetTo(gameObject);
				particle.transform.localPosition = _particleSrc.transform.localPosition;
				particle.gameObject.SetActive(true);
				// The particle object is destroyed 0.05 seconds before the system's duration ends.
				Object.Destroy(particle.gameObject, particle.duration-0.05f);
				
				
				
				
				
				// Resetting the scale and killing running tweens makes rapid taps restart the
				// pulse from 1 to 1.3.
				_btnAnim.transform.localScale = Vector3.one;
				
				_btnAnim.transform.DOKill();
				_btnAnim.transform.DOScale(Vector3.one*1.3f, 0.5f);
				
				DOTween.To (delegate (float pNewValue) {
					// The value runs from 0 to 0.5, taking the colour from (1,1,1,0.5) to
					// (0.5,0.5,0.5,0).
					_btnAnim.color = new Color(1.0f-pNewValue, 1.0f-pNewValue, 1.0f-pNewValue, 0.5f-pNewValue);
				}, 0.0f, 0.5f, 0.5f);
				
				
				DOTween.To (delegate (float pNewValue) {
					// Over one second the background alpha drops from 0.125 to 0.0625 (0.125 -
					// 0.5/8).
					_bgAnim.color = new Color(0.5f, 0.5f, 0.5f, 0.125f-pNewValue/8.0f);
				}, 0.0f, 0.5f, 1.0f);
				
				
				UILabel digit = Object.Instantiate(_digitSrc) as UILabel;
				
				digit.transform.ResetTo(currentLike as MonoBehaviour);
				
				
				// The old ones digit floats away; for example, at 199 the ones, tens and hundreds
				// digits 9, 9 and 1 all animate before the label becomes 200.
				digit.text = (_like%10).ToString();
				
				
				digit.transform.localPosition = _digitSrc.transform.localPosition;
				digit.gameObject.SetActive(true);
				
				digit.transform.DOLocalMoveY(100.0f, 0.5f);
				
				Object.Destroy(digit, 0.5f);
				
				// The tens digit also floats away when the ones digit is about to roll over from
				// 9.
				if(_like % 10 == 9){
					
					
					UILabel digit02 = Object.Instantiate(_digitSrc) as UILabel;
					digit02.transform.ResetTo(currentLike as MonoBehaviour);
					
					digit02.text = ((_like%100)/10).ToString();
					digit02.gameObject.SetActive(true);
					
					digit02.transform.DOLocalMoveY(100.0f, 0.5f);
					Object.Destroy(digit02, 0.5f);
					
				}
				
				if(_like % 100 == 99){
					
					
					UILabel digit03 = Object.Instantiate(_digitSrc) as UILabel;
					digit03.transform.ResetTo(currentLike as MonoBehaviour);
					
					
					
					digit03.text = ( _like/100).ToString();
					
					// The hundreds digit starts at the negated template position, unlike the other
					// digit labels.
					digit03.transform.localPosition = -_digitSrc.transform.localPosition;
					digit03.gameObject.SetActive(true);
					
					digit03.transform.DOLocalMoveY(100.0f, 0.5f);
					
					Object.Destroy(digit03, 0.5f);
					
				}
				
				_like += 1;
				
				currentLike.text = _like.ToString("000");
			
			}
		
		}
		
}




}
