/*
 * Show animation that snaps the object's scale to zero and tweens it to one over the given time
 * with DOTween. The callback runs when the tween completes.
 */
using UnityEngine;
using DG.Tweening;

namespace Engine.Platform.Unity.NGUI.Balloon
{
    public class ZoomInAnimation : Engine.Common.IAnimation
    {
        public void Play(GameObject obj, float time, System.Action callback)
        {
            obj.transform.localScale = Vector3.zero;
            obj.transform.DOScale(1f, time).OnComplete(
                () => 
                {
                    callback();
                });
         
        }
    }
}
