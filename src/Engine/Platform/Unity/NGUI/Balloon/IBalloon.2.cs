/*
 * Speech balloon contract. The parameter setters and listener adders return an IBalloon, so calls
 * can be chained and the chain ended with Show or Hide. Events report finished show, hide and
 * display animations as well as taps.
 */
using Engine.Common;
using System;
using UnityEngine;

namespace Engine.Platform.Unity.NGUI.Balloon {
    public interface IBalloon {
        #region イベント
        event Action ShowAnimationFinish;
		event Action HideAnimationFinish;
		event Action DisplayAnimationFinish;
        event Action<IBalloon> OnTap;
        #endregion

        #region バルーンパラメーター
        IBalloon SetText(string text);
        IBalloon SetLabel(string peopleName);
        IBalloon SetTapButtonDisplay( bool display );
        IBalloon SetSerifPosition(float widthPercent, float heightPercent);
        IBalloon SetSerifDirection(SerifDirection direction);
        IBalloon SetMargin(float top, float right, float down, float left);
        IBalloon SetOffset(Vector2 offset);
        /// <summary>
        /// The balloon is placed either relative to a parent GameObject or at an explicit position.
        /// </summary>
        IBalloon SetPosition(GameObject parent);
        IBalloon SetPosition(Vector3 position);
		IBalloon SetShowAnimation(IAnimation anim);
		IBalloon SetHideAnimation(IAnimation anim);
		IBalloon SetDisplayAnimation(IAnimation anim);
		IBalloon AddShowAnimationFinishListener( Action listener );
		IBalloon AddHideAnimationFinishListener( Action listener );
		IBalloon AddDisplayAnimationFinishListener( Action listener );
        /// <summary>
        /// A tap listener receives the tapped balloon as its argument, so one listener can serve
        /// several balloons.
        /// </summary>
        IBalloon AddOnTapListener( Action<IBalloon> listener );
        void Show();
        void Hide();
        #endregion
    }
}
