/*
 * Init puts the given texture on the serialized UITexture and passes the text to appealText.Init.
 */
using UnityEngine;

using DG.Tweening;

using Engine.Common;
using Engine.Sound;
using Engine.Platform.Unity;
using Engine.Platform.Unity.NGUI;
using Engine.Platform.Unity.NGUI.Dialog;

using Game.Model;
using static Game.Model.MasterModel;

namespace Game.Bacon.Novel
{
	public class PremiumAppealView : MonoBehaviour
	{
		[SerializeField]
		private UITexture _still;
		
		public AppealTextView appealText;
		public Animator anim;
		
		public void Init( Texture still, string text )
		{
			_still.mainTexture = still;
			appealText.Init( text );
		}
	}
}
