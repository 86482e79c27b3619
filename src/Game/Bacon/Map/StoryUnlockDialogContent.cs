/*
 * Fills an unlock dialog from an episode: its accessibility decides whether unlock conditions show
 * with buttons, and each condition group becomes a diamond button or an item button with its
 * release_item conditions laid out in a row. A button press confirms the dialog with that group's
 * index, which reaches the onconfirm callback.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using Engine.Platform.Unity.NGUI;
using Engine.Platform.Unity.NGUI.Dialog;
using Game.Bacon;
using Game.Model;

namespace Game.Bacon.Map {
  /**
   * EPISODEの開放条件の詳細.
   */
  public class StoryUnlockDialogContent : DialogContent {

    public ConditionView conditionSrc;

    public InteractionView itemBtn;

    public InteractionView diamondBtn;

    public InteractionView cancelBtn;

    public UILabel diamondLabel;

    /**
     * 間隔.
     */
    private float span = 130f;

    /**
     * 初期化.
     * @param episode EPISODEのマスター.
     * @param onconfirm 開放のイベント.
     */
    public void Init(EpisodeNodeModel episode, Action<int> onconfirm) {
     cancelBtn.tappedAction += (UnityEngine.Object obj) => {
        this.dialog.Cancel(null);
      };
      // Enum.Parse throws if accessibility cannot be mapped to Accessibility; values other than
      // these two cases leave the buttons untouched.
      switch((Accessibility)(int)Enum.Parse(typeof(Accessibility), episode.accessibility)) {
        // 最後の開放条件が選択できない場合
        case Accessibility.LOCKED_NEXT:
          InitCondition(episode, true);
          break;
        case Accessibility.DISABLE:
          InitCondition(episode, false);
          break;
      }
      this.dialog.onConfirm += (object sender, Engine.Platform.Unity.NGUI.EventData e) => {
        // Clearing onConfirm first lets this handler run once and drops any other handler; a
        // confirm without event data reports -1.
        this.dialog.onConfirm = null;
        if(null != e) {
          var ed = (Engine.Platform.Unity.NGUI.Dialog.DialogConfirmEventData)e;
          onconfirm(ed.intCode);
        } else {
          onconfirm(-1);
        }
      };
    }

    /**
     * 初期化 開放条件の表記を行う.
     */
    private void InitCondition(EpisodeNodeModel model, bool show_button) {
      // Buttons and the template start hidden so only groups that pass the checks below show
      // anything.
      itemBtn.gameObject.SetActive(false);
      diamondBtn.gameObject.SetActive(false);
      conditionSrc.gameObject.SetActive(false);
      MasterModel.EpisodeModel master = model.master();
      HomeIndexModel player = model.home;
      // グループ
      for(int i = 0; i < master.unlockConditions.Count; i++) {
          MasterModel.UnlockConditionGroupModel group = master.unlockConditions[i];
        // 空は違う
        if(null == group) continue;
        // 空も違う
        if(null == group.conditions || 0 == group.conditions.Count) continue;
        // A group counts as a diamond purchase only when diamond is its sole condition; any other
        // group is an item group.
        if(1 == group.conditions.Count && "diamond" == group.conditions[0].type) {
          // ダイヤ
          if(show_button) {
            diamondBtn.tappedAction += BtnTapped(i);
            diamondLabel.text = group.conditions[0].num.ToString();
            diamondBtn.gameObject.SetActive(true);
          } else {
            diamondBtn.gameObject.SetActive(false);
          }
        } else {
          // アイテム
          if(show_button) {
            itemBtn.tappedAction += BtnTapped(i);
            itemBtn.gameObject.SetActive(true);
          } else {
            itemBtn.gameObject.SetActive(false);
          }
          List<ConditionView> list = new List<ConditionView>();
          for(int j = 0; j < group.conditions.Count; j++) {
            // アイテム開放条件以外は設定しない
            if("release_item" != group.conditions[j].type) continue;
            ConditionView conditon = (ConditionView)UnityEngine.Object.Instantiate(conditionSrc);
            conditon.transform.ResetTo(gameObject);
            conditon.transform.localPosition = conditionSrc.transform.localPosition;
            // Spacing uses j, the index among all the group's conditions, so skipped conditions
            // leave gaps.
            conditon.transform.localPosition += Vector3.right * span * j;
            conditon.Init(group.conditions[j], player);
            conditon.gameObject.SetActive(true);
            list.Add(conditon);
          }
          for(int j = 0; j < list.Count; j++){
            // Centers the row: clones at 0, 130 and 260 shift left by 130 to -130, 0 and 130.
            list[j].transform.localPosition -= Vector3.right * span * (list.Count - 1) / 2f;
          }
        }
      }
    }

    /**
     * ボタンのタップイベントを生成する.
     * @param index クリア条件のインデックス.
     * @return ボタンのタップイベント.
     */
    private Action<UnityEngine.Object> BtnTapped(int index) {
      // Taking the index as a parameter gives each handler its own copy instead of sharing the
      // loop variable.
      return (UnityEngine.Object obj) => {
        this.dialog.Confirm(new DialogConfirmEventData(index));
      };
    }
  }
}
