/*
 * Registers itself at Awake as the view for the dialog stack and dialog factory, starts
 * transparent, and shows or hides the dialog layer by setting its InteractionView alpha.
 */
using Engine.Platform.Unity;
using Engine.Platform.Unity.NGUI.Dialog;
using Engine.Common;
using Engine.Platform.Unity.NGUI;
using UnityEngine;

namespace Game.Bacon.View
{
	/// <summary>
	/// 見出し: ダイアログを扱うView
	/// </summary>
	public class DialogView : SingletonBehaviour<DialogView>, IVisible
	{
		protected override void OnAwake ()
		{
			Singleton<DialogStack>.instance.SetView (this);
			DialogFactory.SetView (this);
			GetComponent<InteractionView> ().alpha = 0.0f;
		}

		bool _isVisible = false;

		public void Show(){
			if (_isVisible) {
				return;
			}
			GetComponent<InteractionView> ().alpha = 1.0f;
			_isVisible = true;
		}

		public void Hide(){
			if (!_isVisible) {
				return;
			}
			GetComponent<InteractionView> ().alpha = 0.0f;
			_isVisible = false;
		}
		public bool isVisible {
			get { return _isVisible;}
			// The setter changes only the flag, and Show and Hide compare against it, so setting
			// true makes Show return without touching alpha.
			set { _isVisible = value;	}
		}

		Transform IVisible.transform {
			get {
				return transform;
			}
		}
	}
}
