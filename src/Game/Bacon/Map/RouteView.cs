/*
 * Exposes a read-only peek value and measures the route as the largest (x + y) / 2 among active
 * children, zero when none is active.
 */
using UnityEngine;

using Engine.Platform.Unity.NGUI;

namespace Game.Bacon.Map {
  /**
   * 攻略のライン.
   */
  public class RouteView : InteractionView {
    protected int _peek;
    public int peek {
      get { return _peek; }
    }

    /**
     * ラインの長さを取得.
     */
    public float length {
      get {
        var length = 0f;
        foreach(Transform sectionTransform in transform) {
          if(sectionTransform.gameObject.activeSelf) {
            // A child at (40, 60) counts as 50.
            length = Mathf.Max(length, (sectionTransform.localPosition.x / 2f) + (sectionTransform.localPosition.y / 2f));
          }
        }
        return length;
      }
    }
  }
}
