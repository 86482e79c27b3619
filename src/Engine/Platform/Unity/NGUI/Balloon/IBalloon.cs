using UnityEngine;
using Engine.Common;
using System;

namespace Engine.Platform.Unity.NGUI.Balloon
{
    /// <summary>
    /// Corner, as seen from the balloon, where the second serif bubble is placed.
    /// </summary>
    public enum SerifDirection
    {
            UpLeft,
            UpRight,
            DownLeft,
            DownRight
    }

    public interface IBalloon
    {   
        /// <summary>
        /// Sets the text.
        /// </summary>
        /// <param name="text">Text.</param>
        IBalloon SetText(string text);

        /// <summary>
        /// バルーンのタイトルをセットする
        /// 必須事項ではない
        /// </summary>
        /// <param name="peopleName">People name.</param>
        IBalloon SetLabel(string peopleName);

        /// <summary>
        /// タップ用のボタンの表示・非表示を設定するメソッド
        /// </summary>
        /// <param name="displayFlag">If set to <c>true</c> display flag.</param>
        IBalloon SetTapButtonDisplay(bool displayFlag);

        /// <summary>
        /// サブバルーンの位置を指定する
        /// 必ず実行すること
        /// </summary>
        /// <param name="widthPercent">Width percent.</param>
        /// <param name="heightPercent">Height percent.</param>
        IBalloon SetSerifPosition(float widthPercent, float heightPercent);

        /// <summary>
        /// 二つ目のバルーンの方角。
        /// 四つの方角しか指定できない
        /// </summary>
        /// <param name="direction">Direction.</param>
        IBalloon SetSerifDirection(SerifDirection direction);

        /// <summary>
        /// バルーンの周りに移動用のマージンを付ける
        /// これを行わないとボタンを押したときにインタラクトできない
        /// </summary>
        /// <param name="top">Up pixel.</param>
        /// <param name="right">Right pixel.</param>
        /// <param name="down">Down pixel.</param>
        /// <param name="left">Left pixel.</param>
        IBalloon SetMargin(float top, float right, float down, float left);

        /// <summary>
        /// A non-null parent replaces the position set by the other overload when Show runs.
        /// </summary>
        IBalloon SetPosition(GameObject parent);

        IBalloon SetPosition(Vector3 position); 
        /// <summary>
        /// 現在地に置くGameObject位置から，どれだけずらしてバルーンを出すのか
        /// ずらさない場合は行わなくてもいい
        /// Initial : (0, 0)
        /// (0,0)より右上方向にずらしたいのであればoffset = (100, 100)とする。 
        /// </summary>
        /// <param name="offset">offset x, y(pixel)</param>
        IBalloon SetOffset(Vector2 offset);


        /// <summary>
        /// Sets the show animation.
        /// If set null then no animation will be applied
        /// </summary>
        /// <param name="anim">Animation instance</param>
        IBalloon SetShowAnimation(IAnimation anim);

        /// <summary>
        /// Sets the hide animation.
        /// If set null then no animation will be applied
        /// </summary>
        /// <param name="anim">Anim.</param>
        IBalloon SetHideAnimation(IAnimation anim);

        /// <summary>
        /// Sets the display animation.
        /// If set null then no animation will be applied
        /// </summary>
        /// <param name="anim">Animation instance</param>
        IBalloon SetDisplayAnimation(IAnimation anim);


//add event handler



        event Action ShowAnimationFinish;
        /// <summary>
        /// Balloon.Hide destroys the object after these listeners run.
        /// </summary>
        event Action HideAnimationFinish;
        event Action DisplayAnimationFinish;

        event Action<IBalloon> OnTap;

        IBalloon AddShowAnimationFinishListener(Action listener);

        IBalloon AddHideAnimationFinishListener(Action listener);

        IBalloon AddDisplayAnimationFinishListener(Action listener);

        IBalloon AddOnTapListener(Action<IBalloon> listener);


        /// <summary>
        /// Settings must be made before this; setters called after Show have no effect until a
        /// later Show.
        /// </summary>
        void Show();

        /// <summary>
        /// The balloon is destroyed once the hide animation ends.
        /// </summary>
        void Hide();
    }
}
