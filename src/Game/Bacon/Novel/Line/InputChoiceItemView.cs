/*
 * Holds a label and a background sprite, set in the inspector, on top of InteractionView.
 */
using UnityEngine;
using Engine.Platform.Unity.NGUI;
using DG.Tweening;
using Engine.Platform.Unity;

namespace Game.Bacon.Novel.Line
{
	public class InputChoiceItemView : InteractionView
	{
		[SerializeField]private UILabel label;
		[SerializeField]private UISprite bg;
	}
}
