/*
 * Event variant of the route background transition. Its only change is a portrait offset of 100,
 * which moves the focused portrait target to x = -170.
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
	public class EventRouteBgTransition : MainRouteBgTransition
	{
		public EventRouteBgTransition(UIPanel panel, Transform bgContainer, Transform transform, GameObject _portrait) : base(panel, bgContainer, transform, _portrait)
		{
				this._height = 100.0f;
		}
	}
}
