/*
 * Singleton background that fades its interaction view in and out and cross-fades between a home
 * overlay and an event overlay. Show and Hide check _isVisible first, so a repeated call does
 * nothing. Show activates every child before fading in. Hide fades out first and deactivates the
 * children only in the tween's completion callback.
 */
using UnityEngine;
using Engine.Platform.Unity;
using Engine.Platform.Unity.NGUI;
using DG.Tweening;

namespace Game.Bacon.View
{
	public class BackgroundView : SingletonBehaviour<BackgroundView>, IVisible
	{
		[SerializeField] private UITexture _overlayHome;
		[SerializeField] private UITexture _overlayEvent;
		
		private Engine.Platform.Unity.NGUI.InteractionView _view;
		private bool _isVisible = true;
		
		protected override void OnAwake()
		{
			base.OnAwake();
			Initialize();
		}
		
		private void Start()
		{
			
		}
		
		private void Initialize()
		{
			_view = GetComponent<Engine.Platform.Unity.NGUI.InteractionView>();
		}
		
		private void OnDestroy()
		{
			// nothing to do.
		}
		
		public void Show()
		{
			if (!_isVisible)
			{
				_isVisible = true;
				foreach(Transform child in transform)
				{
					child.gameObject.SetActive(true);
				}
				
				InteractionViewAnimation.ShowAnimation(_view, 0.25f);
			}
		}
		
		public void Hide()
		{
			if (_isVisible)
			{
				_isVisible = false;
				// The children stay active for the whole 0.25 s dismiss fade and are switched off
				// only when the tween completes.
				InteractionViewAnimation.DismissAnimation(_view, 0.25f).OnComplete(()=>
				{
					foreach(Transform child in transform)
					{
						child.gameObject.SetActive(false);
					}
				});
			}
		}
		
		#region IVisible 実装
		public bool isVisible
		{
			get
			{
				return _isVisible;
			}
			set
			{
				// Assigning the flag neither animates nor toggles children; it only decides
				// whether the next Show or Hide acts.
				_isVisible = value;
			}
		}
		#endregion

		/// <summary>
		/// The home overlay fades in while the event overlay fades out, both over 0.25 s;
		/// ShowOverlayEvent does the reverse.
		/// </summary>
		public void ShowOverlayHome()
		{
			InteractionViewAnimation.ShowAnimation(_overlayHome, 0.25f);
			InteractionViewAnimation.DismissAnimation(_overlayEvent, 0.25f);
		}

		public void ShowOverlayEvent()
		{
			InteractionViewAnimation.ShowAnimation(_overlayEvent, 0.25f);
			InteractionViewAnimation.DismissAnimation(_overlayHome, 0.25f);
		}

		Transform IVisible.transform
		{
			get
			{
				return transform;
			}
		}

	}
}
