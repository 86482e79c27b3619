/*
 * Map node view that passes press and drag input on to the enclosing SlopeScroll, so dragging over
 * a node scrolls the map.
 */
using UnityEngine;
using DG.Tweening;
using Engine.Common;
using Engine.Platform.Unity.NGUI;
using Engine.Platform.Unity.NGUI.Dialog;

using Game.Model;
using Game.Bacon.Novel;

namespace Game.Bacon.Map
{
    public class NodeView : InteractionView
    {
		public InteractionView eventBubbleTarget;

		protected override void Start()
		{
				base.Start();
				// Start replaces any value assigned to eventBubbleTarget with the nearest
				// SlopeScroll on this object or its parents.
				this.eventBubbleTarget = this.GetComponentInParent<SlopeScroll>();
		}
		
        public override void OnPressed()
        {
        	this.eventBubbleTarget.OnPressed();
		}
		public override void OnBeganDrag(Vector2 delta)
		{
				this.eventBubbleTarget.OnBeganDrag(delta);
		}
        public override void OnDragging(Vector2 delta)
        {
        		this.eventBubbleTarget.OnDragging(delta);
		}
		public override void OnEndedDrag(Vector2 delta)
		{
        	this.eventBubbleTarget.OnEndedDrag(delta);
		}
	}
}
