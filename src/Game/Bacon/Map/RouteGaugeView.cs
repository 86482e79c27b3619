/*
 * Draws a segmented progress gauge: each label gets a cloned segment whose width is its share of
 * the final threshold. The before and after values are walked through the segments in order, each
 * step consuming one segment's size, and what is left sets the fill scale of the gauge and the
 * optional diff sprite.
 */
using UnityEngine;

using System.Collections.Generic;

using Engine.Platform.Unity;

namespace Game.Bacon.Map {
  public class RouteGaugeView : MonoBehaviour {

    /**
     * エディタから設定するライン.
     */
    [SerializeField]
    private GameObject src;
    [SerializeField]
    private UILabel srcLabel;
    [SerializeField]
    private UISprite srcGauge;

    [SerializeField]
    private UISprite srcBg;

    /**
     * エディタから設定するライン.
     */
    [SerializeField]
    private UISprite srcDiff;

    /**
     * 生成したラインのリスト.
     */
    private List<GameObject> segmentList;

    /// <summary>
    /// label and threshold are edited in place, so the caller's lists shrink. threshold holds
    /// cumulative totals in ascending order, one per label. The debug line logs every threshold
    /// before any filtering.
    /// </summary>
    public void Init(List<string> label, List<int> threshold, int before_value, int after_value, Color before_color, Color after_color, Color label_color) {
      Debug.Log(string.Format("Initting story results. Thresholds: {0}", string.Join(", ", threshold.ConvertAll(t => t.ToString()).ToArray())));
      // 再生成
      if(null != segmentList) {
        foreach(var segment in segmentList) {
          Destroy(segment);
        }
      }
      segmentList = new List<GameObject>();
      // バグがあるので、threshold <= 0 の表示をしてはいけない
      for(int j = label.Count - 1; 0 <= j; j--) {
        if(string.IsNullOrEmpty(label[j]) || threshold[j] <= 0) {
          label.RemoveAt(j);
          threshold.RemoveAt(j);
        }
      }
      if(0 == label.Count) {
        // With nothing left to show, the whole gauge object is destroyed and no segment is built.
        Destroy(gameObject);
        return;
      }
      // 分岐での閾値を変更
      List<int> segments = new List<int>();
      // Turns cumulative totals into segment sizes: [100, 250, 400] gives [100, 150, 150].
      segments.Add(threshold[0]);
      for(int i = 1; i < threshold.Count; i++) {
        segments.Add(threshold[i] - threshold[i - 1]);
      }
      int count = label.Count;
      int labelpth = count - 1;
      int w = srcGauge.width - labelpth * 2; // ゲージの幅（分岐ラベル分幅が削られる）
      int max = threshold[threshold.Count - 1]; // 分岐先がない量
      int back = srcGauge.width;
      srcGauge.transform.localScale = Vector3.one;
      if(null != srcDiff) {
        srcDiff.transform.localScale = Vector3.one;
      }
      srcLabel.color = label_color;
      // EXPカラー
      srcGauge.color = before_color;
      // SPカラー
      if(null != srcDiff) {
        srcDiff.color = after_color;
      }
      for(int i = 0; i < label.Count; i++) {
        srcLabel.text = label[i];
        float pos = w * (segments[i] / (float)max) / back;
        // With before_value 180 and those sizes, step 0 leaves the scale at 1, step 1 sets 80/150,
        // and step 2 sets 0 because the carried value is then zero.
        if(before_value < segments[i]) {
          srcGauge.transform.localScale = new Vector3(before_value / (float)segments[i], 1, 1);
        }
        if(null != srcDiff && after_value < segments[i]) {
          srcDiff.transform.localScale = new Vector3(after_value / (float)segments[i], 1, 1);
        }
        before_value = Mathf.Max(0, before_value - segments[i]);
        after_value = Mathf.Max(0, after_value - segments[i]);
        GameObject seg = (GameObject)Instantiate(src);
        seg.transform.ResetTo(gameObject);
        float offset = 0 < i ? threshold[i - 1] : 0;
        // Segments start where earlier thresholds end, plus a 2 px gap per earlier label matching
        // the width taken off w: with w 296 and max 400, segment 1 starts at 74 + 2 = 76.
        seg.transform.localPosition = src.transform.localPosition + new Vector3(w * (offset / (float)max) + i * 2, 1, 1 );
        seg.transform.FindChild("bg").localScale = new Vector3(pos, 1, 1);
        seg.SetActive(true);
        segmentList.Add(seg);
      }
      // The template is hidden only after every clone has been made from it.
      src.SetActive(false);
    }
  }
}
