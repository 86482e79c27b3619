/*
 * Hide animation that resets the scale to one and tweens it to zero over the given time, then runs
 * the callback. The object stays at zero scale afterwards.
 */
using UnityEngine;
using DG.Tweening; 
namespace Engine.Platform.Unity.NGUI.Balloon
{
    public class ZoomOutAnimation : Engine.Common.IAnimation
    {
        public void Play(GameObject obj, float time, System.Action callback)
        {
            obj.transform.localScale = Vector3.one;
            obj.transform.DOScale(0f, time).OnComplete(
                () =>
                {
                    callback();
                });
        }
 
    }
}
