/*
 * Scrolls a container along the x = y diagonal, moving x and y by the same amount, either at once,
 * through a DOTween tween, or by dragging. Each move raises onScroll with the new position. The
 * allowed range is x from -max to -min; drags past it move at half speed, and releases outside it
 * tween back to the nearest edge while releases inside glide on with the drag's delta.
 */
using System;
using UnityEngine;

using DG.Tweening;

using Engine.Platform.Unity;
using Engine.Platform.Unity.NGUI;

namespace Game.Bacon.Map {
  public class SlopeScroll : InteractionView {
    [SerializeField]
    private Transform container;

    private Tweener scrollTween;

    [HideInInspector]
    public float min;
    [HideInInspector]
    public float max;

    public event Action<Vector3> onScroll;

    protected override void Awake() {
      // Both limits start at 0, so until a caller sets them any nonzero position counts as out of
      // range.
      min = 0f;
      max = 0f;
      base.Awake();
      onScroll += (Vector3 obj) => { }; // nullを回避するための苦肉の策
    }

    // タップされた、もしくはドラッグされた時のイベント
    public override void OnPressed() {
      if(null != scrollTween) {
        scrollTween.Kill();
        scrollTween = null;
      }
    }

    /**
     * 指定分ずらす.
     */
    public void ScrollBy(float pos, float duration) {
      // The offset is added to the current x only.
      ScrollTo(container.localPosition.x + pos, duration);
    }

    /**
     * スクロールさせる.
     * @param pos 移動させたい量.
     * @param duration 時間.
     */
    public void ScrollTo(float pos, float duration) {
      if(0f < duration) {
        // This tween is kept in scrollTween, so a later press can kill it.
        scrollTween = DOTween.To(pNewValue => {
            var nv = new Vector3(1f, 1f, 0f) * pNewValue;
            this.container.localPosition = nv;
            this.onScroll(this.container.localPosition);
          },
          container.localPosition.x,
          pos,
          duration
        ).SetEase(Ease.OutQuad);
      } else {
        // 即座にスクロール
        container.localPosition = new Vector3(1f, 1f, 0f) * pos;
        onScroll(container.localPosition);
      }
    }

    // ドラッグされて移動した時のイベント
    public override void OnDragging(Vector2 delta) {
      var move = container.localPosition;
      if(container.localPosition.x < -max || -min < container.localPosition.x) {
        // Outside the range a drag of (10, 6) moves each axis by 4 instead of 8, which resists
        // dragging past the edges.
        move += new Vector3(delta.x + delta.y, delta.x + delta.y, 0f) / 4f;
      } else {
        move += new Vector3(delta.x + delta.y, delta.x + delta.y, 0f) / 2f;
      }
      container.localPosition = move;
      onScroll(move);
    }

    // ドラッグが終わったタイミングのイベント
    public override void OnEndedDrag(Vector2 delta) {
      if(container.localPosition.x < -max) {
        // Starts from the mean of x and y, the position measured along the diagonal, and returns
        // to the edge over 0.5 seconds.
        scrollTween = DOTween.To(pNewValue => {
            this.container.localPosition = new Vector3(pNewValue, pNewValue, 0f) ;
            this.onScroll(this.container.localPosition);
          },
          container.localPosition.x / 2f + container.localPosition.y / 2f,
          -max,
          0.5f
        );
      } else if(-min < container.localPosition.x) {
        scrollTween = DOTween.To(pNewValue => {
            this.container.localPosition = new Vector3(pNewValue, pNewValue, 0f) ;
            this.onScroll(this.container.localPosition);
          },
          container.localPosition.x / 2f + container.localPosition.y / 2f,
          -min,
          0.5f
        );
      } else {
        // Inertia: the tweened value falls from the mean drag delta to 0, and each update adds
        // half of it to the position, so steps shrink until the container stops.
        scrollTween = DOTween.To(pNewValue => {
            var pos = this.container.localPosition;
            pos += new Vector3(pNewValue, pNewValue, 0f) / 2f;
            pos.x = Mathf.Clamp(pos.x, -max, -min);
            pos.y = Mathf.Clamp(pos.x, -max, -min);
            this.container.localPosition = pos;
            this.onScroll(this.container.localPosition);
          },
          delta.x / 2f + delta.y / 2f,
          0,
          0.5f
        );
      }
    }
  }
}
